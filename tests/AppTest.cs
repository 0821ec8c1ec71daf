using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ShopServer;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine")]
public class EngineCollection { }

/// <summary>
/// Starts the app as the host does, on a fresh device (data root) against one server replacement
/// for the whole run; the app's static fields go back to their first values, as in a new process.
/// </summary>
[Collection("engine")]
public abstract class AppTest
{
	static readonly Dictionary<FieldInfo, object> statics = new Dictionary<FieldInfo, object>();
	protected static readonly StubServer Server = StartServer();

	// Without beforefieldinit the server starts when a test class is first used, before any test sets its own redirect.
	static AppTest() { }

	static StubServer StartServer()
	{
		var server = new StubServer();
		server.Start();
		Environment.SetEnvironmentVariable("WWW_REDIRECT", server.BaseUrl);
		foreach (Type t in typeof(Controller).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) statics[f] = Copy(f.GetValue(null));
		return server;
	}

	static object Copy(object value)
	{
		return value is Array a ? a.Clone() : value;
	}

	/// <summary>A new device: an empty data root.</summary>
	protected static string NewDevice()
	{
		string root = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(root);
		return root;
	}

	/// <summary>A copy of the server's data folder.</summary>
	protected static string CopyData()
	{
		string dir = NewDevice();
		foreach (string f in Directory.GetFiles(ListTests.Data, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(ListTests.Data, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		return dir;
	}

	/// <summary>Starts the app on a device, as `dotnet run --project host` does.</summary>
	protected static void Start(string device)
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_ROOT", device);
		NewProcess();
		Scene.Build();
	}

	/// <summary>An empty scene in a new process.</summary>
	protected static void NewProcess()
	{
		Player.Reset();
		foreach (var s in statics) s.Key.SetValue(null, Copy(s.Value));
	}

	/// <summary>Runs host commands, one a line; returns the output of the last one.</summary>
	protected static string Run(params string[] lines)
	{
		string output = string.Empty;
		foreach (string line in lines)
		{
			output = Commands.Run(line);
			Assert.False(output.StartsWith("error:"), line + " -> " + output);
		}
		return output;
	}

	protected static bool Active(string path)
	{
		return Commands.Find(path) != null;
	}

	protected const string V = "UICamera/ViewList/";
	protected const string M = V + "TopMenuListView/MenuList/Content/";

	/// <summary>First run on a new device up to the top menu: country cn, load, tutorial closed.</summary>
	protected static string FirstRunToMenu()
	{
		string device = NewDevice();
		Start(device);
		Run("wait 5", "click " + V + "CountrySelectView/cn", "wait 5", "click " + V + "CountryConfView/Start", "wait 10", "click " + V + "TutorialPupupView/CloseButton", "wait 2");
		Assert.True(Active(V + "TopMenuListView"));
		return device;
	}
}
