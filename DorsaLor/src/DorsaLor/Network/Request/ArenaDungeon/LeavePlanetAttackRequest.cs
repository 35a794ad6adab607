/*
 * Request with no fields beyond the base id and type.
 */
namespace DorsaLor.Network.Request.ArenaDungeon
{
	public sealed class LeavePlanetAttackRequest : BaseRequest
	{
		public LeavePlanetAttackRequest(EventCallback callback)
			: base(callback)
		{
            
		}
    }
}
