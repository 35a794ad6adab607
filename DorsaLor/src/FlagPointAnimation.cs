/*
 * Shows a crystal in team colors once the team's score reaches m_Number in capture-the-flag. The
 * crystal is hidden at Start. The score is checked after the map loads and after each capture of a
 * flag that is not this team's. Once Activate runs, m_Active is never cleared here, so the point
 * stays lit. Number and team go through scene-loader JSON.
 */
using UnityEngine;
using DorsaLor.Info;

/// <summary>
/// Flag scores animations (CTF mode).
/// </summary>
public class FlagPointAnimation : AdditionalVisualAnimation
{
	public byte m_Number = 1;
	public BaseObject.MobTag m_TeamTag = BaseObject.MobTag.Team1;
	private Transform m_Crystal;
	private bool m_Active;

	protected override void Start ()
	{
		base.Start ();
		EventManager.m_PlayerCapturedTheFlag += FlagWasCaptured;
		m_Crystal = transform.Find("Crystal");
		if(m_Crystal != null)
		{
			m_Crystal.gameObject.SetActive (false);
		}
	}

	private void FlagWasCaptured (DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
	{
		// Only captures of a flag whose tag differs from m_TeamTag trigger a recheck.
		if(m_TeamTag != flag.m_FlagTag)
		{
			UpdatePoint ();
		}
	}

	protected override void MapInfoWasLoaded ()
	{
		base.MapInfoWasLoaded ();
		UpdatePoint ();
	}

	private void UpdatePoint ()
	{
		if(m_Active)
		{
			return;
		}
		// Team1 maps to index 0, and adding 0.5 rounds the score, so 2.6 becomes 3.
		int score = (int)(GameManager.GetGameManager ().m_ArenaManager.m_TeamsInfo[(int)m_TeamTag - 1].m_Scores + 0.5f);
		if(score >= m_Number)
		{
			Activate ();
		}
	}

	private void Activate ()
	{
		m_Active = true;
		if(m_Crystal != null)
		{
			m_Crystal.gameObject.SetActive (true);
			ChangingGlowColorAnimation cg = GetComponent<ChangingGlowColorAnimation> ();
			cg.ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_TeamTag));
			// The crystal mesh gets the enemy team's color, while the glow gets this team's color.
			m_Crystal.GetComponentInChildren<MeshRenderer> ().material.SetColor("_Color", ChangingGlowColorAnimation.GetColorFromEnemyTeam(m_TeamTag));
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		EventManager.m_PlayerCapturedTheFlag -= FlagWasCaptured;
	}

	public override void LoadFromSceneLoader (SimpleJSONExt.JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader (json, loader);
		m_Number = (byte)json ["number"].AsInt;
		m_TeamTag = (BaseObject.MobTag)json ["team"].AsInt;
	}

	public override SimpleJSONExt.JSONClass SaveForSceneLoader ()
	{
		var json = base.SaveForSceneLoader ();
		json ["number"].AsInt = m_Number;
		json ["team"].AsInt = (int)m_TeamTag;
		return json;
	}

}
