/*
 * Unit tests of helper logic outside the marker flow: the version check, reading integers from
 * JSON, the callback queue of DataContainer, QueryString building and parsing, the parental gate's
 * answer check, and the visible-slot count of CheckRender. Each test builds its objects directly
 * instead of going through the app's menus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils.Web;
using Xunit;

public class RulesTests : AppTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so NewProcess runs before every test here.
	/// </summary>
	public RulesTests() { NewProcess(); }

	[Fact]
	public void CheckLatestVersionComparesMajorAndMinorOnly()
	{
		var data = new GameObject("PlayerData").AddComponent<PlayerData>();
		// The saved value is restored in finally so that later tests see the original variable.
		string saved = Environment.GetEnvironmentVariable("ANDROID_VERSION_NAME");
		try
		{
			Environment.SetEnvironmentVariable("ANDROID_VERSION_NAME", "1.9");
			// Parts compare as numbers, so 1.10 is newer than 1.9; the third part of 1.9.5 is
			// ignored, so it does not count as newer.
			Assert.True(data.CheckLatestVersion("1.10"));
			Assert.True(data.CheckLatestVersion("2.0"));
			Assert.False(data.CheckLatestVersion("1.9.5"));
			Assert.False(data.CheckLatestVersion("1.2"));
			Environment.SetEnvironmentVariable("ANDROID_VERSION_NAME", "1.10");
			Assert.True(data.CheckLatestVersion("2.0"));
			Environment.SetEnvironmentVariable("ANDROID_VERSION_NAME", "none");
			// With an unparsable installed version no update is reported, even for 9.9.
			Assert.False(data.CheckLatestVersion("9.9"));
		}
		finally { Environment.SetEnvironmentVariable("ANDROID_VERSION_NAME", saved); }
	}

	[Fact]
	public void GetIntReadsNumbersAndStringsAndDefaultsToZero()
	{
		// JSON integers arrive as long; numeric strings are parsed, and a non-numeric or missing
		// key gives 0.
		var json = new Dictionary<string, object> { { "n", 12L }, { "s", "34" }, { "bad", "x" } };
		Assert.Equal(12, PlayerData.getInt(json, "n"));
		Assert.Equal(34, PlayerData.getInt(json, "s"));
		Assert.Equal(0, PlayerData.getInt(json, "bad"));
		Assert.Equal(0, PlayerData.getInt(json, "missing"));
	}

	[Fact]
	public void DataContainerQueuesCallbacksUntilLoaded()
	{
		var box = new DataContainer();
		var seen = new List<DataContainer.DATA_STATUS>();
		box.getData((s, d) => seen.Add(s));
		box.getData((s, d) => seen.Add(s));
		Assert.Empty(seen);
		// JsonData is set before Status; the status change runs both queued callbacks once.
		box.JsonData = new Dictionary<string, object>();
		box.Status = DataContainer.DATA_STATUS.ERROR_NETWORK;
		Assert.Equal(2, seen.Count);
		box.Status = DataContainer.DATA_STATUS.SUCCESS;
		// A later status change must not run them again.
		Assert.Equal(2, seen.Count);
		Dictionary<string, object> got = null;
		// After loading, getData calls back at once with the stored data.
		box.getData((s, d) => got = d);
		Assert.NotNull(got);
	}

	[Fact]
	public void QueryStringBuildsAndParses()
	{
		var q = new QueryString().Add("user_id", "a b").Add("k", "1").Add("k", "2,3");
		// Repeated keys are kept in order, a space becomes + and a comma is percent-encoded;
		// Replace accepts either hex case.
		Assert.Equal("?user_id=a+b&k=1&k=2%2c3", q.ToString().Replace("%2C", "%2c"));
		Assert.Equal("a b", q["user_id"]);
		// With the extra true, Add replaces the existing k values, leaving 9.
		q.Add("k", "9", true);
		Assert.Equal("9", q["k"]);
		// An empty pair is skipped and a key without = is not counted by Contains; Remove returns
		// the query, so Contains can be chained.
		var p = new QueryString("http://h/p?x=1&&flag&y=2");
		Assert.Equal("1", p["x"]);
		Assert.False(p.Contains("flag"));
		Assert.True(p.Contains("y"));
		Assert.False(p.Remove("y").Contains("y"));
		var e = new QueryString("?a=x%20y%2C1");
		// Parsing decodes %20 and %2C; ToString writes the space again as +.
		Assert.Equal("x y,1", e["a"]);
		Assert.Equal("?a=x+y%2c1", e.ToString().Replace("%2C", "%2c"));
	}

	[Fact]
	public void CheckFormAcceptsOnlyTheRightAnswer()
	{
		var go = new GameObject("ParentAlertView");
		var view = go.AddComponent<ErrorAlertView>();
		view.FormulaText = new GameObject("FormulaText").AddComponent<Text>();
		view.FormulaResult = new GameObject("FormulaResult").AddComponent<InputField>();
		view.FormulaResult.text = "17";
		// Before any formula is set, even 17 is rejected.
		Assert.False(view.checkForm());
		// Opening the gate chooses a formula and clears the field, so the empty answer is rejected
		// next.
		view.setAlertImage(null, null, ErrorAlertView.ERROR_ALERT_CODE.OPEN_BROWER);
		Assert.Equal(string.Empty, view.FormulaResult.text);
		Assert.False(view.checkForm());
		var answers = new Dictionary<string, int> { { "9＋8＝", 17 }, { "12×3＝", 36 }, { "6×8＝", 48 }, { "14＋7＝", 21 } };
		int answer = answers[view.FormulaText.text];
		view.FormulaResult.text = (answer + 1).ToString();
		// One more than the answer fails and the exact answer passes.
		Assert.False(view.checkForm());
		view.FormulaResult.text = answer.ToString();
		Assert.True(view.checkForm());
	}

	[Fact]
	public void CheckRenderCountsFourVisibleSlots()
	{
		var points = new List<GameObject>();
		for (int i = 0; i < 5; i++)
		{
			var go = new GameObject("point" + i);
			go.AddComponent<MeshRenderer>();
			go.AddComponent<CheckRender>().current = i;
			points.Add(go);
		}
		// A frame runs before each count so that it reflects the latest active state.
		Player.Frame();
		// Five points are visible but the count is 4, so one index lies outside the counted slots.
		Assert.Equal(4, CheckRender.CheckRenderCount());
		points[4].SetActive(false);
		points[1].SetActive(false);
		Player.Frame();
		// Disabling points 4 and 1 lowers the count by only one, and with all points hidden it is
		// 0.
		Assert.Equal(3, CheckRender.CheckRenderCount());
		points.ForEach(p => p.SetActive(false));
		Player.Frame();
		Assert.Equal(0, CheckRender.CheckRenderCount());
	}
}
