/*
 * Sends an item id to pick up. Its response check only sets the status and fires the callback,
 * skipping BaseRequest's logging, analytics and error dialogs.
 */
using UnityEngine;
using DorsaLor.Network;

public class PickUpItemRequest : BaseRequest
{
    public PickUpItemRequest(int itemId, EventCallback callback) : base(callback)
    {
        m_Request["item"].AsInt = itemId;
    }

    public override void CheckResponce(RequestManager manager)
    {
        if (string.Equals(m_Responce["status"], "ok"))
            this.m_Status = RequestStatus.Success;
        else
            this.m_Status = RequestStatus.Failed;

        SendCallBack();
    }
}
