// Stand-in for the game's online casino server: runs it on a loopback port until killed.
using System;
using System.Globalization;
using System.Threading;

namespace CasinoServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8088;
            if (args.Length > 1 || (args.Length == 1 &&
                (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535)))
            {
                Console.Error.WriteLine("usage: CasinoServer [port]   (default 8088; 0 picks a free port)");
                return 2;
            }

            using (CasinoServer server = new CasinoServer(port))
            {
                server.Start();
                ManualResetEvent quit = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
                Console.WriteLine("Casino server stand-in listening on 127.0.0.1:{0}; start the game with HTTP_PROXY=http://127.0.0.1:{0}", server.Port);
                quit.WaitOne();
            }
            return 0;
        }
    }
}
