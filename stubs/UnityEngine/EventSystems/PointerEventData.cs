// Stand-in for the Unity engine's UnityEngine.EventSystems.PointerEventData (the engine can't be had here):
// the pointer state handed to the handlers; whoever raises an event fills it in.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Camera pressEventCamera { get; set; }
		public GameObject pointerEnter { get; set; }
	}
}
