// Stands in for the Shoper shop: runs the stand-in on its own until Enter or Ctrl+C.
// Usage: mono ShoperShop.exe [port] [client_id] [client_secret]
using System;
using System.Threading;

namespace ShoperShop
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            string id = args.Length > 1 ? args[1] : "demo";
            string secret = args.Length > 2 ? args[2] : "demo";
            using (var sklep = new ShopServer(port, id, secret))
            {
                Console.WriteLine("Stand-in sklepu Shoper: " + sklep.Url + " (client_id=" + id + ")");
                var koniec = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; koniec.Set(); };
                new Thread(() => { if (Console.In.ReadLine() != null) koniec.Set(); }) { IsBackground = true }.Start();
                koniec.WaitOne();
            }
            return 0;
        }
    }
}
