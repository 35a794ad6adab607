/*
 * Holds a trap's visual objects and its trigger. PrepareTrap enables the trigger collider and
 * subscribes the callback only when its flag is true, and disables the collider otherwise.
 * ShowHelper shows the base visual with the battle-mode extra off. ShowVisual turns both on and
 * plays any child audio. The broken methods toggle the broken-on and broken-off objects.
 */
using UnityEngine;

/// <summary>
/// Визуальная часть ловушки и её триггер.
/// </summary>
public class TrapInfo : MonoBehaviour
{
	public ColliderCallback	m_Callback;

	public Transform		m_CastingPoint;

	public GameObject		m_VisualObjectToAppear;
	public GameObject		m_AdditionalObjectForBattleMode;
	public GameObject		m_BrokenOn;
	public GameObject		m_BrokenOff;

	private AudioSource 	m_Source;
	
	public void PrepareTrap(bool server, ColliderCallbackBasic.ColliderEventCallBackHandler callback)
	{
		if (server)
		{
			// Uses +=, so each call adds another handler. ClearTrap removes all of them by
			// assigning null.
			m_Callback.m_ColliderEventStartCallBack += callback;
			m_Callback.gameObject.SetActive(true);

			ShowHelper();
		}
		else
		{
			m_Callback.gameObject.SetActive(false);
		}
	}

	public void ClearTrap()
	{
		m_Callback.m_ColliderEventStartCallBack = null;
	}

	public Vector3 GetCastingPoint()
	{
		// A world position. Callers subtract the game manager's position to get level-local
		// coordinates.
		return m_CastingPoint.position;
	}

	protected virtual void Awake()
	{
		// Caches the first child AudioSource. ShowVisual plays it only when one is found.
		m_Source = GetComponentInChildren<AudioSource>();
	}

	public virtual void ShowHelper()
	{
		m_VisualObjectToAppear.SetActive(true);
		// The battle-mode object is optional. The helper view always keeps it off.
		if (m_AdditionalObjectForBattleMode != null)
		{
			m_AdditionalObjectForBattleMode.SetActive(false);
		}
	}

	public virtual void ShowVisual()
	{
		m_VisualObjectToAppear.SetActive(true);
		if (m_AdditionalObjectForBattleMode != null)
		{
			m_AdditionalObjectForBattleMode.SetActive(true);
		}
		
		//Play an audio if necessary
		if (m_Source != null)
		{
			m_Source.Play();
		}
	}
	
	public virtual void HideVisual()
	{
		m_VisualObjectToAppear.SetActive(false);
	}

	public virtual void MakeBrokenVersion()
	{
		if (m_BrokenOn != null)
		{
			m_BrokenOn.SetActive(true);
		}
		if (m_BrokenOff != null)
		{
			m_BrokenOff.SetActive(false);
		}
	}

	public virtual void FixBrokenVersion()
	{
		if (m_BrokenOn != null)
		{
			m_BrokenOn.SetActive(false);
		}
		if (m_BrokenOff != null)
		{
			m_BrokenOff.SetActive(true);
		}
	}
}
