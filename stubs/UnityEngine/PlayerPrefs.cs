// Stand-in for Unity's PlayerPrefs: kept in memory, written by Save() to the file PLAYERPREFS_FILE names (JSON).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> [kind ("int" | "float" | "string"), value]
		static Dictionary<string, string[]> prefs = Load();
		static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); } }

		static Dictionary<string, string[]> Load()
		{
			var f = FilePath;
			if (!string.IsNullOrEmpty(f) && File.Exists(f))
			{
				try { return JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(f)) ?? new Dictionary<string, string[]>(); }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + f + ": " + e.Message); }
			}
			return new Dictionary<string, string[]>();
		}
		internal static void Reload() { prefs = Load(); }

		/// <summary>
		/// Nothing reaches disk until Save runs, and only when PLAYERPREFS_FILE is set. Unity also
		/// writes the prefs by itself when the application quits.
		/// </summary>
		public static void Save()
		{
			var f = FilePath;
			if (string.IsNullOrEmpty(f)) return;
			var dir = Path.GetDirectoryName(Path.GetFullPath(f));
			Directory.CreateDirectory(dir);
			File.WriteAllText(f, JsonSerializer.Serialize(prefs, new JsonSerializerOptions { WriteIndented = true }));
		}

		static string Get(string key, string kind) { return prefs.TryGetValue(key, out var v) && v.Length == 2 && v[0] == kind ? v[1] : null; }
		public static void SetInt(string key, int value) { prefs[key] = new[] { "int", value.ToString(CultureInfo.InvariantCulture) }; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { var s = Get(key, "int"); return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { prefs[key] = new[] { "string", value ?? "" }; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
	}
}
