using UnityEngine;

/// <summary>
/// Takes a picture of the screen as it is drawn now (call it at the end of a frame). The caller
/// owns the texture and destroys it when done.
/// </summary>
public class ScreenshootTaker : MonoBehaviour
{
	public Texture2D TakeScreenshot()
	{
		return ScreenCapture.CaptureScreenshotAsTexture();
	}
}
