/*
 * Downloads one file over a raw HTTP/1.1 socket. DownloadFile sends the GET, reads the headers
 * synchronously, parses Content-Length and opens the target file, then enables the component so
 * Update reads the body one chunk per frame. The component's enabled flag doubles as the busy
 * flag: it is set after setup and cleared when the body is complete or the connection closes
 * early. On completion the callback gets the file name, which is saved under persistentDataPath.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class  FIleDownloader :MonoBehaviour{
	private string host = "downloads.example";
	private string uri = "/public/upload/web_bundle.unity3d";
	private uint contentLength;
	private int n = 0;
	private int read;
	private NetworkStream networkStream;
	private FileStream fileStream;
	private Socket client;

    /// <summary>
    /// Buffer size for each Update read, so at most 262144 bytes are read per frame.
    /// </summary>
    public int m_DownloadSpeed = 256 * 1024;

	private string m_FileName;

	public delegate void FileDownloadCallback(string fileName);

	public event FileDownloadCallback m_Callback;

	public void DownloadFile(FileDownloadCallback callback) {
		// The component must start disabled; while it is enabled every call is refused.
		if (enabled) {
			Debug.LogError ("Another download is in progress");
			return;
		}
		m_Callback = callback;
		string request = 
			"GET " + uri.Replace (" ", "%20") + " HTTP/1.1\r\n" +
		                     "Host: " + host + "\r\n" +
		                     "User-Agent: undefined\r\n" +
		                     "Connection: close\r\n" +
		                     "\r\n";
		Debug.Log (request);
		client = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		client.Connect (host, 80);
		networkStream = new NetworkStream (client);
		byte[] headerBytes = Encoding.Default.GetBytes (request);
		networkStream.Write (headerBytes, 0, headerBytes.Length);
		BinaryReader reader = new BinaryReader (networkStream, Encoding.Default);
		string resHeader = string.Empty;
		string line;
		// Reads header lines one char at a time up to each carriage return and skips the line
		// feed; an empty line ends the header block.
		do {
			line = string.Empty;
			char c = '\0';
			while (true) {
				c = reader.ReadChar ();
				if (c == '\r')
					break;
				line = line + c;
			}
			c = reader.ReadChar (); // skip \n
			resHeader = resHeader + line + "\r\n"; // save this line
		} while (line.Length > 0);
		Debug.Log (resHeader);
		Regex lenRe = new Regex (@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
		// The response must carry a Content-Length header; it alone decides when the body counts
		// as complete.
		contentLength = uint.Parse (lenRe.Match (resHeader).Value);
		n = 0;
		m_FileName = "download.mp4";
		fileStream = new FileStream (Application.persistentDataPath + "/"+m_FileName, FileMode.Create);
		enabled = true;
	}

	void Update() {
		if (n < contentLength) {
			// Reads only when data is waiting or the socket reports readable, which also covers
			// the peer closing. A frame therefore does not wait on the network.
			if (networkStream.DataAvailable || client.Poll (0, SelectMode.SelectRead)) {
				byte[] buff = new byte[m_DownloadSpeed];
				read = networkStream.Read (buff, 0, buff.Length);
				// A zero-byte read means the peer closed before Content-Length bytes arrived; the
				// partial file is closed and the callback is not fired.
				if (read == 0) {
					Debug.LogError ("Connection closed after " + n + " of " + contentLength + " bytes");
					fileStream.Close ();
					networkStream.Close ();
					client.Close ();
					enabled = false;
					return;
				}
				n += read;
				fileStream.Write (buff, 0, read);
			}
			Debug.Log ("Downloaded: " + n + " of " + contentLength + " bytes ...");

		} else {
			Debug.LogWarning ("Download Complete in " + fileStream.Name);
			fileStream.Flush ();
			fileStream.Close ();
			networkStream.Close ();
			client.Close ();
			enabled = false;
			if (m_Callback != null) {
				m_Callback (m_FileName);
			}
		}
	}
}
