// Stand-in for the Unity engine's PlayerPrefs (the engine can't be had here): keys kept in
// <persistentDataPath>/PlayerPrefs.json, written on Save, at the end of a frame that changed them, and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error)
		{
		}
	}

	public static class PlayerPrefs
	{
		// each value is kept with its kind: "i:", "f:" or "s:"
		static Dictionary<string, string> s_Values;
		static bool s_Dirty;
		static readonly object s_Lock = new object();

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					try
					{
						if (File.Exists(FilePath))
							s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_Values;
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
					}
				}
				return s_Values;
			}
		}

		static void Set(string key, string value)
		{
			lock (s_Lock)
			{
				Values[key] = value;
				s_Dirty = true;
			}
		}

		static string Get(string key, char kind)
		{
			lock (s_Lock)
			{
				string v;
				if (key != null && Values.TryGetValue(key, out v) && v.Length >= 2 && v[0] == kind)
					return v.Substring(2);
				return null;
			}
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, "s:" + (value ?? ""));
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, 'i');
			int result;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, 'f');
			float result;
			return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, 's') ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				return key != null && Values.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				if (key != null && Values.Remove(key))
					s_Dirty = true;
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Values.Clear();
				s_Dirty = true;
			}
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				if (s_Values == null)
					return;
				try
				{
					File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
					s_Dirty = false;
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
				}
			}
		}

		internal static void SaveIfChanged()
		{
			if (s_Dirty)
				Save();
		}
	}
}
