// Stand-in for Unity's runtime services (UnityEngine: Time, Input, Application, Screen, QualitySettings,
// Debug, PlayerPrefs, Resources, TextAsset) and its enums, as plain state the host can set and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None, Escape }
	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class Time
	{
		public static float deltaTime, time, timeScale = 1;
		internal static void Reset() { deltaTime = time = 0; timeScale = 1; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width = 720, height = 1280;
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static bool isQuitting;
		public static readonly List<string> openedURLs = new List<string>();
		public static string persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Path.GetTempPath(), "game-data");

		public static void OpenURL(string url) { Debug.Log("[URL] " + url); openedURLs.Add(url); }
		/// <summary>
		/// Only logs and sets isQuitting, which the command loop checks. Unity's Application.Quit
		/// shuts the player down.
		/// </summary>
		public static void Quit() { Debug.Log("[Application] Quit"); isQuitting = true; }
		internal static void Reset() { platform = RuntimePlatform.LinuxPlayer; isQuitting = false; openedURLs.Clear(); }
	}

	/// <summary>Kept in a plain text file under Application.persistentDataPath, one "key=type:value" a line.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		static Dictionary<string, string> Values()
		{
			string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			if (values == null || f != file)
			{
				file = f;
				values = File.Exists(f) ? File.ReadAllLines(f).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
			}
			return values;
		}

		/// <summary>
		/// Rewrites the whole file on every set. Unity keeps changes in memory and writes them on
		/// PlayerPrefs.Save or when the application quits.
		/// </summary>
		static void Set(string key, string value)
		{
			Values()[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}

		static string Get(string key, string type) { string v; return Values().TryGetValue(key, out v) && v.StartsWith(type + ":") ? v.Substring(2) : null; }

		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s") ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, "i:" + value); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static void DeleteAll() { Values().Clear(); if (File.Exists(file)) File.Delete(file); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>Serves the files copied into the Resources folder beside the build; the path has no extension.</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			// Only text is served: for any T that a TextAsset cannot be cast to, this gives null,
			// where Unity would load an asset of that type.
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
		}
	}
}
