/*
 * Tests how marker data is downloaded or reused, which handler each target under VuforiaRoot gets,
 * and what finding or losing a marker shows. Each test drives the app with Run commands. Some
 * tests restart it with Start on the same device folder, so saved files and PlayerPrefs carry over
 * between runs. Tests that need other server data start a second StubServer over a copied, edited
 * data folder and point WWW_REDIRECT at it. Each of them resets WWW_REDIRECT to the shared
 * Server's URL in a finally block, because later runs depend on it.
 */
using System;
using System.IO;
using ShopServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MarkerTests : AppTest
{
	/// <summary>
	/// T is the top menu view's path; tests assert it is active to see that the menu came back
	/// after content closed.
	/// </summary>
	const string T = V + "TopMenuListView";
	/// <summary>
	/// Data is the assets folder beside the StubServer assembly; its marker files are the reference
	/// copies that downloaded files must equal.
	/// </summary>
	static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(StubServer).Assembly.Location), "data", "assets");

	/// <summary>
	/// GameObject.Find returns null when the target was never created, which is how a target
	/// missing from the local xml is detected.
	/// </summary>
	static GameObject Target(string name) { return GameObject.Find("VuforiaRoot/" + name); }

	/// <summary>
	/// Checks the four targets built from a full marker xml: each carries one handler of the base
	/// type, and the handler for its mode has its controller set.
	/// </summary>
	static void HandlersWithContent()
	{
		foreach (string name in new[] { "copi_01", "search_01", "photo_01", "trial_01" })
		{
			// Assert.Single fails on zero or on more than one handler, so a second handler added
			// by a reload would also fail here.
			Assert.Single(Target(name).GetComponents<BaseTrackableEventHandler>());
		}
		Assert.NotNull(Target("copi_01").GetComponent<CopiTrackableEventHandler>().controller);
		Assert.NotNull(Target("search_01").GetComponent<SearchTrackableEventHandler>().controller);
		Assert.NotNull(Target("photo_01").GetComponent<PhotoTrackableEventHandler>().controller);
		Assert.NotNull(Target("trial_01").GetComponent<TrialTrackableEventHandler>().controller);
	}

	[Fact]
	public void MarkersAreDownloadedWhenNewerOrMissingAndReusedOtherwise()
	{
		// The first run must have written both marker files into persistent/marker with exactly
		// the reference text.
		string device = FirstRunToMenu();
		string dat = Path.Combine(device, "persistent", "marker", "Main.dat"), xml = Path.ChangeExtension(dat, ".xml");
		string serverDat = File.ReadAllText(Path.Combine(Data, "marker", "Main.dat")), serverXml = File.ReadAllText(Path.Combine(Data, "marker", "Main.xml"));
		Assert.Equal(serverDat, File.ReadAllText(dat));
		Assert.Equal(serverXml, File.ReadAllText(xml));
		HandlersWithContent();

		// The dat is overwritten with a sentinel and trial_01 is removed from the xml while the
		// saved version stays as it was, so a correct restart reuses both local files.
		File.WriteAllText(dat, "kept");
		File.WriteAllText(xml, serverXml.Replace("<ImageTarget name=\"trial_01\" size=\"200 200\" />", ""));
		Start(device);
		Run("wait 10");
		Assert.Equal("kept", File.ReadAllText(dat));
		// The targets are built from the local xml, so trial_01 is absent while the other targets
		// still work.
		Assert.Null(Target("trial_01"));
		Assert.NotNull(Target("search_01").GetComponent<SearchTrackableEventHandler>().controller);

		Start(device);
		// The saved version is set to 0 and the xml is deleted after Start but before the wait, so
		// the check sees data older than the server's and a missing file; the wait lets the
		// download restore both files.
		PlayerPrefs.SetInt("markerDataVersion", 0);
		File.Delete(xml);
		Run("wait 10");
		Assert.Equal(serverDat, File.ReadAllText(dat));
		Assert.Equal(serverXml, File.ReadAllText(xml));
		HandlersWithContent();
	}

	[Fact]
	public void AFailedMarkerDownloadKeepsTheOldFilesAndIsTriedAgain()
	{
		// Works on a private copy so that editing campaign_data.json leaves the shared server's
		// data untouched.
		string data = CopyData(), campaign = Path.Combine(data, "assets", "json", "campaign_data.json");
		string text = File.ReadAllText(campaign);
		using (var server = new StubServer(data))
		{
			server.Start();
			// Requests now go to this server; the finally block points them back at the shared one
			// even when an assert fails.
			Environment.SetEnvironmentVariable("WWW_REDIRECT", server.BaseUrl);
			try
			{
				string device = FirstRunToMenu(), dat = Path.Combine(device, "persistent", "marker", "Main.dat");
				File.WriteAllText(dat, "kept");
				// Version 2 with the file renamed to Main2.dat makes the download fail, as the
				// test name states.
				File.WriteAllText(campaign, text.Replace("Main.dat\",\n \"marker_data_version\": 1", "Main2.dat\",\n \"marker_data_version\": 2"));
				Start(device);
				Run("wait 10");
				// The failed download must leave the old dat in place and every handler still
				// wired.
				Assert.Equal("kept", File.ReadAllText(dat));
				HandlersWithContent();
				// Same version 2, but with the original file name: a new download must be tried,
				// since the failed one must not have stored version 2, and this time it replaces
				// the sentinel.
				File.WriteAllText(campaign, text.Replace("\"marker_data_version\": 1", "\"marker_data_version\": 2"));
				Start(device);
				Run("wait 10");
				Assert.Equal(File.ReadAllText(Path.Combine(Data, "marker", "Main.dat")), File.ReadAllText(dat));
			}
			finally { Environment.SetEnvironmentVariable("WWW_REDIRECT", Server.BaseUrl); }
		}
	}

	/// <summary>
	/// True only when both the cloned content prefab under the marker and its matching view are
	/// active, e.g. search_01's sagasu(Clone) together with SearchModeView.
	/// </summary>
	static bool Content(string marker, string content, string view)
	{
		return Active("VuforiaRoot/" + marker + "/" + content + "(Clone)") && Active(V + view);
	}

	[Fact]
	public void MarkerFoundShowsBadgeIntroAndContentAndLostHidesItAfterTheGracePeriod()
	{
		FirstRunToMenu();
		Run("marker search_01 found");
		Assert.True(Active(V + "BadgeAlertView"));
		// The first find shows the badge alert, whose image file has been saved to the badge path
		// byte for byte.
		Assert.Equal(File.ReadAllBytes(Path.Combine(Data, "img", "badge_alert_01.png")), File.ReadAllBytes(PlayerData.getBadgeAlertPath()));
		Assert.NotNull(Commands.Find(V + "BadgeAlertView/BG/BadgeImage").GetComponent<Image>().sprite);
		var data = Singleton<PlayerData>.Instance;
		// Asks the batch list API for this user and device; the reply must include campaign 1, so
		// the badge was recorded on the server.
		Assert.Contains("\"campaign_id\":1", new WWW("https://kids.shop.example/cn/api/get_batch_list?user_id=" + data.UserId + "&device_id=" + data.DeviceId).text);
		Assert.False(Active("UICamera/Target"));

		// Pressing OK swaps the alert for the camera target overlay; the content appears only
		// after a 2 second intro.
		Commands.Find(V + "BadgeAlertView/BG/OKButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(Active("UICamera/Target"));
		Assert.False(Content("search_01", "sagasu", "SearchModeView"));
		Run("wait 2");
		Assert.True(Content("search_01", "sagasu", "SearchModeView"));
		Assert.False(Active(T) || Active("UICamera/Target"));

		// A lost marker keeps its content for a grace period; one second later the content and
		// view are gone and the menu shows again.
		Run("marker search_01 lost");
		Assert.True(Content("search_01", "sagasu", "SearchModeView"));
		Run("wait 1");
		Assert.False(Active("VuforiaRoot/search_01/sagasu(Clone)") || Active(V + "SearchModeView"));
		Assert.True(Active(T));

		// A second find of the same marker skips the badge alert and goes straight to the content.
		Run("marker search_01 found");
		Assert.False(Active(V + "BadgeAlertView"));
		Run("wait 2");
		Assert.True(Content("search_01", "sagasu", "SearchModeView"));

		// Finding another marker hides the previous content at once, before the new content
		// appears.
		Run("marker trial_01 found");
		Assert.False(Active("VuforiaRoot/search_01/sagasu(Clone)") || Active(V + "SearchModeView"));
		Run("wait 2");
		Assert.True(Active("VuforiaRoot/trial_01/trial(Clone)"));
		Assert.False(Active(T) || Active(V + "BadgeAlertView"));
	}

	/// <summary>A second server on a copy of the data with campaign_data.json edited.</summary>
	static StubServer ChangedServer(string from, string to)
	{
		// Assert.Contains makes the test fail if the text to replace is absent, instead of running
		// on unchanged data.
		string dir = CopyData();
		string json = Path.Combine(dir, "assets", "json", "campaign_data.json");
		string text = File.ReadAllText(json);
		Assert.Contains(from, text);
		File.WriteAllText(json, text.Replace(from, to));
		var server = new StubServer(dir);
		server.Start();
		// The caller must hand the returned server to Restore, which resets the redirect and stops
		// it.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", server.BaseUrl);
		return server;
	}

	/// <summary>
	/// The redirect is reset first and the server stopped after it.
	/// </summary>
	static void Restore(StubServer changed)
	{
		Environment.SetEnvironmentVariable("WWW_REDIRECT", Server.BaseUrl);
		changed.Stop();
	}

	[Fact]
	public void ChangedCampaignShowsTheNewCampaignAlertAndNothingElse()
	{
		FirstRunToMenu();
		// The campaign id is changed only after the first run, so the app meets a campaign that
		// differs from the one it saved.
		StubServer changed = ChangedServer("\"campaign_id\": 1", "\"campaign_id\": 2");
		try { Run("marker search_01 found", "wait 2"); }
		finally { Restore(changed); }
		Assert.True(Active(V + "SuccessAlertView"));
		// The sprite's texture name tells which alert text is showing.
		Assert.Equal("06_alert_02_newdata-", Commands.Find(V + "SuccessAlertView/BG/text").GetComponent<Image>().sprite.texture.name);
		Assert.False(Active(V + "BadgeAlertView") || Active("UICamera/Target") || Active(V + "SearchModeView"));
		Assert.True(Active(T));
	}

	[Fact]
	public void ABadgeWithoutAnAlertImageGoesOnToTheIntroAndContent()
	{
		// An empty badge image URL must skip the badge alert, not block the flow.
		StubServer changed = ChangedServer("\"https://kids.shop.example/cn/assets/img/badge_alert_01.png\"", "\"\"");
		try { FirstRunToMenu(); Run("marker search_01 found", "wait 2"); }
		finally { Restore(changed); }
		Assert.False(Active(V + "BadgeAlertView"));
		Assert.True(Content("search_01", "sagasu", "SearchModeView"));
	}

	[Fact]
	public void PhotoMarkerGetsTheMovieHandlerWhenTheCampaignSaysMovie()
	{
		// The redirect is restored right after the first run; the handler chosen then stays on
		// photo_01.
		StubServer changed = ChangedServer("\"photo_kirikae_kbn\": 0", "\"photo_kirikae_kbn\": 1");
		try { FirstRunToMenu(); }
		finally { Restore(changed); }
		Assert.Null(Target("photo_01").GetComponent<PhotoTrackableEventHandler>());
		Assert.NotNull(Target("photo_01").GetComponent<MovieTrackableEventHandler>().controller);
	}
}
