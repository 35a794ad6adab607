// Stand-in for the Unity engine's UnityEngine.EventSystems.BaseEventData (the engine can't be had here).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}
	}
}
