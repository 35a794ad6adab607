using UnityEngine;
using System.Collections;

/// <summary>
/// Элемент класса класса отвечающего за уничтожения объектов через указанное время
/// </summary>
public class ObjDestructionWithStart : MonoBehaviour {

    /// <summary>
    /// True only while a timer is pending. OnDisable uses it to tell an interrupted countdown from
    /// a finished one.
    /// </summary>
    private bool m_Destroying = false;

    IEnumerator DestroyObject(float timeOut)
	{
		// ждем указанное время
		yield return new WaitForSeconds(timeOut);
        // прячем визуал
        m_Destroying = false;
        // The flag is cleared first, so if LetPrefabGo disables the object, OnDisable does not
        // return it a second time.
        PrefabsBuffer.LetPrefabGo(this.gameObject);
	}

    private void OnDisable()
    {
        // Disabling the object stops the pending timer, so the object is handed back here instead.
        if (m_Destroying)
        {
            m_Destroying = false;
            PrefabsBuffer.TryToTakeTheObjectBack(gameObject);
        }
    }

    /// <summary>
    /// Функция начинает отсчет времени после которого необходимо уничтожить объект
    /// </summary>
    public void StartCalculation(float timeOut)
    {
        if (this.gameObject.activeInHierarchy)
        {
            m_Destroying = true;
            StartCoroutine(DestroyObject(timeOut));
        }
        else
        {
            PrefabsBuffer.LetPrefabGo(this.gameObject);
        }
    }
}
