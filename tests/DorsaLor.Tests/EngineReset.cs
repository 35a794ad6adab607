using System;
using System.Reflection;
using UnityEngine;
using Xunit.Sdk;

// The engine stand-in runs one frame loop, as Unity does: tests that drive frames must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: EngineReset]

/// <summary>
/// Every test starts from an empty world: after each test the engine stand-in destroys what the test
/// made, and the GUI's and the network's event hubs forget their listeners (a GUIManager and the network
/// subscribe for the life of the game and never let go, so one made by a test would answer the next
/// test's events).
/// </summary>
public class EngineResetAttribute : BeforeAfterTestAttribute
{
	public override void After(MethodInfo methodUnderTest)
	{
		EngineHost.Shutdown();
		foreach (Type hub in new[] { typeof(GUIEventManager), typeof(BaseNetwork), typeof(UnnyNet) })
		{
			foreach (FieldInfo field in hub.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
			}
		}
		FENNOVO.GUIManager.m_Instance = null;
		// The game's singletons that listen on the hub from their creation are forgotten with it.
		typeof(DorsaLor.Network.Chat.Chat).GetField("m_Self", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(DorsaLor.FriendService).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}
}
