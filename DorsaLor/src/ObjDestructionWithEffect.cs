using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Элемент класса класса отвечающего за уничтожения объектов через указанное время
/// </summary>
public class ObjDestructionWithEffect : MonoBehaviour {

	private AreaSpellBaseVisual m_SpellVisual = null;

	// Use this for initialization
	void Awake () {
        // AreaSpellBaseVisual must be on the same object. Otherwise the field stays null and every
        // call below fails.
        m_SpellVisual = GetComponent<AreaSpellBaseVisual>();
    }

	/// <summary>
	/// The wait only runs while the object stays active, because Unity stops coroutines when it is
	/// disabled.
	/// </summary>
	IEnumerator DestroyObject(float timeOut, SpellTrigger.DestroyType type)
	{
		// ждем указанное время
		yield return new WaitForSeconds(timeOut);
		// прячем визуал
		m_SpellVisual.PrepareToDestroy(type);
	}

	public bool IsDestroying()
	{
		return m_SpellVisual.m_Destroying;
	}
	
	/// <summary>
	/// Функция начинает отсчет времени после которого необходимо уничтожить объект
	/// </summary>
	public void StartCalculation(float timeOut, SpellTrigger.DestroyType type = SpellTrigger.DestroyType.Normal)
	{
		// Unity cannot start a coroutine on an inactive object, so an inactive object is retired
		// at once with no delay.
		if (this.gameObject.activeInHierarchy)
		{
			StartCoroutine(DestroyObject(timeOut, type));
		}
		else
		{
            m_SpellVisual.PrepareToDestroy(type);
		}
	}

	public void RestartCalculation(float timeOut, SpellTrigger.DestroyType type)
	{
        if (this.gameObject.activeInHierarchy)
        {
            // Cancels the earlier timer so only the newest delay applies.
            StopAllCoroutines();
            StartCoroutine(DestroyObject(timeOut, type));
        }
        else
        {
            m_SpellVisual.PrepareToDestroy(type);
        }
    }
}
