// Host: stands in for the Unity player start-up. Starts the shop server replacement (unless
// WWW_REDIRECT names one), loads the scene and plays it from commands read on standard input.
using System;
using ShopServer;

public static class Program
{
	public static void Main()
	{
		StubServer server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WWW_REDIRECT")))
		{
			server = new StubServer();
			server.Start();
			Environment.SetEnvironmentVariable("WWW_REDIRECT", server.BaseUrl);
			Console.WriteLine("server " + server.BaseUrl);
		}
		Scene.Build();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string output = Commands.Run(line);
			if (output.Length > 0)
			{
				Console.WriteLine(output);
			}
		}
		if (server != null)
		{
			server.Stop();
		}
	}
}
