/*
 * Exposes the request's charId field as CharId. The field is read from the body on first access
 * and cached once the value is non-null.
 */
using DorsaLor.Quests;

namespace DorsaLor.Network.Request.Planet
{
	public class PlanetWithCharIdBaseRequest : PlanetBaseRequest
	{
		private string m_CharId;
		
		public PlanetWithCharIdBaseRequest(EventCallback callback) : base(callback)
		{
		}

		public string CharId
		{
			get { return m_CharId ?? (m_CharId = (string)m_Request["charId"]); }
		}
	}
}
