/*
 * Keeps a set of builder visuals in step with the BuildingManager's builder count and hands them
 * out to buildings. InitBuilders attaches one shared instance to the manager, subscribes it to
 * count changes, and syncs the count; each change starts WaitForTarget, which waits for a main
 * house before spawning or removing builders. ApplyBuilderForBuilding polls each frame until a
 * builder aimed at the main house or the player is free, and FreeBuilderFromBuilding sends a
 * builder back to the main house.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildersLogicAnimation : MonoBehaviour {
	BuildingManager m_BManager;
	int m_BuildersCount;
	static BuildersLogicAnimation m_BuildersLogic = null;
	List<BuilderAnimation> m_Builders = new List<BuilderAnimation>();

	Transform GetTarget() 
	{
		if( m_BManager.m_MainHouse != null ) 
		{
			return m_BManager.m_MainHouse.m_Transform;
		}
		return null;
	}

	/// <summary>
	/// True when the target is the main house or the player, which is what counts as an idle
	/// builder here.
	/// </summary>
	bool IsNoTarget(Transform target)
	{
		if( m_BManager.m_MainHouse != null && target ==  m_BManager.m_MainHouse.m_Transform) {
			return true;
		}
		if(m_BManager.m_MyGameManager.m_MyPlayer != null && target == m_BManager.m_MyGameManager.m_MyPlayer.m_Transform ) {
			return true;
		}
		return false;
	}

	IEnumerator WaitForTarget(int newAmount) 
	{
		int delta = newAmount - m_BuildersCount;
		// The count is updated before waiting, so a later change computes its delta against this
		// new value.
		m_BuildersCount = newAmount;
		Transform target = null; 
		while(target == null)
		{
			target = GetTarget();
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		if(delta > 0) {
			for(int i = 0; i < delta; i++) {
				GameObject newGO = PrefabManager.GetClientOnlyPrefab( PrefabPlayerClient.Builder );
				Transform trm = newGO.transform;
				trm.localPosition = target.position + target.up * 20f;
				trm.localRotation =target.localRotation;
				BuilderAnimation builder = newGO.GetComponent<BuilderAnimation>();
				m_Builders.Add( builder );
				builder.m_Target = target;
				trm.parent = this.transform;
			}
		}else if( delta < 0 ) {
			// Walks back over the last -delta entries; example: 5 builders and delta -2 check
			// indices 4 and 3.
			for(int i = m_Builders.Count - 1, end = i + delta; i > end; i--) {
				// Only idle builders are removed, so busy ones can keep the list above
				// the count.
				if( m_Builders[i].m_Target == null || IsNoTarget( m_Builders[i].m_Target ) ){
					Destroy( m_Builders[i].gameObject );
					m_Builders.RemoveAt(i);
				}
			}
		}
	}

	void BuildersAmountWasChanged(int newAmount) 
	{
		if( m_BuildersCount != newAmount ) {
			StartCoroutine( WaitForTarget( newAmount ) );
		}
	}

	IEnumerator ApplyBuilder(BuildingBase building)
	{
		bool applied = false;
		while(!applied) {
			for(int i = 0; i < m_BuildersLogic.m_Builders.Count; i++) 
			{
				if( m_BuildersLogic.IsNoTarget( m_BuildersLogic.m_Builders[i].m_Target ) ) 
				{
					m_BuildersLogic.m_Builders[i].ApplyBuilderForBuilding(building);
					applied = true;
					break;
				}
			}
			if(!applied)
			{
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			}
		}
	}

	public static void ApplyBuilderForBuilding( BuildingBase building )
	{
		if( m_BuildersLogic == null ) {
			InitBuilders(building.m_MyGameManager.m_BuildingManager);
		}
		m_BuildersLogic.StartCoroutine(m_BuildersLogic.ApplyBuilder( building ));
	}

	public static void FreeBuilderFromBuilding( BuildingBase building )
	{
		// Needs InitBuilders to have run; only the first builder on this building is freed.
		for(int i = 0; i < m_BuildersLogic.m_Builders.Count; i++) 
		{
			if( m_BuildersLogic.m_Builders[i].m_Target == building.m_Transform )
			{
				m_BuildersLogic.m_Builders[i].FreeBuilder();
				m_BuildersLogic.m_Builders[i].m_Target = m_BuildersLogic.GetTarget();
				break;
			}
		}
	}

	public static void InitBuilders( BuildingManager manager )
	{
		BuildersLogicAnimation bl = manager.GetComponent<BuildersLogicAnimation>();
		// The listener is added only when the component is created, so repeated calls don't
		// subscribe twice.
		if( bl == null ) {
			bl = manager.gameObject.AddComponent<BuildersLogicAnimation>();
			manager.AddListenersForBuildersCount( bl.BuildersAmountWasChanged );
		}
		m_BuildersLogic = bl;
		bl.m_BManager = manager;
		bl.BuildersAmountWasChanged( manager.m_BuildersCount );
	}

}
