using UnityEngine;
using System.Collections.Generic;


// Turns HD version of building on or off when player is close or far accordingly 
public class LODObject : VisualAnimation {
	// Creates a HD object with attributes
	[System.Serializable]
	public class LODParams
	{
		public string	m_Name;
		public string	m_Package;
		public Vector3	m_LocalPosition;
		public Vector3	m_LocalRotation;
		public Vector3	m_LocalScale;
	};
	
	private GameObject	m_LowQuality;
	/// <summary>
	/// Parameters of the new HD object
	/// </summary>
	public LODParams[]	m_Params;
	/// <summary>
	/// Determines whether the high quality object should be attached to the low quality object parrent
	/// </summary>
	public bool			m_AttachToParent;
	/// <summary>
	/// Colliders which should be switched off while object has a low quality
	/// </summary>
	private Collider[]	m_Colliders;
	/// <summary>
	/// List of all HD attached objects
	/// </summary>
	public List<GameObject>	m_HiQuality;
	
	private bool		m_Active;
	
	protected override void Awake ()
	{
		base.Awake();
		
		// Colliders stay off until the high-quality version is shown.
		m_Colliders		= GetComponentsInChildren<Collider>();
		// The low-quality version must be the first child.
		m_LowQuality	= m_Transform.GetChild(0).gameObject;
		// With no params the list stays null, and the trigger handlers and ClearHD then do
		// nothing.
		if (m_Params != null && m_Params.Length > 0)
			m_HiQuality	= new List<GameObject>(m_Params.Length);
		else
			// No reasons to create empty list for empty params which none of potential objects have
			m_HiQuality	= null;
		foreach (Collider collider in m_Colliders)
			collider.enabled	= false;
	}

	private void	OnEnable()
	{
		m_Active	= true;
		CameraTracker.m_Instance.SubscribeForLOD(this);
	}

	private void	OnDisable()
	{
		// Cleared before SetLowQuality, which reads this flag to decide whether to release HD
		// objects.
		m_Active	= false;
		SetLowQuality(true);
		CameraTracker.m_Instance.UnsibscribeFromLOD(this);
	}
	
	/// <summary>
	/// Waits for a fixed update and turns off the low quality object
	/// </summary>
	/// <returns>Coroutine</returns>
	private System.Collections.IEnumerator	WaitForFrameToTurnOff()
	{
		yield return PrefabManager.Coroutine_WaitForFixedUpdate;
		m_LowQuality.SetActive(false);
	}

	public void	SetLowQuality(bool low)
	{
		if (m_LowQuality == null)
			return;
		
		// We don't care, if there were two calls with the same value
		if (low != m_LowQuality.activeSelf)
		{
			// Showing the low version is immediate; hiding it waits for the next fixed update.
			if (low)
				m_LowQuality.SetActive(low);
			else
				StartCoroutine(WaitForFrameToTurnOff());

			foreach (Collider collider in m_Colliders)
				collider.enabled	= !low;
			
			if (low && m_HiQuality != null && m_HiQuality.Count != 0)
			{
				BuildingManager manager	= GameManager.GetGameManager().m_BuildingManager;
				bool attach_to_parent	= m_AttachToParent || manager.AttachEnvironmentToParent();
				// HD objects parented here are kept when this runs from OnDisable; otherwise they
				// go back to the buffer.
				if (!attach_to_parent || m_Active)
					ClearHDAfterChecks();
			}
		}
	}

	public void ClearHD()
	{
		if (m_HiQuality != null && m_HiQuality.Count > 0)
			ClearHDAfterChecks();
	}
	
	private void ClearHDAfterChecks()
	{
		for (int i = 0; i < m_HiQuality.Count; i++)
			PrefabsBuffer.LetPrefabGo(m_HiQuality[i]);
		// Emptying the list lets the next camera entry create HD objects again.
		m_HiQuality.Clear();		
	}
	
	private void OnTriggerExit(Collider collision)
	{
		if (m_HiQuality == null || m_HiQuality.Count == 0)
			return;
		
		if (string.Equals(PrefabManager.MainCameraTag, collision.gameObject.tag))
			ClearHDAfterChecks();
	}

	private void OnTriggerEnter(Collider collision)
	{
		// Only an existing, empty list is filled, so HD objects are made once per camera entry.
		if (m_HiQuality == null || m_HiQuality.Count != 0)
		{
			return;
		}
		
		if (string.Equals(PrefabManager.MainCameraTag, collision.gameObject.tag))
		{
			BuildingManager manager	= GameManager.GetGameManager().m_BuildingManager;
			
			string skin			= manager.GetSkin(BuildingManager.SkinType.Planet);
			bool attach_to_parent	= m_AttachToParent || manager.AttachEnvironmentToParent();
			
			// Create as many objects as we need
			foreach (LODParams param in m_Params)
			{
				GameObject go	= PrefabsBuffer.GetPrefab(param.m_Package, param.m_Name, skin, true);
				// A missing prefab is skipped, so the list can hold fewer objects than m_Params.
				// If none load, it stays empty and the next entry tries again.
				if (go != null)
				{
					Transform transform	= go.transform;
					Transform parent	= transform.parent;
					// Parented here for a moment so the local params are relative to this object.
					// Restoring the old parent keeps the resulting world pose.
					transform.parent		= m_Transform;
					transform.localPosition	= param.m_LocalPosition;
					transform.localEulerAngles	= param.m_LocalRotation;
					transform.localScale	= param.m_LocalScale;
					if (!attach_to_parent)
						transform.parent	= parent;
					
					m_HiQuality.Add(go);
				}
			}
		}
	}
}
