/*
 * Moves a user from one device to another with an eight-digit transfer code, and checks that the
 * push id reaches the server. The second device runs as a separate Host.dll process, fed the same
 * command script and served by the same server. Its printed output, including "tree" dumps, is
 * what gets checked. ClosedPort and AlertText are also used by the other test classes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Data transfer and push id.</summary>
public class TransferTests : AppTest
{
	const string T = V + "DataTransView/";
	const string L = T + "TransCodeLssuePopup/TransCodePopupBase/";
	const string N = T + "TransCodeInputPopup/TransCodePopupBase/";

	/// <summary>
	/// Script from a fresh start to the transfer view; the first seven lines get to the menu and
	/// close the tutorial, so Skip(7) keeps only menu, transfer button and wait for a device
	/// already at the menu.
	/// </summary>
	static readonly string[] ToTransfer = {
		"wait 5", "click " + V + "CountrySelectView/cn", "wait 5", "click " + V + "CountryConfView/Start", "wait 10",
		"click " + V + "TutorialPupupView/CloseButton", "wait 2", "click " + V + "TopMenuListView/MenuNavBar/MenuOpenButton",
		"click " + M + "DataTransButton", "wait 1" };

	/// <summary>Runs the host (`dotnet Host.dll`) on another device against the same server; returns its output.</summary>
	static string OtherDevice(string device, params string[] lines)
	{
		var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		// Gives the child process its own device data, so it starts as a different device.
		psi.Environment["UNITY_DATA_ROOT"] = device;
		using (Process p = Process.Start(psi))
		{
			// The trailing quit makes the host exit, so ReadToEnd below returns.
			p.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
			p.StandardInput.Close();
			// Output is read to the end before WaitForExit, so a full output pipe cannot stall the
			// child.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	/// <summary>The URL of a 127.0.0.1 port that nothing listens on.</summary>
	public static string ClosedPort()
	{
		// Port 0 lets the system pick a free port; stopping the listener right away leaves nothing
		// listening there, so connections are refused.
		var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		l.Start();
		int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return "http://127.0.0.1:" + port;
	}

	public static string AlertText(string view)
	{
		return ListTests.Tex(V + view + "/BG/text");
	}

	[Fact]
	public void CodeMovesTheUserToASecondDevice()
	{
		FirstRunToMenu();
		string user = PlayerData.Instance.UserId, device = PlayerData.Instance.DeviceId;
		// Finding the copi_01 marker earns a badge, which the second device must show later.
		Run("marker copi_01 found", "wait 2", "click " + V + "BadgeAlertView/BG/OKButton", "marker copi_01 lost", "wait 5");
		Run(ToTransfer.Skip(7).ToArray());
		Run("click " + T + "DaTaTransCodeInputButton", "type " + N + "CodeInputField 12345678");
		string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
		try
		{
			// Entering a code while the server is unreachable must give the "tryaccessing" alert.
			Environment.SetEnvironmentVariable("WWW_REDIRECT", ClosedPort());
			Run("click " + N + "DoneButton");
		}
		finally { Environment.SetEnvironmentVariable("WWW_REDIRECT", redirect); }
		Assert.Equal("06_alert_tryaccessing-", AlertText("ErrorAlertView"));
		Run("click " + V + "ErrorAlertView/BG/OKButton", "click " + T + "TransCodeInputPopup/CloseButton", "click " + T + "DaTaTransCodeLssueButton");
		string used = Commands.Find(L + "LssueField").GetComponent<InputField>().text;
		Run("click " + T + "ReturnNavBar/ReturnButton", "wait 1", "click " + V + "TopMenuListView/MenuNavBar/MenuOpenButton",
			"click " + M + "DataTransButton", "wait 1", "click " + T + "DaTaTransCodeLssueButton");
		string code = Commands.Find(L + "LssueField").GetComponent<InputField>().text;
		Assert.Matches("^[0-9]{8}$", code);
		// Issuing again must give a fresh eight-digit code, not the one shown before.
		Assert.NotEqual(used, code);
		Run("click " + L + "CopyButton");
		Assert.Equal(code, UniClipboard.value);
		Run("click " + L + "MailButton");
		// The mail button opens nothing until the gate is answered.
		Assert.Empty(Application.OpenedURLs);
		ListTests.AnswerGate();
		Assert.StartsWith("mailto:?subject=", Application.OpenedURLs.Single());
		Assert.EndsWith("&body=" + code, Application.OpenedURLs.Single());

		string b = NewDevice();
		string other = OtherDevice(b, ToTransfer.Concat(new[] { "click " + T + "DaTaTransCodeInputButton", "click " + N + "DoneButton", "tree",
			"click " + V + "ErrorAlertView/BG/OKButton", "type " + N + "CodeInputField 00000000", "click " + N + "DoneButton", "tree",
			"click " + V + "ErrorAlertView/BG/OKButton", "type " + N + "CodeInputField " + code, "click " + N + "DoneButton", "tree" }).ToArray());
		Assert.DoesNotContain("text [06_alert_tryaccessing-]", other);
		// An empty code and 00000000 each give the "pleaseenterthe" alert: two hits split the text
		// into three parts. The real code gives "popup_text_c".
		Assert.Equal(2, other.Split("text [06_alert_pleaseenterthe-]").Length - 1);
		Assert.Contains("text [06_alert_popup_text_c]", other);
		Assert.NotEqual(device, Server.DeviceOf(user));
		Assert.NotNull(Server.PushToken(user));
		// Second run on device b: it now asks for the moved user's info and lists the badge.
		string again = OtherDevice(b, "wait 5", "click " + V + "TutorialPupupView/CloseButton", "wait 2",
			"click " + V + "TopMenuListView/MenuNavBar/MenuOpenButton", "click " + M + "JoinBadgeButton", "wait 3", "tree");
		Assert.Contains("get_user_info?user_id=" + user + "&", again);
		Assert.Contains("BadgeItem(Clone)", again);

		// Back on the first device, issuing a code now reports that the transfer is done, and OK
		// returns to the splash view.
		Run("click " + T + "TransCodeLssuePopup/CloseButton", "click " + T + "DaTaTransCodeLssueButton");
		Assert.Equal("06_alert_02_datatransferhas-", AlertText("SuccessAlertView"));
		Run("click " + V + "SuccessAlertView/BG/OKButton");
		Assert.True(Active("UICamera/SplashView"));
		Assert.False(Active(V + "DataTransView"));
	}

	[Fact]
	public void CampaignLoadSendsThePushId()
	{
		FirstRunToMenu();
		string id = GameObject.Find("_GcmEvents").GetComponent<GcmEvents>().m_regid;
		Assert.False(string.IsNullOrEmpty(id));
		Assert.Equal(id, Server.PushToken(PlayerData.Instance.UserId));
	}
}
