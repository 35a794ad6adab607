/*
 * Stages the end-of-match scene outside battle royale. PrepareOverScene clears mobs, requests the
 * camera prefab, and uses the static m_Instance set in Awake to place hero models around a victory
 * transform. OnEnable has already turned off the local player's input and sized the slot array.
 * Own-team heroes fill slots from 0 and enemies fill slots from 3, and each frame Update pins them
 * to m_CharactersPositions and turns facing pairs toward each other. The tracked camera rides an
 * animated rig and is detached again when this component is disabled.
 */
using FENNOVO;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameOverCamera : MonoBehaviour
{
	public Vector3 m_CameraAway;

	public Vector3 m_CameraLookAt;

	public Vector3[] m_CharactersPositions;

	private Transform[] m_Chars;

	private Transform m_Parent;

	public static GameOverCamera m_Instance;

	private Animator m_CamAnimator;

	private void Awake()
	{
		m_Instance = this;
	}

	private void OnEnable()
	{
		GamePlayer myPlayer = GameManager.GetGameManager().m_MyPlayer;
		if (myPlayer != null)
		{
			myPlayer.SetInputActive(false, false, false);
		}
		if (m_Chars == null)
		{
			// The array is allocated once and sized to match m_CharactersPositions, so slot i is
			// drawn at m_CharactersPositions[i]; Clear returns its models to the pool.
			m_Chars = new Transform[m_CharactersPositions.Length];
		}
	}

	public void Clear()
	{
		for (int i = 0; i < m_Chars.Length; i++)
		{
			if (m_Chars[i] != null)
			{
				PrefabsBuffer.LetPrefabGo(m_Chars[i].gameObject);
				m_Chars[i] = null;
			}
		}
	}

	public static void PrepareOverScene(ArenaResult arenaResult)
	{
		// Battle royale matches skip the whole scene.
		if (!GUIManager.m_MyGameManager.m_ArenaManager.IsBattleRoyale())
		{
			GUIManager.m_MyGameManager.RemoveAllMobs();
			PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.GameOverCamera);
			m_Instance.InstantiateCharacters(arenaResult);
			GUIManager.m_MyGameManager.m_BuildingManager.HideEnvironenmentForTheCameraView();
		}
	}

	public static void StopOverScene()
	{
		if (CameraTracker.m_CameraTrm != null)
		{
			CameraTracker.m_CameraTrm.parent = null;
			// Unparenting the camera and marking it DontDestroyOnLoad keeps it alive after the rig
			// it was attached to is gone.
			UnityEngine.Object.DontDestroyOnLoad(CameraTracker.m_CameraTrm.gameObject);
		}
	}

	private void InstantiateCharacters(ArenaResult arenaResult)
	{
		List<PlayersInfo> connectedPlayers = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
		int ownCount = 0;
		int enemyCount = 0;
		GamePlayer myPlayer = GUIManager.m_MyGameManager.m_MyPlayer;
		// Without a local player there is no team to sort by, so nothing is staged.
		if (myPlayer == null)
		{
			return;
		}
		BaseObject.MobTag mobTag = myPlayer.mobTag;
		for (int i = 0; i < connectedPlayers.Count; i++)
		{
			int slot;
			// Teammates take slots 0, 1 and 2 in list order, and enemies start at 3, so the second
			// enemy lands in slot 4.
			if (connectedPlayers[i].avatar.mobTag == mobTag)
			{
				slot = ownCount++;
			}
			else
			{
				int firstEnemySlot = 3;
				int enemyIndex = enemyCount;
				enemyCount = enemyIndex + 1;
				slot = firstEnemySlot + enemyIndex;
			}
			int index = slot;
			GamePlayer avatar = connectedPlayers[i].avatar;
			m_Chars[index] = PrefabManager.GetInstantiatedCharacter(avatar.m_HeroType, avatar.GetPlayerInfo().GetCurrentCharacter().GetPublicInfo().ActiveSkin).transform;
		}
		GameObject original = null;
		BaseObject.MobTag victoryTag = myPlayer.mobTag;
		// The left team is the first half of the slots, which holds our own team; on a loss, the
		// victory transform belongs to the enemy's side and their half plays the win animation.
		switch (arenaResult)
		{
		case ArenaResult.Lost:
			victoryTag = ArenaManager.GetEnemyTag(myPlayer.mobTag);
			ApplyLeftTeamAnimations(win: false);
			ApplyRightTeamAnimations(win: true);
			original = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.DefeatCamAnim);
			break;
		case ArenaResult.Won:
		case ArenaResult.FlawlessVictory:
			ApplyLeftTeamAnimations(win: true);
			ApplyRightTeamAnimations(win: false);
			original = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.WinCamAnim);
			break;
		case ArenaResult.Draw:
			ApplyLeftTeamAnimations(win: true);
			ApplyRightTeamAnimations(win: true);
			original = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.WinCamAnim);
			break;
		}
		m_Parent = (GameManager.GetGameManager().m_BuildingManager as BuildingManagerArena).GetVictoryTransform(victoryTag);
		// The rig's LinkToChild names the child transform that carries the camera; with an
		// identity local pose, the rig's Animator alone moves the view.
		LinkToChild component = original.GetComponent<LinkToChild>();
		Transform transform = original.transform;
		transform.parent = m_Parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		CameraTracker.m_CameraTrm.parent = component.m_Child;
		CameraTracker.m_CameraTrm.localPosition = Vector3.zero;
		CameraTracker.m_CameraTrm.localRotation = Quaternion.identity;
		CameraTracker.m_CameraTrm.localScale = Vector3.one;
		m_CamAnimator = original.GetComponent<Animator>();
		StartCameraAnimation();
		// Characters are parented under the victory transform, so the positions Update assigns are
		// offsets from it.
		for (int j = 0; j < m_Chars.Length; j++)
		{
			if (m_Chars[j] != null)
			{
				m_Chars[j].parent = m_Parent;
				m_Chars[j].localScale = Vector3.one;
			}
		}
	}

	private void StartCameraAnimation()
	{
		m_CamAnimator.SetTrigger(MobAnimation.Animation_Start);
	}

	private void ApplyLeftTeamAnimations(bool win)
	{
		if (win)
		{
			for (int i = 0; i < m_Chars.Length / 2; i++)
			{
				if (m_Chars[i] != null)
				{
					m_Chars[i].GetComponentInChildren<GUICharacterAnimation>().PlayWinAnimation();
				}
			}
			return;
		}
		for (int j = 0; j < m_Chars.Length / 2; j++)
		{
			if (m_Chars[j] != null)
			{
				m_Chars[j].GetComponentInChildren<GUICharacterAnimation>().PlayDefeatAnimation();
			}
		}
	}

	private void ApplyRightTeamAnimations(bool win)
	{
		if (win)
		{
			for (int i = m_Chars.Length / 2; i < m_Chars.Length; i++)
			{
				if (m_Chars[i] != null)
				{
					m_Chars[i].GetComponentInChildren<GUICharacterAnimation>().PlayWinAnimation();
				}
			}
			return;
		}
		for (int j = m_Chars.Length / 2; j < m_Chars.Length; j++)
		{
			if (m_Chars[j] != null)
			{
				m_Chars[j].GetComponentInChildren<GUICharacterAnimation>().PlayDefeatAnimation();
			}
		}
	}

	private void LookAtEachOther(int ownSlot, int enemySlot)
	{
		if (m_Chars[ownSlot] != null && m_Chars[enemySlot] != null)
		{
			m_Chars[ownSlot].LookAt(m_Chars[enemySlot]);
			m_Chars[enemySlot].LookAt(m_Chars[ownSlot]);
		}
	}

	private void OnDisable()
	{
		StopOverScene();
	}

	private void Update()
	{
		for (int i = 0; i < m_Chars.Length; i++)
		{
			if (m_Chars[i] != null)
			{
				m_Chars[i].localPosition = m_CharactersPositions[i];
			}
		}
		// Each own slot faces the enemy slot three places later; this runs every frame, after the
		// positions are reset.
		LookAtEachOther(0, 3);
		LookAtEachOther(1, 4);
		LookAtEachOther(2, 5);
	}
}
