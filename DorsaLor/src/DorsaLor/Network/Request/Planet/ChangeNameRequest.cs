
/*
 * Builds a rename request with the name and character id. MinLength and MaxLength are limits for
 * callers; this class does not check them.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class ChangeNameRequest : ResourcesBasedRequest
    {
        public const int MinLength = 3;
        public const int MaxLength = 13;

        public ChangeNameRequest(string charId, string newName, EventCallback callback)
            :base(callback)
        {
            m_Request["name"] = newName;
            m_Request["charId"] = charId;
        }

        /// <summary>
        /// Returns false when the response lacks paid_name_change; call only after m_Responce is
        /// set.
        /// </summary>
        public bool IsPaid()
	    {
	        if (m_Responce.ContainsKey("paid_name_change"))
	        {
	            return m_Responce["paid_name_change"].AsBool;
	        }
	        return false;
	    }

    }
}
