/*
 * Tests the top menu: opening it stops the camera and ignores markers, the sound switch, the
 * how-to pages, the web pages and the back key. The parental gate guards the links that leave the
 * app. Gate runs one fixed script through the gate alert. Each caller passes an action that opens
 * the gate and a counter of what passing it produces, either opened URLs or dialog URLs, so one
 * helper covers the store, banner, shop and mail paths. The last test checks that a sound setting
 * survives a restart on the same device folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MenuTests : AppTest
{
	/// <summary>
	/// T ends in a slash so that child names can be appended; P is the parental gate alert's BG,
	/// the parent of the gate's controls.
	/// </summary>
	const string T = V + "TopMenuListView/";
	const string P = V + "ParentAlertView/BG/";

	/// <summary>
	/// True while the object tracker runs; the open menu must stop it and closing the menu must
	/// start it again.
	/// </summary>
	static bool Camera { get { return TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive; } }

	/// <summary>
	/// Both helpers read a component at a path and throw if the object or component is missing,
	/// which fails the test.
	/// </summary>
	static string Texture(string path) { return Commands.Find(path).GetComponent<Image>().sprite.texture.name; }

	static string Text(string path) { return Commands.Find(path).GetComponent<Text>().text; }

	static void OpenMenu()
	{
		// The controller's isOpen flag confirms that the click actually opened the menu.
		Run("click " + T + "MenuNavBar/MenuOpenButton");
		Assert.True(Commands.Find(T).GetComponent<TopMenuListViewController>().isOpen);
	}

	[Fact]
	public void MenuStopsTheCameraSwitchesSoundPagesAndOpensWebPages()
	{
		FirstRunToMenu();
		OpenMenu();
		Assert.False(Camera);
		Assert.False(Active(T + "Marker"));
		Assert.True(Active(T + "Background"));
		// With the menu open a found marker must be ignored, so no badge alert appears.
		Run("marker search_01 found");
		Assert.False(Active(V + "BadgeAlertView"));

		// One press turns sound off: the saved pref, AudioListener.volume and the ON/OFF label
		// textures all change together; a second press sets them back to 1.
		Run("click " + M + "SoundButton");
		Assert.Equal(0f, PlayerPrefs.GetFloat("sound_volume"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("02_menu_on_out", Texture(M + "SoundButton/LangStrON"));
		Assert.Equal("02_menu_off_over", Texture(M + "SoundButton/LangStrOFF"));
		Run("click " + M + "SoundButton");
		Assert.Equal(1f, PlayerPrefs.GetFloat("sound_volume"));
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal("02_menu_on_over", Texture(M + "SoundButton/LangStrON"));

		string h = V + "HowToPlayView/";
		Run("click " + M + "HowToPlayButton");
		// Page 1 has no Prev and page 3 has no Next; two Next clicks go from page 1 to page 3,
		// with page 2 hidden.
		Assert.True(Active(h + "PageList/Page1") && Active(h + "NextButton"));
		Assert.False(Active(h + "PrevButton"));
		Run("click " + h + "NextButton", "click " + h + "NextButton");
		Assert.True(Active(h + "PageList/Page3") && Active(h + "PrevButton"));
		Assert.False(Active(h + "PageList/Page2") || Active(h + "NextButton"));
		Run("click " + h + "ReturnNavBar/ReturnButton", "wait 1");
		Assert.False(Active(h));

		string w = V + "ContentWebView/ReturnNavBar/";
		// Each row holds the button name, the expected title text, the title texture, the html
		// file and the page's html title.
		var pages = new[] {
			new[] { "PrivacyPolicyButton", "プライバシーポリシー", "04_setting_07_privacypolicy", "privacypolicy.html", "Privacy policy" },
			new[] { "LisenceButton", "ライセンス情報", "04_setting_08_licenseinformation", "license.html", "License information" },
			new[] { "FaqButton", "よくあるご質問", "04_setting_05_frequentlyaskedquestions", "qa_google.html", "Frequently asked questions" },
			new[] { "PlayingInfoButton", "ご利用規約", "04_setting_06_termsofusage", "term_google.html", "Terms of use" },
			new[] { "UsageButton", "あそびかた", "03_howto", "usage.html", "How to play" } };
		for (int i = 0; i < pages.Length; i++)
		{
			string[] p = pages[i];
			Run("click " + M + p[0], "wait 1");
			Assert.Equal(p[1], Text(w + "Title"));
			Assert.Equal(p[2], Texture(w + "LangStr"));
			// Only the FAQ page shows the extra info label and uses a top margin of 310 instead of
			// 150.
			Assert.Equal(p[0] == "FaqButton", Active(w + "LangStrInfo"));
			WebViewController web = Commands.Find("WebViewController").GetComponent<WebViewController>();
			Assert.Equal(p[0] == "FaqButton" ? 310 : 150, web.marginTop);
			Assert.Equal("https://kids.shop.example/cn/assets/html/" + p[3], web.url);
			Assert.Contains("<title>" + p[4] + "</title>", web.pageText);
			// Even rows close with the return button and odd rows with Escape, e.g. row 0
			// (privacy) by button and row 1 (license) by key, so both ways back are checked.
			Run(i % 2 == 0 ? "click " + w + "ReturnButton" : "key Escape", "wait 1");
			Assert.False(Active(V + "ContentWebView") || Active("WebViewController"));
			Assert.True(Active(T + "MenuList"));
		}

		// Escape on the open menu closes it: the camera runs again after 0.3 s, and the marker
		// overlay returns only after a further 0.2 s.
		Input.FeedKey(KeyCode.Escape);
		Player.Run(0.3f);
		Assert.True(Camera);
		Assert.False(Active(T + "Marker") || Active(T + "Background"));
		Player.Run(0.2f);
		Assert.True(Active(T + "Marker"));
		// The first Escape only closed the menu; with the menu closed, Escape quits.
		Assert.False(Application.QuitCalled);
		Run("wait 1", "key Escape");
		Assert.True(Application.QuitCalled);
	}

	/// <summary>
	/// Maps each formula the gate can show to its result; a formula not listed throws in the
	/// dictionary lookup and fails the test.
	/// </summary>
	static readonly Dictionary<string, int> Answers = new Dictionary<string, int> { { "9＋8＝", 17 }, { "12×3＝", 36 }, { "6×8＝", 48 }, { "14＋7＝", 21 } };

	static int Answer() { return Answers[Text(P + "FormulaText")]; }

	/// <summary>
	/// Opens the gate twice (the second tap changes nothing), answers wrong and empty (retry alert,
	/// nothing opened), cancels (button or back key), opens it again and answers right.
	/// </summary>
	static void Gate(Action open, Func<int> opened, string cancel = "click " + P + "OK_CAMCEL/CancelButton")
	{
		// before is compared twice: it is unchanged after the cancel and one higher after the
		// right answer.
		int before = opened();
		open();
		// The result plus one is always wrong.
		Run("type " + P + "FormulaResult " + (Answer() + 1));
		open();
		// The second open must keep the typed text, which shows that a repeated tap does not reset
		// the gate.
		Assert.Equal((Answer() + 1).ToString(), Commands.Find(P + "FormulaResult").GetComponent<InputField>().text);
		Run("click " + P + "OK_CAMCEL/OKButton");
		Assert.True(Active(P + "retryText") && Active(P + "OK_CAMCEL/RetryButton"));
		Assert.False(Active(P + "FormulaText") || Active(P + "OK_CAMCEL/OKButton"));
		// This OK follows a retry and is the empty answer from the summary; it must also fail with
		// the retry text.
		Run("click " + P + "OK_CAMCEL/RetryButton", "click " + P + "OK_CAMCEL/OKButton");
		Assert.True(Active(P + "retryText"));
		// cancel lets callers close the gate with the Cancel button or with the back key.
		Run("click " + P + "OK_CAMCEL/RetryButton", cancel);
		Assert.False(Active(V + "ParentAlertView"));
		Assert.Equal(before, opened());
		open();
		Run("type " + P + "FormulaResult " + Answer(), "click " + P + "OK_CAMCEL/OKButton");
		Assert.False(Active(V + "ParentAlertView"));
		Assert.Equal(before + 1, opened());
	}

	/// <summary>
	/// Invokes onClick directly on the found button.
	/// </summary>
	static Action Tap(string path) { return () => Commands.Find(path).GetComponent<Button>().onClick.Invoke(); }

	/// <summary>
	/// Reads the most recently opened URL; it throws when none has been opened, which fails the
	/// test.
	/// </summary>
	static string LastUrl { get { return Application.OpenedURLs[Application.OpenedURLs.Count - 1]; } }

	[Fact]
	public void ParentalGateGuardsStoreBannerShopAndMail()
	{
		FirstRunToMenu();
		OpenMenu();
		Func<int> urls = () => Application.OpenedURLs.Count;
		Assert.Equal("02_menu_Nordedexonlinestore", Texture(M + "NordedexWebAccessButton/LangStr"));
		Gate(() => Run("click " + M + "NordedexWebAccessButton"), urls);
		Assert.Equal("https://www.shop.example/cn", LastUrl);

		string c = V + "GetCharaListView/";
		Run("click " + M + "GetCharaListButton", "wait 1");
		// The banner gate is cancelled with Escape rather than the button, covering the other
		// cancel path.
		Gate(Tap(c + "CharListGrid/Scroll/Bunner"), urls, "key Escape");
		Assert.Equal("https://kids.shop.example/cn/assets/html/campaign.html", LastUrl);
		Run("click " + c + "ReturnNavBar/ReturnButton", "wait 1");

		Run("click " + M + "ShopListButton", "wait 1", "click " + V + "ShopListView/Scroll/List/PrefectureItem(Clone)", "wait 1");
		// A shop item opens its page in a dialog instead of through the app's URL list, so passing
		// the gate is counted by DialogURLs.
		Gate(Tap(V + "ShopAreaView/Scroll/List/ShopItem(Clone)"), () => AndroidDevice.DialogURLs.Count);
		Assert.Equal("https://kids.shop.example/cn/assets/html/shop.html?id=1", AndroidDevice.DialogURLs[0]);
		Run("click " + V + "ShopAreaView/ReturnNavBar/ReturnButton", "wait 1", "click " + V + "ShopListView/ReturnNavBar/ReturnButton", "wait 1");

		string d = V + "DataTransView/";
		Run("click " + M + "DataTransButton", "wait 1", "click " + d + "DaTaTransCodeLssueButton");
		Gate(Tap(d + "TransCodeLssuePopup/TransCodePopupBase/MailButton"), urls, "key Escape");
		string code = Commands.Find(d + "TransCodeLssuePopup/TransCodePopupBase/LssueField").GetComponent<InputField>().text;
		// The mail link carries a percent-encoded subject and a body equal to the transfer code
		// that the popup shows.
		Assert.Matches("^mailto:\\?subject=%[0-9a-f%]+&body=" + code + "$", LastUrl);
	}

	[Fact]
	public void SoundSwitchedOffStaysOffAfterARestart()
	{
		string device = FirstRunToMenu();
		Run("click " + M + "SoundButton");
		// Start reuses the device folder, so the sound_volume pref saved by the press is read
		// again at launch.
		Start(device);
		// After the restart the tutorial popup is closed before the sound state is checked.
		Run("wait 10", "click " + V + "TutorialPupupView/CloseButton", "wait 1");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("02_menu_off_over", Texture(M + "SoundButton/LangStrOFF"));
	}
}
