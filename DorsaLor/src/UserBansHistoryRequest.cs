/// <summary>
/// Requests a ban history, sending the id under char_id, not charId.
/// </summary>
public class UserBansHistoryRequest : BaseRequest
{
    public UserBansHistoryRequest(string charId, BaseRequest.EventCallback callback) : base(callback)
    {
        m_Request["char_id"] = charId;
    }
}
