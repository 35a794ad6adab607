/*
 * Shows a talking 3D character with a speech bubble on a canvas and runs a continuation callback
 * when closed. Show activates the canvas, fills it through Change, then points the Camera3 canvas
 * at the tracking camera. Change rebuilds the bubble text each time but creates the character and
 * moves the bubble only when none exists or the type changed. Hide removes the character and
 * invokes the callback stored by the last Change.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
public class GUICanvasTalk : MonoBehaviour
{
	#region Fields
	public GUIMonologue m_Monologue;
	public RectTransform m_RTrsMonologue;
	public Image m_Back;
	public RectTransform m_Canvas;
	string m_CharName;
	GameObject m_TalkingCharacter;
	UnityEngine.Events.UnityAction m_MoveNextClbck;
	string m_Next;
	/// <summary>
	/// Both colours share the dark RGB; only alpha differs, 100/255 for the shown backdrop and 0
	/// when showBack is false.
	/// </summary>
	static Color DEFAULT = new Color (11.0f / 255.0f, 11.0f / 255.0f, 11.0f / 255.0f, 100.0f / 255.0f);
	static Color TRANSPARENT = new Color (11.0f / 255.0f, 11.0f / 255.0f, 11.0f / 255.0f, 0);
	static string c_OrdinaryParam = "<color={0}>{1}</color>";
	float m_WinScale;
	float m_WinWidth;
	#endregion
	#region Methods
	void Awake()
	{
		m_Monologue.Init ();
		m_Next = LocalizationManager.GetLocalization ("win_next");
		CalcScaleFactor();
	}

	void CalcScaleFactor()
	{
		// Screen pixels per canvas unit: a 1920x1080 screen over a 720-high canvas gives 1920 /
		// (720 * 1920 / 1080) = 1920 / 1280 = 1.5.
		m_WinScale = Screen.width / (m_Canvas.sizeDelta.y * Screen.width / Screen.height);
		m_WinWidth = m_Canvas.sizeDelta.x;
	}

	public void Show(PrefabPlanetCharacters type, Vector2 CharPos, string message, UnityEngine.Events.UnityAction callback, float charSize, bool bubbleAlighmentLeft, bool showBack = true, bool showBtn = true)
	{		
		gameObject.SetActive (true);
		Change (type, CharPos, message, callback, charSize, bubbleAlighmentLeft, showBack, showBtn);
		Canvas cnvCam = GUIManager.m_Instance.GetCanvasByType (GUICanvasWindow.CanvasType.Camera3);
		if (cnvCam != null) {
			cnvCam.worldCamera = CameraTracker.m_Camera;
			cnvCam.planeDistance = GUIManager.CamWin_Distance;
		}             
	}

	public bool Hidden()
	{
		return !gameObject.activeSelf;
	}

	public void Change(PrefabPlanetCharacters type, Vector2 CharPos, string message, UnityEngine.Events.UnityAction callback, float charSize, bool bubbleAlighmentLeft, bool showBack = true, bool showBtn = true)
	{		
		// The text becomes the localized name plus a colon inside a blue rich-text colour tag, a
		// newline, then the message in double quotes.
		string msg = StringBuffer.GetConcatString("\"", message, "\"");            
		string confParam = string.Format (c_OrdinaryParam, GUIColors.BLUE_HEX, StringBuffer.GetConcatString (LocalizationManager.GetPlanetCharLocalization (type), ":"));
		msg = StringBuffer.GetConcatString (confParam, "\n", msg);
		GUIMonologue.TailType talk =  (bubbleAlighmentLeft)? GUIMonologue.TailType.Left : GUIMonologue.TailType.Right ;
		m_Monologue.SetInfo (msg, m_Next, callback, talk);

		m_MoveNextClbck = callback;
		m_Back.color = (showBack) ? DEFAULT : TRANSPARENT;
		m_Monologue.m_Button.Hide (!showBtn);

		if (m_TalkingCharacter == null
		    || !string.Equals (m_CharName, type.ToString())) {
			GUI3DWorld.RemoveObjectFromScreen (m_TalkingCharacter);
			m_CharName = type.ToString ();
			m_TalkingCharacter = GUI3DWorld.CreateCharacter (type, CharPos, charSize);

			// The bubble centre sits half its width from the character's hand so one edge meets
			// it, a left bubble using the right hand; without AttachUIToObjects the current x is
			// kept.
			AttachUIToObjects aobj = m_TalkingCharacter.GetComponent<AttachUIToObjects> ();
			Vector3 pos = (Vector3)m_RTrsMonologue.anchoredPosition;
			if (aobj != null) {
				Vector3 vec = GetAttachPos (aobj, bubbleAlighmentLeft);								
				if (bubbleAlighmentLeft) {
					pos.x = vec.x - m_RTrsMonologue.sizeDelta.x / 2;
				} else {
					pos.x = vec.x + m_RTrsMonologue.sizeDelta.x / 2;
				}
			}
			// Keeps the whole bubble on the canvas: a 400-wide bubble on a 1280-wide canvas gets x
			// within 200..1080.
			pos.x = Mathf.Clamp (pos.x, m_RTrsMonologue.sizeDelta.x/2, m_WinWidth - m_RTrsMonologue.sizeDelta.x/2);
			m_RTrsMonologue.anchoredPosition = pos;

			if (type == PrefabPlanetCharacters.Captain) {
				Vector3 rot = Vector3.zero;
				if (bubbleAlighmentLeft) {
					rot = new Vector3(5f, -140f, 0);
				}
				else {
					rot = new Vector3(5f, 140f, 0);
				}
				m_TalkingCharacter.transform.localRotation = Quaternion.Euler(rot);
			}
		}
	}

	Vector3 GetAttachPos(AttachUIToObjects aobj, bool left)
	{
		if (aobj == null) {
			return Vector3.zero;
		}				
		Transform hand =  (left) ? aobj.GetRightHand ()  : aobj.GetLeftHand ();
		if (hand != null) {
			// Dividing by m_WinScale turns screen pixels into canvas units, matching
			// anchoredPosition values.
			return CameraTracker.m_Camera.WorldToScreenPoint (hand.position)/m_WinScale;
		}

		return Vector3.zero;
	}

	public void Hide()
	{
		if (m_TalkingCharacter != null) {
			GUI3DWorld.RemoveObjectFromScreen (m_TalkingCharacter);
			m_TalkingCharacter = null;
		}
		UnityEngine.Events.UnityAction clbck = m_MoveNextClbck;
		// Cleared before the call, so a second Hide doesn't run it again.
		m_MoveNextClbck = null;
		m_Back.color = DEFAULT;
		gameObject.SetActive (false);
		if (clbck != null) {
			clbck ();
		}
	}
	#endregion
}
}
