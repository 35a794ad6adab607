/*
 * Tints a flag base's glow by the state of its team's flag: the team color while the flag is on
 * base, neutral otherwise. Start sets the team color and subscribes to the take, return and
 * capture events, but only when a ChangingGlowColorAnimation is present. OnDestroy unsubscribes.
 * MapInfoWasLoaded re-reads the real flag state from the arena manager. The team tag is stored in
 * scene-loader JSON under "team".
 */
using UnityEngine;
using DorsaLor.Info;

public class FlagBasementAnimation : AdditionalVisualAnimation
{
	public BaseObject.MobTag m_TeamTag;
	private ChangingGlowColorAnimation m_Glow;

	protected override void Start ()
	{
		base.Start ();
		m_Glow = GetComponent<ChangingGlowColorAnimation> ();
		// The handlers use m_Glow without a null check, so they are subscribed only when it
		// exists.
		if(m_Glow != null)
		{
			m_Glow.ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_TeamTag));

			EventManager.m_PlayerCapturedTheFlag += FlagWasCaptured;
			EventManager.m_PlayerReturnedTheFlag += FlagWasReturned;
			EventManager.m_PlayerTookTheFlag += FlagWasTaken;
		}
	}

	protected override void MapInfoWasLoaded ()
	{
		base.MapInfoWasLoaded ();
		UpdateFlagColor ();
	}

	private void UpdateFlagColor ()
	{
		GameManager gm = GameManager.GetGameManager ();
		if(gm != null && m_Glow != null)
		{
			ArenaFlag f = gm.m_ArenaManager.GetArenaFlag (m_TeamTag);
			if(f != null)
			{
				switch(f.m_FlagState)
				{
					case ArenaFlag.FlagState.OnBase:
						m_Glow.ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_TeamTag));
						break;
					default:
						m_Glow.ChangeColor (PrefabManager.NeutralColor);
						break;
				}
			}
		}
	}

	private void FlagWasTaken (DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
	{
		if(flag.m_FlagTag == m_TeamTag)
		{
			m_Glow.ChangeColor (PrefabManager.NeutralColor);
		}
	}

	private void FlagWasReturned (DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
	{
		// A return with no player is handled by rechecking this base's own flag state, whichever
		// flag was returned.
		if(player == null)
		{
			UpdateFlagColor ();
		}
		else if(flag.m_FlagTag == m_TeamTag)
		{
			m_Glow.ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_TeamTag));
		}
	}

	private void FlagWasCaptured (DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
	{
		// A capture brings the flag home, so the base goes back to its team color.
		if(flag.m_FlagTag == m_TeamTag)
		{
			m_Glow.ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_TeamTag));
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		EventManager.m_PlayerCapturedTheFlag -= FlagWasCaptured;
		EventManager.m_PlayerReturnedTheFlag -= FlagWasReturned;
		EventManager.m_PlayerTookTheFlag -= FlagWasTaken;
	}

	public override void LoadFromSceneLoader (SimpleJSONExt.JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader (json, loader);
		// The stored int is cast to the enum without a range check.
		m_TeamTag = (BaseObject.MobTag)json ["team"].AsInt;
	}

	public override SimpleJSONExt.JSONClass SaveForSceneLoader ()
	{
		var json = base.SaveForSceneLoader ();
		json ["team"].AsInt = (int)m_TeamTag;
		return json;
	}

}
