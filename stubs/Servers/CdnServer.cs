// Stands in for the game's admin CDN (the data lists: dictionary/<release>/main/versions.json,
// dictionary/<release>/<list>/<list>_v<N>.json, locals/<release>/Localization_<LANG>_v<N>.json) and its
// asset CDN (Assets/<platform>/version.json and bundles; Assets/Scenes/<level>_v<N>.json, the levels'
// descriptions). A plain file server over a folder (the game's
// DorsaLor/Data): the URL path, under an optional "public/upload/" or "public/" prefix, is the file's
// path in the folder. Files under Assets/ are sent in the compressed form the game reads from the asset
// host (JSONNode.LoadFromCompressedBase64: base64 of the GZip of the JSON text); the rest as stored. The
// text "{cdn}" in a served JSON file becomes this server's own base URL, so a list that names the asset
// host (AdminParam Assets.path, the scenes path, the statistics) names this server. Only GET; a missing
// file is a 404 with no body,
// except a bundle that the asset list names (the art is not in the repository: it is sent blank).
using System;
using System.IO;
using SimpleJSONExt;

namespace Servers
{
	public sealed class CdnServer : IDisposable
	{
		public const string c_SelfToken = "{cdn}";
		private readonly string m_Root;
		private readonly HttpHost m_Host;

		public CdnServer(string dataFolder, int port = 0)
		{
			m_Root = Path.GetFullPath(dataFolder);
			m_Host = new HttpHost("cdn", port, Handle);
		}

		public int Port
		{
			get { return m_Host.Port; }
		}

		// What the game's admin URL constant (GameHelper DOMEN, ".../public/upload/") is set to.
		public string AdminUrl
		{
			get { return m_Host.BaseUrl + "public/upload/"; }
		}

		// What the asset path (CommonParameters.GetAssetsPath, ".../public/Assets/") is.
		public string AssetsUrl
		{
			get { return m_Host.BaseUrl + "public/Assets/"; }
		}

		private HttpReply Handle(HttpRequest request)
		{
			if (request.Method != "GET")
				return HttpReply.Text(405, "only GET", "text/plain");
			string path = request.Path;
			if (path.StartsWith("public/upload/", StringComparison.Ordinal))
				path = path.Substring("public/upload/".Length);
			else if (path.StartsWith("public/", StringComparison.Ordinal))
				path = path.Substring("public/".Length);
			string file = Path.GetFullPath(Path.Combine(m_Root, path));
			if (!file.StartsWith(m_Root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				return NotFound();
			if (!File.Exists(file))
				return IsListedBundle(path) ? new HttpReply { ContentType = "application/octet-stream" } : NotFound();
			if (!file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
				return new HttpReply { ContentType = "application/octet-stream", Body = File.ReadAllBytes(file) };
			string text = File.ReadAllText(file).Replace(c_SelfToken, m_Host.BaseUrl);
			if (path.StartsWith("Assets/", StringComparison.Ordinal))
				text = JSONNode.Parse(text).SaveToCompressedBase64();
			return HttpReply.Text(200, text);
		}

		// The art is not in the repository: a bundle "Assets/<platform>/<name>_v<N><quality>" that the
		// platform's version.json lists under "<name><quality>" with v = N is sent empty (a blank bundle).
		private bool IsListedBundle(string path)
		{
			string[] parts = path.Split(new[] { '/' }, 3);
			if (parts.Length < 3 || parts[0] != "Assets")
				return false;
			string versions = Path.Combine(m_Root, "Assets", parts[1], "version.json");
			int at = parts[2].LastIndexOf("_v", StringComparison.Ordinal);
			if (at < 0 || !File.Exists(versions))
				return false;
			int end = at + 2;
			while (end < parts[2].Length && char.IsDigit(parts[2][end]))
				end++;
			int version;
			if (!int.TryParse(parts[2].Substring(at + 2, end - at - 2), out version))
				return false;
			JSONClass list = JSONNode.Parse(File.ReadAllText(versions)) as JSONClass;
			string key = parts[2].Substring(0, at) + parts[2].Substring(end);
			return list != null && list.ContainsKey(key) && list[key]["v"].AsInt == version;
		}

		// No body: the game's Request counts any HTTP answer as received, and its readers take an
		// empty body as "no data" (AsJson gives null).
		private static HttpReply NotFound()
		{
			return new HttpReply { Status = 404, ContentType = "text/plain" };
		}

		public void Dispose()
		{
			m_Host.Dispose();
		}
	}
}
