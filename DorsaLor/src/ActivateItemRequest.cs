public class ActivateItemRequest : BaseRequest
{
    /// <summary>
    /// Activates the item in a slot without any placement data.
    /// </summary>
    public ActivateItemRequest(int slot, EventCallback callback) 
        : base(callback)
    {
        m_Request["slot"].AsInt = slot;
    }

    /// <summary>
    /// specify landscape building expected for activation. Used only with items from the store.
    /// </summary>
    public ActivateItemRequest(int slot, int key, byte rotation, EventCallback callback)
        : base(callback)
    {
        // x is the landscape key and r is the rotation, widened from byte to int.
        m_Request["slot"].AsInt = slot;
        m_Request["x"].AsInt = key;
        m_Request["r"].AsInt = rotation;
    }
}
