/*
 * Controls one scroll inside a scrolls chest. SetupScroll must come first because it stores the
 * owning chest, the drop entry and the talent looked up by the drop's id. SetUnwrap starts the
 * unwrap animation only once, tells the chest and plays the opening sound. EndUnwrap marks the
 * unwrap as finished, tells the chest again and attaches a background effect chosen by the
 * talent's rarity. OnEnable clears both flags so a pooled scroll can be reused, and ReleaseEffects
 * returns the effect to the pool.
 */
using FENNOVO;
using UnityEngine;

public class ChestScroll : MonoBehaviour {

	public Animator			m_Animator;
	public AudioClip 		m_OpenSound;
	
	private ScrollsChest 	m_ScrollsChest;
	private bool			m_IsUnWraped;
	private bool			m_IsUnWrapedEnds;
	private GameObject		m_UnwrapBackEffect;
	private TalentBase		m_Talent;
	private DropChests.OneDropInfo 	m_DropInfo;
	private AudioSource		m_Source;

	public void SetupScroll(DropChests.OneDropInfo dropInfo, ScrollsChest scrollsChest) {

		m_ScrollsChest = scrollsChest;
		m_DropInfo 	   = dropInfo;
		m_Talent       = TalentsManager.GetTalentByShortId(dropInfo.m_Id);
	}

	public void SetIdle() {

		m_Animator.SetTrigger(GUIAnimation.c_Bounce);
	}

	public void SetUnwrap() {

		// This guard keeps repeated calls from restarting the animation or notifying the chest a
		// second time.
		if(m_IsUnWraped) return;

		m_Animator.SetTrigger(GUIAnimation.c_Unwrap);
		if(m_ScrollsChest != null) m_ScrollsChest.OnScrollUnwrap(this);
		m_IsUnWraped 	   = true;
		
		m_Source.PlayOneShot(m_OpenSound);
	}

	public void EndUnwrap() {
		
		m_IsUnWrapedEnds = true;
		// Unlike SetUnwrap, this call does not check for null, so SetupScroll must have been given
		// a chest.
		m_ScrollsChest.OnScrollUnwrapEnds();

		m_UnwrapBackEffect = PrefabManager.GetInstantiatedScrollUnwrapBackEffect(m_Talent.m_Rarity);
		// Passing false keeps the local values, and they are then reset so the effect sits centred
		// on the scroll at unit scale.
		m_UnwrapBackEffect.transform.SetParent(transform, false);
		m_UnwrapBackEffect.transform.localPosition = Vector3.zero;
		m_UnwrapBackEffect.transform.localScale    = Vector3.one;
		m_UnwrapBackEffect.transform.localRotation = Quaternion.identity;
	}

	public TalentBase GetTalent() {             
        return m_Talent;
	}

	public int GetCount() {
		return m_DropInfo.m_Count;
	}

	public bool IsUnWraped() {
		return m_IsUnWraped;
	}

	public bool IsUnWrapedEnds() {
		return m_IsUnWrapedEnds;
	}

	//=====================================================================
	void Awake() {
		m_Source = GetComponent<AudioSource>();	
	}

	void OnEnable() {

		m_IsUnWraped     = false;
		m_IsUnWrapedEnds = false;
	}

	public void ReleaseEffects() {
		PrefabsBuffer.LetPrefabGo(m_UnwrapBackEffect);
		m_UnwrapBackEffect = null;
	}
}
