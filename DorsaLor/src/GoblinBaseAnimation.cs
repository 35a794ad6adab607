/*
 * Animates a capture-point building. An Animator plays a progress animation, a flag material shows
 * the capturing team's color, and stones switch from their "off" objects to their "on" objects as
 * capture progress grows. It inherits team tracking from NewTerritoryPointAnimation and overrides
 * its color hooks. Awake splits the building's material into a flag material and a cloned stone
 * material so the two can be colored separately. OnEnable resets stones and colors, and Update
 * freezes the Animator while the game or the mobs are paused.
 */
using System.Collections;
using UnityEngine;

public class GoblinBaseAnimation : NewTerritoryPointAnimation
{
	protected static int Animation_Progress = Animator.StringToHash ("Progress");
	protected static int Animation_ProgressSpeed = Animator.StringToHash ("ProgressSpeed");
	/// <summary>
	/// The base duration of the preparation animation. SetMobPreparationAnimationSpeed divides it
	/// by the requested duration, so 25 s gives a speed of 0.5.
	/// </summary>
	private const float DefaultAnimationTime = 12.5f;

	/// <summary>
	/// GameObject to animate (main structure)
	/// </summary>
	public GameObject m_MainBuilding;
	/// <summary>
	/// Renderer of the included flag (animated)
	/// </summary>
	public Renderer m_AnimatedFlag;
	/// <summary>
	/// Stone objects (enabled)
	/// </summary>
	public GameObject[] m_StonesOn;
	/// <summary>
	/// Stone objects (disabled)
	/// </summary>
	public GameObject[] m_StonesOff;
	private Material m_FlagMaterial;
	private Material m_PointsMaterial;
	private Animator m_Animator;
	private int m_Progress;
	private bool m_Paused;

	public void SetMobPreparationAnimationSpeed (float duration)
	{
		m_Animator.SetFloat (Animation_ProgressSpeed, DefaultAnimationTime / duration);
	}

	/// <summary>
	/// Clearing the bool for one frame before setting it again lets the Animator see a change and
	/// replay the progress state.
	/// </summary>
	private IEnumerator SwitchTriggers ()
	{
		m_Animator.SetBool (Animation_Progress, false);

		yield return PrefabManager.Coroutine_WaitForEndOfFrame;

		m_Animator.SetBool (Animation_Progress, true);
	}

	/// <summary>
	/// Stops the animation (so the colors won't change).
	/// </summary>
	public void StopAnimation()
	{
		m_Animator.SetBool (Animation_Progress, false);
	}

	/// <summary>
	/// Starts the animation (so the colors will change).
	/// </summary>
	public void StartAnimation()
	{
		m_Animator.SetBool (Animation_Progress, true);
	}

	/// <summary>
	/// Plays the mob preparation animation (mobs are spawning).
	/// </summary>
	public void PlayMobPreparationAnimation()
	{
		StartCoroutine (SwitchTriggers ());
	}

	private void OnEnable()
	{
		StopAnimation ();
		SetDefaultStones ();
	}

	private void Update()
	{
		bool pause = GameManager.GetGameManager ().m_Paused || GameManager.GetGameManager ().m_PausedMobs;
		// The Animator is only toggled when the pause state changes, not every frame.
		if(m_Paused != pause)
		{
			m_Paused = pause;
			m_Animator.enabled = !m_Paused;
		}
	}

	private void SetDefaultStones ()
	{
		// The same index is used for both arrays, so m_StonesOff must be at least as long as
		// m_StonesOn.
		for(int i = 0; i < m_StonesOn.Length; ++i)
		{
			m_StonesOn [i].SetActive (false);
			m_StonesOff [i].SetActive (true);
		}

		m_FlagMaterial.SetColor (PrefabManager.GlowColor, FENNOVO.GUIColors.NEUTRAL);
		m_PointsMaterial.SetColor (PrefabManager.GlowColor, FENNOVO.GUIColors.NEUTRAL);
	}

	protected override void Awake ()
	{
		base.Awake ();
		Renderer renderer = m_MainBuilding.GetComponent<Renderer> ();
		m_Animator = m_MainBuilding.GetComponent<Animator> ();
		// renderer.material returns this renderer's own instance, which is shared with the
		// animated flag.
		m_FlagMaterial = renderer.material;
		// A copy is made so the stones can show progress color apart from the captured color on
		// the flag.
		m_PointsMaterial = new Material(m_FlagMaterial);

		for(int i = 0; i < m_StonesOn.Length; ++i)
		{
			m_StonesOn [i].GetComponent<Renderer> ().sharedMaterial = m_PointsMaterial;
			m_StonesOn [i].SetActive (false);
		}
		for(int i = 0; i < m_StonesOff.Length; ++i)
		{
			m_StonesOff [i].GetComponent<Renderer> ().sharedMaterial = m_PointsMaterial;
			m_StonesOff [i].SetActive (true);
		}

		// The flag renderer shares the building's material, so both change together in
		// ChangeCapturedBaseColor.
		m_AnimatedFlag.sharedMaterial = m_FlagMaterial;

		m_FlagMaterial.SetColor (PrefabManager.GlowColor, FENNOVO.GUIColors.NEUTRAL);
		m_PointsMaterial.SetColor (PrefabManager.GlowColor, FENNOVO.GUIColors.NEUTRAL);
	}

	protected override void ChangeProgressBaseColor (Color color)
	{
		// Progress color goes only to the stones, which all share m_PointsMaterial.
		m_PointsMaterial.SetColor (PrefabManager.GlowColor, color);
	}

	protected override void ChangeCapturedBaseColor (Color color)
	{
		base.ChangeCapturedBaseColor (color);
		m_FlagMaterial.SetColor (PrefabManager.GlowColor, color);
	}

	protected override void ProgressWasChanged ()
	{
		base.ProgressWasChanged ();
		// The capture fraction is scaled by the number of stones. The 1.01 factor lifts exact
		// boundaries past float error. With progress 50 of 100 and 4 stones, 2.02 becomes 2
		// stones, and Min caps the result at the array length.
		int newVal = Mathf.Min (m_StonesOn.Length, (int)(m_Flag.m_Progress / m_Flag.c_MaxCapturedValue * m_StonesOn.Length * 1.01f));
		if(m_Progress != newVal)
		{
			// Only the stones between the old count and the new count are toggled.
			if(m_Progress < newVal)
			{
				for(int i = m_Progress; i < newVal; ++i)
				{
					m_StonesOn [i].SetActive (true);
					m_StonesOff [i].SetActive (false);
				}
			}
			else
			{
				for(int i = newVal; i < m_Progress; ++i)
				{
					m_StonesOn [i].SetActive (false);
					m_StonesOff [i].SetActive (true);
				}
			}
			m_Progress = newVal;
		}
	}

}
