// Stand-in for Unity's device services the game touches: Cursor, TouchScreenKeyboard, SleepTimeout,
// ScreenCapture, Caching and Ping. Nothing is shown, captured or cached; Ping contacts no host.
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto
	}

	public static class Cursor
	{
		// Does nothing; there is no cursor to draw.
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default
	}

	public class TouchScreenKeyboard
	{
		public bool done
		{
			get { return false; }
		}

		public bool wasCanceled
		{
			get { return false; }
		}

		// No on-screen keyboard here: gives one that takes no keys.
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return new TouchScreenKeyboard();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class ScreenCapture
	{
		// Nothing is drawn, so nothing is captured; the call is logged.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Debug.Log("ScreenCapture.CaptureScreenshot: nothing drawn to capture (" + filename + ")");
		}

		// Nothing is drawn: a blank texture of the screen's size.
		public static Texture2D CaptureScreenshotAsTexture(int superSize = 1)
		{
			return new Texture2D(Screen.width * superSize, Screen.height * superSize);
		}
	}

	// Asset bundle cache: nothing is ever cached here.
	public static class Caching
	{
		public static int expirationDelay { get; set; }

		public static bool IsVersionCached(string url, int version)
		{
			return false;
		}
	}

	// A ping that is sent nowhere: done at once with no answer (time -1).
	public sealed class Ping
	{
		public Ping(string address)
		{
		}

		public bool isDone
		{
			get { return true; }
		}

		public int time
		{
			get { return -1; }
		}
	}
}
