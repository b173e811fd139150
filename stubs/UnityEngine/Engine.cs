// Stand-in for the Unity engine's static services: Time, Application, Debug, Input, Screen,
// PlayerPrefs, Resources and SceneManager. Plain: time advances by the frames that EngineLoop
// steps, input is what the host sets, PlayerPrefs persist to a file, Resources reads the files
// copied to the output's Resources folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static int captureFramerate;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }

		internal static void Advance()
		{
			// Frames last a fixed 1/60 s unless captureFramerate is set; Unity measures the real
			// time between frames when captureFramerate is zero.
			unscaledDeltaTime = captureFramerate > 0 ? 1f / captureFramerate : 1f / 60f;
			deltaTime = unscaledDeltaTime * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			captureFramerate = 0;
			deltaTime = unscaledDeltaTime = time = 0f;
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>The platform the host says it runs on.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// Fixed unless the host sets it; Unity reports the device's live network state through a
		/// read-only property.
		/// </summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only seven language codes are mapped and any other gives Unknown; Unity reports the
		/// other languages of this enum too.
		/// </summary>
		public static SystemLanguage systemLanguage = LanguageOf(CultureInfo.CurrentUICulture);
		/// <summary>What the scripts asked of the device, for the host to read.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested { get; private set; }

		/// <summary>
		/// Only records the address; Unity opens it in the device's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		/// <summary>
		/// Only sets a flag; Unity shuts a built player down.
		/// </summary>
		public static void Quit() { QuitRequested = true; }

		internal static void Reset()
		{
			OpenedURLs.Clear();
			QuitRequested = false;
		}

		static SystemLanguage LanguageOf(CultureInfo culture)
		{
			switch (culture.TwoLetterISOLanguageName)
			{
				case "ja": return SystemLanguage.Japanese;
				case "ko": return SystemLanguage.Korean;
				case "zh": return SystemLanguage.Chinese;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "es": return SystemLanguage.Spanish;
				case "en": return SystemLanguage.English;
				default: return SystemLanguage.Unknown;
			}
		}
	}

	public static class Debug
	{
		/// <summary>Set by the host; the engine sets it for development builds.</summary>
		public static bool isDebugBuild = false;
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void Break() { }
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow, DownArrow, RightArrow, LeftArrow }

	/// <summary>Key and mouse state that the host sets; the Down and Up edges are taken frame by frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
		static readonly bool[] mouse = new bool[3], mouseBefore = new bool[3], mouseNow = new bool[3];
		static Vector3 mousePositionValue;

		public static Vector3 mousePosition { get { return mousePositionValue; } }
		public static void SetMousePosition(Vector3 position) { mousePositionValue = position; }
		public static void SetMouseButton(int button, bool held) { mouse[button] = held; }
		public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }

		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseNow[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseNow[button] && !mouseBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !mouseNow[button] && mouseBefore[button]; }

		internal static void BeginFrame()
		{
			keysBefore.Clear(); keysBefore.UnionWith(keysNow);
			keysNow.Clear(); keysNow.UnionWith(keys);
			Array.Copy(mouseNow, mouseBefore, 3);
			Array.Copy(mouse, mouseNow, 3);
		}

		internal static void Reset()
		{
			keys.Clear(); keysBefore.Clear(); keysNow.Clear();
			Array.Clear(mouse, 0, 3); Array.Clear(mouseBefore, 0, 3); Array.Clear(mouseNow, 0, 3);
			mousePositionValue = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, writable sizes here; Unity's are read-only and give the real window size.
		/// </summary>
		public static int width = 1136;
		public static int height = 640;
	}

	/// <summary>Persisted to prefs.txt in Folder (the UNITY_PLAYERPREFS_DIR setting, else the working folder).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string folder;

		public static string Folder
		{
			get { return folder ?? Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR") ?? Directory.GetCurrentDirectory(); }
			set { folder = value; values = null; }
		}
		static string FilePath { get { return Path.Combine(Folder, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c); }
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Values are kept as text, so any Get reads a key whose text parses; Unity keeps each
		/// key's type and returns the default on a mismatch.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v; int r;
			return Values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v; float r;
			return Values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Only this writes the file; Unity also writes the prefs itself when the application
		/// quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	/// <summary>Assets are the files under the output's Resources folder, named by their path
	/// without the last extension: a .asset file is a blank asset of the type that it names, any
	/// other file a TextAsset. No art or sound ships, so those loads give null.</summary>
	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			// Only the first file of that name is tried, and null follows if it is of another
			// type; Unity returns a same-named asset of the asked type.
			string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			Object asset = file == null ? null : Read(file);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(Read).Where(a => a != null).ToArray();
		}

		static Object Read(string file)
		{
			string text = File.ReadAllText(file);
			Object asset = Path.GetExtension(file) != ".asset" ? new TextAsset(text) : (Object)Activator.CreateInstance(
				AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(text.Trim())).First(t => t != null));
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		/// <summary>
		/// Does nothing here; Unity frees assets that nothing references.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string activeName = "";
		public static Scene GetActiveScene() { return new Scene { name = activeName }; }
		/// <summary>Loads at the end of the frame: every object not kept by DontDestroyOnLoad is
		/// destroyed, the scene becomes active and EngineLoop.SceneBuilder makes its content.</summary>
		public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }
	}
}
