/*
 * Base for pooled life bars bound to a BaseObject. It tracks whether Unity has started the
 * component and whether the component is enabled, and allows updates only when both hold. GiveData
 * and Setup ignore a null object and otherwise store it. Subclasses implement ClearForBuffer and
 * may override UpdateObject. GetColor uses the local player's view of the object when a player
 * exists, and otherwise picks a colour by mob tag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public abstract class BaseLifeBar : MonoBehaviour, ILifeBar, IUpdateble, IBufferable
	{
		public BaseObject BaseObject
		{
			get
			{
				return m_BaseObject;
			}
		}

		protected BaseObject m_BaseObject;
		/// <summary>
		/// Follows OnEnable and OnDisable.
		/// </summary>
		private bool m_Visible = false;
		private bool m_Started;
		private bool m_Hidden;

		private void Start()
		{
			m_Started = true;
		}

		private void OnEnable()
		{
			m_Visible = true;
		}

		public bool isInitialized()
		{
			return m_Started;
		}

		public bool isUpdateAllowed()
		{
			// False before Start has run or while the component is disabled.
			return isInitialized() && m_Visible;
		}

		public virtual void UpdateObject(float time)
		{
		}

		public virtual void Hide(bool hide)
		{
			m_Hidden = hide;
		}

		public virtual void GiveData(BaseObject obj)
		{
			if (obj == null)
				return;
			m_BaseObject = obj;
		}

		public virtual void Setup(BaseObject obj)
		{
			if (obj == null)
				return;
			m_BaseObject = obj;
		}

		private void OnDisable()
		{
			m_Visible = false;
		}

		public abstract void ClearForBuffer();

		protected Color GetColor(BaseObject obj)
		{
			if (GUIManager.m_MyGameManager.m_MyPlayer != null)
				return obj.GetLifeBarColor(GUIManager.m_MyGameManager.m_MyPlayer);
			return GUIColors.GetColor(obj.mobTag);
		}
	}
}
