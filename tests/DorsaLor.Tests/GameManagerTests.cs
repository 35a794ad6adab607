/*
 * Tests the request round trip: RequestManager holds a request until UpdateRequests, which sends
 * it as JSON through the GameManager's UnnyNet as a ClientRequest. A reply fed to
 * MessageWasReceived as a ServerResponse reaches the callback on the next UpdateRequests, matched
 * by id. The second test shows a profile update asking the server about a friend not yet known.
 */
using System;
using System.Collections.Generic;
using DorsaLor.Info;
using DorsaLor.Network;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

public class GameManagerTests
{
	/// <summary>
	/// The game server's end of the connection: keeps what the client queued for it.
	/// </summary>
	private class ServerEnd : UnnyNet
	{
		/// <summary>
		/// Only the last queued message is kept; each call overwrites both fields.
		/// </summary>
		public byte m_Command;
		public object[] m_Args;

		/// <summary>
		/// Returns true without sending anything, so the client sees a successful queue.
		/// </summary>
		public override bool AddMessageToQueue(UnnyNetView view, MessageType type, UnnyNetPlayer player, byte cmdId, bool forceSend, params object[] arg)
		{
			m_Command = cmdId;
			m_Args = arg;
			return true;
		}
	}

	private static void Reply(GameManager manager, JSONClass json)
	{
		UnnyNet.MessageInfo info = new UnnyNet.MessageInfo();
		// The reply JSON is the single unpacked item, with a data size of 1 to match.
		info.m_UnpackedData = new object[] { json };
		info.m_DataSize = 1;
		manager.MessageWasReceived((byte)GameManager.UnnyMessages.ServerResponse, info);
	}

	[Fact]
	public void RequestGoesToTheServerThroughTheGameManagerAndOnlyItsOwnReplyAnswersIt()
	{
		GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
		ServerEnd server = new ServerEnd();
		manager.m_UnnyNet = server;
		RequestManager requests = new RequestManager(manager, "char");
		manager.m_RequestManager = requests;
		BaseRequest answered = null;

		requests.AddFriend("player2", request => answered = request);
		requests.UpdateRequests();

		Assert.Equal((byte)GameManager.UnnyMessages.ClientRequest, server.m_Command);
		JSONClass sent = (JSONClass)server.m_Args[0];
		Assert.Equal("DorsaLor.Network.Request.Planet.AddFriendRequest", (string)sent["type"]);
		Assert.Equal("player2", (string)sent["player_id"]);

		JSONClass other = new JSONClass();
		// A reply whose id is one higher belongs to no pending request and must leave the callback
		// unfired.
		other["id"].AsInt = sent["id"].AsInt + 1;
		other["status"] = "ok";
		Reply(manager, other);
		requests.UpdateRequests();
		Assert.Null(answered);

		JSONClass reply = new JSONClass();
		reply["id"].AsInt = sent["id"].AsInt;
		reply["status"] = "ok";
		Reply(manager, reply);
		requests.UpdateRequests();
		Assert.Equal(RequestStatus.Success, answered.m_Status);
	}

	[Fact]
	public void LocalPlayersFriendsMissingFromTheCacheAreAskedOfTheServer()
	{
		GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
		ServerEnd server = new ServerEnd();
		manager.m_UnnyNet = server;
		manager.m_RequestManager = new RequestManager(manager, "p1_*_1");
		manager.SetGameType(GameManager.GameType.Dungeon);
		// A fresh GUID cannot match any friend already cached, so the server must be asked.
		string friendId = Guid.NewGuid().ToString();
		JSONClass profile = new JSONClass();
		profile["player_id"] = "p1";
		profile["private"]["chat"] = new JSONClass();
		profile["friends"]["friends"][0]["id"] = friendId;
		List<FriendInfo> shown = null;
		GUIEventManager.m_OnFriendsFullInfoLoadedCallBack = (friends, requests) => shown = friends;

		manager.UpdatePlayerInfo(profile);
		manager.m_RequestManager.UpdateRequests();
		JSONClass sent = (JSONClass)server.m_Args[0];
		Assert.Equal(friendId, (string)sent["friends"][0]);
		// The friend list is not reported until the server answers.
		Assert.Null(shown);
	}
}
