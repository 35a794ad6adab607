/*
 * Turns a shadow overlay on and off; both start methods activate it and use blockInput to decide
 * whether the shadow catches raycasts and its button is clickable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class GUIFocus : MonoBehaviour
{
	#region Fields
	public Button m_BtnShadow;
	public Graphic m_Shadow;
	public RectTransform m_RTransform;
	#endregion
	#region Methods
	public void StartFocus(RectTransform rtrs, ICanParentScale parent, bool toCam = false, bool blockInput = false, bool animated = false)
	{
		gameObject.SetActive (true);
		m_Shadow.raycastTarget = blockInput;
		m_BtnShadow.interactable = blockInput;
	}

	public void StartZeroFocus(bool blockInput = false, bool transparent = false)
	{
		gameObject.SetActive (true);
		m_Shadow.raycastTarget = blockInput;
		m_BtnShadow.interactable = blockInput;
	}

	public void Stop()
	{
		gameObject.SetActive (false);
	}
	#endregion
}
}
