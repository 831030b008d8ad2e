// Stand-in for Unity's Input, Application, Screen, PlayerPrefs, Resources, Debug and SerializeField: the host sets input; prefs live in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static bool hostMouseDown, hostMouseHeld, hostMouseUp;
		public static HashSet<KeyCode> hostKeysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// Always empty, so touch input never arrives here.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && hostMouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && hostMouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && hostMouseUp; }
		public static bool GetKeyDown(KeyCode key) { return hostKeysDown.Contains(key); }
	}

	public enum RuntimePlatform { LinuxPlayer = 13, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();

		public static void Quit() { Engine.QuitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine(url); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 640 by 1136, unlike Unity, which reports the real window
		/// size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	// Kept in persistentDataPath/prefs.txt, one "key<TAB>type<TAB>value" line each, written on each change.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_prefs;
		static string s_path;

		static Dictionary<string, object> Prefs
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "prefs.txt");
				if (s_prefs != null && path == s_path) return s_prefs;
				s_prefs = new Dictionary<string, object>();
				s_path = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						if (p[1] == "i") s_prefs[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
						else if (p[1] == "f") s_prefs[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
						else s_prefs[p[0]] = p[2];
					}
				return s_prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		/// <summary>
		/// The prefs file is rewritten on every set, while Unity writes only on Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Prefs[key] = value; Save(); }

		public static void Save()
		{
			var lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Prefs)
				lines.Add(kv.Key + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(s_path, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		/// <summary>
		/// Only a TextAsset read from a .txt file under Resources beside the executable is
		/// returned; any other type gives null.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (typeof(T) != typeof(TextAsset) || !File.Exists(file)) return null;
			return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
