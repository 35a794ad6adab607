// The program's start: the host's part of what Unity does when it loads the boot scene.
// Scenes and prefabs are not in the repository, so this makes what they hold with the game's own classes:
// the boot scene's ScenePreloader, the Resources prefab
// "PermanentPrefabs/Network" (BaseNetwork, GameHelper), the "GUI" scene (GUIManager, GUIPool) and the
// "APILogin" scene (APIClientHolder). It starts the stand-in servers and points the game's host settings at
// them (Hosts), then drives frames until the game quits or the frame limit passes.
// Usage: Start [frame limit, default 600]
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	const string c_BootScene = "Boot";
	const int c_DefaultFrameLimit = 600;

	public static int Main(string[] args)
	{
		int frameLimit = c_DefaultFrameLimit;
		if (args.Length > 0 && (!int.TryParse(args[0], out frameLimit) || frameLimit < 0))
		{
			Console.Error.WriteLine("usage: Start [frame limit, default " + c_DefaultFrameLimit + "]");
			return 2;
		}
		Hosts.Start();
		EngineHost.trace = true;

		GameObject network = EngineHost.CreatePrefab("Network");
		network.AddComponent<BaseNetwork>();
		network.AddComponent<GameHelper>();
		EngineHost.RegisterResource("PermanentPrefabs/Network", network);
		Created("prefab PermanentPrefabs/Network", network);

		EngineHost.RegisterScene(c_BootScene, () =>
		{
			GameObject preloader = new GameObject("ScenePreloader");
			preloader.AddComponent<ScenePreloader>().m_SceneName = "APILogin";
			Created("scene " + c_BootScene, preloader);
		});
		EngineHost.RegisterScene("GUI", () =>
		{
			GameObject manager = new GameObject("GUIManager");
			manager.AddComponent<FENNOVO.GUIManager>();
			GameObject pool = new GameObject("GUIPool");
			pool.transform.SetParent(manager.transform, false);
			pool.AddComponent<FENNOVO.GUIPool>();
			Created("scene GUI", manager);
		});
		EngineHost.RegisterScene("APILogin", () =>
		{
			GameObject holder = new GameObject("APIClientHolder");
			holder.AddComponent<DorsaLor.Network.API.APIClientHolder>();
			Created("scene APILogin", holder);
		});

		EngineHost.LoadFirstScene(c_BootScene);
		int frames = 0;
		while (frames < frameLimit && EngineHost.RunFrame())
			frames++;
		Console.WriteLine("start: " + (EngineHost.quitRequested ? "the game quit" : "frame limit reached") + " after " + frames + " frames");
		EngineHost.Shutdown();
		Hosts.Stop();
		return 0;
	}

	static void Created(string where, GameObject root)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			List<string> scripts = new List<string>();
			foreach (Component c in t.GetComponents<Component>())
			{
				if (!(c is Transform))
					scripts.Add(c.GetType().FullName);
			}
			Console.WriteLine("start: " + where + ": created '" + t.name + "'" + (t.parent != null ? " under '" + t.parent.name + "'" : "") + " with " + (scripts.Count > 0 ? string.Join(", ", scripts) : "no script"));
		}
	}
}
