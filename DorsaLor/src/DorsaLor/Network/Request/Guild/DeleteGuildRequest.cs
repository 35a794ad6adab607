/*
 * Guild deletion request with no fields beyond id and type.
 */
namespace DorsaLor.Network.Request.Guild
{
	public sealed class DeleteGuildRequest : Planet.PlanetBaseRequest
	{
		public DeleteGuildRequest(EventCallback callback)
			: base(callback)
		{

        }
    }
}
