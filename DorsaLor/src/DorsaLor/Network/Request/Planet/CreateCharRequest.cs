
/*
 * Builds a character creation request with the hero type's name, the character id and an inst flag
 * for instant purchase.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class CreateCharRequest : ResourcesBasedRequest
    {
        public CreateCharRequest(HeroType type, string charId, bool buyInstantly, EventCallback callback)
            : base(callback)
        {
            m_Request["t"] = type.ToString();
            m_Request["charId"] = charId;
            m_Request["inst"].AsBool = buyInstantly;
        }
    }
}
