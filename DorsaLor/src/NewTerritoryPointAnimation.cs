/*
 * Turns a TerritoryFlag's progress events into friend, enemy or neutral colors. Awake subscribes
 * to m_ProgressWasChanged. Each event records the capturing team (None unless the flag counts as
 * captured) and the team currently progressing, and calls the virtual color hooks only when either
 * value changes. The base hooks do nothing for progress and notify the GUI for captures, and
 * subclasses override them. OnDisable clears both teams so the next event after re-enabling fires
 * the hooks again.
 */
using UnityEngine;

public class NewTerritoryPointAnimation : VisualAnimation
{
	protected TerritoryFlag m_Flag;
	private BaseObject.MobTag m_CurrentTeam;
	private BaseObject.MobTag m_CapturedByTeam;

	protected override void Awake ()
	{
		base.Awake ();
		m_Flag = GetComponent<TerritoryFlag> ();
		if(m_Flag != null)
		{
			m_Flag.m_ProgressWasChanged += ProgressWasChanged;
		}
	}

	void ChangeTeam (BaseObject.MobTag team)
	{
		if(m_CurrentTeam != team)
		{
			m_CurrentTeam = team;

			GameManager gm = GameManager.GetGameManager ();
			// Friend or enemy is judged relative to the local player.
			if(gm.IsMyFriend(gm.m_MyPlayer, m_CurrentTeam))
			{
				ChangeProgressBaseColor (FENNOVO.GUIColors.FRIEND);
			}
			else
			{
				ChangeProgressBaseColor (FENNOVO.GUIColors.ENEMY);
			}
		}
	}

	protected virtual void ChangeProgressBaseColor (Color color)
	{

	}

	protected virtual void OnDisable ()
	{
		m_CapturedByTeam = m_CurrentTeam = 0;
	}

	protected virtual void ChangeCapturedBaseColor (Color color)
	{
		// The base version tells the GUI that this map object changed, so overrides call the base
		// method.
		GUIEventManager.OnArenaMapObjectChg (m_Flag);
	}

	void ChangeCapturedByTeam (BaseObject.MobTag team)
	{
		if(m_CapturedByTeam != team)
		{
			m_CapturedByTeam = team;
			ChangeCapturedBaseColor (GetTeamColor ());
		}
	}

	public Color GetTeamColor()
	{
		// A value of 0 means no capturing team, which gives neutral.
		if(m_CapturedByTeam == 0)
		{
			return FENNOVO.GUIColors.NEUTRAL;
		}

		GameManager gm = GameManager.GetGameManager ();
		if (gm.IsMyFriend (gm.m_MyPlayer, m_CapturedByTeam))
		{
			return FENNOVO.GUIColors.FRIEND;
		}
		else
		{
			return FENNOVO.GUIColors.ENEMY;
		}
	}

	public Color GetOpositeTeamColor()
	{
		if(m_CapturedByTeam == 0)
		{
			return FENNOVO.GUIColors.NEUTRAL;
		}

		GameManager gm = GameManager.GetGameManager ();
		// This is the inverse of GetTeamColor: a point held by an enemy returns the friend color.
		if (!gm.IsMyFriend (gm.m_MyPlayer, m_CapturedByTeam))
		{
			return FENNOVO.GUIColors.FRIEND;
		}
		else
		{
			return FENNOVO.GUIColors.ENEMY;
		}
	}

	protected virtual void ProgressWasChanged ()
	{
		// The captured state is updated before the progressing team, so the captured hook fires
		// first.
		ChangeCapturedByTeam (m_Flag.isCaptured() ? m_Flag.m_CurrentTeam : BaseObject.MobTag.None);
		ChangeTeam (m_Flag.m_CurrentTeam);
	}
}
