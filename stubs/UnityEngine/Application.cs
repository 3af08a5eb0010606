// Stand-in for the Unity engine API (only the members the game calls): Application, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Languages the game tells apart (GAME_LANGUAGE names one; English otherwise).</summary>
	public enum SystemLanguage
	{
		Chinese,
		English,
		Portuguese,
		Spanish,
		ChineseSimplified,
		ChineseTraditional,
	}

	/// <summary>Network reachability.</summary>
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork,
	}

	/// <summary>Application settings, level loading, quitting; outside calls are logged.</summary>
	public static class Application
	{
		internal static int s_LoadedLevel;
		internal static string s_LoadedLevelName = "";

		/// <summary>The folder from GAME_DATA_DIR, else "userdata" under the current directory; created.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The SystemLanguage member named by GAME_LANGUAGE, else English.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				string value = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
				if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out language) && Enum.IsDefined(typeof(SystemLanguage), language)) return language;
				return SystemLanguage.English;
			}
		}

		/// <summary>
		/// Always reports a local network connection in this stub; Unity reports the device's
		/// actual state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>The client version the game reports (LoginMethodViewController.VERSION).</summary>
		public static string version { get { return "1.4"; } }

		public static int loadedLevel { get { return s_LoadedLevel; } }

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		/// <summary>Loads the named scene at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			int index = Engine.SceneIndex(name);
			if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			Engine.RequestLoad(index);
		}

		/// <summary>
		/// Only logs the URL here; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		/// <summary>
		/// Both external calls only log here; in Unity they run JavaScript in the page that hosts
		/// the web player.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
		}

		public static void ExternalEval(string script) { Debug.Log("Application.ExternalEval: " + script); }

		/// <summary>Raises OnApplicationQuit on every behaviour and tells the host to end.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			foreach (Component c in Engine.components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) Engine.Message(c, "OnApplicationQuit");
			Host.QuitRequested = true;
		}
	}

	/// <summary>Saved settings, kept in a file (PlayerPrefs.json) in Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_Values;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_Values == null)
				{
					string file = FilePath;
					s_Values = new Dictionary<string, JsonElement>();
					if (File.Exists(file))
					{
						try { s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) ?? s_Values; }
						catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + file + ": " + e.Message); }
					}
				}
				return s_Values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Unload() { s_Values = null; }

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Every change rewrites the file at once in this stub; Unity keeps changes in memory
			// and writes them on Save or on quit.
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static void SetFloat(string key, float value) { Set(key, (double)value); }

		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int v;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>Loads what the build's Resources folder holds: text files as TextAssets; art is a blank placeholder.</summary>
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string name = Path.GetFileName(path);
			string file = FindFile(path);
			bool image = file != null && (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase));
			if (systemTypeInstance == typeof(TextAsset) || (systemTypeInstance == typeof(Object) && file != null && !image))
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
			// This stub returns a clip whatever the path, and for art a blank texture or sprite
			// even when no file exists, where Unity returns null for a missing asset.
			if (systemTypeInstance == typeof(AudioClip)) return new AudioClip { name = name };
			Texture2D texture = Texture2D.Blank(name);
			if (image) texture.LoadImage(File.ReadAllBytes(file));
			if (systemTypeInstance == typeof(Sprite)) return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			return texture;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) return f;
			return null;
		}
	}
}
