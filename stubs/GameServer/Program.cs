// Stand-in for the game's server run alone: `dotnet run --project stubs/GameServer -- --port N` serves
// on 127.0.0.1 (a free port when N is 0 or absent) until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);

            var server = Server.Start(port);
            Console.WriteLine("GameServer listening on " + server.BaseUrl);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
        }
    }
}
