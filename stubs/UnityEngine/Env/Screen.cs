// Stand-in for the Unity engine's Screen (the engine can't be had here): a fixed window that keeps the values set on it.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public static class Screen
	{
		static int s_Width = 1280;
		static int s_Height = 720;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// Fixed at 96, where Unity reports the display's value.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = -2;

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = s_Width;
				r.height = s_Height;
				r.refreshRate = 60;
				return r;
			}
		}

		public static Resolution[] resolutions
		{
			get { return new Resolution[] { currentResolution }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			// The refresh rate is ignored; currentResolution stays at 60Hz.
			SetResolution(width, height, fullscreen);
		}
	}
}
