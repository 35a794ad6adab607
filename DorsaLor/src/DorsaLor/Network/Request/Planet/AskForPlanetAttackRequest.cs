/*
 * Asks to attack a planet for a character. After the base response processing, and whether it
 * succeeded or failed, a shield end time still in the future is moved to the current server time.
 */
using UnityEngine;
using DorsaLor.Info;

//{
//    "type" : "AskForPlanetAttackRequest",
//    "id" : 0
//}

namespace DorsaLor.Network.Request.Planet
{
	public sealed class AskForPlanetAttackRequest : ResourcesBasedRequest
	{
		public AskForPlanetAttackRequest(string charId, EventCallback callback) : base(callback)
		{
		    m_Request["charId"] = charId;
        }

		/// <summary>
		/// Runs the callback through the base check first, so the callback sees the shield
		/// unchanged.
		/// </summary>
		public override void CheckResponce(RequestManager manager)
		{
			base.CheckResponce(manager);
			if (manager.m_MyGameManager.m_LandLord != null)
			{
				ApplyShieldTime(manager.m_MyGameManager.m_LandLord);
			}

		}

		private void ApplyShieldTime(DorsaLor.Info.PlayerInfo player)
		{
			var now = ServerTime.GetServerTime();
			if (player.GetShieldEndTime() > now)
				player.SetShieldEndTime(now);
		}
	}
}
