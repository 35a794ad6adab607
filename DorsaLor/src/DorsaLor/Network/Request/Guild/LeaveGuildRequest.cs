/*
 * Leave request with no fields; KickPersonFromGuildRequest derives from it.
 */
namespace DorsaLor.Network.Request.Guild
{
	public class LeaveGuildRequest : Planet.PlanetBaseRequest
	{
		public LeaveGuildRequest(EventCallback callback)
			: base(callback)
		{

        }
    }
}
