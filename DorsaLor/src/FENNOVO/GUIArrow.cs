/*
 * Places an arrow image beside a UI element or a scene object and rotates it to one of four
 * directions, optionally tracking the target and stopping after a countdown. StartAnimation or
 * StartTimedAnimation activate and place the arrow once; UpdateObject, reached through IUpdateble,
 * re-places a followed target and runs the timer. StopAnimation resets state and deactivates the
 * object, whose OnDisable clears m_Visible so isUpdateAllowed turns false. The static m_VTemp is
 * scratch shared by all arrows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class GUIArrow : MonoBehaviour, IUpdateble, IBufferable
{
	#region Fields
	public enum AnimationType
	{
		None	= 0,
		Up 		= 1,
		Down	= 2,
		Left	= 3,
		Right	= 4,		
	}

	public Image m_Arrow;
	public RectTransform m_RTransform;
	AnimationType m_AnimType;

	public AnimationType AnimType	{ get { return m_AnimType; } private set { m_AnimType = value; } }
	bool m_Animate;
	Transform m_ObjToFollow;
	bool m_Started;
	bool m_Visible;
	Vector3 m_TempPos;

	bool m_TimedAnimation;
	float m_TimeToStop;
	/// <summary>
	/// With 5 seconds and updates passing 0.5 each, the count reaches 0 after ten updates and only
	/// the eleventh, at -0.5, stops the arrow.
	/// </summary>
	static float c_TimeToStop = 5f;

	ICanParentScale m_Parent;
	static Vector2 m_VTemp;
	#endregion
	#region Methods
	#region BaseEvents
	void Awake ()
	{
	}

	void Start()
	{
		m_Started = true;
	}

	void OnEnable()
	{		
		m_Visible = true;
	}

	public void StartAnimation(ICanParentScale parent, Transform objToFollow, AnimationType atype, bool follow = false)
	{		
		m_Parent = parent;
		m_AnimType = atype;
		m_ObjToFollow = null;
		gameObject.SetActive (true);			
		m_Animate = true;
		m_RTransform.position = Vector3.zero;
		m_RTransform.localPosition = Vector3.zero;
		m_RTransform.localScale = Vector3.one;

		// Without follow, the target is used only for this placement and later updates leave the
		// arrow where it is.
		if (follow) {
			m_ObjToFollow = objToFollow;
		}				

		SetArrowAnimPosition (objToFollow);	
	}

	public void StartTimedAnimation(ICanParentScale parent, Transform objToFollow, AnimationType atype, bool follow = false)
	{
		m_TimedAnimation = true;
		m_TimeToStop = c_TimeToStop;
		StartAnimation (parent, objToFollow, atype, follow);

	}

	public virtual bool isInitialized()
	{
		return m_Started;
	}

	public virtual bool isUpdateAllowed()
	{
		return isInitialized () && m_Visible;
	}

	public virtual void UpdateObject(float time)
	{
		// Only a followed target is re-placed each update. The timed countdown runs while the
		// arrow is animating, whether or not a target is being followed.
		if (m_Animate) {
			if (m_ObjToFollow != null)
				SetArrowAnimPosition (m_ObjToFollow);
			if (m_TimedAnimation == true) {
				m_TimeToStop -= time;
				if (m_TimeToStop < 0)
					StopAnimation ();
			}
		}
	}

	void SetArrowAnimPosition(Transform parent)
	{		
		// A throwaway object is put at the target's origin and then reparented; setting
		// Transform.parent keeps world position, so its local position becomes the target's origin
		// in the arrow parent's space.
		Transform t = new GameObject ().GetComponent<Transform>();
		t.parent = parent;
		t.localRotation = Quaternion.identity;
		t.localPosition = Vector3.zero;

		t.parent = m_RTransform.parent;
		m_TempPos.x = t.localPosition.x;
		m_TempPos.y = t.localPosition.y;
		m_TempPos.z = t.localPosition.z;
		Destroy (t.gameObject);		

		RectTransform rt = parent as RectTransform;
		// For a non-UI target, a point above the BaseObject by its bar height is projected to the
		// screen, divided by the parent scale, shifted so the parent's centre is zero and raised
		// by the arrow's width. A target with neither component leaves the arrow unplaced and
		// unrotated.
		if (rt == null)
		{
			BaseObject bo = parent.GetComponent<BaseObject>();
			if (bo != null)
			{
				m_VTemp =  CameraTracker.m_Camera.WorldToScreenPoint (bo.GetPosition() + bo.m_Transform.up.normalized*bo.GetBarHeight());
				m_VTemp.x = m_VTemp.x / m_Parent.GetScale() - m_Parent.GetWidth() / 2;
				m_VTemp.y = m_VTemp.y / m_Parent.GetScale() - m_Parent.GetHeight() / 2;
				m_VTemp.y += m_RTransform.sizeDelta.x;
				m_RTransform.anchoredPosition = m_VTemp;
			}
			else
				return;
		}
		else
			m_RTransform.localPosition = m_TempPos;

		Vector2 pos = m_RTransform.anchoredPosition;
		// Each direction sets the rotation; for a UI target the arrow also moves by half of both
		// sizes so they meet edge to edge, e.g. a 40-high arrow beside a 100-high element shifts
		// 20 + 50 = 70 on y.
		switch(m_AnimType)
		{
			case AnimationType.Up:
				m_RTransform.localEulerAngles = new Vector3 (0, 0, 180);
				if(rt != null)
				{
					pos.y -= (m_RTransform.sizeDelta.y/2  + rt.sizeDelta.y/2);
					m_RTransform.anchoredPosition = pos;
				}
				break;
			case AnimationType.Down:
				m_RTransform.localEulerAngles = new Vector3 (0, 0, 0);
				if(rt != null)
				{
					pos.y += (m_RTransform.sizeDelta.y/2  + rt.sizeDelta.y/2);
					m_RTransform.anchoredPosition = pos;
				}
				break;
			case AnimationType.Left:
				m_RTransform.localEulerAngles = new Vector3 (0, 0, -90);
				if(rt != null)
				{
					pos.x += (m_RTransform.sizeDelta.x/2  + rt.sizeDelta.x/2);
					m_RTransform.anchoredPosition = pos;
				}
				break;
			case AnimationType.Right:
				m_RTransform.localEulerAngles = new Vector3 (0, 0, 90);
				if(rt != null)
				{
					pos.x -= (m_RTransform.sizeDelta.x/2  + rt.sizeDelta.x/2);
					m_RTransform.anchoredPosition = pos;
				}
				break;
		}
	}

	public void StopAnimation()
	{			
		m_AnimType = AnimationType.None;		
		m_Animate = false;
		m_ObjToFollow = null;
		m_RTransform.position = Vector3.zero;		
		m_RTransform.localScale = Vector3.one;
		m_TimeToStop = 0;
		m_TimedAnimation = false;
		m_Arrow.gameObject.SetActive (true);
		gameObject.SetActive (false);
	}

	void OnDisable()
	{		
		m_Visible = false;
	}

	public virtual void ClearForBuffer()
	{		
		m_RTransform.position = Vector3.zero;
		m_RTransform.localPosition = Vector3.zero;
		m_RTransform.localScale = Vector3.one;		m_RTransform.rotation = Quaternion.identity;
	}
	#endregion
	#endregion
}
}
