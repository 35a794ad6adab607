using System;
using System.Collections;
using System.Collections.Generic;
using FENNOVO;
using UnityEngine;

/// <summary>
/// A chest opened on screen: it opens, throws out its treasures (crystals, unicoins), then its
/// talent scrolls fly out. The window listening tells the player to unwrap them; after the last
/// one is unwrapped the skin drop, if any, is shown.
/// </summary>
public class ScrollsChest : MonoBehaviour
{
	public Animator m_Animator;
	public float m_OpenTime = 1f;
	public float m_DistanceFromCamera = 10f;

	public Action<List<ChestScroll>> OnScrollsReadyAction;
	public Action<ChestScroll> OnScrollUnwrapAction;
	public Action OnAllScrollUnwraptAction;
	public Action<bool> OnShowHeroSkinAction;
	public Action<DropChests.OneDropInfo> OnDropTreasureAction;

	private DropChests.DropInfo m_Drop;
	private readonly List<ChestScroll> m_Scrolls = new List<ChestScroll>();
	private ScrollsFlyOut m_FlyOut;

	/// <summary>
	/// The chest of the drop at a viewport position (0..1 on both axes) and scale; with open it
	/// starts opening at once.
	/// </summary>
	public static ScrollsChest CreateScrollChest(DropChests.DropInfo drop, Vector2 viewportPosition, float scale, bool open)
	{
		GameObject go = PrefabManager.GetInstantiatedChest(drop.m_ChestType);
		if (go == null)
			return null;
		ScrollsChest chest = go.GetComponent<ScrollsChest>();
		if (chest == null)
			chest = go.AddComponent<ScrollsChest>();

		chest.m_Drop = drop;
		if (CameraTracker.m_Camera != null)
			go.transform.position = CameraTracker.m_Camera.ViewportToWorldPoint(new Vector3(viewportPosition.x, viewportPosition.y, chest.m_DistanceFromCamera));
		go.transform.localScale = Vector3.one * scale;
		go.SetActive(true);
		if (open)
			chest.StartCoroutine(chest.Open());
		return chest;
	}

	private IEnumerator Open()
	{
		if (m_Animator != null)
			m_Animator.SetTrigger(GUIAnimation.c_Open);
		yield return new WaitForSeconds(m_OpenTime);

		for (int i = 0; i < m_Drop.m_Drops.Length; i++)
		{
			DropChests.OneDropInfo drop = m_Drop.m_Drops[i];
			switch (drop.m_Type)
			{
				case DropChests.DropType.Crystals:
				case DropChests.DropType.Unicoins:
					if (OnDropTreasureAction != null)
						OnDropTreasureAction(drop);
					break;
				case DropChests.DropType.Talent:
					ChestScroll scroll = PrefabManager.GetInstantiatedScroll(drop);
					if (scroll != null)
					{
						scroll.SetupScroll(drop, this);
						scroll.gameObject.SetActive(false);
						m_Scrolls.Add(scroll);
					}
					break;
			}
		}

		if (m_Scrolls.Count > 0)
			m_FlyOut = ScrollsFlyOut.CreateScrollsFlyOut(m_Scrolls, this);
		if (m_FlyOut != null)
			m_FlyOut.Appear();
		else
			OnScrollsReady(m_Scrolls);
	}

	public void OnScrollsReady(List<ChestScroll> scrolls)
	{
		if (OnScrollsReadyAction != null)
			OnScrollsReadyAction(scrolls);
	}

	public void OnScrollUnwrap(ChestScroll scroll)
	{
		if (OnScrollUnwrapAction != null)
			OnScrollUnwrapAction(scroll);
	}

	/// <summary>
	/// Called by each scroll when its unwrapping ends; the last one tells that all are open.
	/// </summary>
	public void OnScrollUnwrapEnds()
	{
		if (m_Scrolls.TrueForAll(s => s.IsUnWrapedEnds()) && OnAllScrollUnwraptAction != null)
			OnAllScrollUnwraptAction();
	}

	public bool HasSkinDrop()
	{
		return m_Drop != null && Array.Exists(m_Drop.m_Drops, d => d.m_Type == DropChests.DropType.Skin);
	}

	public void ShowSkin()
	{
		if (OnShowHeroSkinAction != null)
			OnShowHeroSkinAction(HasSkinDrop());
	}

	public void SetAnimationSpeed(float speed)
	{
		if (m_Animator != null)
			m_Animator.speed = speed;
		if (m_FlyOut != null)
			m_FlyOut.SetAnimationSpeed(speed);
	}

	/// <summary>
	/// Gives the scrolls, the fly-out and the chest back to the buffer and forgets the listeners.
	/// </summary>
	public void ReleaseChest()
	{
		StopAllCoroutines();
		for (int i = 0; i < m_Scrolls.Count; i++)
			PrefabsBuffer.LetPrefabGo(m_Scrolls[i].gameObject);
		m_Scrolls.Clear();
		if (m_FlyOut != null)
			PrefabsBuffer.LetPrefabGo(m_FlyOut.gameObject);
		m_FlyOut = null;
		OnScrollsReadyAction = null;
		OnScrollUnwrapAction = null;
		OnAllScrollUnwraptAction = null;
		OnShowHeroSkinAction = null;
		OnDropTreasureAction = null;
		PrefabsBuffer.LetPrefabGo(gameObject);
	}
}
