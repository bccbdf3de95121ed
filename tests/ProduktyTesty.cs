/*
 * Integration tests that drive ShoperHelper and its product, stock, order and manager objects over
 * the REST connection to the shop held by SklepFixture, then read the shop back to check what was
 * stored. Each test connects through Polacz, builds products with Towar or ProduktZWariantem, and
 * checks ids, prices, request records and Logi. The Collection attribute makes every class in
 * "Sklep" share one fixture and run one after another. For that reason tests pass names through
 * Unikalny and filter results by their own prefix rather than assume an empty shop.
 */
using LinkerObjects;
using ShoperSharp;
using ShoperSharp.Entities;
using ShoperSharp.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ShoperSharp's connection, managers, categories and product jobs against the shop stand-in.
    /// </summary>
    [Collection("Sklep")]
    public class ProduktyTesty : SklepTesty
    {
        /// <summary>
        /// The fixture is handed to SklepTesty and reached as fx for the shop's URL, call limit and
        /// request record.
        /// </summary>
        public ProduktyTesty(SklepFixture fx) : base(fx) { }

        /// <summary>
        /// The two arrays differ only in their middle bytes, so the shop holds them as two images,
        /// and a resent array can be matched to its copy by content.
        /// </summary>
        static readonly byte[] Zdjecie1 = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
        static readonly byte[] Zdjecie2 = { 0xFF, 0xD8, 4, 5, 6, 0xFF, 0xD9 };

        /// <summary>
        /// Every test product starts at 100 net with a 23% rate and stock 4. That is why the shop
        /// later reports a price of 123.00 (100 × 1.23) and a product stock of 4.
        /// </summary>
        LinkerProduct Towar(string kod, string nazwa, int kategoria)
        {
            var towar = new LinkerProduct();
            towar.ProductData.Reference = kod;
            towar.ProductData.Name = nazwa;
            towar.ProductData.PriceSell = 100M;
            towar.ProductData.TaxRate = 23;
            towar.ProductData.Stock = 4;
            towar.ProductData.ShopCategoryDefaultID = kategoria;
            return towar;
        }

        /// <summary>
        /// A product of the variant group "eL_" + code with one combination of the given size.
        /// </summary>
        (products produkt, int stockId) ProduktZWariantem(ShoperHelper h, string kod, string kodWariantu, string rozmiar)
        {
            // The variant option is registered before the product exists. The group read back for
            // the code is then set on the product, which is saved a second time, so the product is
            // tied to the group before any combination is added.
            var cecha = new ProductFeatureForOrder("Rozmiar", rozmiar);
            h.Products.DodajOpcjeWariantow(kod, new List<ProductFeatureForOrder> { cecha });
            products produkt = h.Products.Dodaj(Towar(kod, "Koszulka " + kod, h.Products.DodajKategorie(Unikalny("Koszulki"))));
            produkt.group_id = h.Products.WczytajGrupeWariantow(kod);
            h.Products.Zapisz(produkt);

            // The combination is 90 net with stock 2 and the same Rozmiar value. The returned id
            // is that combination's stock row, while the product's own row keeps stock 4.
            var wariant = new LinkerProductBase { Reference = kodWariantu, PriceSell = 90M, Stock = 2 };
            wariant.FeaturesForOrder.Add(cecha);
            return (produkt, h.Products.Kombinacje_Dodaj(produkt, wariant, null));
        }

        [Fact]
        public void Polaczenie_ZwracaJezykiIBledyLogowania()
        {
            ShoperHelper h = Polacz();
            Assert.True(h.Executor.Loged);
            // The shop reports exactly one language, and its locale must be pl_PL.
            Assert.Equal("pl_PL", Assert.Single(h.GetLangages()).locale);
            // The shop's call counters come from the answer headers.
            Assert.Equal(fx.Sklep.ApiLimit, h.Executor.ApiCallsLimit);
            Assert.True(h.Executor.LastApiCalls > 0);

            // A wrong secret already fails in the constructor. The message starts with the shop's
            // error code followed by ", ", the same pattern checked for object_not_found below.
            var zleHaslo = Assert.Throws<Exception>(() => new ShoperHelper(fx.Sklep.Url, SklepFixture.Id, "zle"));
            Assert.StartsWith("unauthorized_client, ", zleHaslo.Message);

            // An Executor that never logged in makes the helper throw the shared NotLogged
            // instance itself; Assert.Same rejects a new exception with the same text.
            var niezalogowany = Assert.Throws<Exception>(() => new ProductsHelper(new Executor()).PobierzProducentow());
            Assert.Same(ShoperExceptions.NotLogged, niezalogowany);

            // Helpers made later with another connection leave this one's helpers on their own.
            new StocksHelper(new Executor());
            // VAT rates, delivery times and currency 1 still load through h after the other helper
            // was created.
            Assert.NotEmpty(h.Products.PobierzStawkiVAT());
            Assert.NotEmpty(h.Stocks.PobierzSlownikCzasowDostawy());
            Assert.Equal("PLN", Assert.IsType<currencies>(h.Orders.CurrenciesManager.Get(1)).name);

            // The API password is sent in the body of auth alone, never in a request's address.
            Assert.Contains(fx.Sklep.Zapytania.ToArray(), z => z == "POST /webapi/rest/auth");
            Assert.DoesNotContain(fx.Sklep.Zapytania.ToArray(), z => z.Contains("client_secret"));
        }

        [Fact]
        public void Producenci_ListaWieluStronDodajPobierzZmienUsun()
        {
            ShoperHelper h = Polacz();
            string przedrostek = Unikalny("Prod");
            // Fifty-five distinct names are made here; the two added below are other spellings of
            // existing ones.
            var nazwy = Enumerable.Range(1, 55).Select(i => przedrostek + "-" + i).ToList();
            // Names are trimmed and matched without case, so these two add nothing new.
            nazwy.Add(" " + przedrostek + "-1 ");
            nazwy.Add(przedrostek.ToLower() + "-2");
            h.Products.DodajProducentow(nazwy);

            // 55 producers take two pages of 50.
            List<producers> lista = h.Products.PobierzProducentow();
            // Only producers with this prefix are counted, since the shop is shared; exactly 55
            // means no duplicate was added and no page was lost.
            Assert.Equal(55, lista.Count(p => p.name.StartsWith(przedrostek)));

            // The manager runs on h's executor and updates, rereads and deletes one producer
            // directly.
            var pm = new ProducersManager(h.Executor);
            producers p1 = lista.Single(p => p.name == przedrostek + "-1");
            p1.web = "https://producent.example";
            Assert.True(pm.Update(p1));
            Assert.Equal("https://producent.example", pm.Get(p1.producer_id).web);

            Assert.True(pm.Delete(p1.producer_id));
            // After deletion, Get throws instead of returning null.
            var brak = Assert.Throws<Exception>(() => pm.Get(p1.producer_id));
            Assert.StartsWith("object_not_found, ", brak.Message);
        }

        [Fact]
        public void DrzewkoKategorii_PelneSciezkiIDodajKategorie()
        {
            ShoperHelper h = Polacz();
            string odziez = Unikalny("Odzież");
            // DodajKategorie returns the new id, and a second argument makes that id the parent,
            // giving Odzież, then Buty, then Kozaki and Sandały.
            int idOdziez = h.Products.DodajKategorie(odziez);
            int idButy = h.Products.DodajKategorie("Buty", idOdziez);
            // Kozaki is created first with 2 as the third argument and Sandały second with 1, yet
            // the tree lists Sandały first.
            int idKozaki = h.Products.DodajKategorie("Kozaki", idButy, 2);
            int idSandaly = h.Products.DodajKategorie("Sandały", idButy, 1);

            List<category_tree_filled> drzewko = h.Products.PobierzDrzewkoKategorii();

            var wezel = drzewko.Single(k => k.id == idOdziez);
            var buty = Assert.Single(wezel.subCategories);
            Assert.Equal("Buty", buty.name);
            // Children come in the categories' order.
            Assert.Equal(new[] { idSandaly, idKozaki }, buty.subCategories.Select(k => k.id));
            // Each full path joins the names from the top with "=>", and a top-level category's
            // path is its name alone.
            var sciezki = h.Products.CategoryManager.CategoryListWithFullName;
            Assert.Equal(idKozaki, sciezki.Single(s => s.FullPath == odziez + "=>Buty=>Kozaki").id);
            Assert.Equal(idOdziez, sciezki.Single(s => s.FullPath == odziez).id);
        }

        [Fact]
        public void CzyIstnieje_PoKodzieEanINazwie()
        {
            ShoperHelper h = Polacz();
            int kat = h.Products.DodajKategorie(Unikalny("Kubki"));
            string kod = Unikalny("KUB");
            string nazwa = Unikalny("Kubek");
            var towar = Towar(kod, nazwa + " termiczny", kat);
            // The EAN is the code plus "590", so the code search and the EAN search use different
            // strings.
            towar.ProductData.BarCodes.Add(kod + "590");
            products dodany = h.Products.Dodaj(towar);

            Assert.Equal(dodany.product_id, h.Products.CzyIstnieje(kod, EFindBy.KodProduktu).product_id);
            Assert.Equal(dodany.product_id, h.Products.CzyIstnieje(kod + "590", EFindBy.KodEAN).product_id);
            // The stored name is nazwa plus " termiczny", so a name search matches without the
            // whole name.
            Assert.Equal(dodany.product_id, h.Products.CzyIstnieje(nazwa, EFindBy.Nazwa).product_id);
            // A query longer than the stored code finds nothing.
            Assert.Null(h.Products.CzyIstnieje(kod + "X", EFindBy.KodProduktu));

            // A product found by name whose code differs from the reference is not returned.
            var inny = new LinkerProductBase { Reference = kod + "-INNY", Name = nazwa };
            // The third argument turns on the code check, while false returns the product found by
            // name alone.
            Assert.Null(h.Products.CzyIstnieje(inny, EFindBy.Nazwa, true));
            Assert.Equal(dodany.product_id, h.Products.CzyIstnieje(inny, EFindBy.Nazwa, false).product_id);

            // Two products matching the name are an error, never a guess.
            h.Products.Dodaj(Towar(kod + "B", nazwa + " ceramiczny", kat));
            // After the "ceramiczny" product is added, nazwa matches both names.
            var dwa = Assert.Throws<Exception>(() => h.Products.CzyIstnieje(nazwa, EFindBy.Nazwa));
            Assert.StartsWith("Istnieje 2 produktów", dwa.Message);
        }

        [Fact]
        public void DodajAktualizujAktualizujCeny_ZProducentemJmCechamiKategoriaIZdjeciami()
        {
            ShoperHelper h = Polacz();
            string producent = Unikalny("Producent");
            // Producer, unit, attribute and the availability and delivery dictionaries are
            // prepared before Dodaj, which turns the product's names into the ids checked below.
            h.Products.DodajProducentow(new List<string> { producent });
            h.Products.DodajJm(new List<string> { "kpl." });
            h.Products.DodajAtrybuty(new List<ProductFeatureForDescription> { new ProductFeatureForDescription("Kolor", "x") });
            h.Products.PobierzSlownikDostepnosci();
            h.Products.PobierzSlownikCzasowDostawy();
            int kat = h.Products.DodajKategorie(Unikalny("Zestawy"));

            var towar = Towar(Unikalny("ZES"), "Zestaw narzędzi", kat);
            towar.ProductData.ManufacturerName = producent;
            towar.ProductData.Unity = "kpl.";
            towar.ProductData.FeaturesForDescription.Add(new ProductFeatureForDescription("Kolor", "czerwony"));
            towar.ProductData.AvailabityName = "niedostępny";
            towar.ProductData.DeliveryTimeName = "72h";
            towar.ProductData.DefaultImage = Zdjecie1;
            towar.ProductData.Images.Add(Zdjecie2);

            products dodany = h.Products.Dodaj(towar);
            // The flag is read from ProductsHelper itself, not from h, and on failure the joined
            // Logi messages show which step went wrong.
            Assert.True(ProductsHelper.CzyWszystkieOperacjeOk, string.Join("; ", Logi.Select(l => l.Wiadomosc)));

            products p = h.Products.CzyIstnieje(dodany.product_id);
            Assert.Equal(h.Products.Producenci.Single(x => x.name == producent).producer_id, p.producer_id);
            // The unit is found by any of its translations named "kpl.".
            Assert.Equal(h.Products.JednostkiMiar.Single(j => j.translations.Values.Any(t => t.name == "kpl.")).unit_id, p.unit_id);
            Assert.Equal(kat, p.category_id);
            // 100 net at 23% is stored as 123.00 gross.
            Assert.Equal(123.00M, p.stock.price);
            Assert.Equal(4, p.stock.stock);
            Assert.Equal(2, p.stock.availability_id);
            Assert.Equal(2, p.stock.delivery_id);
            int idKolor = h.Products.AtrybutyProduktow.Single(a => a.name == "Kolor").attribute_id;
            // GetAttributes holds one entry whose values are keyed by the attribute id as a
            // string.
            Assert.Equal("czerwony", p.GetAttributes().Single().Value[idKolor.ToString()]);
            // The default image and one extra image make two, and the main image has a gfx id.
            Assert.Equal(2, h.Products.ImageManager.GetFrom(p.product_id).Count);
            Assert.True(p.main_image.gfx_id > 0);

            // Update: new name and catalogue number without a producer name; the same images are
            // recognised by their bytes and not sent again.
            towar.ProductData.Name = "Zestaw narzędzi PRO";
            towar.ProductData.ManufacturerName = null;
            towar.ProductData.ManufacturerReference = "KAT-77";
            towar.ProductData.DefaultImage = null;
            towar.ProductData.Images = new List<byte[]> { Zdjecie1, Zdjecie2 };
            Assert.True(h.Products.Aktualizuj(p, towar));
            Assert.True(ProductsHelper.CzyWszystkieOperacjeOk, string.Join("; ", Logi.Select(l => l.Wiadomosc)));
            p = h.Products.CzyIstnieje(p.product_id);
            Assert.Equal("Zestaw narzędzi PRO", h.Products.PodajNazwePL(p));
            Assert.Equal("KAT-77", p.additional_producer);
            // Still two images rather than four, because both arrays match images already stored.
            Assert.Equal(2, h.Products.ImageManager.GetFrom(p.product_id).Count);
            // The description features sent again keep the same value under the same attribute.
            Assert.Equal("czerwony", p.GetAttributes().Single().Value[idKolor.ToString()]);
            // The main image sent again is recognised by its bytes as well.
            towar.ProductData.DefaultImage = Zdjecie1;
            Assert.True(h.Products.Aktualizuj(p, towar));
            p = h.Products.CzyIstnieje(p.product_id);
            // The count stays at 2 with the default image set again.
            Assert.Equal(2, h.Products.ImageManager.GetFrom(p.product_id).Count);

            // Gross prices are only rounded; the promotion is the difference to the new price.
            var ceny = new LinkerProductBase { PricesNetto = false, PriceSell = 200.004M, PriceBuy = 150M };
            ceny.SpecificPrices.Add(new LinkerProductSpecificPrice { PriceSell = 180M, DateFrom = new DateTime(2030, 1, 1), DateTo = new DateTime(2030, 2, 1) });
            Assert.True(h.Products.AktualizujCeny(p, ceny));
            p = h.Products.CzyIstnieje(p.product_id);
            // 200.004 rounds to 200.00 with no tax added, because PricesNetto is false, and the
            // buy price is stored as price_buying.
            Assert.Equal(200.00M, p.stock.price);
            Assert.Equal(150M, p.stock.price_buying);
            // 200.00 − 180 gives a discount of 20.00, and the start date is stored as text in
            // year.month.day form.
            Assert.Equal(20.00M, p.special_offer.discount);
            Assert.Equal("2030.01.01", p.special_offer.date_from);
        }

        [Fact]
        public void Dodaj_BezWorkeraZapisujeProduktZeStawkaVatPoWartosci()
        {
            // The helper is built straight from the fixture's URL, id and secret rather than
            // through Polacz.
            var h = new ShoperHelper(fx.Sklep.Url, SklepFixture.Id, SklepFixture.Sekret);
            var towar = Towar(Unikalny("KS"), "Książka", h.Products.DodajKategorie(Unikalny("Ksiazki")));
            towar.ProductData.TaxRate = 8;
            products dodany = h.Products.Dodaj(towar);

            // The rate of value 8 is taken, not the "18%" listed before it.
            products p = h.Products.CzyIstnieje(dodany.product_id);
            Assert.Equal(h.Products.StawkiVat.Single(s => s.value == 8).tax_id, p.tax_id);
            // 100 net at 8% gives 108.00.
            Assert.Equal(108.00M, p.stock.price);
        }

        [Fact]
        public void Dodaj_BezKategoriiLubZNieznanymVat_NieZapisujeProduktu()
        {
            ShoperHelper h = Polacz();
            string kod = Unikalny("BK");
            // The category id -1 matches no shop category, so Dodaj throws before anything is
            // saved.
            var bezKategorii = Towar(kod, "Bez kategorii", -1);
            var ex = Assert.Throws<Exception>(() => h.Products.Dodaj(bezKategorii));
            Assert.Contains("nie istnieje przypisana kategoria", ex.Message);

            var zlyVat = Towar(kod, "Zły VAT", h.Products.DodajKategorie(Unikalny("K")));
            // The name "VAT 99" is looked up even though TaxRate stays 23, and no shop rate has
            // that symbol.
            zlyVat.ProductData.TaxRateName = "VAT 99";
            ex = Assert.Throws<Exception>(() => h.Products.Dodaj(zlyVat));
            Assert.Equal("Błąd podczas wczytywania podstawowych informacji: Brak stawki VAT o symbolu \"VAT 99\" w sklepie", ex.Message);
            // Both attempts used one code, and neither failure left a product with it in the shop.
            Assert.Null(h.Products.CzyIstnieje(kod, EFindBy.KodProduktu));
        }

        [Fact]
        public void Warianty_KombinacjeDodajIKombinacjaIstnieje()
        {
            ShoperHelper h = Polacz();
            string kod = Unikalny("KOSZ");
            var (produkt, stockId) = ProduktZWariantem(h, kod, kod + "-M", "M");
            Assert.True(stockId > 0);

            // The combination is found by its reference alone, with no product given.
            product_stocks wariant = h.Products.Kombinacja_Istnieje(new LinkerProductBase { Reference = kod + "-M" });
            Assert.Equal(stockId, wariant.stock_id);
            Assert.Equal(produkt.product_id, wariant.product_id);
            var opcja = Assert.Single(wariant.GetOptions());
            // The option's value is read through optValuesManager in its pl_PL translation.
            Assert.Equal("M", h.Products.optValuesManager.Get(opcja.value_id).translations["pl_PL"].value);
            // 90 net at 23% is 110.70, 12.30 below the product's 123.00.
            Assert.Equal((int)EtypCenyKomb.Pomniejsz, wariant.price_type);
            Assert.Equal(12.30M, wariant.price);

            // A reference "code_stockId" finds the combination when no stock has that code.
            Assert.Equal(stockId, h.Products.Kombinacja_Istnieje(new LinkerProductBase { Reference = kod + "_" + stockId }).stock_id);
            // An unknown code with no "_" and stock-id suffix finds nothing.
            Assert.Null(h.Products.Kombinacja_Istnieje(new LinkerProductBase { Reference = kod + "-XL" }));

            // Another product's variants replace the cached options; a later combination of the
            // first product still gets its option.
            string kod2 = Unikalny("KOSZ");
            ProduktZWariantem(h, kod2, kod2 + "-M", "M");
            var drugi = new LinkerProductBase { Reference = kod + "-M2", PriceSell = 90M };
            drugi.FeaturesForOrder.Add(new ProductFeatureForOrder("Rozmiar", "M"));
            // This combination has no stock set, and null is passed as the third argument as
            // before.
            h.Products.Kombinacje_Dodaj(produkt, drugi, null);
            // The existing "M" value id is reused rather than a new value being created.
            Assert.Equal(opcja.value_id, Assert.Single(h.Products.Kombinacja_Istnieje(drugi).GetOptions()).value_id);
        }

        [Fact]
        public void PobierzProdukt_ZwracaLinkerProductZCechamiZdjeciamiIWariantami()
        {
            ShoperHelper h = Polacz();
            string kod = Unikalny("POB");
            // The attribute exists before Aktualizuj, so the "Materiał" feature can be stored.
            h.Products.DodajAtrybuty(new List<ProductFeatureForDescription> { new ProductFeatureForDescription("Materiał", "x") });
            // An empty combination code is what makes the read-back reference fall back to code
            // and stock id.
            var (produkt, stockId) = ProduktZWariantem(h, kod, "", "L");
            var towar = Towar(kod, "Koszulka " + kod, (int)produkt.category_id);
            towar.ProductData.FeaturesForDescription.Add(new ProductFeatureForDescription("Materiał", "bawełna"));
            towar.ProductData.DefaultImage = Zdjecie1;
            towar.ProductData.Images.Add(Zdjecie2);
            products p = h.Products.CzyIstnieje(produkt.product_id);
            Assert.True(h.Products.Aktualizuj(p, towar));
            // VAT rates are loaded before the product is read back, and the rate read must be 23.
            h.Products.PobierzStawkiVAT();

            LinkerProduct odczytany = h.Products.PobierzProdukt(h.Products.CzyIstnieje(kod, EFindBy.KodProduktu));

            Assert.Equal(kod, odczytany.ProductData.Reference);
            Assert.Equal("Koszulka " + kod, odczytany.ProductData.Name);
            Assert.Equal(123.00M, odczytany.ProductData.PriceSell);
            Assert.Equal(23M, odczytany.ProductData.TaxRate);
            // "szt." comes back even though Towar sets no unit.
            Assert.Equal("szt.", odczytany.ProductData.Unity);
            Assert.Equal(produkt.category_id, odczytany.ProductData.ShopCategoryDefaultID);
            var cecha = Assert.Single(odczytany.ProductData.FeaturesForDescription);
            Assert.Equal(("Materiał", "bawełna"), (cecha.Feature, cecha.Value));
            Assert.Equal(Zdjecie1, odczytany.ProductData.DefaultImage);
            Assert.Equal(Zdjecie2, Assert.Single(odczytany.ProductData.Images));

            // The combination has no code of its own, so its reference is the product code and stock id.
            var komb = Assert.Single(odczytany.Combinations).ProductData;
            Assert.Equal(kod + "_" + stockId, komb.Reference);
            // 90 × 1.23 = 110.70 is the combination's own gross price, not the 12.30 difference
            // stored on the row.
            Assert.Equal(110.70M, komb.PriceSell);
            var opcja = Assert.Single(komb.FeaturesForOrder);
            Assert.Equal(("Rozmiar", "L"), (opcja.Feature, opcja.Value));

            // Overwriting prices of the combination are read as its own retail, wholesale and
            // special prices.
            product_stocks stan = h.Products.ProductStocksManager.GetFrom(produkt.product_id).Single(s => s.stock_id == stockId);
            // All three price types on the stock row are switched to Nadpisz and saved before
            // reading again.
            stan.price_type = stan.price_type_wholesale = stan.price_type_special = (int)EtypCenyKomb.Nadpisz;
            stan.price = 150M;
            stan.price_wholesale = 120M;
            stan.price_special = 99M;
            Assert.True(h.Products.ProductStocksManager.Update(stan));
            komb = Assert.Single(h.Products.PobierzProdukt(h.Products.CzyIstnieje(produkt.product_id)).Combinations).ProductData;
            // Wholesale and special prices land in PriceSell2 and PriceSell3.
            Assert.Equal(new decimal?[] { 150M, 120M, 99M }, new[] { komb.PriceSell, komb.PriceSell2, komb.PriceSell3 });
        }

        [Fact]
        public void Stany_PobierzDodajDoWyslaniaWyslij()
        {
            ShoperHelper h = Polacz();
            string kod = Unikalny("STAN");
            var (produkt, stockId) = ProduktZWariantem(h, kod, "", "S");
            LinkerProduct odczytany = h.Products.PobierzProdukt(h.Products.CzyIstnieje(produkt.product_id));
            LinkerProductBase wariant = odczytany.Combinations.Single().ProductData;

            // Stocks and delivery names are loaded before DodajDoWyslania queues changes, and
            // WyslijStany sends the queue.
            h.Stocks.PobierzStany();
            h.Stocks.PobierzSlownikCzasowDostawy();
            // The combination is found by the stock id in its reference, not by the product id.
            wariant.DeliveryTimeName = "3 dni";
            h.Stocks.DodajDoWyslania(7, odczytany.ProductData, wariant);
            h.Stocks.WyslijStany();

            Assert.DoesNotContain(Logi, l => l.RodzajInfo == ERodzajInfo.Blad);
            var stany = h.Products.ProductStocksManager.GetFrom(produkt.product_id);
            product_stocks zmieniony = stany.Single(s => s.stock_id == stockId);
            // The combination row gets stock 7 and the delivery id, and its option survives the
            // update.
            Assert.Equal(7, zmieniony.stock);
            Assert.Equal(2, zmieniony.delivery_id);
            Assert.Single(zmieniony.GetOptions());
            // The product's own row keeps stock 4.
            Assert.Equal(4, stany.Single(s => s.stock_id != stockId).stock);

            // The product is found by its code without case; an unchanged stock is not sent.
            h.Stocks.PobierzStany();
            // Stocks are reloaded before each batch, and 4 equals the product's current stock.
            h.Stocks.DodajDoWyslania(4, new LinkerProductBase { Reference = kod.ToLower() });
            h.Stocks.WyslijStany();
            Assert.Contains(Logi, l => l.Wiadomosc == "Nie wykryto stanów wymagających edycji");
            h.Stocks.DodajDoWyslania(9, new LinkerProductBase { Reference = kod.ToLower() });
            h.Stocks.WyslijStany();
            // 9 differs from the stored value and reaches the product's main stock.
            Assert.Equal(9, h.Products.CzyIstnieje(produkt.product_id).stock.stock);

            // A variant's own code found as the product changes that variant, not the first row.
            string kod2 = Unikalny("STAN");
            var (produkt2, stockId2) = ProduktZWariantem(h, kod2, kod2 + "-M", "M");
            h.Stocks.PobierzStany();
            // The queue entry carries the variant's code, not the product's.
            h.Stocks.DodajDoWyslania(5, new LinkerProductBase { Reference = kod2 + "-M" });
            h.Stocks.WyslijStany();
            stany = h.Products.ProductStocksManager.GetFrom(produkt2.product_id);
            Assert.Equal(5, stany.Single(s => s.stock_id == stockId2).stock);
            // The product's own row stays at 4.
            Assert.Equal(4, stany.Single(s => s.stock_id != stockId2).stock);
        }
    }
}
