// Part of the Unity engine stand-in: preferences kept in a JSON file under the application's data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string s_Path;

		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.Folder("prefs"), "PlayerPrefs.json");
				if (s_Values == null || s_Path != path)
				{
					s_Path = path;
					s_Values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string value) ? value : defaultValue;

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void Save() => File.WriteAllText(Path.Combine(Application.Folder("prefs"), "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
	}
}
