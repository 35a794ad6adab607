// Stand-in for the Unity engine's UnityWebRequestTexture and DownloadHandlerTexture (the engine can't be
// had here): the downloaded bytes go into a Texture2D through LoadImage.
namespace UnityEngine.Networking
{
	public static class UnityWebRequestTexture
	{

		public static UnityWebRequest GetTexture(string uri, bool nonReadable)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
		}
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		readonly bool m_Readable;
		Texture2D m_Texture;

		public DownloadHandlerTexture(bool readable)
		{
			m_Readable = readable;
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null && isDone && data != null)
				{
					m_Texture = new Texture2D(2, 2);
					m_Texture.LoadImage(data);
				}
				return m_Texture;
			}
		}
	}
}
