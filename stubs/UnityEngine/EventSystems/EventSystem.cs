// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem (the engine can't be had here):
// keeps the selected object and tells the old and the new one about a change.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private GameObject m_CurrentSelected;
		private bool m_Selecting;

		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_Selecting || selected == m_CurrentSelected)
				return;
			m_Selecting = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_Selecting = false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			if (current == this)
				current = null;
			base.OnDisable();
		}
	}
}
