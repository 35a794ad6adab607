// The hosts part of the start: runs the stand-in servers (stubs/Servers: the admin/asset CDN over
// DorsaLor/Data, the API and auth servers, the game server, the tournament site) on 127.0.0.1 and
// points the game's own host settings at them, so that no run reaches the addresses written in the code:
// GameHelper.Domen (admin lists), APIClientSender.DEF_API/DEF_AUTH and m_APIPort, Auth.m_Port,
// GUITournamentRegistration.URL (tournament sign-up); the asset host (AdminParam Assets.path) and the
// game server come from the servers' own answers.
// The game server answers on the game's thread, once a frame (HostsPump).
using System;
using System.IO;
using Servers;
using UnityEngine;

public static class Hosts
{
	static CdnServer s_Cdn;
	static ApiServer s_Api;
	static GameServer s_Game;
	static TournamentServer s_Tournament;

	// Starts the servers and sets the game's host settings; call before the first scene loads.
	public static void Start()
	{
		HttpHost.Log = Console.Out;
		// The servers keep nothing between runs and take new ports each run, so the game's own saved files
		// (cached lists naming this run's hosts, the stored login) start afresh too, unless a folder is given.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DORSALOR_DATA_PATH")))
		{
			Environment.SetEnvironmentVariable("DORSALOR_DATA_PATH", Directory.CreateTempSubdirectory("dorsalor-").FullName);
		}
		string data = FindData();
		RegisterTextAssets(Path.Combine(data, "Resources"));
		s_Cdn = new CdnServer(data);
		s_Api = new ApiServer();
		s_Game = new GameServer(s_Api);
		s_Api.GameServerPort = s_Game.Port;
		s_Tournament = new TournamentServer();
		GameObject pump = new GameObject("Hosts");
		pump.AddComponent<HostsPump>();
		UnityEngine.Object.DontDestroyOnLoad(pump);
		Console.WriteLine("hosts: the game's files in " + Application.persistentDataPath);
		Console.WriteLine("hosts: admin/asset CDN " + s_Cdn.AdminUrl + ", API :" + s_Api.ApiPort + ", auth :" + s_Api.AuthPort + ", game server :" + s_Game.Port);

		s_Game.Pack = args =>
		{
			int size;
			byte[] message = UnnyNetPacker.PackObject(out size, args);
			return Tuple.Create(message, size);
		};
		s_Game.Unpack = (message, size) =>
		{
			int count;
			return UnnyNetPacker.UnpackObject(message, size, out count);
		};
		s_Game.CellKey = HexGridSphere.GetKeyForVector;
		GameHelper.Domen = s_Cdn.AdminUrl;
		DorsaLor.Network.API.APIClientSender.DEF_API = "127.0.0.1";
		DorsaLor.Network.API.APIClientSender.DEF_AUTH = "127.0.0.1";
		DorsaLor.Network.API.APIClientSender.m_APIPort = s_Api.ApiPort;
		DorsaLor.Network.API.Auth.m_Port = s_Api.AuthPort;
		FENNOVO.GUITournamentRegistration.URL = s_Tournament.RegistrationUrl;
	}

	public static void Poll()
	{
		if (s_Game != null)
			s_Game.Poll();
	}

	public static void Stop()
	{
		if (s_Game != null)
			s_Game.Dispose();
		if (s_Api != null)
			s_Api.Dispose();
		if (s_Cdn != null)
			s_Cdn.Dispose();
		if (s_Tournament != null)
			s_Tournament.Dispose();
	}

	// The text assets the game ships in Resources (DorsaLor/Data/Resources, e.g. the local assets-version
	// map), each as Resources.Load gives it: the path under the folder without its extension, the text as stored.
	static void RegisterTextAssets(string folder)
	{
		if (!Directory.Exists(folder))
			return;
		foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
		{
			string path = Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/');
			EngineHost.RegisterResource(path.Substring(0, path.Length - Path.GetExtension(path).Length), new TextAsset(File.ReadAllText(file)));
		}
	}

	// DorsaLor/Data, looked for from the working folder and the program's folder upwards.
	static string FindData()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string data = Path.Combine(dir.FullName, "DorsaLor", "Data");
				if (Directory.Exists(data))
					return data;
			}
		}
		throw new DirectoryNotFoundException("DorsaLor/Data not found above " + Directory.GetCurrentDirectory());
	}
}

// Lets the game server answer once a frame, on the game's thread.
public class HostsPump : MonoBehaviour
{
	void Update()
	{
		Hosts.Poll();
	}
}
