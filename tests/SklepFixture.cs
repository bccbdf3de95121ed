using ShoperShop;
using ShoperSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One stand-in of the Shoper shop (stubs/ShoperShop) on a free port for all shop tests. The
    /// helpers share static settings and flags, so these tests run one after another.
    /// </summary>
    public class SklepFixture : IDisposable
    {
        public const string Id = "klient";
        public const string Sekret = "sekret";
        public ShopServer Sklep = new ShopServer(0, Id, Sekret);

        public void Dispose() => Sklep.Dispose();
    }

    [CollectionDefinition("Sklep")]
    public class SklepKolekcja : ICollectionFixture<SklepFixture> { }

    /// <summary>
    /// Connects as the program does: a ShoperHelper with BackgroundWorkers that report progress;
    /// the log messages they report are kept in Logi.
    /// </summary>
    public abstract class SklepTesty
    {
        protected readonly SklepFixture fx;
        protected readonly List<WiadomoscLoga> Logi = new List<WiadomoscLoga>();

        protected SklepTesty(SklepFixture fx) { this.fx = fx; }

        protected ShoperHelper Polacz()
        {
            var helper = new ShoperHelper(fx.Sklep.Url, SklepFixture.Id, SklepFixture.Sekret);
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.ProgressChanged += (s, e) => { if (e.UserState is WiadomoscLoga w) Logi.Add(w); };
            helper.Products.Worker = worker;
            helper.Stocks.Worker = worker;
            helper.Orders.Worker = worker;
            return helper;
        }

        /// <summary>
        /// Unique text so that tests sharing the shop do not see each other's records.
        /// </summary>
        protected static string Unikalny(string przedrostek) => przedrostek + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
    }
}
