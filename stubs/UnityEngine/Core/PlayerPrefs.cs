// Stand-in for Unity's UnityEngine.PlayerPrefs (engine not available): key/values kept in a JSON file
// (playerprefs.json) under Application.persistentDataPath, loaded lazily, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> cache;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (cache == null)
				{
					cache = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				}
				return cache;
			}
		}
		internal static void DropCache() { cache = null; }

		/// <summary>
		/// Every change writes the file at once. Unity keeps changes in memory until Save is called
		/// or the application quits.
		/// </summary>
		static void Put(string key, object value) { Prefs[key] = value; Save(); }
		public static void Save() { if (cache != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(cache)); }

		public static void SetInt(string key, int value) { Put(key, (long)value); }
		public static void SetFloat(string key, float value) { Put(key, (double)value); }
		public static void SetString(string key, string value) { Put(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}
}
