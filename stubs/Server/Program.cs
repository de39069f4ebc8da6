// Stand-in update server's entry point: packs stubs/Game and serves the newer version.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Server <outDir> <port>");
                return 1;
            }
            string outDir = args[0];
            int port = int.Parse(args[1]);

            string repo = AppContext.BaseDirectory;
            while (repo != null && !Directory.Exists(Path.Combine(repo, "stubs", "Game")))
            {
                repo = Path.GetDirectoryName(repo.TrimEnd('/', '\\'));
            }
            if (repo == null)
            {
                Console.WriteLine("stubs/Game not found above " + AppContext.BaseDirectory);
                return 1;
            }
            Packer.Pack(Path.Combine(repo, "stubs", "Game"), Path.Combine(AppContext.BaseDirectory, "GameLogic.dll"), outDir);

            UpdateServer server = new UpdateServer(outDir + "/server", port);
            server.Start();
            Console.WriteLine("serving " + outDir + "/server on http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
