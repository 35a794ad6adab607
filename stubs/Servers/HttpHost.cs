// Part of the stand-in servers (the hosts the game talks to over HTTP: the admin/asset CDN, the API and
// auth servers). A plain HTTP/1.1 listener on 127.0.0.1 (port 0: a free one) over TcpListener: it reads
// a request line, headers and a Content-Length body, hands them to the server's handler and writes its
// reply with Content-Length, keeping the connection open for the next request (the game's own
// Connection.cs keeps one socket for many commands). TcpListener rather than HttpListener, because the
// game sends its own host names in the Host header and HttpListener refuses names it does not listen on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
	public sealed class HttpRequest
	{
		public string Method;
		public string Path;
		public string Query;
		public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body;

		public string BodyText
		{
			get { return Body == null ? string.Empty : Encoding.UTF8.GetString(Body); }
		}

		public string Header(string name)
		{
			string value;
			return Headers.TryGetValue(name, out value) ? value : null;
		}
	}

	public sealed class HttpReply
	{
		public int Status = 200;
		public string ContentType = "application/json; charset=utf-8";
		public byte[] Body = new byte[0];

		public static HttpReply Text(int status, string text, string contentType = "application/json; charset=utf-8")
		{
			return new HttpReply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
		}
	}

	public sealed class HttpHost : IDisposable
	{
		private readonly TcpListener m_Listener;
		private readonly Func<HttpRequest, HttpReply> m_Handler;
		private readonly string m_Name;
		private volatile bool m_Stopped;

		public HttpHost(string name, int port, Func<HttpRequest, HttpReply> handler)
		{
			m_Name = name;
			m_Handler = handler;
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Start();
			Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true, Name = name }.Start();
		}

		public int Port { get; private set; }

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		// Set to a writer (the console) to see each request and its status.
		public static TextWriter Log;

		private void AcceptLoop()
		{
			while (!m_Stopped)
			{
				TcpClient client;
				try
				{
					client = m_Listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				new Thread(() => Serve(client)) { IsBackground = true, Name = m_Name + " client" }.Start();
			}
		}

		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					while (!m_Stopped)
					{
						HttpRequest request = Read(stream);
						if (request == null)
							return;
						HttpReply reply;
						try
						{
							reply = m_Handler(request);
						}
						catch (Exception e)
						{
							reply = HttpReply.Text(500, e.GetType().Name + ": " + e.Message, "text/plain; charset=utf-8");
						}
						TextWriter log = Log;
						if (log != null)
							log.WriteLine(m_Name + ": " + request.Method + " /" + request.Path + " -> " + reply.Status);
						Write(stream, reply);
						if (string.Equals(request.Header("Connection"), "close", StringComparison.OrdinalIgnoreCase))
							return;
					}
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0)
					return line.Length == 0 ? null : line.ToString();
				if (b == '\n')
					return line.ToString().TrimEnd('\r');
				line.Append((char)b);
			}
		}

		private static HttpRequest Read(Stream stream)
		{
			string first = ReadLine(stream);
			while (first != null && first.Length == 0)
				first = ReadLine(stream);
			if (first == null)
				return null;
			string[] parts = first.Split(' ');
			if (parts.Length < 2)
				return null;
			HttpRequest request = new HttpRequest { Method = parts[0] };
			string target = parts[1];
			int q = target.IndexOf('?');
			request.Query = q < 0 ? string.Empty : target.Substring(q + 1);
			request.Path = Uri.UnescapeDataString((q < 0 ? target : target.Substring(0, q)).TrimStart('/'));
			string line;
			while (!string.IsNullOrEmpty(line = ReadLine(stream)))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && !request.Headers.ContainsKey(line.Substring(0, colon).Trim()))
					request.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
			}
			int length;
			int.TryParse(request.Header("Content-Length"), out length);
			request.Body = new byte[Math.Max(0, length)];
			int read = 0;
			while (read < request.Body.Length)
			{
				int n = stream.Read(request.Body, read, request.Body.Length - read);
				if (n <= 0)
					return null;
				read += n;
			}
			return request;
		}

		private static void Write(Stream stream, HttpReply reply)
		{
			string head = "HTTP/1.1 " + reply.Status + " " + Reason(reply.Status) + "\r\n"
				+ "Content-Type: " + reply.ContentType + "\r\n"
				+ "Content-Length: " + reply.Body.Length + "\r\n"
				+ "Connection: keep-alive\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			stream.Write(headBytes, 0, headBytes.Length);
			stream.Write(reply.Body, 0, reply.Body.Length);
			stream.Flush();
		}

		private static string Reason(int status)
		{
			switch (status)
			{
				case 200: return "OK";
				case 400: return "Bad Request";
				case 404: return "Not Found";
				case 405: return "Method Not Allowed";
				default: return "Error";
			}
		}

		public void Dispose()
		{
			m_Stopped = true;
			m_Listener.Stop();
		}
	}
}
