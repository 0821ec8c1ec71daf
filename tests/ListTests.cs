/*
 * Checks the badge list, the character collection, the shop list and the loading indicator, mostly
 * starting from the menu reached by FirstRunToMenu on the shared server. The helpers find objects
 * by scene path through Commands.Find and read their Image, Text or Button components. Tap invokes
 * onClick at once with no frame passing, whereas Run's click goes through the host command.
 * AnswerGate reads the parental arithmetic question and types its result. Data locates the
 * server's data folder, which CopyData in AppTest copies.
 */
using System.IO;
using System.Linq;
using ShopServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Badge list, collection, shop list.</summary>
public class ListTests : AppTest
{
	public static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(StubServer).Assembly.Location), "data");

	/// <summary>A tap on a button with no time passing.</summary>
	public static void Tap(string path)
	{
		// Find gives null for a path that is not active, so a missing button throws here.
		Commands.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	public static Image Img(string path)
	{
		return Commands.Find(path).GetComponent<Image>();
	}

	public static string Tex(string path)
	{
		Sprite s = Img(path).sprite;
		// Null when the image has no sprite; otherwise the texture's name, e.g. "chara_s_03".
		return s == null ? null : s.texture.name;
	}

	/// <summary>Answers the parental question shown and taps OK.</summary>
	public static void AnswerGate()
	{
		string q = Commands.Find(V + "ParentAlertView/BG/FormulaText").GetComponent<Text>().text;
		// The question uses full-width signs, e.g. "3×4＝": the trailing ＝ is trimmed and the split
		// gives [3, 4], so 12 is typed; "3＋4＝" gives 7.
		int[] n = q.TrimEnd('＝').Split('＋', '×').Select(int.Parse).ToArray();
		Run("type " + V + "ParentAlertView/BG/FormulaResult " + (q.Contains('×') ? n[0] * n[1] : n[0] + n[1]),
			"click " + V + "ParentAlertView/BG/OK_CAMCEL/OKButton");
	}

	static void OpenMenuRow(string row)
	{
		Run("click " + V + "TopMenuListView/MenuNavBar/MenuOpenButton");
		// The row is tapped without a frame, right after the menu is opened.
		Tap(M + row);
	}

	[Fact]
	public void BadgeListShowsDownloadedBadgesOnceTheViewIsOpen()
	{
		FirstRunToMenu();
		Run("marker copi_01 found", "wait 2", "click " + V + "BadgeAlertView/BG/OKButton", "marker copi_01 lost", "wait 5");
		OpenMenuRow("JoinBadgeButton");
		string grid = V + "BadgeView/Scroll/BadgeGrid/BadgeItem(Clone)";
		Animator view = Commands.Find(V + "BadgeView").GetComponent<Animator>();
		bool shownBefore = false;
		// Steps up to 60 frames until a badge item appears, noting whether the indicator was
		// visible on any frame before it did, so the download is shown as in progress first.
		for (int i = 0; i < 60 && !Active(grid); i++)
		{
			Player.Frame();
			shownBefore |= AndroidDevice.IndicatorVisible && !Active(grid);
		}
		Assert.True(shownBefore);
		Assert.True(view.GetCurrentAnimatorStateInfo(0).IsName("OpenedIdle"));
		Run("wait 1");
		Assert.False(AndroidDevice.IndicatorVisible);
		// Exactly one Image under the grid: only the single badge caught.
		Assert.Single(Commands.Find(V + "BadgeView/Scroll/BadgeGrid").GetComponentsInChildren<Image>());
		byte[] badge = File.ReadAllBytes(Path.Combine(Data, "assets/img/badge_01.png"));
		Assert.Equal(badge, File.ReadAllBytes(PlayerData.getBadgePath(1)));
		// The shown sprite's texture is re-encoded to PNG and compared with the same file bytes.
		Assert.Equal(badge, ((Texture2D)Img(grid).sprite.texture).EncodeToPNG());
	}

	[Fact]
	public void CollectionShowsCaughtCharactersTheirDetailAndTheBanner()
	{
		FirstRunToMenu();
		Run("marker search_01 found", "wait 2", "click " + V + "BadgeAlertView/BG/OKButton", "wait 4", "tap 540 960", "wait 6", "marker search_01 lost", "wait 5");
		// Single: exactly one character caught in campaign 1 after one catch.
		int caught = Server.Characters(PlayerData.Instance.UserId, 1).Single();
		string s = V + "GetCharaListView/CharListGrid/Scroll/";
		OpenMenuRow("GetCharaListButton");
		Player.Frame();
		Assert.False(Active(s + "Copyright") || Active(s + "Bunner"));
		Run("wait 1");
		Assert.Equal("copyright", Tex(s + "Copyright"));
		Assert.True(Active(s + "Bunner"));
		for (int i = 1; i <= 6; i++)
		{
			// Item i-1 shows character i: colour if caught, grey otherwise; with caught 3, item
			// [2] is chara_s_03.
			Assert.Equal((i == caught ? "chara_s_" : "chara_s_grey_") + i.ToString("00"), Tex(s + "Grid/CharaItem(Clone)[" + (i - 1) + "]"));
		}
		// caught % 6 is the index of the next character, wrapping round: caught 6 gives index 0,
		// character 1. That character is not caught, so the click is refused.
		Assert.StartsWith("error:", Commands.Run("click " + s + "Grid/CharaItem(Clone)[" + (caught % 6) + "]"));
		Run("click " + s + "Grid/CharaItem(Clone)[" + (caught - 1) + "]");
		string p = V + "GetCharaListView/CharaDetailPopup/";
		string nn = caught.ToString("00");
		Assert.Equal("chara_l_" + nn, Tex(p + "CharaImage"));
		Assert.Equal("name_detail_" + nn, Tex(p + "CharaNameImage"));
		Assert.Equal("text" + nn, Tex(p + "CharaDetail/CharaTextImg"));
		Assert.Same(Img(p + "CharaDetail/CharaTextImg").rectTransform, Commands.Find(p + "CharaDetail").GetComponent<ScrollRect>().content);
		Run("click " + p + "CloseButton", "click " + s + "Bunner");
		Assert.Empty(Application.OpenedURLs);
		// The banner's page opens only once the gate is answered.
		AnswerGate();
		Assert.Equal(new[] { "https://kids.shop.example/cn/assets/html/campaign.html" }, Application.OpenedURLs);
	}

	[Fact]
	public void ShopListLeadsFromPrefectureToShopPage()
	{
		FirstRunToMenu();
		OpenMenuRow("ShopListButton");
		Run("wait 1");
		Assert.Equal("North Province|South Province", Texts(V + "ShopListView/Scroll/List"));
		Run("click " + V + "ShopListView/Scroll/List/PrefectureItem(Clone)[0]", "wait 1");
		Assert.Equal("North Province", Commands.Find(V + "ShopAreaView/ReturnNavBar/Title").GetComponent<Text>().text);
		// The district headers and each shop's name and address, joined in child order.
		Assert.Equal("Harbour District|Harbour Store|1 Quay Road|Pier Store|8 Pier Street|Hill District|Hilltop Store|3 Summit Lane", Texts(V + "ShopAreaView/Scroll/List"));
		Run("click " + V + "ShopAreaView/Scroll/List/ShopItem(Clone)[1]");
		Assert.Empty(AndroidDevice.DialogURLs);
		AnswerGate();
		// The shop page opens in a dialog only after the gate, not in Application.OpenedURLs.
		Assert.Equal(new[] { "https://kids.shop.example/cn/assets/html/shop.html?id=2" }, AndroidDevice.DialogURLs);
	}

	static string Texts(string path)
	{
		// Joins the texts of all Text components under the path, in hierarchy order.
		return string.Join("|", Commands.Find(path).GetComponentsInChildren<Text>().Select(t => t.text));
	}

	/// <summary>
	/// An empty component, only used to run the indicator coroutines.
	/// </summary>
	class Runner : MonoBehaviour { }

	[Fact]
	public void IndicatorHidesOnlyAfterEveryShowIsStopped()
	{
		// Resets the static fields, so the indicator starts hidden, without building a scene.
		NewProcess();
		var host = new GameObject("h").AddComponent<Runner>();
		// Round 1: two shows and one stop leave it visible. Round 2: two more stops hide it, one
		// more than the shows. Round 3: two shows and one stop make it visible again, so the extra
		// stop was not held over against later shows.
		foreach (bool visible in new[] { true, false, true })
		{
			if (visible)
			{
				host.StartCoroutine(IndicatorManager.ShowIndicator());
				host.StartCoroutine(IndicatorManager.ShowIndicator());
			}
			host.StartCoroutine(IndicatorManager.StopIndicator());
			if (!visible) host.StartCoroutine(IndicatorManager.StopIndicator());
			Player.Frame();
			Assert.Equal(visible, AndroidDevice.IndicatorVisible);
		}
	}
}
