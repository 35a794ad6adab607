using System.Collections.Generic;
using System.IO;
using SimpleJSONExt;
using Xunit;

/// <summary>
/// The game server's end of GameManager's net view in the tests: keeps every JSON request the
/// client sends, and hands the server's replies and pushes to the game manager as they arrive.
/// </summary>
public class ServerEnd : UnnyNet
{
	public readonly List<JSONClass> m_Requests = new List<JSONClass>();
	private static int s_PushId;

	public override bool AddMessageToQueue(UnnyNetView view, MessageType type, UnnyNetPlayer player, byte cmdId, bool forceSend, params object[] arg)
	{
		if (cmdId == (byte)GameManager.UnnyMessages.ClientRequest)
			m_Requests.Add((JSONClass)arg[0]);
		return true;
	}

	/// <summary>Pumps the manager's request queue once and gives the one request that it sent.</summary>
	public JSONClass Sent(GameManager manager)
	{
		int count = m_Requests.Count;
		manager.m_RequestManager.UpdateRequests();
		Assert.Equal(count + 1, m_Requests.Count);
		return m_Requests[count];
	}

	/// <summary>The server answers the request in flight; the queue handles the answer.</summary>
	public static void Reply(GameManager manager, JSONClass sent, JSONClass reply)
	{
		reply["id"].AsInt = sent["id"].AsInt;
		if (!reply.ContainsKey("status"))
			reply["status"] = "ok";
		Receive(manager, GameManager.UnnyMessages.ServerResponse, reply);
		manager.m_RequestManager.UpdateRequests();
	}

	public static void Push(GameManager manager, JSONClass message)
	{
		message["id"].AsInt = ++s_PushId;
		Receive(manager, GameManager.UnnyMessages.ServerMessage, message);
	}

	public static void Receive(GameManager manager, GameManager.UnnyMessages command, JSONClass json)
	{
		UnnyNet.MessageInfo info = new UnnyNet.MessageInfo();
		info.m_UnpackedData = new object[] { json };
		info.m_DataSize = 1;
		manager.MessageWasReceived((byte)command, info);
	}

	/// <summary>A file of the data the repository ships (DorsaLor/Data).</summary>
	public static string DataFile(string path)
	{
		string dir = System.AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "DorsaLor", "Data")))
			dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, "DorsaLor", "Data", path);
	}
}
