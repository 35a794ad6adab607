using UnityEngine;
using System.Collections;

// Спавнщик определенных префабов, в нужное время привязывает эти префабы к определённым Transform и выводит их на экран по pooling'у 
public class EffectSpawner : VisualAnimation {
	public PrefabGroup m_Group = PrefabGroup.buildings;
	public string	m_EffectName;
	
	private bool	m_Initialized;
	private bool	m_Spawned;
	
	/// <summary>
	/// The flag is set before the game manager check, so a spawn that stops there is not tried
	/// again until the object is disabled and enabled.
	/// </summary>
	public void	Spawn()
	{
		// To prevent the CPU load and the spawning of repeated effects (in rare complicating cases)
		if (m_Spawned)
			return;
		m_Spawned	= true;
		
		if (m_Transform == null)
			m_Transform = transform;
		
		
		GameManager game_manager	= GameManager.GetGameManager();
		if (game_manager == null)
			return;
			
		GameObject go	= PrefabManager.GetInstantiatedPrefab(PrefabManager.GetSkinFromGroup(m_Group), m_EffectName, game_manager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings));
		if (go != null)
		{
			Transform t	= go.transform;
			
			// The world pose is copied first; assigning the parent afterwards keeps it, so the
			// effect sits on the anchor.
			t.position	= m_Transform.position;
			t.rotation	= m_Transform.rotation;
			t.parent = m_Transform;
		}
		else
		{
			Debug.LogError("EffectSpawner is NUll " + m_EffectName);
		}
	}
	
	private void OnDisable()
	{
		// Reset so the next enable spawns a fresh effect.
		m_Spawned	= false;
	}
	
	private IEnumerator	WaitBeforeLoading()
	{
		yield return PrefabManager.Coroutine_WaitForSeconds;
		yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		Spawn();
	}
	
	private void	OnEnable()
	{
		// The first enable comes before Start, which spawns directly; later enables spawn after a
		// wait and the end of that frame.
		if (!m_Initialized)
			return;
		StartCoroutine(WaitBeforeLoading());
	}
	
	protected override void Start()
	{
		base.Start();
		m_Initialized	= true;
		Spawn();
	}
}
