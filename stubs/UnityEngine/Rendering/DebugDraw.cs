// Stand-in for Unity's immediate-mode debug drawing (UnityEngine.GUI, GUISkin, ScaleMode, Gizmos), as the
// game's debug and test scripts call it from OnGUI / OnDrawGizmos: nothing is drawn and no control is ever
// clicked. Text fields and sliders give back the value passed in.
namespace UnityEngine
{
	public enum ScaleMode
	{
		ScaleToFit = 2
	}

	public sealed class GUISkin : Object
	{
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void Label(Rect position, string text)
		{
		}

		public static string TextField(Rect position, string text)
		{
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return value;
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}
	}
}
