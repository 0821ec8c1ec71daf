// Stand-in for Unity's engine: the device side (Application, Screen, Handheld, Debug, Random,
// Resources, audio, SystemInfo) and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		// Extras: what the app asked of the device.
		public static List<string> OpenedURLs = new List<string>();
		public static bool QuitCalled;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static string version { get { return Environment.GetEnvironmentVariable("ANDROID_VERSION_NAME") ?? "1.0"; } }

		static string tempRoot;
		// Extra: the data root (UNITY_DATA_ROOT, else a fresh temporary folder for this process).
		public static string DataRoot
		{
			get
			{
				var r = Environment.GetEnvironmentVariable("UNITY_DATA_ROOT");
				if (string.IsNullOrEmpty(r)) r = tempRoot ?? (tempRoot = Path.Combine(Path.GetTempPath(), "unity-data-" + Guid.NewGuid().ToString("N")));
				Directory.CreateDirectory(r);
				return r;
			}
		}
		static string Sub(string n) { var p = Path.Combine(DataRoot, n); Directory.CreateDirectory(p); return p; }
		public static string persistentDataPath { get { return Sub("persistent"); } }
		public static string temporaryCachePath { get { return Sub("cache"); } }

		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { QuitCalled = true; Debug.Log("Application.Quit"); }
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			Player.screenshots.Add(Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename));
		}
		internal static void ResetRecorded() { OpenedURLs.Clear(); QuitCalled = false; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool fullScreen = true, autorotateToPortrait = true, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	public static class Handheld
	{
		public static bool activityIndicatorVisible;
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { }
		public static void StartActivityIndicator() { activityIndicatorVisible = true; }
		public static void StopActivityIndicator() { activityIndicatorVisible = false; }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		static readonly object gate = new object();
		static void Write(string prefix, object m)
		{
			var s = (m == null ? "Null" : m.ToString()).Replace("\r", "").Replace("\n", " ");
			lock (gate) Console.Out.WriteLine(prefix + s);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogFormat(string f, params object[] a) { Write("", string.Format(f, a)); }
		public static void LogWarningFormat(string f, params object[] a) { Write("Warning: ", string.Format(f, a)); }
		public static void LogErrorFormat(string f, params object[] a) { Write("Error: ", string.Format(f, a)); }
		public static void LogException(Exception e)
		{
			var st = e.StackTrace?.Split('\n')[0].Trim() ?? "";
			Write("Exception: ", e.GetType().Name + ": " + e.Message + " " + st);
		}
		public static void LogException(Exception e, Object context) { LogException(e); }
		public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
	}

	public static class Random
	{
		static int _seed;
		static System.Random rng = new System.Random(0);
		public static int seed { get { return _seed; } set { InitState(value); } }
		public static void InitState(int s) { _seed = s; rng = new System.Random(s); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static float value { get { return (float)rng.NextDouble(); } }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			var n = Path.GetFileName(path);
			if (type == typeof(AudioClip)) return new AudioClip { name = n };
			return null;
		}
		public static Object Load(string path) { return null; }
		public static void UnloadUnusedAssets() { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get { return 0f; } }
		public int samples { get { return 0; } }
		public int channels { get { return 1; } }
		public int frequency { get { return 44100; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool mute, loop, playOnAwake = true;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }
		public void Play() { playing = loop; }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type a, Type b = null, Type c = null) { m_Type0 = a; m_Type1 = b; m_Type2 = c; }
	}
}
