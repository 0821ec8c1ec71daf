// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy) and
// the Android device behind it. The device serves in C# only the Java classes the app names: the
// player activity, its context and package info, external storage, the media scanner and the
// app's own plug-ins (screen camera rotation, activity indicator, web view dialog). Any other
// class throws as JNI would. AndroidDevice records what the device was asked to do.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = AndroidDevice.Check(className);
			AndroidDevice.Construct(this, args);
		}
		internal AndroidJavaObject(string className, bool device) { this.className = className; }

		public void Call(string methodName, params object[] args) { AndroidDevice.Invoke(this, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Invoke(this, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { AndroidDevice.Invoke(className, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevice.Invoke(className, methodName, args); }
		public T Get<T>(string fieldName)
		{
			object v;
			if (!fields.TryGetValue(fieldName, out v)) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
			return (T)v;
		}
		public T GetStatic<T>(string fieldName) { return (T)AndroidDevice.GetStatic(className, fieldName); }
		/// <summary>
		/// Any field name is stored without a lookup, whereas through JNI a static field that the
		/// Java class lacks raises an exception.
		/// </summary>
		public void SetStatic<T>(string fieldName, T val) { AndroidDevice.statics[className + "." + fieldName] = val; }
		/// <summary>
		/// This stub does nothing, while Unity's Dispose releases the Java reference behind the
		/// object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(AndroidDevice.Check(className), true) { }
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && m.GetParameters().Length == args.Length)
						return m.Invoke(this, args) as AndroidJavaObject;
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaInterface + "." + methodName);
		}
	}

	public static class AndroidDevice
	{
		public static List<string> DialogURLs = new List<string>();
		public static bool IndicatorVisible;
		public static List<string> ScannedFiles = new List<string>();
		internal static readonly Dictionary<string, object> statics = new Dictionary<string, object>();

		const string Player = "com.unity3d.player.UnityPlayer", Activity = "android.app.Activity",
			Context = "android.content.Context", PackageManager = "android.content.pm.PackageManager",
			PackageInfo = "android.content.pm.PackageInfo", Env = "android.os.Environment", JFile = "java.io.File",
			Scanner = "android.media.MediaScannerConnection", Uri = "android.net.Uri",
			Camera = "com.nordedex.kidscamera.screencameraplugin.ScreenCamera",
			Indicator = "com.nordedex.kidscamera.indcator.Indcator",
			Dialog = "com.nordedex.kidscamera.webviewdialog.WebViewDialog";
		static readonly HashSet<string> known = new HashSet<string> { Player, Activity, Context, PackageManager, PackageInfo, Env, JFile, Scanner, Uri, Camera, Indicator, Dialog };

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook() { UnityEngine.Player.OnReset += Reset; }

		// Device restart (run by Player.Reset): recorded calls, plug-in state and trackers cleared,
		// PlayerPrefs re-read from its file.
		public static void Reset()
		{
			DialogURLs.Clear();
			ScannedFiles.Clear();
			IndicatorVisible = false;
			statics.Clear();
			ImagePicker.OpenCount = 0;
			UniClipboard.value = null;
			Vuforia.TrackerManager.Reset();
			PreviewLabs.PlayerPrefs.Reload();
		}

		internal static string Check(string className)
		{
			if (!known.Contains(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return className;
		}

		static AndroidJavaObject New(string cls, params (string, object)[] fields)
		{
			var o = new AndroidJavaObject(cls, true);
			foreach (var f in fields) o.fields[f.Item1] = f.Item2;
			return o;
		}

		internal static void Construct(AndroidJavaObject o, object[] args)
		{
			// Every class except the indicator plug-in refuses construction, even ones such as
			// java.io.File that have public constructors on a real device, and the indicator
			// ignores its constructor arguments.
			if (o.className != Indicator) throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> of " + o.className);
		}

		internal static object GetStatic(string cls, string field)
		{
			object v;
			if (statics.TryGetValue(cls + "." + field, out v)) return v;
			if (cls == Player && field == "currentActivity") return New(Activity);
			if (cls == PackageManager && field == "GET_ACTIVITIES") return 1;
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + cls + "." + field);
		}

		internal static object Invoke(AndroidJavaObject o, string method, object[] args)
		{
			string cls = o.className;
			if (cls == Activity || cls == Context)
			{
				if (method == "getApplicationContext") return New(Context);
				if (method == "getPackageManager") return New(PackageManager);
				if (method == "getPackageName") return "com.nordedex.kidscamera";
			}
			if (cls == PackageManager && method == "getPackageInfo")
				return New(PackageInfo, ("packageName", args[0]), ("versionName", Environment.GetEnvironmentVariable("ANDROID_VERSION_NAME") ?? "1.0"));
			if (cls == JFile && (method == "getPath" || method == "getAbsolutePath")) return o.fields["path"];
			if (cls == Uri && method == "toString") return o.fields["uri"];
			if (cls == Indicator && method == "setEnableIndicator")
			{
				IndicatorVisible = (bool)args[0];
				Debug.Log("Indicator " + (IndicatorVisible ? "shown" : "hidden"));
				return null;
			}
			return Invoke(cls, method, args);
		}

		internal static object Invoke(string cls, string method, object[] args)
		{
			if (cls == Env && method == "getExternalStorageDirectory") return New(JFile, ("path", PluginPaths.Dir("sdcard")));
			if (cls == Scanner && method == "scanFile")
			{
				var proxy = (AndroidJavaProxy)args[3];
				foreach (string p in (string[])args[1])
				{
					ScannedFiles.Add(p);
					Debug.Log("MediaScanner scanned " + p);
					var uri = File.Exists(p) ? New(Uri, ("uri", "content://media/external/images/media/" + ScannedFiles.Count)) : null;
					// Android reports the scan later, from the scanner's thread: here at the end of the frame.
					if (proxy != null) UnityEngine.Player.deviceCallbacks.Add(() => proxy.Invoke("onScanCompleted", new object[] { p, uri }));
				}
				return null;
			}
			if (cls == Camera && method == "orientationAndroidPict")
			{
				RotatePng(Path.Combine((string)args[0], (string)args[1]), Convert.ToInt32(args[2]));
				return null;
			}
			if (cls == Dialog && method == "Call")
			{
				object url;
				statics.TryGetValue(Dialog + ".url", out url);
				DialogURLs.Add(url as string);
				Debug.Log("WebViewDialog opens " + url);
				return null;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + cls + "." + method);
		}

		// Turns an 8-bit, non-interlaced PNG by a multiple of 90 degrees (positive = clockwise): the
		// rows are inflated and unfiltered, the pixels turned and the rows deflated again, unfiltered,
		// into one IDAT; IHDR takes the turned size, the other chunks stay.
		static void RotatePng(string path, int degrees)
		{
			int turn = (degrees / 90 % 4 + 4) % 4;
			if (turn == 0 || !File.Exists(path)) return;
			byte[] b = File.ReadAllBytes(path);
			var chunks = new List<(string type, byte[] data)>();
			for (int i = 8; i + 12 <= b.Length; i += 12 + Texture2D.BE(b, i))
				chunks.Add((Encoding.ASCII.GetString(b, i + 4, 4), b[(i + 8)..(i + 8 + Texture2D.BE(b, i))]));
			byte[] ihdr = chunks[0].data;
			int w = Texture2D.BE(ihdr, 0), h = Texture2D.BE(ihdr, 4);
			int bpp = new[] { 1, 0, 3, 1, 2, 0, 4 }[ihdr[9]] * ihdr[8] / 8, stride = w * bpp;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(new MemoryStream(chunks.Where(c => c.type == "IDAT").SelectMany(c => c.data).ToArray()), CompressionMode.Decompress)) z.CopyTo(raw);
			byte[] r = raw.ToArray(), px = new byte[h * stride];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < stride; x++)
				{
					int a = x >= bpp ? px[y * stride + x - bpp] : 0, u = y > 0 ? px[(y - 1) * stride + x] : 0, c = x >= bpp && y > 0 ? px[(y - 1) * stride + x - bpp] : 0;
					int pa = Math.Abs(u - c), pb = Math.Abs(a - c), pc = Math.Abs(a + u - 2 * c), f = r[y * (stride + 1)];
					int predicted = f == 1 ? a : f == 2 ? u : f == 3 ? (a + u) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? u : c) : 0;
					px[y * stride + x] = (byte)(r[y * (stride + 1) + 1 + x] + predicted);
				}
			int tw = turn == 2 ? w : h, th = turn == 2 ? h : w;
			var rows = new MemoryStream();
			using (var z = new ZLibStream(rows, CompressionLevel.Fastest, true))
				for (int ty = 0; ty < th; ty++)
				{
					z.WriteByte(0);
					for (int tx = 0; tx < tw; tx++)
					{
						int x = turn == 1 ? ty : turn == 2 ? w - 1 - tx : w - 1 - ty, y = turn == 1 ? h - 1 - tx : turn == 2 ? h - 1 - ty : tx;
						z.Write(px, y * stride + x * bpp, bpp);
					}
				}
			Texture2D.Put(ihdr, 0, tw); Texture2D.Put(ihdr, 4, th);
			var png = new MemoryStream();
			png.Write(b, 0, 8);
			bool idat = false;
			foreach (var chunk in chunks)
				if (chunk.type != "IDAT") Texture2D.Chunk(png, chunk.type, chunk.data);
				else if (!idat) { Texture2D.Chunk(png, "IDAT", rows.ToArray()); idat = true; }
			File.WriteAllBytes(path, png.ToArray());
			Debug.Log("ScreenCamera rotated " + path + " by " + degrees);
		}
	}
}
