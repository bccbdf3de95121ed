// ShoperSharp example: connects with ShoperHelper, lists the languages, adds a category, adds a
// product from a LinkerProduct, changes its stock with StocksHelper and reads it back.
// Usage: mono ShoperSharp.Example.exe [shop_url client_id client_secret]
// Without arguments it starts the Shoper shop stand-in (stubs/ShoperShop) in-process.
using LinkerObjects;
using ShoperSharp;
using ShoperSharp.Entities;
using System;
using System.ComponentModel;
using System.Linq;

namespace ShoperSharp.Example
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 when every step succeeds. On the first exception it prints its message and
        /// returns 1. Each step relies on ids produced by earlier ones.
        /// </summary>
        public static int Main(string[] args)
        {
            ShoperShop.ShopServer sklep = null;
            // With fewer than three arguments, starts a local ShopServer on a free port (port 0)
            // with demo/demo credentials. It then replaces args with its URL and those
            // credentials, so the rest of the code runs unchanged.
            if (args.Length < 3)
            {
                sklep = new ShoperShop.ShopServer(0, "demo", "demo");
                args = new[] { sklep.Url, "demo", "demo" };
                Console.WriteLine("Uruchomiono stand-in sklepu: " + sklep.Url);
            }
            try
            {
                // Połączenie, tak jak robi to program
                ShoperHelper helper = new ShoperHelper(args[0], args[1], args[2]);
                // WorkerReportsProgress is set to true because BackgroundWorker.ReportProgress
                // throws otherwise. The worker itself is never started here.
                helper.Products.Worker = new BackgroundWorker { WorkerReportsProgress = true };

                foreach (languages jezyk in helper.GetLangages())
                    Console.WriteLine("Język: " + jezyk.locale + " (id " + jezyk.lang_id + ")");

                // The returned id becomes the product's default category below.
                int idKategorii = helper.Products.DodajKategorie("Przykładowa kategoria");
                Console.WriteLine("Dodano kategorię id " + idKategorii);
                helper.Products.PobierzDrzewkoKategorii();

                LinkerProduct towar = new LinkerProduct();
                towar.ProductData.Reference = "PRZYKLAD-1";
                towar.ProductData.Name = "Kubek przykładowy";
                towar.ProductData.BarCodes.Add("5901234123457");
                // PriceSell is a decimal amount; TaxRate 23 is printed later as a percent.
                towar.ProductData.PriceSell = 10.00M;
                towar.ProductData.TaxRate = 23;
                towar.ProductData.Stock = 5;
                towar.ProductData.ShopCategoryDefaultID = idKategorii;
                products dodany = helper.Products.Dodaj(towar);
                Console.WriteLine("Dodano produkt id " + dodany.product_id);

                // Stocks are read first; then a quantity of 12 for this product is queued and
                // sent, replacing the 5 it was created with.
                helper.Stocks.PobierzStany();
                helper.Stocks.DodajDoWyslania(12, towar.ProductData);
                helper.Stocks.WyslijStany();

                // The product is fetched again by id, so the printed stock comes from the shop
                // after the send rather than from towar.
                products zeSklepu = helper.Products.CzyIstnieje(dodany.product_id);
                LinkerProduct odczytany = helper.Products.PobierzProdukt(zeSklepu);
                Console.WriteLine("Odczytano ze sklepu: [" + odczytany.ProductData.Reference + "] " + odczytany.ProductData.Name
                    + ", EAN " + odczytany.ProductData.BarCodes.FirstOrDefault()
                    + ", cena brutto " + odczytany.ProductData.PriceSell
                    + ", VAT " + odczytany.ProductData.TaxRate + "%"
                    + ", jm " + odczytany.ProductData.Unity
                    + ", stan " + zeSklepu.stock.stock
                    + ", kategoria " + odczytany.ProductData.ShopCategoryDefaultID);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Błąd: " + ex.Message);
                return 1;
            }
            finally
            {
                // sklep is null when shop arguments were given, so ?. skips Dispose. finally stops
                // the local server even after an exception.
                sklep?.Dispose();
            }
        }
    }
}
