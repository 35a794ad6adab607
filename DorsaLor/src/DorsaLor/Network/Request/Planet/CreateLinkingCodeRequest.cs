
/*
 * Linking code request with no fields beyond id and type.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class CreateLinkingCodeRequest : PlanetBaseRequest
	{
		public CreateLinkingCodeRequest(EventCallback callback) : base(callback)
		{
            
		}
	}
}
