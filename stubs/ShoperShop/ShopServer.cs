// Stands in for the Shoper shop: an HttpListener on 127.0.0.1 answering the REST calls ShoperSharp
// makes under /webapi/rest/ (auth, lists, get, add, update, delete, categories-tree) and serving the
// product images under /userdata/gfx/.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace ShoperShop
{
    /// <summary>
    /// The shop's server. Every API call needs the token from auth; each answer tells the calls made
    /// in the last minute (X-Shop-Api-Calls) against the limit (X-Shop-Api-Limit), and past the limit
    /// the shop answers 429.
    /// </summary>
    public class ShopServer : IDisposable
    {
        public string Url { get; private set; }
        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public int ApiLimit { get; private set; }
        /// <summary>
        /// Method, path and query of every request, in the order they came.
        /// </summary>
        public readonly List<string> Zapytania = new List<string>();

        readonly HttpListener listener = new HttpListener();
        readonly ShopStore store;
        readonly HashSet<string> tokeny = new HashSet<string>();
        readonly Queue<DateTime> wywolania = new Queue<DateTime>();
        readonly object blokada = new object();
        Thread watek;

        /// <summary>
        /// Starts the shop on 127.0.0.1; port 0 takes a free port.
        /// </summary>
        public ShopServer(int port, string clientId, string clientSecret, int apiLimit = 10000)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            ApiLimit = apiLimit;
            // Every start loads the same records from the embedded ShopData.json resource, so each
            // server begins from that data and not from anything saved by an earlier run, unlike
            // the real shop.
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ShoperShop.ShopData.json"))
            using (var r = new StreamReader(s, Encoding.UTF8))
                store = new ShopStore((JObject)ShopStore.Parsuj(r.ReadToEnd()));

            if (port == 0)
            {
                var wolny = new TcpListener(IPAddress.Loopback, 0);
                wolny.Start();
                port = ((IPEndPoint)wolny.LocalEndpoint).Port;
                wolny.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            watek = new Thread(Petla) { IsBackground = true };
            watek.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        void Petla()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Obsluz(ctx));
            }
        }

        void Obsluz(HttpListenerContext ctx)
        {
            int status = 200;
            byte[] odp;
            string typ = "application/json; charset=utf-8";
            lock (blokada)
            {
                Zapytania.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery);
                try
                {
                    odp = Odpowiedz(ctx.Request, ref typ);
                }
                catch (ShopError e)
                {
                    status = e.Status;
                    odp = Json(new JObject { ["error"] = e.Error, ["error_description"] = e.Message });
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("ShoperShop: " + ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + ": " + e);
                    status = 500;
                    odp = Json(new JObject { ["error"] = "server_error", ["error_description"] = e.Message });
                }
                ctx.Response.Headers["X-Shop-Api-Limit"] = ApiLimit.ToString();
                ctx.Response.Headers["X-Shop-Api-Calls"] = wywolania.Count.ToString();
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = typ;
                ctx.Response.ContentLength64 = odp.Length;
                ctx.Response.OutputStream.Write(odp, 0, odp.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception) { }
        }

        byte[] Odpowiedz(HttpListenerRequest req, ref string typ)
        {
            var sciezka = req.Url.AbsolutePath.Trim('/').Split('/');
            var zapytanie = Zapytanie(req.Url.Query);

            if (sciezka.Length == 3 && sciezka[0] == "userdata" && sciezka[1] == "gfx" && req.HttpMethod == "GET")
            {
                byte[] plik = store.Plik(Path.GetFileNameWithoutExtension(sciezka[2]));
                if (plik == null) throw new ShopError(404, "object_not_found", "Brak pliku " + sciezka[2]);
                typ = "image/jpeg";
                return plik;
            }
            if (sciezka.Length < 3 || sciezka[0] != "webapi" || sciezka[1] != "rest")
                throw new ShopError(404, "not_found", "Nieznany adres " + req.Url.AbsolutePath);

            Policz();
            string zasob = sciezka[2];
            if (zasob == "auth" && sciezka.Length == 3)
            {
                if (req.HttpMethod != "POST") throw new ShopError(405, "method_not_allowed", "Użyj POST");
                // The credentials come as a form in the body, or in the query string.
                var formularz = zapytanie;
                if (req.HasEntityBody)
                    using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
                        formularz = Zapytanie(r.ReadToEnd());
                formularz.TryGetValue("client_id", out string id);
                formularz.TryGetValue("client_secret", out string haslo);
                if (id != ClientId || haslo != ClientSecret)
                    throw new ShopError(401, "unauthorized_client", "Niepoprawny client_id lub client_secret");
                string token = Guid.NewGuid().ToString("N");
                // Tokens here never expire and are dropped only when the server stops, although
                // the answer gives an expires_in of 2592000 seconds; a real token would stop
                // working after its lifetime.
                tokeny.Add(token);
                return Json(new JObject { ["access_token"] = token, ["expires_in"] = 2592000, ["token_type"] = "bearer" });
            }

            zapytanie.TryGetValue("access_token", out string t);
            if (t == null || !tokeny.Contains(t))
                throw new ShopError(401, "invalid_token", "Brak lub niepoprawny access_token");

            if (zasob == "categories-tree" && sciezka.Length == 3 && req.HttpMethod == "GET")
                return Json(store.Drzewo());
            if (!ShopStore.Istnieje(zasob) || sciezka.Length > 4)
                throw new ShopError(404, "not_found", "Nieznany zasób " + zasob);

            int rekord = 0;
            if (sciezka.Length == 4 && !int.TryParse(sciezka[3], out rekord))
                throw new ShopError(404, "object_not_found", "Niepoprawne id " + sciezka[3]);

            switch (req.HttpMethod)
            {
                case "GET" when sciezka.Length == 3:
                    zapytanie.TryGetValue("filters", out string filtry);
                    return Json(store.Lista(zasob, Liczba(zapytanie, "limit", 10), Liczba(zapytanie, "page", 1), filtry));
                case "GET":
                    return Json(store.Pobierz(zasob, rekord));
                case "POST" when sciezka.Length == 3:
                    return Json(store.Dodaj(zasob, Cialo(req)));
                case "PUT" when sciezka.Length == 4:
                    store.Aktualizuj(zasob, rekord, Cialo(req));
                    return Json(1);
                case "DELETE" when sciezka.Length == 4:
                    store.Usun(zasob, rekord);
                    return Json(1);
            }
            throw new ShopError(405, "method_not_allowed", req.HttpMethod + " nie jest obsługiwane dla " + req.Url.AbsolutePath);
        }

        /// <summary>
        /// Counts the API calls of the last 60 seconds; past the limit the call is refused.
        /// </summary>
        void Policz()
        {
            var teraz = DateTime.UtcNow;
            while (wywolania.Count > 0 && (teraz - wywolania.Peek()).TotalSeconds >= 60)
                wywolania.Dequeue();
            if (wywolania.Count >= ApiLimit)
                throw new ShopError(429, "too_many_requests", "Przekroczono limit zapytań");
            wywolania.Enqueue(teraz);
        }

        static JObject Cialo(HttpListenerRequest req)
        {
            string tekst;
            using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
                tekst = r.ReadToEnd();
            try { return (JObject)ShopStore.Parsuj(tekst); }
            catch (Exception) { throw new ShopError(400, "validation_error", "Treść żądania nie jest obiektem JSON"); }
        }

        static Dictionary<string, string> Zapytanie(string query)
        {
            var wynik = new Dictionary<string, string>();
            foreach (var para in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = para.Split(new[] { '=' }, 2);
                wynik[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return wynik;
        }

        static int Liczba(Dictionary<string, string> zapytanie, string nazwa, int domyslna) =>
            zapytanie.TryGetValue(nazwa, out string s) && int.TryParse(s, out int v) ? v : domyslna;

        static byte[] Json(JToken t) => Encoding.UTF8.GetBytes(t.ToString(Formatting.None));
    }
}
