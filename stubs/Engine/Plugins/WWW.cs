// Stand-in for Unity's WWW, WWWForm and Caching: real HTTP requests through HttpClient, done
// synchronously in the constructor so runs are deterministic. Environment setting WWW_REDIRECT
// (e.g. http://127.0.0.1:5123) sends every request there, keeping its path and query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	internal static class PluginPaths
	{
		public static string Root { get { return Application.DataRoot; } }
		public static string Dir(string name)
		{
			string d = Path.Combine(Root, name);
			Directory.CreateDirectory(d);
			return d;
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		internal HttpContent ToContent() { return new FormUrlEncodedContent(fields); }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public string url { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		AssetBundle bundle;
		public AssetBundle assetBundle { get { return bundle ?? (bundle = AssetBundle.Parse(bytes, url)); } }

		public WWW(string url) { Request(url, null); }
		public WWW(string url, WWWForm form) { Request(url, form); }

		WWW() { }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Path.Combine(PluginPaths.Dir("bundles"), Hash(url) + "_" + version);
			if (File.Exists(file)) return new WWW { url = url, bytes = File.ReadAllBytes(file) };
			var w = new WWW(url);
			if (w.error == null) File.WriteAllBytes(file, w.bytes);
			return w;
		}

		static string Hash(string s) { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))); }

		void Request(string u, WWWForm form)
		{
			url = u;
			Uri uri;
			if (!Uri.TryCreate(u, UriKind.Absolute, out uri)) { error = "Malformed URL"; return; }
			if (uri.IsFile)
			{
				if (File.Exists(uri.LocalPath)) bytes = File.ReadAllBytes(uri.LocalPath);
				else error = "Couldn't open file " + uri.LocalPath;
				return;
			}
			string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			if (!string.IsNullOrEmpty(redirect)) uri = new Uri(new Uri(redirect).GetLeftPart(UriPartial.Authority) + uri.PathAndQuery);
			try
			{
				var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (form != null) req.Content = form.ToContent();
				using (var resp = client.Send(req))
				{
					bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					int code = (int)resp.StatusCode;
					string status = code + " " + resp.ReasonPhrase;
					responseHeaders["STATUS"] = "HTTP/1.1 " + status;
					foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
					foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
					if (code >= 400) error = status;
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException)
			{
				error = "Cannot connect to destination host";
			}
		}

		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		public void Dispose() { }
	}

	public static class Caching
	{
		public static bool CleanCache()
		{
			foreach (string f in Directory.GetFiles(PluginPaths.Dir("bundles"))) File.Delete(f);
			return true;
		}
	}
}
