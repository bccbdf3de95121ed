/*
 * Runs the import path end to end: test data is written to files in the temp folder, read into a
 * DataTable by FileReader, and mapped to products through a column schema. The products are then
 * sent to the shop through ShoperHelper in the order that Importuj fixes, read back, and checked.
 * The shop connection and the Logi list come from the SklepTesty base. Because every test is in
 * the "Sklep" xUnit collection, the tests run one at a time rather than in parallel. Category
 * trees, variant groups and saved settings are exercised the same way.
 */
using LinkerObjects;
using OfficeOpenXml;
using ShoperSharp;
using ShoperSharp.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using valdeVex;
using valdeVex.Towary;
using valdeVex.UI_UserSettings;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's jobs from file to shop: FileReader and the ShoperSharp helpers called in the
    /// order of Towary/Synchronizacja's impToShoperWorker_DoWork and Towary/Kategorie's
    /// bgWorkerWyslijKategorie_DoWork, against the shop stand-in.
    /// </summary>
    [Collection("Sklep")]
    public class ImportTesty : SklepTesty
    {
        public ImportTesty(SklepFixture fx) : base(fx) { }

        /// <summary>
        /// Element i maps column i of the file, so these nine fields follow the header order used
        /// by every test file here: Kod;Nazwa;Cena;Stan;EAN;VAT;Kategoria;Producent;Cecha.
        /// Reordering them changes which cell feeds which field.
        /// </summary>
        static readonly PoleSchematuProduktu[] Schemat =
        {
            PoleSchematuProduktu.Kod, PoleSchematuProduktu.Nazwa, PoleSchematuProduktu.CenaPodstawowa, PoleSchematuProduktu.Stan,
            PoleSchematuProduktu.EAN, PoleSchematuProduktu.Vat, PoleSchematuProduktu.KategoriaGlowna, PoleSchematuProduktu.Producent,
            PoleSchematuProduktu.Atrybut
        };

        /// <summary>
        /// A random file name in the temp folder keeps runs from reading each other's files; the
        /// files are not deleted afterwards.
        /// </summary>
        static string Plik(string rozszerzenie) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + rozszerzenie);

        /// <summary>
        /// impToShoperWorker_DoWork: products from the file, the shop's dictionaries, producers,
        /// attributes and units once, then each product found by the key and updated, or added.
        /// </summary>
        void Importuj(DataTable dTable, EFindBy klucz, string separator = ">", PoleSchematuProduktu[] schemat = null)
        {
            ShoperHelper h = Polacz();
            // FileReader keeps its worker and progress callback in static members, so both are set
            // before reading; the callback ignores progress.
            FileReader.Worker = h.Products.Worker;
            FileReader.OnPostepPracZOpisem = (i, s, o) => { };
            // Each schema field is paired with the DataTable column at the same index, so the
            // table needs at least as many columns as the schema has fields.
            var kolumny = (schemat ?? Schemat).Select((p, i) => new DGVRow { Index = i, ColExcel = dTable.Columns[i].ColumnName, WybranePole = p }).ToList();
            List<LinkerProduct> lista = FileReader.PobierzLinkerProducts(dTable, kolumny);

            // The category tree and the shop's dictionaries are loaded, and producers, attributes
            // and units are added, once for the whole list before the per-product loop.
            h.Products.PobierzDrzewkoKategorii();
            h.Products.PobierzStawkiVAT();
            h.Products.PobierzSlownikDostepnosci();
            h.Products.PobierzSlownikCzasowDostawy();
            h.Products.PobierzSlownikWalut();
            h.Products.DodajProducentow(FileReader.PobierzWszystkichProducentow(lista));
            // This call fills FileReader.ListaWszystkichAtrybutow, which the next line reads, so
            // the two lines must stay in this order.
            FileReader.PobierzWszystkieAtrybuty(lista);
            h.Products.DodajAtrybuty(FileReader.ListaWszystkichAtrybutow);
            h.Products.DodajJm(FileReader.PobierzWszystkieNazwyJM(lista));

            foreach (LinkerProduct linkTw in lista)
            {
                // UstawKategorie: the path with the separator as "=>" is looked up among the full paths.
                string sciezka = linkTw.ProductData.ShopMainCategoryNameForTree.Replace(separator, "=>").ToLower();
                // Single throws when no path matches or several do; this line is outside the try,
                // so that exception ends the test instead of being logged.
                linkTw.ProductData.ShopCategoryDefaultID = h.Products.CategoryManager.CategoryListWithFullName.Single(x => x.FullPath.ToLower() == sciezka).id;

                try
                {
                    products product = h.Products.CzyIstnieje(linkTw.ProductData, klucz, true);
                    // Variant options are added whenever the row has order features, before the
                    // product is classified as existing, variant or new.
                    if (linkTw.ProductData.FeaturesForOrder.Count > 0)
                        h.Products.DodajOpcjeWariantow(linkTw.ProductData.PW1, linkTw.ProductData.FeaturesForOrder.ToList());
                    // Rows are handled in this order: an existing product is updated; a row with
                    // PW1 and order features whose combination is not in the shop becomes a
                    // variant; a missing or zero price is rejected; anything else is added.
                    if (product != null)
                        Assert.True(h.Products.Aktualizuj(product, linkTw));
                    else if (h.Products.Kombinacja_Istnieje(linkTw.ProductData) == null && !string.IsNullOrWhiteSpace(linkTw.ProductData.PW1) && linkTw.ProductData.FeaturesForOrder.Count > 0)
                    {
                        // DodajWariant: the group "eL_" + PW1 is set only on the fetched product
                        // that is handed to Kombinacje_Dodaj.
                        products glowny = h.Products.CzyIstnieje(linkTw.ProductData.PW1, EFindBy.KodProduktu);
                        int grupaID = h.Products.WczytajGrupeWariantow(linkTw.ProductData.PW1);
                        // The group id is applied only when the lookup returns a positive id;
                        // otherwise the product keeps its own group_id.
                        if (grupaID > 0) glowny.group_id = grupaID;
                        Assert.True(h.Products.Kombinacje_Dodaj(glowny, linkTw.ProductData, null, false) > 0);
                    }
                    else if (linkTw.ProductData.PriceSell == null || linkTw.ProductData.PriceSell == 0)
                        throw new Exception("Pobrana cena sprzedaży produktu wynosi 0.");
                    else
                        Assert.True(h.Products.Dodaj(linkTw).product_id > 0);
                }
                catch (Exception ex)
                {
                    // A failed product is logged and the loop goes on with the next one.
                    Logi.Add(new WiadomoscLoga(linkTw.ProductData.Reference + ": " + ex.Message, ERodzajInfo.Blad));
                }
            }
        }

        [Fact]
        public void ImportCsv_DodajePotemAktualizujeProduktyZPliku()
        {
            ShoperHelper h = Polacz();
            string kat = Unikalny("Odziez");
            // Builds the tree kat > Buty; glowna and buty are the ids the imported rows must land
            // in.
            int glowna = h.Products.DodajKategorie(kat);
            int buty = h.Products.DodajKategorie("Buty", glowna);
            string kod = Unikalny("CSV"), kod2 = Unikalny("CSV"), kod3 = Unikalny("CSV"), producent = Unikalny("Firma");
            // "590", nine random digits and "1" make a 13-digit EAN that differs between runs.
            string ean = "590" + new Random().Next(100000000, 999999999) + "1";

            string plik = Plik(".csv");
            // The quote character passed below is an apostrophe, so 'Buty; zimowe' stays one field
            // despite its semicolon. The price "abc" in the second data row is the failing case.
            File.WriteAllText(plik,
                "Kod;Nazwa;Cena;Stan;EAN;VAT;Kategoria;Producent;Cecha\n" +
                $"{kod};'Buty; zimowe';129.90;7;{ean};23;{kat}>Buty;{producent};Kolor:Czarny\n" +
                $"{kod2};Kapcie;abc;3;;23;{kat};{producent};Kolor:Szary\n" +
                $"{kod3};Sandały;59.00;1;;23;{kat};{producent};Kolor:Biały\n");
            Importuj(FileReader.GetDataTableFromCsv(plik, ';', '\'', "utf-8", true), EFindBy.KodProduktu);

            products p = h.Products.CzyIstnieje(kod, EFindBy.KodProduktu);
            // Producers are loaded before PobierzProdukt each time the producer name is checked.
            h.Products.PobierzProducentow();
            LinkerProduct odczytany = h.Products.PobierzProdukt(p);
            Assert.Equal("Buty; zimowe", odczytany.ProductData.Name);
            Assert.Equal(129.90M, odczytany.ProductData.PriceSell);
            Assert.Equal(7M, p.stock.stock);
            Assert.Equal(ean, p.stock.ean);
            // The path kat>Buty resolves to the child category, not to the main one.
            Assert.Equal(buty, p.category_id);
            Assert.Equal(producent, odczytany.ProductData.ManufacturerName);
            Assert.Contains(odczytany.ProductData.FeaturesForDescription, f => f.Feature == "Kolor" && f.Value == "Czarny");

            // A price that is not a number is reported for its row, which has no price then and
            // is not added, while the rows after it still are.
            Assert.Contains(Logi, l => l.RodzajInfo == ERodzajInfo.Blad && l.Wiadomosc == "Wiersz 2 - Błąd podczas ustawiania pola Cena podstawowa: Wartość \"abc\" nie jest liczbą");
            Assert.Null(h.Products.CzyIstnieje(kod2, EFindBy.KodProduktu));
            // A row whose category is only kat lands in the main category.
            Assert.Equal(glowna, h.Products.CzyIstnieje(kod3, EFindBy.KodProduktu).category_id);

            // The second run with a changed price, recognised by EAN, updates the same product.
            File.WriteAllText(plik, "Kod;Nazwa;Cena;Stan;EAN;VAT;Kategoria;Producent;Cecha\n" +
                $"{kod};Buty zimowe;99.00;5;{ean};23;{kat}>Buty;{producent};Kolor:Czarny\n");
            // The second import is keyed by EAN, and its name has no quotes, so the name changes
            // while the product keeps its id.
            Importuj(FileReader.GetDataTableFromCsv(plik, ';', '\'', "utf-8", true), EFindBy.KodEAN);
            products po = h.Products.CzyIstnieje(kod, EFindBy.KodProduktu);
            Assert.Equal(p.product_id, po.product_id);
            Assert.Equal(99.00M, po.stock.price);
            Assert.Equal(5M, po.stock.stock);
        }

        /// <summary>
        /// A product row and its variant row ("Wariant dla" and "Wariant-Cecha") imported from a
        /// CSV file; returns the product's code.
        /// </summary>
        string ImportujWariant(ShoperHelper h)
        {
            string kat = Unikalny("Noze"), kod = Unikalny("NOZ"), producent = Unikalny("Kuznia");
            h.Products.DodajKategorie(kat);
            string plik = Plik(".csv");
            // The variant row names the main product's code in "Wariant dla" and comes after it,
            // so the main product already exists when the variant row is processed.
            File.WriteAllText(plik,
                "Kod;Nazwa;Cena;Stan;EAN;VAT;Kategoria;Producent;Cecha;Wariant dla;Wariant-Cecha\n" +
                $"{kod};Nóż;80.00;6;;23;{kat};{producent};Stal:Nierdzewna;;\n" +
                $"{kod}-M;Nóż M;85.00;3;;23;{kat};{producent};;{kod};Rozmiar:M\n");
            // The two extra fields map to the tenth and eleventh CSV columns.
            var schemat = Schemat.Concat(new[] { PoleSchematuProduktu.WariantDla, PoleSchematuProduktu.WariantCecha }).ToArray();
            Importuj(FileReader.GetDataTableFromCsv(plik, ';', '"', "utf-8", true), EFindBy.KodProduktu, ">", schemat);
            // Assertion failures in the import loop only reach Logi, so this check is what makes
            // them fail the test.
            Assert.DoesNotContain(Logi, l => l.RodzajInfo == ERodzajInfo.Blad);
            return kod;
        }

        [Fact]
        public void ImportCsv_WariantDodanyDoProduktuZWierszaWyzej()
        {
            ShoperHelper h = Polacz();
            string kod = ImportujWariant(h);

            LinkerProduct odczytany = h.Products.PobierzProdukt(h.Products.CzyIstnieje(kod, EFindBy.KodProduktu));
            // Exactly one combination is expected: the M variant, carrying its option "Rozmiar"
            // with the value "M".
            var komb = Assert.Single(odczytany.Combinations).ProductData;
            Assert.Equal(kod + "-M", komb.Reference);
            var opcja = Assert.Single(komb.FeaturesForOrder);
            Assert.Equal(("Rozmiar", "M"), (opcja.Feature, opcja.Value));
        }

        [Fact]
        public void UsunGrupyWariantow_UsuwaWariantyIGrupeZostawiaStanGlowny()
        {
            ShoperHelper h = Polacz();
            string kod = ImportujWariant(h);
            products produkt = h.Products.CzyIstnieje(kod, EFindBy.KodProduktu);

            // UsunGrupyWariantowWorker_DoWork: every group named "eL_…", the stocks of its products
            // but each product's base stock, then the group itself.
            var grupy = h.Products.optGroupsManager.GetAll().Where(g => g.translations.Values.Any(t => t.name.StartsWith("eL_"))).ToList();
            foreach (option_groups grupa in grupy)
            {
                foreach (products p in h.Products.ProductsManager.GetByGroupID(grupa.group_id))
                    foreach (product_stocks wariant in h.Products.ProductStocksManager.GetFrom(p.product_id))
                        if (p.stock.stock_id != wariant.stock_id)
                            Assert.True(h.Products.ProductStocksManager.Delete(wariant.stock_id));
                Assert.True(h.Products.optGroupsManager.Delete(grupa.group_id));
            }

            Assert.Contains(grupy, g => g.group_id == produkt.group_id);
            Assert.DoesNotContain(h.Products.optGroupsManager.GetAll(), g => g.group_id == produkt.group_id);
            product_stocks stan = Assert.Single(h.Products.ProductStocksManager.GetFrom(produkt.product_id));
            Assert.Equal(produkt.stock.stock_id, stan.stock_id);
            // The remaining stock is the main row's base stock of 6 from the CSV.
            Assert.Equal(6, stan.stock);
        }

        [Fact]
        public void ImportXlsx_DodajeIAktualizujeProduktPoKodzie()
        {
            ShoperHelper h = Polacz();
            string kat = Unikalny("Dom"), kod = Unikalny("XLS"), producent = Unikalny("Huta");
            int idKat = h.Products.DodajKategorie(kat);
            string plik = Plik(".xlsx");

            // The same file is written and imported twice; the first pass adds the sheet "Towary"
            // and the second reuses it with the new price.
            foreach (string cena in new[] { "45.50", "40.00" })
            {
                using (var pakiet = new ExcelPackage(new FileInfo(plik)))
                {
                    ExcelWorksheet ark = pakiet.Workbook.Worksheets.FirstOrDefault() ?? pakiet.Workbook.Worksheets.Add("Towary");
                    object[] wiersze = { "Kod", "Nazwa", "Cena", "Stan", "EAN", "VAT", "Kategoria", "Producent", "Cecha",
                                         kod, "Wazon", cena, "2", "", "23", kat, producent, "Materiał:Szkło" };
                    for (int i = 0; i < wiersze.Length; i++)
                        ark.Cells[i / 9 + 1, i % 9 + 1].Value = wiersze[i];
                    pakiet.Save();
                }
                using (var pakiet = new ExcelPackage(new FileInfo(plik)))
                    Importuj(FileReader.WorksheetToDataTable(pakiet.Workbook.Worksheets[1]), EFindBy.KodProduktu);
            }

            // A single product with this code shows that the second pass updated it rather than
            // adding another; its price is the one from the second pass.
            var znalezione = h.Products.ProductsManager.GetAll().Where(x => x.code == kod).ToList();
            products p = Assert.Single(znalezione);
            Assert.Equal(40.00M, p.stock.price);
            Assert.Equal(idKat, p.category_id);
            h.Products.PobierzProducentow();
            LinkerProduct odczytany = h.Products.PobierzProdukt(p);
            Assert.Equal("Wazon", odczytany.ProductData.Name);
            Assert.Equal(producent, odczytany.ProductData.ManufacturerName);
            Assert.Contains(odczytany.ProductData.FeaturesForDescription, f => f.Feature == "Materiał" && f.Value == "Szkło");
        }

        /// <summary>
        /// bgWorkerWyslijKategorie_DoWork: each level is looked up by name among the shop's
        /// children of its parent, and only a missing one is added under the parent's id.
        /// </summary>
        static void Wyslij(ShoperHelper h, IList<KategoriaDrzewka> wczytane, List<category_tree_filled> pobrane, int idRodzica)
        {
            // Recurses level by level. A category added here is also appended to pobrane, so a
            // repeated name on the same level matches it instead of being added twice. Names are
            // compared ignoring case, and the top level uses parent id 0.
            foreach (KategoriaDrzewka k in wczytane)
            {
                category_tree_filled kat = pobrane.FirstOrDefault(x => x.name.ToLower() == k.Nazwa.ToLower());
                if (kat == null)
                    pobrane.Add(kat = new category_tree_filled { id = h.Products.DodajKategorie(k.Nazwa, idRodzica, 1), name = k.Nazwa });
                Wyslij(h, k.Podkategorie, kat.subCategories, kat.id);
            }
        }

        [Fact]
        public void ImportKategorii_SciezkiZSeparatoremWieluZnakow()
        {
            ShoperHelper h = Polacz();
            string kat = Unikalny("Sport");
            string plik = Plik(".csv");
            // The separator ">>" is two characters long; every path starts with the unique name
            // kat.
            File.WriteAllText(plik, $"Kategoria\n{kat}>>Rowery>>Górskie\n{kat}>>Rowery>>Miejskie\n{kat}>>Narty\n");
            DataTable dTable = FileReader.GetDataTableFromCsv(plik, ';', '"', "utf-8", true);

            // buttonWczytajKategorie_Click: each path is split on the whole separator.
            var wczytane = new List<KategoriaDrzewka>();
            foreach (DataRow wiersz in dTable.Rows)
            {
                IList<KategoriaDrzewka> poziom = wczytane;
                // Splitting on the whole string ">>" gives, for kat>>Rowery>>Górskie, the parts
                // kat, Rowery and Górskie.
                foreach (string czesc in wiersz[0].ToString().Split(new[] { ">>" }, StringSplitOptions.None))
                {
                    // Parts with the same name are merged on each level, so Rowery is created once
                    // and holds both Górskie and Miejskie. This comparison is case-sensitive,
                    // unlike the one in Wyslij.
                    KategoriaDrzewka k = poziom.FirstOrDefault(x => x.Nazwa == czesc);
                    if (k == null)
                        poziom.Add(k = new KategoriaDrzewka { Nazwa = czesc, Nowa = true });
                    poziom = k.Podkategorie;
                }
            }

            Wyslij(h, wczytane, h.Products.CategoryManager.GetTree(), 0);
            int ile = h.Products.CategoryManager.GetAll().Count;
            // A second run matches every category that is already in the shop.
            Wyslij(h, wczytane, h.Products.CategoryManager.GetTree(), 0);
            // An unchanged category count shows that the second run added nothing.
            Assert.Equal(ile, h.Products.CategoryManager.GetAll().Count);

            // The tree is fetched again after the additions, with its result discarded, before
            // CategoryListWithFullName is read.
            h.Products.CategoryManager.GetTree();
            var sciezki = h.Products.CategoryManager.CategoryListWithFullName.Select(x => x.FullPath).Where(x => x.StartsWith(kat)).OrderBy(x => x);
            // The sorted full paths join the levels with "=>", giving five entries under kat.
            Assert.Equal(new[] { kat, kat + "=>Narty", kat + "=>Rowery", kat + "=>Rowery=>Górskie", kat + "=>Rowery=>Miejskie" }, sciezki);
        }

        [Fact]
        public void UstawieniaIProfile_ZapisaneWczytujeManager()
        {
            // Points the configuration folder at a new, empty directory, so the first read finds
            // no saved Start.xml.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            // With no Start.xml the values come from the older application settings.
            Start domyslne = Manager.Wczytaj(typeof(Start));
            Assert.Equal(valdeVex.Properties.Settings.Default.ShopUrl, domyslne.SHOP_WWW);

            Start start = new Start { SHOP_WWW = "http://127.0.0.1:1", Licencja_NIP = "5260001246", Window_width = 800 };
            Manager.Zapisz(start);
            Profile profile = new Profile();
            profile.ProfileLista.Add(new Profil { Nazwa = "Sklep 1", Licencja_NIP = "1234563218", Glowny = true });
            profile.ProfileLista.Add(new Profil { Nazwa = "Sklep 2", SHOP_ApiUser = "api" });
            Manager.Zapisz(profile);

            Start s = Manager.Wczytaj(typeof(Start));
            Assert.Equal("http://127.0.0.1:1", s.SHOP_WWW);
            Assert.Equal("5260001246", s.Licencja_NIP);
            // The key is never set on the saved object, yet it loads as "demo".
            Assert.Equal("demo", s.Licencja_Klucz);
            Assert.Equal(800, s.Window_width);
            Profile p = Manager.Wczytaj(typeof(Profile));
            // The profiles load in the order they were added, and the first keeps its NIP and its
            // main-profile flag.
            Assert.Equal(new[] { "Sklep 1", "Sklep 2" }, p.ProfileLista.Select(x => x.Nazwa));
            Assert.Equal("1234563218", p.ProfileLista[0].Licencja_NIP);
            Assert.True(p.ProfileLista[0].Glowny);

            // The stock and order settings load and save through the same manager.
            Manager.Zapisz(Manager.Wczytaj(typeof(Stany)));
            Assert.IsType<Stany>(Manager.Wczytaj(typeof(Stany)));
            Assert.IsType<Zamowienia>(Manager.Wczytaj(typeof(Zamowienia)));
        }
    }
}
