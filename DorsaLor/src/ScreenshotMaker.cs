/*
 * Creates a new output folder at start and saves an upscaled screenshot into it whenever R is
 * pressed.
 */
using UnityEngine;
using System.IO;

public class ScreenshotMaker : MonoBehaviour 
{
	public string folder = "ScreenshotMovieOutput";
	public int sizeMultiplier = 4;
    string realFolder = string.Empty;

    
	void Start () 
	{
        realFolder = folder;
        int x = 1;
        // Tries folder, then folder1, folder2 and so on until it finds a name that does not exist
        // yet.
        while (Directory.Exists(realFolder))
        {
            realFolder = folder + x;
            x += 1;
        }
        Directory.CreateDirectory(realFolder);
	}
	
	
	void Update () 
	{

		if (Input.GetKeyDown (KeyCode.R)) 
		{
            // The frame number is zero-padded to four digits; frame 37 gives "shot 0037.png".
            string name = string.Format("{0}/shot {1:D04}.png", realFolder, Time.frameCount);
			ScreenCapture.CaptureScreenshot (name, sizeMultiplier);
			Debug.LogWarning("Screenshot was made " + name);
		}
	}
}
