/*
 * Spawns ripple prefabs for colliders inside this trigger. OnTriggerEnter registers each collider
 * once and makes a ripple straight away. OnTriggerStay makes another ripple when Period has run
 * out or the collider has moved far enough, and OnTriggerExit removes the collider's entry. Each
 * ripple is placed on the water surface through the physics manager and parented here.
 */
using UnityEngine;
using System.Collections.Generic;
public class WaterRipples : MonoBehaviour {
	public PhysicsManager m_PhysManager;
	
	private const float Period = 0.3f;
	private const float MinDist = 0.05f;
	private const float MaxDist = 0.1f;
	
	private const float RipplesHeight = 0.05f;
	
	private class RippleInfo{
		public float m_NextRippleTime;
		public Vector3 m_LastPosition;
	}
	
	private Dictionary<Collider, RippleInfo> m_Colliders = new Dictionary<Collider, RippleInfo>();
	void OnTriggerExit(Collider collision) {
		if (m_Colliders.ContainsKey(collision)){
			m_Colliders.Remove(collision);
		}
	}
	
	void OnTriggerStay (Collider collision) {
		if (m_Colliders.ContainsKey(collision)){
			RippleInfo info = m_Colliders[collision];
			if (info != null){
				// This is a squared distance, so the MinDist test means a move of about 0.22
				// units. A move of 0.3 gives 0.09, which also becomes the ripple alpha after
				// clamping to 0.05..0.1.
				float dist = (info.m_LastPosition - collision.bounds.center).sqrMagnitude;
				// Counts down by one physics step on each call.
				info.m_NextRippleTime -= Time.fixedDeltaTime;
				if (info.m_NextRippleTime <= 0 || dist >= MinDist) {
					info.m_LastPosition = collision.bounds.center;
					info.m_NextRippleTime = Period;
					CreateRipples(collision, Mathf.Clamp(dist, MinDist, MaxDist));
				}
			}
		}
	}
	
	void CreateRipples(Collider collider, float alpha){
		if (!m_PhysManager.m_MyGameManager.IsPointVisible(collider.gameObject.transform.localPosition))
			return;
		
		float diametr;
		// A capsule uses its radius; any other collider uses the mean of its bounds size, so a 1 x
		// 2 x 3 box gives 2. Every size is capped at 3.
		if (collider as CapsuleCollider != null){
			CapsuleCollider capsule = collider as CapsuleCollider;
			diametr = capsule.radius;
		} else
			diametr = (collider.bounds.size.x + collider.bounds.size.y + collider.bounds.size.z) / 3.0f;
		
		diametr = Mathf.Min(diametr, 3.0f);
		
		GameObject ripple_prefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Ripples, true);
		ripple_prefab.transform.position = collider.bounds.center;
		m_PhysManager.PutStaticObjectOnTheSurface(ripple_prefab.transform, RipplesHeight);
		
		ripple_prefab.transform.localScale = Vector3.one * diametr;
		ripple_prefab.transform.parent = transform;
		RippleAnimation ripple_anim = ripple_prefab.AddComponent<RippleAnimation>();
		ripple_anim.m_InitialAlpha = alpha;
	}
	
	void OnTriggerEnter(Collider collision) {
		if (m_Colliders.ContainsKey(collision))
			return;
		
		RippleInfo info = new RippleInfo();
		info.m_NextRippleTime = Period;
		info.m_LastPosition = collision.bounds.center;
		m_Colliders.Add(collision, info);
		CreateRipples(collision, MinDist);
	}
}
