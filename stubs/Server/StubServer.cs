// Replacement of the shop's HTTP server (the app's https://kids.shop.example/<country>/... host):
// static files from the data folder and the app's API, with its state kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace ShopServer
{
	public class StubServer : IDisposable
	{
		class User
		{
			public string Id;
			public string DeviceId;                 // the device that holds the user now
			public int Status;                      // 0 active, 1 locked
			public string PushToken = "";
			public Dictionary<int, string[]> Badges = new Dictionary<int, string[]>(); // campaign -> img url, version
			public Dictionary<int, SortedSet<int>> Charas = new Dictionary<int, SortedSet<int>>();
		}

		readonly string dataDir;
		readonly int requestedPort;
		readonly object gate = new object();
		readonly Dictionary<string, User> users = new Dictionary<string, User>();
		readonly Dictionary<string, string> devices = new Dictionary<string, string>();   // device -> user
		readonly HashSet<string> movedDevices = new HashSet<string>();
		readonly Dictionary<string, string> moveTokens = new Dictionary<string, string>(); // token -> user
		readonly Random random = new Random();
		HttpListener listener;
		Thread thread;
		int nextId = 1000;

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		public StubServer(string dataDir = null, int port = 0)
		{
			this.dataDir = Path.GetFullPath(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
			requestedPort = port;
		}

		public void Start()
		{
			if (listener != null) return;
			for (int attempt = 0; ; attempt++)
			{
				Port = requestedPort != 0 ? requestedPort : FreePort();
				var l = new HttpListener();
				l.Prefixes.Add(BaseUrl + "/");
				try { l.Start(); listener = l; break; }
				catch (HttpListenerException) { l.Close(); if (requestedPort != 0 || attempt >= 5) throw; }
			}
			thread = new Thread(Serve) { IsBackground = true, Name = "StubServer" };
			thread.Start();
		}

		public void Stop()
		{
			var l = listener;
			listener = null;
			if (l == null) return;
			try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
			thread?.Join(2000);
		}

		public void Dispose() { Stop(); }

		static int FreePort()
		{
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int port = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return port;
		}

		// ---- what a test sees of the server's side ----

		public IReadOnlyCollection<string> UserIds { get { lock (gate) return users.Keys.ToList(); } }

		/// <summary>The device that holds the user now (changes with a data transfer), or null.</summary>
		public string DeviceOf(string userId) { lock (gate) return users.TryGetValue(userId ?? "", out var u) ? u.DeviceId : null; }

		/// <summary>The push id stored by register_push_token, or null.</summary>
		public string PushToken(string userId)
		{
			lock (gate) return users.TryGetValue(userId ?? "", out var u) && u.PushToken != "" ? u.PushToken : null;
		}

		/// <summary>The character indexes the user has caught in that campaign.</summary>
		public IReadOnlyList<int> Characters(string userId, int campaignId)
		{
			lock (gate) return users.TryGetValue(userId ?? "", out var u) && u.Charas.TryGetValue(campaignId, out var s) ? s.ToList() : new List<int>();
		}

		/// <summary>Locks (user_status 1) or unlocks the user.</summary>
		public void SetLocked(string userId, bool locked) { lock (gate) if (users.TryGetValue(userId ?? "", out var u)) u.Status = locked ? 1 : 0; }

		// ---- serving ----

		void Serve()
		{
			var l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			try
			{
				string[] seg = ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
					.Select(Uri.UnescapeDataString).ToArray();
				int i = seg.Length > 0 && (seg[0] == "api" || seg[0] == "assets") ? 0 : 1;   // domain segment optional
				string domain = i == 1 ? seg[0] : "";
				if (seg.Length > i + 1 && seg[i] == "assets")
					ServeFile(ctx, domain, seg.Skip(i + 1).ToArray());
				else if (seg.Length == i + 2 && seg[i] == "api")
					ServeApi(ctx, seg[i + 1]);
				else
					Send(ctx, 404, "text/plain", "not found");
			}
			catch (Exception e)
			{
				try { Send(ctx, 500, "text/plain", e.Message); } catch (Exception) { }
			}
		}

		static void Send(HttpListenerContext ctx, int code, string type, string text) { Send(ctx, code, type, Encoding.UTF8.GetBytes(text)); }

		static void Send(HttpListenerContext ctx, int code, string type, byte[] body)
		{
			ctx.Response.StatusCode = code;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		void ServeFile(HttpListenerContext ctx, string domain, string[] rest)
		{
			if (rest.Any(s => s == ".." || s == "." || s.Contains('\\'))) { Send(ctx, 404, "text/plain", "not found"); return; }
			string path = null;
			if (domain != "")
			{
				string d = Path.Combine(dataDir, domain, "assets", Path.Combine(rest));
				if (File.Exists(d)) path = d;
			}
			path = path ?? Path.Combine(dataDir, "assets", Path.Combine(rest));
			if (!Path.GetFullPath(path).StartsWith(dataDir) || !File.Exists(path)) { Send(ctx, 404, "text/plain", "not found"); return; }
			Send(ctx, 200, ContentType(path), File.ReadAllBytes(path));
		}

		static string ContentType(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".json": return "application/json; charset=utf-8";
				case ".html": return "text/html; charset=utf-8";
				case ".png": return "image/png";
				case ".xml": return "text/xml; charset=utf-8";
				case ".txt": return "text/plain; charset=utf-8";
				default: return "application/octet-stream";
			}
		}

		/// <summary>Thrown for a request the server cannot answer: becomes an HTTP 400.</summary>
		class BadRequest : Exception { public BadRequest(string m) : base(m) { } }

		void ServeApi(HttpListenerContext ctx, string name)
		{
			NameValueCollection p = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
			if (ctx.Request.HasEntityBody)
			{
				string body;
				using (var r = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding ?? Encoding.UTF8)) body = r.ReadToEnd();
				p.Add(HttpUtility.ParseQueryString(body));
			}
			object result;
			try
			{
				lock (gate) result = Api(name, p);
			}
			catch (BadRequest e) { Send(ctx, 400, "text/plain", e.Message); return; }
			if (result == null) { Send(ctx, 404, "text/plain", "unknown api"); return; }
			Send(ctx, 200, "application/json; charset=utf-8", JsonSerializer.Serialize(result));
		}

		static Dictionary<string, object> Ok() { return new Dictionary<string, object> { { "status", 200 } }; }

		static Dictionary<string, object> Error(int status, int code, string msg)
		{
			return new Dictionary<string, object> { { "status", status }, { "error_code", code }, { "error_msg", msg } };
		}

		static string Need(NameValueCollection p, string key)
		{
			string v = p[key];
			if (string.IsNullOrEmpty(v)) throw new BadRequest("missing " + key);
			return v;
		}

		static int NeedInt(NameValueCollection p, string key)
		{
			if (!int.TryParse(Need(p, key), out int v)) throw new BadRequest("bad " + key);
			return v;
		}

		/// <summary>The current campaign, read from the data folder on each use (a test may change it).</summary>
		Dictionary<string, JsonElement> Campaign()
		{
			string text = File.ReadAllText(Path.Combine(dataDir, "assets", "json", "campaign_data.json"));
			return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text);
		}

		static string Str(Dictionary<string, JsonElement> c, string key)
		{
			return c.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : "";
		}

		static int Int(Dictionary<string, JsonElement> c, string key)
		{
			return c.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : 0;
		}

		string NewId(string prefix) { return prefix + (nextId++) + random.Next(100, 1000); }

		/// <summary>Finds the user that this device holds, or gives the error to answer.</summary>
		User Identify(NameValueCollection p, out object error)
		{
			string userId = Need(p, "user_id"), deviceId = Need(p, "device_id");
			error = null;
			if (movedDevices.Contains(deviceId)) { error = Error(400, 5, "the data of this device was moved to another device"); return null; }
			if (!users.TryGetValue(userId, out var u) || u.DeviceId != deviceId) { error = Error(400, 1, "unknown user"); return null; }
			if (u.Status == 1) { error = Error(400, 2, "account locked"); return null; }
			return u;
		}

		object Api(string name, NameValueCollection p)
		{
			object error;
			User u;
			switch (name)
			{
				case "register_device":
					{
						var nu = new User { Id = NewId("U"), DeviceId = NewId("D") };
						users[nu.Id] = nu;
						devices[nu.DeviceId] = nu.Id;
						var r = Ok();
						r["user_id"] = nu.Id;
						r["device_id"] = nu.DeviceId;
						return r;
					}
				case "get_user_info":
					{
						string userId = Need(p, "user_id"), deviceId = Need(p, "device_id");
						int status;
						string gsm = "";
						if (movedDevices.Contains(deviceId)) status = 2;
						else if (users.TryGetValue(userId, out u) && u.DeviceId == deviceId) { status = u.Status; gsm = u.PushToken; }
						else return Error(400, 1, "unknown user");
						var r = Ok();
						r["user"] = new Dictionary<string, object> { { "user_status", status }, { "android_gsm_code", gsm } };
						return r;
					}
				case "get_batch_list":
					{
						if ((u = Identify(p, out error)) == null) return error;
						var r = Ok();
						r["batch_list"] = u.Badges.OrderBy(b => b.Key).Select(b => new Dictionary<string, object> {
							{ "campaign_id", b.Key }, { "batch_img_url", b.Value[0] }, { "batch_img_version", int.Parse(b.Value[1]) } }).ToList();
						return r;
					}
				case "register_batch":
					{
						int campaignId = NeedInt(p, "campaign_id");
						if ((u = Identify(p, out error)) == null) return error;
						var c = Campaign();
						if (campaignId != Int(c, "campaign_id")) return Error(500, 99, "the campaign has changed");
						bool held = u.Badges.ContainsKey(campaignId);
						if (!held) u.Badges[campaignId] = new[] { Str(c, "batch_img_url"), Int(c, "batch_img_version").ToString() };
						var r = held ? Error(411, 11, "the badge is held already") : Ok();
						r["batch_alert_img_url"] = Str(c, "batch_alert_img_url");
						r["batch_alert_img_version"] = Int(c, "batch_alert_img_version");
						return r;
					}
				case "get_device_move_code":
					{
						if ((u = Identify(p, out error)) == null) return error;
						string token;
						do token = random.Next(10000000, 100000000).ToString(); while (moveTokens.ContainsKey(token));
						moveTokens[token] = u.Id;
						var r = Ok();
						r["token"] = token;
						return r;
					}
				case "complete_device_move":
					{
						string token = (p["token"] ?? "").Trim();
						if ((u = Identify(p, out error)) == null) return error;
						if (!moveTokens.TryGetValue(token, out string ownerId) || !users.TryGetValue(ownerId, out var owner))
							return Error(400, 4, "the transfer code is wrong");
						moveTokens.Remove(token);
						if (owner != u)
						{
							movedDevices.Add(owner.DeviceId);
							devices.Remove(owner.DeviceId);
							devices[u.DeviceId] = owner.Id;
							owner.DeviceId = u.DeviceId;
							owner.PushToken = "";
							users.Remove(u.Id);
						}
						var r = Ok();
						r["user_id"] = owner.Id;
						r["device_id"] = owner.DeviceId;
						return r;
					}
				case "get_chara":
					{
						int campaignId = NeedInt(p, "campaign_id");
						if ((u = Identify(p, out error)) == null) return error;
						var c = Campaign();
						if (campaignId != Int(c, "campaign_id")) return Error(500, 99, "the campaign has changed");
						int index = random.Next(1, Math.Max(1, Int(c, "character_max_num")) + 1);
						if (!u.Charas.TryGetValue(campaignId, out var set)) u.Charas[campaignId] = set = new SortedSet<int>();
						set.Add(index);
						var r = Ok();
						r["character_index"] = index;
						return r;
					}
				case "get_chara_list":
					{
						int campaignId = NeedInt(p, "campaign_id");
						if ((u = Identify(p, out error)) == null) return error;
						if (campaignId != Int(Campaign(), "campaign_id")) return Error(500, 99, "the campaign has changed");
						var r = Ok();
						r["character_list"] = (u.Charas.TryGetValue(campaignId, out var set) ? set.ToList() : new List<int>())
							.Select(i => new Dictionary<string, object> { { "character_index", i } }).ToList();
						return r;
					}
				case "register_push_token":
					{
						if ((u = Identify(p, out error)) == null) return error;
						string id = p["android_gsm_code"];
						if (string.IsNullOrEmpty(id)) id = p["ios_device_token"];
						if (string.IsNullOrEmpty(id)) throw new BadRequest("missing android_gsm_code");
						u.PushToken = id;
						return Ok();
					}
			}
			return null;
		}
	}
}
