/*
 * Tests each marker mode after its badge alert is closed: colouring, search, photo, movie and
 * trial, plus how a saved photo is named, sized and scanned. Tests assert on scene objects found
 * by path, animator states and texture names, and on files under the device folder. WithData runs
 * a test against a server over an edited copy of the data, and always restores the shared server's
 * URL afterwards. Photos lists the saved pictures. PngSize parses a saved PNG's header and
 * inflates its image data to prove the stated size is real.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ShopServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The marker modes (colouring, search, photo, movie, trial) and the saved photo.</summary>
public class ModeTests : AppTest
{
	const string Root = "VuforiaRoot/";
	/// <summary>
	/// Clicks OK on the badge alert that the first find of a marker shows, so the mode can start.
	/// </summary>
	const string OK = "click " + V + "BadgeAlertView/BG/OKButton";

	/// <summary>
	/// The assert message is the path, so a missing object names itself; the call still returns
	/// null if the object lacks the component.
	/// </summary>
	static T Get<T>(string path) where T : Component
	{
		GameObject g = Commands.Find(path);
		Assert.True(g != null, path);
		return g.GetComponent<T>();
	}

	static bool InState(string path, string state)
	{
		// Checks only the current state of animator layer 0.
		return Get<Animator>(path).GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	static string Texture(string path)
	{
		return Get<Image>(path).sprite.texture.name;
	}

	static string[] Photos(string device)
	{
		string dir = Path.Combine(device, "sdcard", "DCIM", "NordedexCamera");
		// Returns an empty array before the first shot creates the folder.
		return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
	}

	static int Int(byte[] b, int i)
	{
		// Reads a big-endian 32-bit value, the byte order PNG uses, e.g. bytes 00 00 07 80 give
		// 1920.
		return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
	}

	/// <summary>The width and height of a PNG whose inflated rows fill that size, each behind a known filter.</summary>
	static int[] PngSize(string file)
	{
		byte[] b = File.ReadAllBytes(file);
		// After the 8-byte signature and the IHDR length and type, width is at byte 16 and height
		// at 20, with bit depth at 24 and colour type at 25. The table gives samples per pixel by
		// colour type, and each row adds one filter byte: e.g. 1920 RGBA at depth 8 gives 1920 * 4
		// * 8 / 8 + 1 = 7681 bytes.
		int w = Int(b, 16), h = Int(b, 20), row = w * new[] { 1, 0, 3, 1, 2, 0, 4 }[b[25]] * b[24] / 8 + 1;
		var idat = new MemoryStream();
		// Each chunk is a 4-byte length, a 4-byte type, its data and a 4-byte CRC, hence 12 +
		// length per step; IDAT data is joined in order into one zlib stream.
		for (int i = 8; i < b.Length; i += 12 + Int(b, i))
			if (Encoding.ASCII.GetString(b, i + 4, 4) == "IDAT") idat.Write(b, i + 8, Int(b, i));
		idat.Position = 0;
		var rows = new MemoryStream();
		using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(rows);
		// The inflated stream must hold exactly height rows of the computed length.
		Assert.Equal(h * row, rows.Length);
		// Each row starts with a PNG filter type, which must be 0 to 4.
		for (int y = 0; y < h; y++) Assert.InRange(rows.GetBuffer()[y * row], 0, 4);
		return new[] { w, h };
	}

	/// <summary>Runs body against a server on a changed copy of the data folder.</summary>
	static void WithData(Action<string> change, Action body)
	{
		// change gets the copy's assets folder before the server starts, so edits are in place for
		// the first request.
		string dir = CopyData();
		change(Path.Combine(dir, "assets"));
		using (StubServer server = new StubServer(dir))
		{
			server.Start();
			Environment.SetEnvironmentVariable("WWW_REDIRECT", server.BaseUrl);
			try { body(); }
			finally { Environment.SetEnvironmentVariable("WWW_REDIRECT", Server.BaseUrl); }
		}
	}

	static void Edit(string file, string from, string to)
	{
		string text = File.ReadAllText(file);
		// Fails if the text is absent, so a changed data file cannot leave the test running on
		// unedited data.
		Assert.Contains(from, text);
		File.WriteAllText(file, text.Replace(from, to));
	}

	[Fact]
	public void ColouringCapturesTheSheetAndTheCharacterAnswersTaps()
	{
		string device = FirstRunToMenu();
		const string C = Root + "copi_01/nurie(Clone)/";
		// A 4 second countdown follows OK; after it the body model has a texture taken from the
		// sheet, the explosion effects show and the character idles.
		Run("marker copi_01 found", OK, "wait 1");
		Assert.True(Active(C + "02_CHCA_countdown"));
		Run("wait 4");
		Assert.False(Active(C + "02_CHCA_countdown"));
		Renderer body = Get<Renderer>(C + "COPI_ROOT/COPI_offset/COPI_ch_anim/COPI_ch_mdl");
		Assert.NotNull(body.material.mainTexture);
		Assert.True(Active(C + "05_COPI_bom_particle_gp") && Active(C + "03_CHCA_explode_mdl_gp"));
		Assert.True(InState(C + "COPI_ROOT/COPI_offset/COPI_ch_anim", "05_COPI_ch_idle"));

		// A tap moves the character to its touch state and starts the petal particles.
		Run("tap 540 960");
		Assert.True(InState(C + "COPI_ROOT/COPI_offset/COPI_ch_anim", "05_COPI_ch_touch"));
		Assert.True(Active(C + "05_COPI_petal_particle_gp"));
		Run("click " + V + "PaintPictView/ShotButton", "wait 1");
		Assert.Single(Photos(device));

		// Losing and refinding the marker keeps the character and does not repeat the countdown.
		Run("marker copi_01 lost", "wait 2", "marker copi_01 found", "wait 1");
		Assert.True(Active(C + "COPI_ROOT"));
		Assert.False(Active(C + "02_CHCA_countdown"));
	}

	[Fact]
	public void SearchShowsTheServersCatchAndSearchesAgain()
	{
		FirstRunToMenu();
		const string R = V + "SearchModeView/03_CHCA_ch_256_gp/";
		PlayerData data = PlayerData.Instance;
		const string S = Root + "search_01/sagasu(Clone)/";
		Run("marker search_01 found", OK, "wait 1");
		Assert.True(Active(S + "02_CHCA_countdown"));
		Run("wait 3");
		Assert.True(Active(S + "02_CHCA_push1_gp") && Active(S + "03_CHCA_hand_pict_gp"));
		// The server holds no character for this user before the tap; after it, exactly one index
		// is recorded.
		Assert.Empty(Server.Characters(data.UserId, data.CampaignId));
		Run("tap 540 960", "wait 5");
		Assert.False(Active(S + "03_CHCA_hand_pict_gp"));
		int index = Server.Characters(data.UserId, data.CampaignId).Single();
		// Result images are named from the index with two digits, e.g. index 3 gives chara_l_03
		// and name_03.
		Assert.Equal(string.Format("chara_l_{0:00}", index), Texture(R + "03_CHCA_ch_256/Ch"));
		Assert.Equal(string.Format("name_{0:00}", index), Texture(R + "03_catch_CH_name"));
		Assert.True(Active(V + "SearchModeView/ResultView"));
		object list = null;
		// The list is already loaded, so the callback runs during getData; JSON numbers come back
		// as long, hence the cast.
		data.CharList.getData((status, json) => list = ((List<object>)json["character_list"]).Single());
		Assert.Equal((long)index, ((Dictionary<string, object>)list)["character_index"]);

		Run("click " + R + "03_CHCA_next_search");
		Assert.True(Active(V + "SearchModeView/DialogPopup"));
		Assert.False(Active(R));
		// While the server has the user locked, the next search ends in the success alert with no
		// result, and the tracking lock must still be freed.
		Server.SetLocked(data.UserId, true);
		Run("wait 6", "tap 540 960", "wait 3");
		Server.SetLocked(data.UserId, false);
		Assert.False(Controller.Instance.isLockTracking);
		Assert.True(Active(V + "SuccessAlertView"));
		Assert.False(Active(R));
	}

	[Fact]
	public void PhotoCharacterMovesScalesPosesAndIsShot()
	{
		string device = FirstRunToMenu();
		const string P = Root + "photo_01/photo(Clone)/PICT_ROOT";
		const string CV = V + "CameraView/";
		Run("marker photo_01 found", OK, "wait 1");
		Assert.True(Active(Root + "photo_01/photo(Clone)/02_CHCA_countdown"));
		Run("wait 5");
		Assert.True(InState(P + "/PICT_ch_anim", "04_PICT_ch_idle"));
		// Clicks and runs frames directly so that the state can be checked 0.1 s after the touch
		// begins.
		Input.FeedClick(new Vector2(540, 960));
		Player.Run(0.1f);
		Assert.True(InState(P + "/PICT_ch_anim", "04_PICT_ch_touch"));
		// A tap while the touch animation still plays leaves it in touch.
		Run("wait 3.5", "tap 540 960");
		Assert.True(InState(P + "/PICT_ch_anim", "04_PICT_ch_touch"));
		// A drag moves the character into positive x and z.
		Run("wait 1", "drag 100 50");
		Vector3 pos = Commands.Find(P).transform.position;
		Assert.True(pos.x > 0.5f && pos.z > 0.2f, pos.ToString());

		Transform chara = Commands.Find(P + "/PICT_ch_anim").transform;
		// Thirty presses each way must stop at the scale limits of 3 and 0.5, compared to three
		// decimal places.
		for (int i = 0; i < 30; i++) Get<Button>(CV + "ScaleAddButton").onClick.Invoke();
		Assert.Equal(3f, chara.localScale.x, 3);
		for (int i = 0; i < 30; i++) Get<Button>(CV + "ScaleSubButton").onClick.Invoke();
		Assert.Equal(0.5f, chara.localScale.x, 3);

		Run("wait 1");
		// During a shot the character plays touch, the flash shows and the shot button hides; two
		// seconds later one photo exists and the button is back.
		Get<Button>(CV + "ShotButton").onClick.Invoke();
		Player.Run(0.2f);
		Assert.True(InState(P + "/PICT_ch_anim", "04_PICT_ch_touch"));
		Assert.True(Active(CV + "FlashPanel"));
		Assert.False(Active(CV + "ShotButton"));
		Run("wait 2");
		Assert.Single(Photos(device));
		Assert.True(Active(CV + "ShotButton") && Active(CV + "AlbumPopup"));

		Run("click " + CV + "FrameButton");
		Assert.True(Active(CV + "PhotoFrame"));
		Run("click " + CV + "FrameButton", "click " + CV + "AlbumButton");
		Assert.False(Active(CV + "PhotoFrame"));
		Assert.Equal(1, ImagePicker.OpenCount);
	}

	[Fact]
	public void MovieShowsTheClipAfterTheCountdownAndShotIsTurned()
	{
		// photo_kirikae_kbn 1 turns the photo marker into movie mode, as MarkerTests checks for
		// the handler.
		WithData(a => Edit(Path.Combine(a, "json", "campaign_data.json"), "\"photo_kirikae_kbn\": 0", "\"photo_kirikae_kbn\": 1"), () =>
		{
			string device = FirstRunToMenu();
			const string MV = V + "MovieView/";
			// The dialog shows first; the countdown starts only after it closes, 1.5 s later.
			Run("marker photo_01 found", OK, "wait 1");
			Assert.True(Active(MV + "DialogPopup"));
			Assert.False(Active(MV + "ShotButton"));
			Assert.False(Active(Root + "photo_01/photo(Clone)/02_CHCA_countdown"));
			Run("wait 1.5");
			Assert.True(Active(Root + "photo_01/photo(Clone)/02_CHCA_countdown"));
			Assert.False(Active(MV + "DialogPopup"));
			Run("wait 6");
			Assert.True(Active(MV + "PICT_movie") && Active(MV + "GuideDialog"));
			Run("click " + MV + "ShotButton", "wait 1");
			// The movie shot is saved landscape at 1920 x 1080, while a colouring shot is 1080 x
			// 1920.
			Assert.Equal(new[] { 1920, 1080 }, PngSize(Photos(device).Single()));
			Assert.True(Active(MV + "AlbumPopup") && Active(MV + "ShotButton"));
			Assert.False(Active(MV + "FlashPanel"));
		});
	}

	[Fact]
	public void TrialTouchSwapsTheVariantGroupUnlessTheEffectPlays()
	{
		FirstRunToMenu();
		const string T = Root + "trial_01/trial(Clone)/";
		Run("marker trial_01 found", OK, "wait 1");
		Renderer main = Get<Renderer>(T + "00_TRCM@idle/TRCM_mdl");
		// Reads the digit right after the material name prefix, e.g. a name beginning
		// 00_TRCM@idle_4 gives 4.
		Func<int> variant = () => main.sharedMaterial.name["00_TRCM@idle_".Length] - '0';
		int first = variant();
		Assert.InRange(first, 3, 5);
		Input.FeedTap(new Vector2(540, 960));
		Player.Run(0.2f);
		int second = variant();
		// A tap swaps from the 3 to 5 group to the 0 to 2 group and starts the burst effect.
		Assert.InRange(second, 0, 2);
		Assert.True(Active(T + "00_TRCM_bom_particle_gp"));
		Input.FeedTap(new Vector2(540, 960));
		Player.Run(0.2f);
		// A tap while the burst plays must not change the variant.
		Assert.Equal(second, variant());
		Run("wait 1");
		Assert.False(Active(T + "00_TRCM_bom_particle_gp"));
		Run("tap 540 960");
		// Once the burst has ended, a tap swaps back to the 3 to 5 group.
		Assert.InRange(variant(), 3, 5);
	}

	[Fact]
	public void SavedPhotoTakesAFreeNameIsScannedAndTheViewReturns()
	{
		string device = FirstRunToMenu();
		const string PV = V + "PaintPictView/";
		Run("marker copi_01 found", OK, "wait 1");
		string dir = Path.Combine(device, "sdcard", "DCIM", "NordedexCamera");
		Directory.CreateDirectory(dir);
		DateTime now = DateTime.Now;
		// Two empty files named with the current second and the next one take the names a shot may
		// want, so the app must pick a free name.
		for (int s = 0; s < 2; s++) File.WriteAllBytes(Path.Combine(dir, now.AddSeconds(s).ToString("yyyy-MM-dd-HH-mm-ss") + ".png"), new byte[0]);
		Run("click " + PV + "ShotButton");
		Assert.False(Active(PV + "ShotButton"));
		Stopwatch clock = Stopwatch.StartNew();
		while (!Active(PV + "ShotButton") && clock.Elapsed.TotalSeconds < 10) Player.Frame();

		// Single fails unless the new photo is the only non-empty file; a count of 3 shows that
		// neither placeholder was overwritten.
		string photo = Photos(device).Single(f => new FileInfo(f).Length > 0);
		Assert.Equal(3, Photos(device).Length);
		Assert.Equal(new[] { 1080, 1920 }, PngSize(photo));
		// Only the new photo is handed to the media scan, and no PNG is left in the persistent
		// folder.
		Assert.Equal(new[] { photo }, AndroidDevice.ScannedFiles);
		Assert.Empty(Directory.GetFiles(Path.Combine(device, "persistent"), "*.png"));
		Assert.True(Active(PV + "AlbumButton") && Active(PV + "FramePopup"));
	}

	[Fact]
	public void SearchWithoutConnectionFreesTheTrackingLock()
	{
		FirstRunToMenu();
		Run("marker search_01 found", OK, "wait 4");
		// Port 1 on loopback makes the search request fail to connect.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:1");
		try { Run("tap 540 960", "wait 2"); }
		finally { Environment.SetEnvironmentVariable("WWW_REDIRECT", Server.BaseUrl); }
		// The failed request must free the tracking lock and show the error alert; three seconds
		// later no result group shows.
		Assert.False(Controller.Instance.isLockTracking);
		Assert.True(Active(V + "ErrorAlertView"));
		Run("wait 3");
		Assert.False(Active(V + "SearchModeView/03_CHCA_ch_256_gp"));
	}

	[Fact]
	public void SearchClampsAnIndexPastTheLoadedCharacterCount()
	{
		string campaign = null;
		// The first run loads one character; the server is then raised to 1000, so the search can
		// return an index past the loaded count and it must fall back to 01. The captured path
		// lets the body edit the same file.
		WithData(a => Edit(campaign = Path.Combine(a, "json", "campaign_data.json"), "\"character_max_num\": 6", "\"character_max_num\": 1"), () =>
		{
			FirstRunToMenu();
			Edit(campaign, "\"character_max_num\": 1", "\"character_max_num\": 1000");
			Run("marker search_01 found", OK, "wait 4", "tap 540 960", "wait 5");
			Assert.Equal("chara_l_01", Texture(V + "SearchModeView/03_CHCA_ch_256_gp/03_CHCA_ch_256/Ch"));
			Assert.Equal("name_01", Texture(V + "SearchModeView/03_CHCA_ch_256_gp/03_catch_CH_name"));
		});
	}

	[Fact]
	public void TapParticlesBeyondTheLimitAreRetired()
	{
		WithData(a =>
		{
			string bundle = Path.Combine(a, "bundle", "nurie.bundle");
			// The bundle text is edited to add a push group with an intro particle and a tap
			// particle template.
			Edit(bundle, "object nurie 05_COPI_petal_particle_gp/ParticleSystem ParticleSystem MeshRenderer:1",
				"object nurie 05_COPI_Push_particle_gp/COPI_petal_particle_in/ParticleSystem ParticleSystem MeshRenderer:1\n" +
				"object nurie 05_COPI_Push_particle_gp/COPI_petal_particle_tap ParticleSystem MeshRenderer:1\n" +
				"object nurie 05_COPI_Push_particle_gp/COPI_petal_particle_tap/05_COPI_bom_particle_gp/ParticleSystem ParticleSystem MeshRenderer:1");
		}, () =>
		{
			FirstRunToMenu();
			const string G = Root + "copi_01/nurie(Clone)/05_COPI_Push_particle_gp";
			Run("marker copi_01 found", OK, "wait 5");
			Assert.True(Active(G + "/COPI_petal_particle_in"));
			Input.FeedClick(new Vector2(540, 960));
			// One click followed by 44 taps.
			for (int i = 0; i < 44; i++) Input.FeedTap(new Vector2(540, 960));
			Player.Run(4f);
			Transform group = Commands.Find(G).transform;
			List<Renderer> taps = Enumerable.Range(0, group.childCount).Select(i => group.GetChild(i))
				.Where(t => t.name == "COPI_petal_particle_tap(Clone)").Select(t => t.GetComponent<Renderer>()).ToList();
			// After 4 s exactly 40 tap clones remain, with sorting orders 10 through 49 in child
			// order.
			Assert.Equal(40, taps.Count);
			Assert.Equal(Enumerable.Range(10, 40), taps.Select(r => r.sortingOrder));
		});
	}

	[Fact]
	public void HalloweenCharacterRestartsItsTouchOnEveryTap()
	{
		// Appending a fade object to the character turns on the Halloween variant, shown by the
		// UICamera fade being active.
		WithData(a => File.AppendAllText(Path.Combine(a, "bundle", "nurie.bundle"), "object nurie COPI_ROOT/COPI_offset/COPI_ch_anim/Halloween_COPI/fade MeshRenderer:1\n"), () =>
		{
			FirstRunToMenu();
			const string A = Root + "copi_01/nurie(Clone)/COPI_ROOT/COPI_offset/COPI_ch_anim";
			Run("marker copi_01 found", OK, "wait 5");
			Assert.True(Active("UICamera/fade"));
			Run("tap 540 960");
			Assert.True(InState(A, "05_COPI_ch_touch"));
			Input.FeedTap(new Vector2(540, 960));
			Player.Run(0.1f);
			AnimatorStateInfo touch = Get<Animator>(A).GetCurrentAnimatorStateInfo(0);
			// A second tap 0.1 s later restarts the touch near its start instead of letting it run
			// on.
			Assert.True(touch.IsName("05_COPI_ch_touch") && touch.normalizedTime < 0.3f);
			Player.Run(0.5f);
			Input.FeedClick(new Vector2(540, 960));
			Player.Run(0.1f);
			// A click after 0.5 s restarts the touch in the same way.
			Assert.True(Get<Animator>(A).GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f);
		});
	}
}
