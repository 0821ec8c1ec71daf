/*
 * Drives the app through server failures and an app update against its server. Tests that change
 * server data copy the data folder, start their own StubServer on it and point WWW_REDIRECT there,
 * at a closed port or at a small local listener. Each test that redirects puts WWW_REDIRECT back
 * to the shared Server in a finally block, so later tests reach it again. Post calls the server's
 * API directly, outside the app, to change state behind the app's back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Text.Json;
using ShopServer;
using UnityEngine;
using Vuforia;
using Xunit;

/// <summary>Server errors and new app version.</summary>
public class ErrorTests : AppTest
{
	/// <summary>
	/// Sets the same variable that AppTest points at the shared server; callers restore it in
	/// finally.
	/// </summary>
	static void Redirect(string url)
	{
		Environment.SetEnvironmentVariable("WWW_REDIRECT", url);
	}

	static Dictionary<string, string> Post(StubServer server, string api, string form)
	{
		using (var http = new HttpClient())
		{
			var body = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			string text = http.PostAsync(server.BaseUrl + "/cn/api/" + api, body).Result.Content.ReadAsStringAsync().Result;
			// Each JSON value is flattened with JsonElement.ToString, so a number comes back as
			// its text, e.g. "200".
			return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text).ToDictionary(e => e.Key, e => e.Value.ToString());
		}
	}

	static void Found(string marker)
	{
		// First throws when no trackable has that name.
		TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().First(t => t.TrackableName == marker).OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
	}

	[Fact]
	public void ServerErrorsShowTheirAlerts()
	{
		// A copy is used because this test rewrites campaign_data.json, which the server reads
		// again for each campaign call.
		string data = CopyData(), campaign = Path.Combine(data, "assets/json/campaign_data.json");
		// Touching Server runs AppTest's static start-up now, which sets WWW_REDIRECT itself; done
		// later, it would overwrite this test's redirect.
		Assert.NotNull(Server);
		using (var server = new StubServer(data))
		{
			server.Start();
			Redirect(server.BaseUrl);
			try
			{
				string device = FirstRunToMenu();
				// Nothing answers there, so the app's first request fails and the error alert
				// appears.
				Redirect(TransferTests.ClosedPort());
				Start(device);
				Run("wait 5");
				Assert.True(Active(V + "ErrorAlertView/BG/OKButton"));
				// Redirected back before OK, so the retry from the splash reaches the server.
				Redirect(server.BaseUrl);
				Run("click " + V + "ErrorAlertView/BG/OKButton");
				Assert.True(Active("UICamera/SplashView"));
				Run("wait 10", "click " + V + "TutorialPupupView/CloseButton", "wait 2");

				string text = File.ReadAllText(campaign);
				Found("copi_01");
				// The id changes while the marker is tracked, so the server's campaign check
				// answers 500/99. Replace needs the exact text "\"campaign_id\": 1"; if the file
				// is formatted otherwise, nothing changes and the check at the next alert fails.
				File.WriteAllText(campaign, text.Replace("\"campaign_id\": 1", "\"campaign_id\": 2"));
				Run("wait 2", "marker copi_01 lost");
				Assert.Equal("06_alert_02_newdata-", TransferTests.AlertText("SuccessAlertView"));
				// Restored before OK, so the reload that follows reads campaign 1 again.
				File.WriteAllText(campaign, text);
				Run("click " + V + "SuccessAlertView/BG/OKButton");
				Assert.True(Active("UICamera/SplashView"));
				Run("wait 10", "click " + V + "TutorialPupupView/CloseButton", "wait 2");

				var other = Post(server, "register_device", "dummy=1");
				string token = Post(server, "get_device_move_code", "user_id=" + PlayerData.Instance.UserId + "&device_id=" + PlayerData.Instance.DeviceId)["token"];
				// The token belongs to the app's user and the move is completed from the other
				// device, so owner differs from the caller: the app's device goes into
				// movedDevices, and its next call gets error 5, shown as the data-transfer alert.
				Post(server, "complete_device_move", "token=" + token + "&user_id=" + other["user_id"] + "&device_id=" + other["device_id"]);
				Run("marker copi_01 found", "wait 2");
				Assert.Equal("06_alert_02_datatransferhas-", TransferTests.AlertText("SuccessAlertView"));
			}
			finally { Redirect(Server.BaseUrl); }
		}
	}

	[Fact]
	public void AUserCheckAnsweredWithoutAUserReportsNoMove()
	{
		FirstRunToMenu();
		string url = TransferTests.ClosedPort();
		var listener = new System.Net.HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		// Answers every request with a bare status 200 and no user object; the thread ends when
		// Close makes GetContext throw.
		new System.Threading.Thread(() =>
		{
			try
			{
				while (true)
				{
					var c = listener.GetContext();
					byte[] body = System.Text.Encoding.UTF8.GetBytes("{\"status\":200}");
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		// A nullable bool, so Assert.False also fails if the callback never ran and moved stays
		// null.
		bool? moved = null;
		Redirect(url);
		try { Singleton<PlayerData>.Instance.checkUserStatus(r => moved = r); Run("wait 1"); }
		finally { Redirect(Server.BaseUrl); listener.Close(); }
		Assert.False(moved);
	}

	[Fact]
	public void NewerAppVersionStopsStartUpAtTheUpdateAlert()
	{
		string device = FirstRunToMenu();
		string saved = Environment.GetEnvironmentVariable("ANDROID_VERSION_NAME");
		try
		{
			// Restored in finally; a saved null removes the variable again.
			Environment.SetEnvironmentVariable("ANDROID_VERSION_NAME", "0.9");
			Start(device);
			Run("wait 5");
			Assert.Equal("06_alert_03_anewappisavailable-", TransferTests.AlertText("SuccessAlertView"));
			Run("click " + V + "SuccessAlertView/BG/OKButton", "wait 5");
			// The page opens under the public host and country cn, not under the redirect URL.
			Assert.Equal("https://kids.shop.example/cn/assets/html/app.html", Application.OpenedURLs.Single());
			Assert.True(Active(V + "SuccessAlertView"));
			Assert.False(Active(V + "TutorialPupupView") || Active(V + "DataLoadView"));
			Assert.Equal(0, Controller.Instance.loadCount);
		}
		finally { Environment.SetEnvironmentVariable("ANDROID_VERSION_NAME", saved); }
	}

	[Fact]
	public void InBodyErrorsShowNoAlertWhenUserAndCampaignAreUnchanged()
	{
		string data = CopyData();
		// Static files that carry error codes in their body, fetched as assets, so no user state
		// on the server changes.
		File.WriteAllText(Path.Combine(data, "assets/json/e5.json"), "{\"status\":400,\"error_code\":5}");
		File.WriteAllText(Path.Combine(data, "assets/json/e99.json"), "{\"status\":500,\"error_code\":99}");
		Assert.NotNull(Server);
		using (var server = new StubServer(data))
		{
			server.Start();
			Redirect(server.BaseUrl);
			try
			{
				FirstRunToMenu();
				var codes = new List<int>();
				ApiManager.Instance.request((code, text) => codes.Add(code), "https://kids.shop.example/cn/assets/json/e5.json");
				ApiManager.Instance.request((code, text) => codes.Add(code), "https://kids.shop.example/cn/assets/json/e99.json");
				Run("wait 1");
				// The recorded codes are HTTP statuses, 200 for both, though the bodies hold 400
				// and 500.
				Assert.Equal(new[] { 200, 200 }, codes);
				Assert.False(Active(V + "SuccessAlertView") || Active(V + "ErrorAlertView"));
			}
			finally { Redirect(Server.BaseUrl); }
		}
	}
}
