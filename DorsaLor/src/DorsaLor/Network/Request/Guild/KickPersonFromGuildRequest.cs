/*
 * Extends LeaveGuildRequest, adding the kicked player's id and name as fields.
 */
namespace DorsaLor.Network.Request.Guild
{
	public class KickPersonFromGuildRequest : LeaveGuildRequest
	{
		public KickPersonFromGuildRequest(string playerToKick, string playerName, EventCallback callback)
			: base(callback)
		{
			m_Request["player_id"] = playerToKick;
			m_Request["name"] = playerName;
        }
    }
}
