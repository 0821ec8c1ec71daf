using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Code = PlayerData.START_RESULT_CODE;
using Result = PlayerData.RESULT_CODE;

/// <summary>PlayerData's own calls against the server replacement, in the scene.</summary>
public class ServerTests : AppTest
{
	/// <summary>
	/// Starts the app on a device and runs PlayerData.appStart for country cn as the confirm view
	/// does (its Update then flushes the settings); returns PlayerData.
	/// </summary>
	static PlayerData AppStart(string device, Code expected)
	{
		Start(device);
		PreviewLabs.PlayerPrefs.SetString("domain", "cn");
		Singleton<ApiManager>.Instance.Refresh();
		PlayerData data = Singleton<PlayerData>.Instance;
		var codes = new List<Code>();
		data.StartCoroutine(data.appStart(c => codes.Add(c)));
		Player.Run(1f);
		PreviewLabs.PlayerPrefs.Flush();
		Assert.Equal(new[] { expected }, codes);
		return data;
	}

	static int Count(DataContainer box, string list)
	{
		int n = -1;
		box.getData((s, json) => n = s == DataContainer.DATA_STATUS.SUCCESS ? ((List<object>)json[list]).Count : -1);
		return n;
	}

	[Fact]
	public void PlayerDataRegistersLoadsTheListsAndGetsTheBadgeOnce()
	{
		PlayerData data = AppStart(NewDevice(), Code.SUCCESS);
		Assert.Equal(data.DeviceId, Server.DeviceOf(data.UserId));
		Assert.Equal("1.0", data.getAppData("android_app_version"));
		Assert.Equal(1, data.CampaignId);
		Assert.Equal(0, Count(data.CharList, "character_list"));
		Assert.Equal(0, Count(data.BadgeList, "batch_list"));
		Assert.NotNull(Server.PushToken(data.UserId));

		// Two taps before the list is refreshed both reach the server; the second is told 411.
		var results = new List<Result>();
		TextWriter stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			data.registerBatch(r => results.Add(r));
			data.registerBatch(r => results.Add(r));
			Player.Run(1f);
		}
		finally { Console.SetOut(stdout); }
		Assert.Equal(new[] { Result.SUCCESS, Result.SUCCESS }, results);
		Assert.Contains("{\"status\":411,\"error_code\":11", log.ToString());
		Assert.True(File.Exists(PlayerData.getBadgeAlertPath()));
		Assert.Equal(1, Count(data.BadgeList, "batch_list"));

		// Held now: the refreshed list answers without asking the server.
		data.registerBatch(r => results.Add(r));
		Assert.Equal(Result.ERROR_OTHER, results[2]);
	}
}
