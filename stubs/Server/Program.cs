// Replacement of the shop's server, run alone: dotnet run --project stubs/Server [PORT]
using System;
using System.Threading;

namespace ShopServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			var server = new StubServer(null, port);
			server.Start();
			Console.WriteLine(server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
