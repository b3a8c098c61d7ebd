// Stand-in for Unity's PlayerPrefs: the values are kept in one JSON file, PlayerPrefs.json, in the folder that the
// environment variable PLAYERPREFS_DIR names (by default MoeDance under the user's local application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		static Store store;
		static string loadedFrom;

		static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("PLAYERPREFS_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MoeDance"), "PlayerPrefs.json");

		static Store Current
		{
			get
			{
				if (loadedFrom != FilePath) {
					loadedFrom = FilePath;
					store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom), options) : new Store();
				}
				return store;
			}
		}

		// Reads the file anew at the next use.
		internal static void Reload() => loadedFrom = null;

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store, options));
		}

		public static bool HasKey(string key) => Current.ints.ContainsKey(key) || Current.strings.ContainsKey(key);
		public static int GetInt(string key) => Current.ints.TryGetValue(key, out int value) ? value : 0;
		public static string GetString(string key) => Current.strings.TryGetValue(key, out string value) ? value : string.Empty;

		public static void SetInt(string key, int value)
		{
			Current.ints[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Current.strings[key] = value;
			Save();
		}
	}
}
