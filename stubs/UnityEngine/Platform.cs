// Stand-in for the Unity engine (UnityEngine): time, input fed by the host, the application and
// its saved preferences, logging, resources, the screen, audio without a sound device, coroutines
// and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		/// <summary>Game time: it stands still while timeScale is 0.</summary>
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static readonly List<Touch> Pending = new List<Touch>();
		internal static readonly List<KeyCode> PendingKeys = new List<KeyCode>();
		private static Touch[] sTouches = new Touch[0];
		private static KeyCode[] sKeysDown = new KeyCode[0];

		internal static void NextFrame()
		{
			sTouches = Pending.ToArray();
			sKeysDown = PendingKeys.ToArray();
			Pending.Clear();
			PendingKeys.Clear();
		}

		public static int touchCount => sTouches.Length;
		public static Touch GetTouch(int index) => sTouches[index];
		public static bool GetKeyDown(KeyCode key) => sKeysDown.Contains(key);
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum RuntimePlatform
	{
		Android = 11,
		WP8Player = 20
	}

	public static class Application
	{
		private static string sPersistentDataPath;

		public static string loadedLevelName { get; internal set; } = string.Empty;

		/// <summary>Loads the scene at the end of the frame: its objects go, persistent ones stay.</summary>
		public static void LoadLevel(string name) => Engine.LoadLevel(name);

		/// <summary>The folder named by UNITY_PERSISTENT_DATA_PATH, else one under the user's local
		/// application data.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null)
				{
					sPersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(sPersistentDataPath))
					{
						sPersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-host");
					}
					Directory.CreateDirectory(sPersistentDataPath);
				}
				return sPersistentDataPath;
			}
		}

		public static NetworkReachability internetReachability =>
			Engine.NetworkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		/// <summary>
		/// These are fixed values: Android, and not the editor, whatever the host runs on. Unity
		/// reports the real platform.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;

		/// <summary>
		/// Only records the address and opens nothing, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) => Engine.OpenedUrls.Add(url);
		public static void Quit() => Engine.QuitRequested = true;
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> sValues;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		private static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null)
				{
					sValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return sValues;
			}
		}

		private static void Set(string key, string typed)
		{
			Values[key] = typed;
			Save();
		}

		private static string Get(string key, char type)
		{
			return Values.TryGetValue(key, out string typed) && typed[0] == type ? typed.Substring(2) : null;
		}

		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, "s:" + value);

		public static int GetInt(string key, int defaultValue = 0)
		{
			string value = Get(key, 'i');
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log.WriteLine(message);
		public static void LogError(object message) => Engine.Log.WriteLine("Error: " + message);
		/// <summary>
		/// The body is empty here, whereas Unity's Break pauses the editor.
		/// </summary>
		public static void Break()
		{
		}
	}

	public static class Resources
	{
		/// <summary>The prefab or asset the host registered under that name, or null.</summary>
		public static Object Load(string path) => Engine.Resources.TryGetValue(path, out Object asset) ? asset : null;
	}

	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		AutoRotation = 5
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	/// <summary>A fixed landscape screen.</summary>
	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static int sleepTimeout { get; set; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Keeps only the name and ignores the length, channel count, frequency and stream flag.
		/// The clip therefore holds no samples, unlike Unity's.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	/// <summary>No sound device: it keeps what it would play.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying turns false only through Stop, so a clip that doesn't loop never finishes
		/// here. In Unity, isPlaying goes false when such a clip ends.
		/// </summary>
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal bool done;
		internal int frame;
		internal float resumeAt;
	}

	/// <summary>Waits game time: Time.timeScale 0 holds it.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		/// <summary>
		/// Takes one required type, while Unity's attribute also accepts two or three.
		/// </summary>
		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
