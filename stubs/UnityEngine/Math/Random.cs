// Stand-in for the Unity engine's Random (the engine can't be had here): random numbers from System.Random.
namespace UnityEngine
{
	/// <summary>
	/// Every value comes from one shared System.Random, which InitState replaces with a newly
	/// seeded one.
	/// </summary>
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		public static void InitState(int seed)
		{
			s_Random = new System.Random(seed);
		}

		[System.Obsolete]
		public static int seed
		{
			// Always 0 in this stub, whereas the engine's obsolete seed getter returns the current
			// seed.
			get { return 0; }
			set { InitState(value); }
		}

		// [0, 1] inclusive, like the engine's
		public static float value
		{
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// max exclusive; min when the range is empty
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_Random.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}

		public static Color ColorHSV()
		{
			return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin = 1f, float alphaMax = 1f)
		{
			Color c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
			c.a = Range(alphaMin, alphaMax);
			return c;
		}
	}
}
