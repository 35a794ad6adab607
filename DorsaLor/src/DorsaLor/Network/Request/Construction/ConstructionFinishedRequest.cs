/*
 * Reports a finished construction by instance id. Its response check only sets the status and
 * fires the callback, so a failure shows no error dialog and sends no analytics report.
 */
namespace DorsaLor.Network.Request.Construction
{
	public sealed class ConstructionFinishedRequest : Planet.PlanetBaseRequest
	{
		public ConstructionFinishedRequest(ushort instanceId, EventCallback callback)
			: base(callback)
		{
			this.m_Request["instanceid"].AsInt = instanceId;
		}
		public override void CheckResponce(RequestManager manager)
		{
			if (string.Equals(m_Responce["status"], "ok"))
				this.m_Status = RequestStatus.Success;
			else
				this.m_Status = RequestStatus.Failed;

            this.SendCallBack();
        }
    }
}
