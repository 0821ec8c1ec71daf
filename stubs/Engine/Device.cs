// Stand-in for Unity's engine: the device side (Application, Screen, Handheld, Debug, Random,
// Resources, audio, SystemInfo) and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		// Extras: what the app asked of the device.
		public static List<string> OpenedURLs = new List<string>();
		public static bool QuitCalled;

		/// <summary>
		/// Fixed to Android in this stub; Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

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

		/// <summary>
		/// OpenURL and Quit only record the call here; Unity opens the URL and quits the player.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { QuitCalled = true; Debug.Log("Application.Quit"); }
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			Player.screenshots.Add(Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename));
		}
		internal static void ResetRecorded() { OpenedURLs.Clear(); QuitCalled = false; }
	}

	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() { }
	}

	public static class Debug
	{
		static readonly object gate = new object();
		static void Write(string prefix, object m)
		{
			var s = (m == null ? "Null" : m.ToString()).Replace("\r", "").Replace("\n", " ");
			lock (gate) Console.Out.WriteLine(prefix + s);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception e)
		{
			var st = e.StackTrace?.Split('\n')[0].Trim() ?? "";
			Write("Exception: ", e.GetType().Name + ": " + e.Message + " " + st);
		}
	}

	public static class Random
	{
		static int _seed;
		static System.Random rng = new System.Random(0);
		public static int seed { get { return _seed; } set { InitState(value); } }
		public static void InitState(int s) { _seed = s; rng = new System.Random(s); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			var n = Path.GetFileName(path);
			// Any path gives a new empty AudioClip, and any other type gives null; Unity loads the
			// asset stored at that path.
			if (type == typeof(AudioClip)) return new AudioClip { name = n };
			return null;
		}
	}

	public sealed class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		/// <summary>
		/// Play makes no sound here, since its body is empty.
		/// </summary>
		public void Play() { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type a, Type b = null, Type c = null) { m_Type0 = a; m_Type1 = b; m_Type2 = c; }
	}
}
