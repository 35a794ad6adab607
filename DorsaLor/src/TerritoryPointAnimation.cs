/*
 * Recolors three groups of glow objects as a TerritoryFlag's capture progress changes. Pre-capture
 * objects fill up to the neutral threshold, post-capture objects fill from there to the maximum,
 * and the main group lights while the flag counts as captured. Progress is recomputed on every
 * flag event and once after the map loads. Stored counts make sure only objects whose state
 * changed get recolored. The groups are saved as arrays of transform instance IDs under "pre",
 * "post" and "main" and are resolved through the loader on load.
 */
using UnityEngine;

/// <summary>
/// Territory point animation. Needs <see cref="ChangingGlowColorAnimation"/>.<b>Deprecated!</b> Need to use <see cref="NewTerritoryPointAnimation"/> instead.
/// </summary>
public class TerritoryPointAnimation : AdditionalVisualAnimation
{
	/// <summary>
	/// Before capture (from minimum capture progress).
	/// </summary>
	public ChangingGlowColorAnimation[] m_PreCapture;
	/// <summary>
	/// After capture (from maximum capture progress).
	/// </summary>
	public ChangingGlowColorAnimation[] m_PostCapture;
	/// <summary>
	/// Main capture animation (center).
	/// </summary>
	public ChangingGlowColorAnimation[] m_MainCapture;
	private TerritoryFlag m_Flag;
	private int m_PreCount;
	private int m_PostCount;
	private bool m_IsCenterActive;

	protected override void Start ()
	{
		base.Start ();
		m_Flag = GetComponent<TerritoryFlag> ();
		if(m_Flag != null)
		{
			m_Flag.m_ProgressWasChanged += ProgressWasChanged;
		}
	}

	protected override void MapInfoWasLoaded ()
	{
		base.MapInfoWasLoaded ();
		ProgressWasChanged ();
	}

	private void ProgressWasChanged ()
	{
		int newPre, newPost = 0;
		bool newCenter = m_Flag.isCaptured ();

		// At or above the neutral threshold, all pre-capture objects are lit and the post group is
		// filled.
		if(m_Flag.m_Progress >= m_Flag.c_MaxNeutralValue)
		{
			newPre = m_PreCapture.Length;
			if(m_PostCapture != null && m_PostCapture.Length > 0)
			{
				// The span from neutral to maximum is split into one slot per post object. With
				// neutral 50, maximum 100 and 5 objects, each slot is 10, so progress 75 gives
				// 25/10*1.01 = 2.5, which becomes 2.
				newPost = Mathf.Min (m_PostCapture.Length, (int)(( (m_Flag.m_Progress - m_Flag.c_MaxNeutralValue) / ((float)(m_Flag.c_MaxCapturedValue - m_Flag.c_MaxNeutralValue) / (float)m_PostCapture.Length) * 1.01f)) );
			}
		}
		else
		{
			newPost = 0;
			// The neutral span is split into Length+1 slots. With neutral 50 and 4 objects each
			// slot is 10, so progress 40 gives 4.04, which becomes 4, and all objects are lit
			// before the threshold. The 1.01 factor guards exact multiples against float error.
			newPre = Mathf.Min ( m_PreCapture.Length, (int)(m_Flag.m_Progress / ((float)m_Flag.c_MaxNeutralValue / (float)(m_PreCapture.Length + 1)) * 1.01f) );
		}

		if(newPre != m_PreCount)
		{
			// Newly lit objects take the current team color. Objects that were already lit keep
			// the color they had.
			if(newPre > m_PreCount)
			{
				for(int i = m_PreCount; i < newPre; ++i)
				{
					m_PreCapture [i].ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_Flag.m_CurrentTeam));
				}
			}
			else
			{
				for(int i = newPre; i < m_PreCount; ++i)
				{
					m_PreCapture [i].ChangeColor (PrefabManager.NeutralColor);
				}
			}

			m_PreCount = newPre;
		}

		if(newPost != m_PostCount)
		{
			if(newPost > m_PostCount)
			{
				for(int i = m_PostCount; i < newPost; ++i)
				{
					m_PostCapture [i].ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_Flag.m_CurrentTeam));
				}
			}
			else
			{
				for(int i = newPost; i < m_PostCount; ++i)
				{
					m_PostCapture [i].ChangeColor (PrefabManager.NeutralColor);
				}
			}

			m_PostCount = newPost;
		}

		// The main group changes only when the captured state flips.
		if(newCenter != m_IsCenterActive)
		{
			m_IsCenterActive = newCenter;

			if(m_IsCenterActive)
			{
				for(int i = 0; i < m_MainCapture.Length; ++i)
				{
					m_MainCapture [i].ChangeColor (ChangingGlowColorAnimation.GetColorFromTeam (m_Flag.m_CurrentTeam));
				}
			}
			else
			{
				for(int i = 0; i < m_MainCapture.Length; ++i)
				{
					m_MainCapture [i].ChangeColor (PrefabManager.NeutralColor);
				}
			}
		}
	}

	public override SimpleJSONExt.JSONClass SaveForSceneLoader ()
	{
		var json = base.SaveForSceneLoader ();
		if(m_PreCapture != null && m_PreCapture.Length > 0)
		{
			SimpleJSONExt.JSONArray j = new SimpleJSONExt.JSONArray ();
			for(int i = 0; i < m_PreCapture.Length; ++i)
			{
				// Each object's transform instance ID is recorded, and LoadFromSceneLoader maps
				// these back through loader.GetGameObjectById.
				j [i].AsInt = m_PreCapture [i].transform.GetInstanceID ();
			}
			json ["pre"] = j;
		}

		if(m_PostCapture != null && m_PostCapture.Length > 0)
		{
			SimpleJSONExt.JSONArray j = new SimpleJSONExt.JSONArray ();
			for(int i = 0; i < m_PostCapture.Length; ++i)
			{
				j [i].AsInt = m_PostCapture [i].transform.GetInstanceID ();
			}
			json ["post"] = j;
		}

		if(m_MainCapture != null && m_MainCapture.Length > 0)
		{
			SimpleJSONExt.JSONArray j = new SimpleJSONExt.JSONArray ();
			for(int i = 0; i < m_MainCapture.Length; ++i)
			{
				j [i].AsInt = m_MainCapture [i].transform.GetInstanceID ();
			}
			json ["main"] = j;
		}

		return json;
	}

	public override void LoadFromSceneLoader (SimpleJSONExt.JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader (json, loader);

		if(json.ContainsKey("pre"))
		{
			var j = json ["pre"].AsArray;
			// A key that is present replaces the whole array. An absent key leaves the existing
			// array untouched.
			m_PreCapture = new ChangingGlowColorAnimation[j.Count];
			for(int i = 0; i < j.Count; ++i)
			{
				GameObject o = loader.GetGameObjectById (j [i].AsInt);
				// An ID the loader cannot resolve leaves a null entry in the array.
				if(o != null)
				{
					m_PreCapture [i] = o.GetComponent<ChangingGlowColorAnimation> ();
				}
			}
		}

		if(json.ContainsKey("post"))
		{
			var j = json ["post"].AsArray;
			m_PostCapture = new ChangingGlowColorAnimation[j.Count];
			for(int i = 0; i < j.Count; ++i)
			{
				GameObject o = loader.GetGameObjectById (j [i].AsInt);
				if(o != null)
				{
					m_PostCapture [i] = o.GetComponent<ChangingGlowColorAnimation> ();
				}
			}
		}

		if(json.ContainsKey("main"))
		{
			var j = json ["main"].AsArray;
			m_MainCapture = new ChangingGlowColorAnimation[j.Count];
			for(int i = 0; i < j.Count; ++i)
			{
				GameObject o = loader.GetGameObjectById (j [i].AsInt);
				if(o != null)
				{
					m_MainCapture [i] = o.GetComponent<ChangingGlowColorAnimation> ();
				}
			}
		}
	}

}
