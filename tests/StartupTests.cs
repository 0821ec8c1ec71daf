/*
 * Drives the app's startup screens in the scene by playing frames and scripted taps, and checks
 * each route. Routes covered: first run, a second start with the same campaign, a changed
 * campaign, network failures, a locked account, the country and language choice, the back key,
 * load progress and the tutorial pages. View, Press, Watch and Pages read or poke views directly
 * between frames. Tests that change WWW_REDIRECT save its old value and restore it in finally, so
 * a failing assertion cannot leave later tests pointed at another server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ShopServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class StartupTests : AppTest
{
	/// <summary>
	/// Choose is completed with a country code, so Choose + "cn" clicks the cn entry in
	/// CountrySelectView; Confirm clicks Start on the confirm view.
	/// </summary>
	const string Choose = "click " + V + "CountrySelectView/", Confirm = "click " + V + "CountryConfView/Start";

	static Transform View(string name)
	{
		// Looks among the siblings of the controller's current top view, so name is a path
		// relative to their shared parent, for example "TutorialPupupView/PageList".
		return Singleton<Controller>.Instance.topView.transform.parent.FindChild(name);
	}

	/// <summary>A tap on a button without the host's second after it.</summary>
	static void Press(string path)
	{
		// Runs the click handlers at once and plays no frames afterwards, so a caller can start
		// Watch or its own frame loop before a brief view such as DataLoadView goes away.
		Commands.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	/// <summary>Plays frames for that long; returns the views seen active on the way.</summary>
	static HashSet<string> Watch(float seconds, params string[] views)
	{
		var seen = new HashSet<string>();
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			Player.Frame();
			// The set only grows: the result lists every view active after any frame, not only
			// those active at the end.
			seen.UnionWith(views.Where(v => Active(V + v)));
		}
		return seen;
	}

	/// <summary>The tutorial's pages: their textures, and the index of the one shown.</summary>
	static List<Texture2D> Pages(out int shown)
	{
		Transform list = View("TutorialPupupView/PageList");
		// Stays -1 when no page is active.
		shown = -1;
		var pages = new List<Texture2D>();
		for (int i = 0; i < list.childCount; i++)
		{
			// Pages are collected in child order, so the list can be compared item by item with
			// Controller.tutoroalImg.
			pages.Add(list.GetChild(i).GetComponent<Image>().sprite.texture);
			// If several pages are active, the last active index is reported.
			if (list.GetChild(i).gameObject.activeSelf) shown = i;
		}
		return pages;
	}

	[Fact]
	public void FirstRunReachesTheMenu()
	{
		FirstRunToMenu();
		PlayerData data = Singleton<PlayerData>.Instance;
		Assert.Equal(data.DeviceId, Server.DeviceOf(data.UserId));
		Assert.Equal(1, Prefs.GetInt("isBegining", 0));
	}

	[Fact]
	public void StartUpRoutesFirstRunSameAndNewCampaign()
	{
		// CopyData gives a private copy of the data files; the StubServer below is built from this
		// copy, so the JSON edits here and further down affect only this test.
		string data = CopyData();
		string app = Path.Combine(data, "assets", "json", "app_data.json");
		File.WriteAllText(app, File.ReadAllText(app).Replace("\"data_load_img_version\": 1", "\"data_load_img_version\": 0"));
		string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
		using (var server = new StubServer(data))
		{
			server.Start();
			Environment.SetEnvironmentVariable("WWW_REDIRECT", server.BaseUrl);
			try
			{
				string device = NewDevice();
				Start(device);
				Run("wait 5");
				Assert.True(Active(V + "CountrySelectView"));
				// Choosing nothing yet: no user may be registered before the country is confirmed.
				Assert.Empty(server.UserIds);
				Run(Choose + "cn", "wait 5", Confirm, "wait 10");
				Assert.True(Active(V + "TutorialPupupView"));
				string user = Assert.Single(server.UserIds);

				Start(device);
				// With the campaign unchanged, a second start on the same device skips both the
				// country choice and the load screen and registers no new user.
				Assert.Empty(Watch(5f, "CountrySelectView", "DataLoadView"));
				Assert.True(Active(V + "TutorialPupupView"));
				Assert.Equal(new[] { user }, server.UserIds);

				string campaign = Path.Combine(data, "assets", "json", "campaign_data.json");
				// Raising campaign_id from 1 to 2 makes the next start show DataLoadView only,
				// store 2 in the prefs and show the downloaded tutorial pages.
				File.WriteAllText(campaign, File.ReadAllText(campaign).Replace("\"campaign_id\": 1,", "\"campaign_id\": 2,"));
				Start(device);
				Assert.Equal(new HashSet<string> { "DataLoadView" }, Watch(5f, "CountrySelectView", "DataLoadView"));
				Run("wait 5");
				Assert.True(Active(V + "TutorialPupupView"));
				Assert.Equal(2, Prefs.GetInt("campaign_id", 0));
				int shown;
				Assert.Equal(Singleton<Controller>.Instance.tutoroalImg, Pages(out shown));
				bool badges = false;
				Singleton<PlayerData>.Instance.BadgeList.getData((s, d) => badges = s == DataContainer.DATA_STATUS.SUCCESS);
				Assert.True(badges);
			}
			finally { Environment.SetEnvironmentVariable("WWW_REDIRECT", redirect); }
		}
	}

	[Fact]
	public void ANetworkErrorLetsTheCountryAndTheStartBeChosenAgain()
	{
		string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
		Start(NewDevice());
		Run("wait 5");
		try
		{
			// A request to the closed port fails; the busy indicator must be hidden again
			// afterwards, and choosing the country a second time must still work.
			Environment.SetEnvironmentVariable("WWW_REDIRECT", TransferTests.ClosedPort());
			Run(Choose + "cn", "wait 2");
			Assert.False(AndroidDevice.IndicatorVisible);
			Environment.SetEnvironmentVariable("WWW_REDIRECT", redirect);
			Run(Choose + "cn", "wait 2");
			Assert.True(Active(V + "CountryConfView"));
			Environment.SetEnvironmentVariable("WWW_REDIRECT", TransferTests.ClosedPort());
			// The same for Start: a failed confirm must leave the button usable for the retry that
			// follows.
			Run(Confirm, "wait 2");
			Environment.SetEnvironmentVariable("WWW_REDIRECT", redirect);
			Run(Confirm, "wait 10");
			Assert.True(Active(V + "TutorialPupupView"));
		}
		finally { Environment.SetEnvironmentVariable("WWW_REDIRECT", redirect); }
	}

	[Fact]
	public void ALockedAccountStartsAgainAsANewUser()
	{
		string device = FirstRunToMenu();
		string user = Singleton<PlayerData>.Instance.UserId;
		// With the account locked on the server, the next start registers a fresh user and stores
		// its id under "user_id".
		Server.SetLocked(user, true);
		Start(device);
		Run("wait 10");
		PlayerData data = Singleton<PlayerData>.Instance;
		Assert.NotEqual(user, data.UserId);
		Assert.Equal(data.DeviceId, Server.DeviceOf(data.UserId));
		Assert.Equal(data.UserId, Prefs.GetString("user_id"));
		Assert.True(Active(V + "TutorialPupupView"));
	}

	[Fact]
	public void CountryChoiceAppliesTheLanguageThenLoads()
	{
		Start(NewDevice());
		Run("wait 5", Choose + "kr", "wait 2");
		Assert.Equal("kr", Prefs.GetString("domain"));
		Assert.Contains("/kr/api/", Singleton<ApiManager>.Instance.getUrl(ApiManager.API_URL.REGISTER_DEVICE));
		Assert.EndsWith("/lang_kr.bundle", Singleton<PlayerData>.Instance.countryAssetBundleUrl);
		Image menu = View("TopMenuListView/MenuNavBar/MenuOpenButton").GetComponent<Image>();
		Assert.Equal("02_menu_menu", menu.sprite.texture.name);
		// Width for kr is 172, while tw gives 164 (see the cancel test), so the menu button is
		// resized per language.
		Assert.Equal(172f, menu.rectTransform.sizeDelta.x);
		Assert.Equal("02_menu_Nordedexonlinestore", View("TopMenuListView/MenuList/Content/NordedexWebAccessButton/LangStr").GetComponent<Image>().sprite.texture.name);
		Assert.False(Active(V + "CountrySelectView"));
		Assert.Contains("[00_language_choice_03_CNmoji_01]", Run("tree"));
		// Press plays no frames, so Watch sees DataLoadView before it is replaced by the tutorial.
		Press(V + "CountryConfView/Start");
		Assert.Equal(new HashSet<string> { "DataLoadView", "TutorialPupupView" }, Watch(2f, "DataLoadView", "TutorialPupupView"));
		Assert.Contains("/kr/api/", Singleton<ApiManager>.Instance.getUrl(ApiManager.API_URL.REGISTER_DEVICE));
	}

	[Fact]
	public void CancelAndBackKeysReturnToTheChoiceThenQuit()
	{
		Start(NewDevice());
		Run("wait 5", Choose + "cn", "wait 2", "click " + V + "CountryConfView/Cancel");
		Assert.True(Active(V + "CountrySelectView"));
		// Escape on the confirm view returns to the choice but keeps tw as the chosen domain.
		Run(Choose + "tw", "wait 2", "key Escape");
		Assert.True(Active(V + "CountrySelectView"));
		Assert.Equal("tw", Prefs.GetString("domain"));
		Assert.Contains("/tw/", Singleton<ApiManager>.Instance.getUrl(ApiManager.API_URL.COUNTRY_DATA));
		Assert.Equal(164f, View("TopMenuListView/MenuNavBar/MenuOpenButton").GetComponent<RectTransform>().sizeDelta.x);
		// Escape first closes the open dropdown without quitting; only a second Escape quits.
		Run("click " + V + "CountrySelectView/DropDownButton", "key Escape");
		Assert.False(Application.QuitCalled);
		Assert.True(Active(V + "CountrySelectView"));
		Run("key Escape");
		Assert.True(Application.QuitCalled);
	}

	[Fact]
	public void LoadScreenFollowsTheNineSteps()
	{
		Start(NewDevice());
		Run("wait 5", Choose + "cn", "wait 2");
		Press(V + "CountryConfView/Start");
		Text persec = View("DataLoadView/Persec").GetComponent<Text>();
		Image bar = View("DataLoadView/Progress").GetComponent<Image>();
		var steps = new List<string>();
		while (!Active(V + "DataLoadView") && Time.time < 30f) Player.Frame();
		while (Active(V + "DataLoadView"))
		{
			// Each new label is recorded once; "100%" is left out because it is the state held at
			// the end.
			if (steps.LastOrDefault() != persec.text && persec.text != "100%")
			{
				// When label k first appears the bar width is 800 × (1 − k/9), to two places: 800
				// for "0%", 533.33 for "33%" (k = 3), 88.89 for "88%" (k = 8).
				Assert.Equal(800f * (1f - steps.Count / 9f), bar.rectTransform.sizeDelta.x, 2);
				steps.Add(persec.text);
				// campaign_id stays 0 for the whole load and is only stored once loading has
				// finished.
				Assert.Equal(0, Prefs.GetInt("campaign_id", 0));
			}
			if (persec.text == "100%") Assert.Equal(1080, View("DataLoadView/CampaignImage").GetComponent<Image>().sprite.texture.width);
			Player.Frame();
		}
		// Labels match k × 100 / 9 rounded down for k = 0 to 8: 4 gives 44.4, so "44%"; 8 gives
		// 88.8, so "88%".
		Assert.Equal(new[] { "0%", "11%", "22%", "33%", "44%", "55%", "66%", "77%", "88%" }, steps);
		Assert.Equal("100%", persec.text);
		Assert.Equal(800f, bar.rectTransform.sizeDelta.x);
		Assert.Equal(1, Prefs.GetInt("campaign_id", 0));
		Assert.True(Active(V + "TutorialPupupView"));
		Controller c = Singleton<Controller>.Instance;
		Assert.NotNull(c.getResourceBundle().Load("chara_l_01"));
		Assert.Equal(3, c.tutoroalImg.Count);
		Assert.NotNull(Singleton<PlayerData>.Instance.ShopList);
		// Skip(1) drops VuforiaRoot's own transform, which GetComponentsInChildren includes first;
		// the four targets must follow in this order.
		Assert.Equal(new[] { "copi_01", "search_01", "photo_01", "trial_01" }, GameObject.Find("VuforiaRoot").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
	}

	[Fact]
	public void TutorialShowsTheDownloadedPagesThenTheSavedOnes()
	{
		string device = NewDevice();
		Start(device);
		Run("wait 5", Choose + "cn", "wait 2", Confirm, "wait 10");
		int shown;
		Assert.Equal(Singleton<Controller>.Instance.tutoroalImg, Pages(out shown));
		Assert.Equal(0, shown);
		const string next = "click " + V + "TutorialPupupView/PageList/TutorialPage(Clone)/nextButton";
		Run(next);
		Pages(out shown);
		Assert.Equal(1, shown);
		// From page 1, two more taps go past the last of the three pages and close the tutorial.
		Run(next, next);
		Assert.True(Active(V + "TopMenuListView"));
		Assert.False(Active(V + "TutorialPupupView"));

		Start(device);
		Run("wait 5");
		List<Texture2D> pages = Pages(out shown);
		Assert.Equal(3, pages.Count);
		// On the next start the pages are new textures rather than the downloaded ones; the third
		// is checked for width 1080. Escape closes the tutorial.
		Assert.Empty(pages.Intersect(Singleton<Controller>.Instance.tutoroalImg));
		Assert.Equal(1080, pages[2].width);
		Run("key Escape");
		Assert.True(Active(V + "TopMenuListView"));
	}
}
