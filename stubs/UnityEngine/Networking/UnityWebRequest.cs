// Stand-in for the Unity engine's UnityWebRequest and its handlers (the engine can't be had here):
// real HTTP through HttpClient on a worker thread; the request's isDone and its AsyncOperation turn
// true once the answer (or the failure) is in, and the game polls or yields on them as with the engine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";

		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true, MaxAutomaticRedirections = 32 }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly object m_Lock = new object();
		CancellationTokenSource m_Cancel;
		bool m_Sent;
		volatile bool m_Done;
		bool m_Aborted;
		string m_Error;
		long m_ResponseCode;
		bool m_NetworkError;
		float m_DownloadProgress;

		public UnityWebRequest()
		{
			method = kHttpVerbGET;
		}

		public UnityWebRequest(string url) : this()
		{
			this.url = url;
		}

		public UnityWebRequest(string url, string method) : this(url)
		{
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }

		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public bool isDone
		{
			get { return m_Done; }
		}

		public bool isNetworkError
		{
			get { lock (m_Lock) { return m_NetworkError; } }
		}

		public bool isHttpError
		{
			get { lock (m_Lock) { return !m_NetworkError && m_ResponseCode >= 400; } }
		}

		public string error
		{
			get { lock (m_Lock) { return m_Error; } }
		}

		public long responseCode
		{
			get { lock (m_Lock) { return m_ResponseCode; } }
		}

		public float downloadProgress
		{
			get { lock (m_Lock) { return m_Done ? 1f : m_Sent ? m_DownloadProgress : -1f; } }
		}

		public void SetRequestHeader(string name, string value)
		{
			if (m_Sent)
				throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify the request headers");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			m_RequestHeaders[name] = value;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Sent)
				throw new InvalidOperationException("UnityWebRequest has already been sent; don't send it again");
			m_Sent = true;
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			op.webRequest = this;
			Engine.Track(op, () => m_Done);
			m_Cancel = new CancellationTokenSource();
			if (timeout > 0)
				m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			Task.Run(() => Run(m_Cancel.Token));
			return op;
		}

		public void Abort()
		{
			lock (m_Lock)
			{
				if (m_Done || m_Cancel == null)
					return;
				m_Aborted = true;
			}
			m_Cancel.Cancel();
		}

		public void Dispose()
		{
			if (m_Sent && !m_Done)
				Abort();
			if (downloadHandler != null)
				downloadHandler.Dispose();
			if (uploadHandler != null)
				uploadHandler.Dispose();
		}

		async Task Run(CancellationToken token)
		{
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
				if (uploadHandler != null && uploadHandler.data != null)
				{
					ByteArrayContent content = new ByteArrayContent(uploadHandler.data);
					if (!string.IsNullOrEmpty(uploadHandler.contentType))
						content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
					message.Content = content;
				}
				foreach (KeyValuePair<string, string> h in m_RequestHeaders)
				{
					if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
					{
						message.Content.Headers.Remove(h.Key);
						message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using (HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
				{
					lock (m_Lock)
					{
						m_ResponseCode = (long)response.StatusCode;
					}
					// The whole body is read in one call, so downloadProgress stays 0 until it is
					// in and then jumps to 1, unlike Unity, which raises the progress as bytes
					// arrive.
					byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
					string contentType = response.Content.Headers.ContentType != null ? response.Content.Headers.ContentType.ToString() : null;
					if (downloadHandler != null)
						downloadHandler.Receive(body, contentType);
					lock (m_Lock)
					{
						m_DownloadProgress = 1f;
						if (m_ResponseCode >= 400)
							m_Error = "HTTP/" + response.Version.ToString(2) + " " + m_ResponseCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				lock (m_Lock)
				{
					m_NetworkError = true;
					m_ResponseCode = 0;
					m_Error = m_Aborted ? "Request aborted" : ErrorText(e);
				}
			}
			finally
			{
				m_Done = true;
			}
		}

		static string ErrorText(Exception e)
		{
			if (e is OperationCanceledException)
				return "Request timeout";
			for (Exception x = e; x != null; x = x.InnerException)
			{
				SocketException se = x as SocketException;
				if (se != null)
				{
					if (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain)
						return "Cannot resolve destination host";
					return "Cannot connect to destination host";
				}
			}
			if (e is UriFormatException || e is InvalidOperationException || e is NotSupportedException)
				return "Malformed URL";
			return e.Message;
		}

		// ---- the ready-made requests ----

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		// the string is sent URL-encoded as a form body, like the engine's
		public static UnityWebRequest Post(string uri, string postData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			byte[] data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData));
			request.uploadHandler = new UploadHandlerRaw(data);
			request.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return request;
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
		}

		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
		}
	}

	// ---- handlers ----

	public class DownloadHandler : IDisposable
	{
		byte[] m_Data;
		string m_ContentType;
		volatile bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public byte[] data
		{
			get { return GetData(); }
		}

		public string text
		{
			get { return GetText(); }
		}

		protected virtual byte[] GetData()
		{
			return m_Data;
		}

		protected virtual string GetText()
		{
			byte[] bytes = GetData();
			if (bytes == null)
				return null;
			Encoding encoding = Encoding.UTF8;
			if (m_ContentType != null)
			{
				int i = m_ContentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
				if (i >= 0)
				{
					try
					{
						encoding = Encoding.GetEncoding(m_ContentType.Substring(i + 8).Trim('"', ' ', ';'));
					}
					catch (ArgumentException)
					{
					}
				}
			}
			return encoding.GetString(bytes);
		}

		// called on the request's worker thread with the whole body
		internal void Receive(byte[] body, string contentType)
		{
			m_Data = body;
			m_ContentType = contentType;
			m_IsDone = true;
		}

		public virtual void Dispose()
		{
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	// The bundle's art is missing: any answer gives a blank bundle (see AssetBundle).
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		AssetBundle m_Bundle;

		/// <summary>
		/// The url, version and crc arguments are ignored in this stub, so no caching and no
		/// checksum test takes place, unlike Unity, where a version enables the bundle cache and a
		/// nonzero crc that does not match makes the load fail.
		/// </summary>
		public DownloadHandlerAssetBundle(string url, uint version, uint crc)
		{
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && isDone && base.GetData() != null)
					m_Bundle = AssetBundle.LoadFromMemory(base.GetData());
				return m_Bundle;
			}
		}

		protected override byte[] GetData()
		{
			throw new NotSupportedException("Raw data access is not supported for asset bundles");
		}

		protected override string GetText()
		{
			throw new NotSupportedException("String access is not supported for asset bundles");
		}
	}

	public class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }

		public virtual void Dispose()
		{
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			this.data = data;
			contentType = "application/octet-stream";
		}
	}
}
