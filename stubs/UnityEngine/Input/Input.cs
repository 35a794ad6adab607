// Stand-in for Unity's input (UnityEngine.Input, Touch, TouchPhase, KeyCode): there is no keyboard,
// mouse or touch screen here. Nothing is pressed, no touch is down, the mouse rests at the origin and
// every axis reads 0.
namespace UnityEngine
{
	public static class Input
	{
		private static readonly Touch[] s_NoTouches = new Touch[0];

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return s_NoTouches; }
		}

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentException("Index out of bounds.");
		}

		public static bool GetKey(KeyCode key)
		{
			return false;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		public static bool GetKeyDown(string name)
		{
			return false;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return false;
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	// Unity's key numbers for the keys the game names.
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		R = 114,
		Z = 122,
		KeypadEnter = 271,
		LeftShift = 304,
		LeftControl = 306,
		LeftAlt = 308,
		LeftCommand = 310,
		JoystickButton19 = 369
	}
}
