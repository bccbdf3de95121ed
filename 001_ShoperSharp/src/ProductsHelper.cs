using LinkerObjects;
using ShoperSharp.Entities;
using ShoperSharp.Managers;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ShoperSharp
{
    /// <summary>
    /// Klasa narzędzi ułatwiająca obsługę podstawowych funkcji produktów w Shoperze, kalkuluje VAT przy cenach. Kategorie, Atrybuty, Kombinacje i Zdjęcia
    /// </summary>
    public class ProductsHelper
    {
        /// <summary>
        /// Ustawienia połączenia ze sklepem
        /// </summary>
        private Executor executor = new Executor();
        /// <summary>
        /// Metoda obsługująca zdarzenie postępu pracy
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="suma"></param>
        /// <param name="opisPrac"></param>
        public delegate void PostepPrac(int idx, int suma, string opisPrac = "");
        /// <summary>
        /// Event postępu pracy
        /// </summary>
        public PostepPrac OnPostepPrac;

        /// <summary>
        /// Widoczny na zewnątrz obiekt BackGroundWorkera
        /// </summary>
        public BackgroundWorker Worker;
        /// <summary>
        /// Manager obiektów produktów
        /// </summary>
        public ProductsManager ProductsManager;
        /// <summary>
        /// Manager obiektów kombinacji produktu
        /// </summary>
        public ProductStocksManager ProductStocksManager;
        /// <summary>
        /// Manager obiektów cen specjalnych produktu
        /// </summary>
        public SpecialOffersManager SpecialOffersManager;
        /// <summary>
        /// Manager obiektów kategorii
        /// </summary>
        public CategoryManager CategoryManager;
        /// <summary>
        /// Manager Obiektów grupy atrybutów
        /// </summary>
        public AttributeGroupsManager attGroupsManager;
        /// <summary>
        /// Manager Obiektów atrybutow
        /// </summary>
        public AttributesManager attManager;
        /// <summary>
        /// Manager obiektów grup wariantów
        /// </summary>
        public OptionGroupsManager optGroupsManager;
        /// <summary>
        /// Manager obiektów opcji wariantów
        /// </summary>
        public OptionsManager optManager;
        /// <summary>
        /// Manager obiektów wartości opcji wariantów
        /// </summary>
        public OptionValuesManager optValuesManager;
        /// <summary>
        /// Manager ścieżek zdjęć produktu
        /// </summary>
        public ProductImagesManager ImageManager;

        /// <summary>
        /// Slownik Producentów w Shoperze - można go nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<producers> Producenci = new List<producers>();
        /// <summary>
        /// Slownik stawek VAT w Shoperze - można go nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<taxes> StawkiVat = new List<taxes>();
        /// <summary>
        /// Slownik Wszystkich jednostek miar w Shoperze - można nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<units> JednostkiMiar = new List<units>();
        /// <summary>
        /// Slownik Wszystkich kategorii w Shoperze - można nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<category> Kategorie = new List<category>();
        /// <summary>
        /// Slownik Drzewka Kategorii w Shoperze - można nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<category_tree_filled> DrzewkoKategorii = new List<category_tree_filled>();
        /// <summary>
        /// Slownik Wszystkich grup atrybutów w shoperze - można nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<attribute_groups> GrupyAtrybutow = new List<attribute_groups>();
        /// <summary>
        /// Slownik Wszystkich atrybutów w Shoperze - można nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<attributes> AtrybutyProduktow = new List<attributes>();
        /// <summary>
        /// Slownik Wszystkich grup wariantów w Shoperze - można ją nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<option_groups> GrupyWariantowProduktow = new List<option_groups>();
        /// <summary>
        /// Slownik opcji wariantów w Shoperze - można ją nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<options> OpcjeWariantowProduktow = new List<options>();
        /// <summary>
        /// Slownik wartości opcji wariantów w Shoperze - można ją nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<option_values> WartosciOpcjiWariantowProduktow = new List<option_values>();
        /// <summary>
        /// Slownik dostępności w Shoperze - można ij nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<availabilities> SlownikDostepnosci = new List<availabilities>();
        /// <summary>
        /// Slownik deliveries w Shoperze - można ij nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<deliveries> SlownikCzasowDostawy = new List<deliveries>();
        /// <summary>
        /// Slownik walut w Shoperze - można ij nadpisać właczając pobieranie do listy ShoperSharp.List
        /// </summary>
        public List<currencies> SlownikWalut = new List<currencies>();

        /// <summary>
        /// Czy wszystkie operacje na produkcie udało się w całości przeprowadzić
        /// </summary>
        public static bool CzyWszystkieOperacjeOk = true;

        /// <summary>
        /// Przypisuje połączenie ze sklepem do klasy ProductHelpera (wymagane do działania wszystkich metod)
        /// </summary>
        /// <param name="shopConn"></param>
        public ProductsHelper(Executor shopConn)
        {
            // Each helper keeps its own connection. Managers created later inside the Pobierz and
            // Dodaj methods use it, and the managers below are built from it once.
            executor = shopConn;

            // Ten managers are built here from the one executor, and later calls reuse them. A
            // manager such as CategoryManager can therefore hold state between calls, for example
            // the CategoriesList that DodajGrupeAtrybutow reads.
            ProductsManager = new ProductsManager(executor);
            ProductStocksManager = new ProductStocksManager(executor);
            SpecialOffersManager = new SpecialOffersManager(executor);
            CategoryManager = new CategoryManager(executor);
            attGroupsManager = new AttributeGroupsManager(executor);
            attManager = new AttributesManager(executor);
            optGroupsManager = new OptionGroupsManager(executor);
            optManager = new OptionsManager(executor);
            optValuesManager = new OptionValuesManager(executor);
            ImageManager = new ProductImagesManager(executor);

        }

        #region Methods
        /// <summary>
        /// Pobiera z Shoper aktualne dane o producentach
        /// </summary>
        public List<producers> PobierzProducentow()
        {
            // The field is cleared and then refilled. If GetAll throws, the exception reaches the
            // caller and Producenci is left as the empty list created just before the call, not as
            // the old data.
            Producenci = null;
            // The try/catch lets this run with no OnPostepPrac handler attached. The
            // NullReferenceException from invoking a null delegate, or any error the handler
            // throws, is swallowed.
            try { OnPostepPrac(0, 0, "Pobieranie producentów ze sklepu"); }
            catch { }
            // A ProducersManager is created for each call from the shared executor instead of
            // being kept as a field.
            ProducersManager pm = new ProducersManager(executor);
            Producenci = new List<producers>();
            // This list becomes the cache that DodajProducentow, WczytajProducenta and
            // PobierzProdukt search by name or by producer_id.
            Producenci = pm.GetAll();

            // The log message is sent only while the worker is running. ReportProgress gets -1 as
            // its progress value and a WiadomoscLoga as the user state, and the same pattern
            // repeats in the other Pobierz methods.
            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano producentów ze sklepu", ERodzajInfo.Informacja));
            }
            return Producenci;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o slowniku dostępności
        /// </summary>
        public List<availabilities> PobierzSlownikDostepnosci()
        {
            // The same sequence as PobierzProducentow. WczytajStanDostepnosci matches availability
            // names against this list and does not load it itself, so this must run before
            // products are added or updated with an availability name.
            SlownikDostepnosci = null;
            try { OnPostepPrac(0, 0, "Pobieranie słownika dostępności ze sklepu"); }
            catch { }
            AvailabilitiesManager pm = new AvailabilitiesManager(executor);
            SlownikDostepnosci = new List<availabilities>();
            SlownikDostepnosci = pm.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano słownik dostępności ze sklepu", ERodzajInfo.Informacja));
            }
            return SlownikDostepnosci;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o czasie dostawy
        /// </summary>
        public List<deliveries> PobierzSlownikCzasowDostawy()
        {
            // This fills the cache that WczytajCzasDostawy searches by translation name, hours and
            // days. That method does not load the list, so with an empty cache every delivery name
            // given is reported as not found.
            SlownikCzasowDostawy = null;
            try { OnPostepPrac(0, 0, "Pobieranie słownika czasów dostawy ze sklepu"); }
            catch { }
            DeliveriesManager pm = new DeliveriesManager(executor);
            SlownikCzasowDostawy = new List<deliveries>();
            SlownikCzasowDostawy = pm.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano słownik czasów dostawy ze sklepu", ERodzajInfo.Informacja));
            }
            return SlownikCzasowDostawy;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o walutach
        /// </summary>
        public List<currencies> PobierzSlownikWalut()
        {
            // This fills SlownikWalut, which WczytajPodstawowe reads without loading. With an
            // empty list, any currency symbol given there is logged as missing and currency_id
            // stays unchanged.
            SlownikWalut = null;
            try { OnPostepPrac(0, 0, "Pobieranie słownika walut ze sklepu"); }
            catch { }
            CurrenciesManager pm = new CurrenciesManager(executor);
            SlownikWalut = new List<currencies>();
            SlownikWalut = pm.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano słownik walut ze sklepu", ERodzajInfo.Informacja));
            }
            return SlownikWalut;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o stawkach VAT
        /// </summary>
        public List<taxes> PobierzStawkiVAT()
        {
            // WczytajPodstawowe, WczytajCeny and Kombinacja_WczytajCenyPodstawowe load StawkiVat
            // themselves when it is null or empty. PobierzProdukt reads it as it stands, so
            // unloaded rates leave the mapped tax rate at 23.
            StawkiVat = null;
            try { OnPostepPrac(0, 0, "Pobieranie stawek VAT ze sklepu"); }
            catch { }
            TaxesManager pm = new TaxesManager(executor);
            StawkiVat = new List<taxes>();
            StawkiVat = pm.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano stawki VAT ze sklepu", ERodzajInfo.Informacja));
            }
            return StawkiVat;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o jednostkach miar
        /// </summary>
        public List<units> PobierzJednostkiMiar()
        {
            // Units are matched elsewhere through any of their translations. PobierzProdukt and
            // WczytajPodstawowe call this method when the list is null or empty, and DodajJm calls
            // it before each batch.
            JednostkiMiar = null;
            try { OnPostepPrac(0, 0, "Pobieranie jednostek miar ze sklepu"); }
            catch { }
            UnitsManager pm = new UnitsManager(executor);
            JednostkiMiar = new List<units>();
            JednostkiMiar = pm.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano jednostki miar ze sklepu", ERodzajInfo.Informacja));
            }
            return JednostkiMiar;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o kategoriach
        /// </summary>
        public List<category> PobierzKategorie()
        {
            // This uses the helper's own CategoryManager instead of a new manager.
            // WczytajKategorie loads this list when it is null or empty and then looks categories
            // up in it by category_id.
            Kategorie = null;
            try { OnPostepPrac(0, 0, "Pobieranie kategorii ze sklepu"); }
            catch { }
            Kategorie = new List<category>();
            Kategorie = CategoryManager.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano kategorie ze sklepu", ERodzajInfo.Informacja));
            }
            return Kategorie;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o drzewku kategorii
        /// </summary>
        public List<category_tree_filled> PobierzDrzewkoKategorii()
        {
            // The tree comes from CategoryManager.GetTree and is kept apart from the flat
            // Kategorie list. No other method in this class reads it.
            DrzewkoKategorii = null;
            try { OnPostepPrac(0, 0, "Pobieranie drzewka kategorii ze sklepu"); }
            catch { }
            DrzewkoKategorii = new List<category_tree_filled>();
            DrzewkoKategorii = CategoryManager.GetTree();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano drzewko kategorii ze sklepu", ERodzajInfo.Informacja));
            }
            return DrzewkoKategorii;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o grupach atrybutow
        /// </summary>
        public List<attribute_groups> PobierzGrupyAtrybutow()
        {
            // All attribute groups are loaded. DodajAtrybuty then searches them by name for its
            // shared group.
            GrupyAtrybutow = null;
            try { OnPostepPrac(0, 0, "Pobieranie grup atrybutów ze sklepu"); }
            catch { }
            GrupyAtrybutow = new List<attribute_groups>();
            GrupyAtrybutow = attGroupsManager.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano grupy atrybutów ze sklepu", ERodzajInfo.Informacja));
            }
            return GrupyAtrybutow;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o atrybutach danej grupy
        /// </summary>
        /// <param name="attribute_group_id"></param>
        /// <returns></returns>
        public List<attributes> PobierzAtrybuty(int attribute_group_id)
        {
            // AtrybutyProduktow holds the attributes of one group at a time. Each call replaces it
            // with the attributes of attribute_group_id, so WczytajCechy and DodajAtrybuty see
            // only the group loaded last. PobierzProdukt calls this once per attribute group of a
            // product, which also changes the cache.
            AtrybutyProduktow = null;
            try { OnPostepPrac(0, 0, "Pobieranie atrybutów ze sklepu"); }
            catch { }
            AtrybutyProduktow = new List<attributes>();
            AtrybutyProduktow = attManager.GetFrom(attribute_group_id);

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Pobrano atrybuty ze sklepu", ERodzajInfo.Informacja));
            }
            return AtrybutyProduktow;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o grupach wariantów
        /// </summary>
        /// <returns></returns>
        public List<option_groups> PobierzGrupyWariantowProduktow()
        {
            // Unlike the Pobierz methods above, this one sends no log message to the worker. The
            // result replaces GrupyWariantowProduktow, which DodajGrupeWariantow also appends to.
            GrupyWariantowProduktow = null;
            try { OnPostepPrac(0, 0, "Pobieranie grup wariantów ze sklepu"); }
            catch { }
            GrupyWariantowProduktow = new List<option_groups>();
            GrupyWariantowProduktow = optGroupsManager.GetAll();

            return GrupyWariantowProduktow;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o opcjach wariantów danej grupy
        /// </summary>
        /// <param name="group_id"></param>
        /// <returns></returns>
        public List<options> PobierzOpcjeWariantowProduktow(int? group_id)
        {
            // OpcjeWariantowProduktow is replaced with the options of one group.
            OpcjeWariantowProduktow = null;
            try { OnPostepPrac(0, 0, "Pobieranie opcji wariantów ze sklepu"); }
            catch { }
            OpcjeWariantowProduktow = new List<options>();
            // A null group_id leaves the cache as an empty list without calling the shop.
            // PobierzKombinacje passes the product's group_id, which may be null.
            if (group_id.HasValue)
            {
                OpcjeWariantowProduktow = optManager.GetFrom(group_id.Value);
            }
            return OpcjeWariantowProduktow;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o wszystkich wartościach opcji wariantów
        /// </summary>
        public List<option_values> PobierzWartosciOpcjiWariantowProduktow()
        {
            // This loads every option value in the shop. The overload below loads one option's
            // values instead, and both write the same WartosciOpcjiWariantowProduktow field.
            WartosciOpcjiWariantowProduktow = null;
            try { OnPostepPrac(0, 0, "Pobieranie wartości opcji wariantów ze sklepu"); }
            catch { }
            WartosciOpcjiWariantowProduktow = new List<option_values>();
            WartosciOpcjiWariantowProduktow = optValuesManager.GetAll();

            return WartosciOpcjiWariantowProduktow;
        }
        /// <summary>
        /// Pobiera z Shoper aktualne dane o wartościach wskazanej opcji wariantu
        /// </summary>
        public List<option_values> PobierzWartosciOpcjiWariantowProduktow(int option_id)
        {
            // After this call the shared values cache holds only the values of option_id. A later
            // search for another option's value finds nothing until the cache is reloaded.
            // DodajOpcjeWariantow for a model and Kombinacja_WczytajDane therefore call this right
            // before they search.
            WartosciOpcjiWariantowProduktow = null;
            try { OnPostepPrac(0, 0, "Pobieranie wartości opcji wariantów ze sklepu"); }
            catch { }
            WartosciOpcjiWariantowProduktow = new List<option_values>();
            WartosciOpcjiWariantowProduktow = optValuesManager.GetByOption(option_id);

            return WartosciOpcjiWariantowProduktow;
        }
        /// <summary>
        /// Dodaje do Shoper producentów z podanej listy
        /// </summary>
        /// <param name="ListaProducentow"></param>
        public void DodajProducentow(List<string> ListaProducentow)
        {
            // The producer cache is refreshed before the loop, so names are compared against
            // current shop data and not against a list loaded earlier.
            ProducersManager prodManager = new ProducersManager(executor);
            PobierzProducentow();

            // Each name is trimmed and compared with the cache case-insensitively. Producers added
            // in this loop are appended to the cache, so a later duplicate in the same list is not
            // sent again. For example, with ["Acme", " acme "] the second entry trims to "acme"
            // and matches the first one once the first add has succeeded.
            for (int c = 0; c < ListaProducentow.Count; c++)
            {
                // Cancellation is checked before each item. The loop stops, and producers already
                // added stay in the shop.
                if (Worker != null && Worker.CancellationPending) break;
                // OnPostepPrac is called here without a guard, so a handler has to be attached
                // before this method runs.
                OnPostepPrac(c + 1, ListaProducentow.Count, "Dodawanie producentów do bazy sklepu");

                // Blank and whitespace-only entries are skipped without a log message.
                if (!string.IsNullOrWhiteSpace(ListaProducentow[c]))
                {
                    var producentToAdd = ListaProducentow[c].Trim();

                    // Producer names are not trimmed on the cache side, so a cached name with
                    // surrounding spaces does not match the trimmed input.
                    producers istniejeProducent = Producenci.Where(p => p.name.ToLower() == producentToAdd.ToLower()).FirstOrDefault();

                    if (istniejeProducent == null)
                    {
                        istniejeProducent = new producers();
                        istniejeProducent.name = producentToAdd;

                        WiadomoscLoga loga = null;
                        try
                        {
                            // Add returns the new id. A value of zero or less is turned into an
                            // exception, so both kinds of failure end in the same error log entry
                            // below.
                            istniejeProducent.producer_id = prodManager.Add(istniejeProducent);
                            if (istniejeProducent.producer_id > 0)
                            {
                                loga = new WiadomoscLoga("Dodano producenta " + producentToAdd, ERodzajInfo.Informacja);

                                Producenci.Add(istniejeProducent);
                            }
                            else throw new Exception("Serwer nie zwrócił komunikatu z powodem.");
                        }
                        catch (Exception exAddManu)
                        {
                            loga = new WiadomoscLoga("Nie udało się dodać producenta " + producentToAdd + ": " + exAddManu.Message, ERodzajInfo.Blad);
                        }

                        // A message is reported only for names that were not already cached. Its
                        // progress value comes from Lib.Functions.ObliczProcent, given the 1-based
                        // position and the list size.
                        if (Worker != null && Worker.IsBusy)
                        {
                            Worker.ReportProgress(Lib.Functions.ObliczProcent(c + 1, ListaProducentow.Count), loga);
                        }
                    }
                }

            }

        }
        /// <summary>
        /// Dodaje do Shoper jednostki miar z podanej tablicy
        /// </summary>
        /// <param name="ListaJM"></param>
        public void DodajJm(List<string> ListaJM)
        {
            // The same flow as DodajProducentow, for units. The unit cache is refreshed first, and
            // each entry passes through UsunSpacjePrzedPo before matching.
            UnitsManager jmManager = new UnitsManager(executor);

            PobierzJednostkiMiar();

            for (int c = 0; c < ListaJM.Count; c++)
            {
                if (Worker != null && Worker.CancellationPending) break;
                OnPostepPrac(c + 1, ListaJM.Count, "Dodawanie jednostek miar do bazy sklepu");

                string jmToAdd = ListaJM[c].UsunSpacjePrzedPo();

                // A unit matches when any of its translations has the name, ignoring case. A unit
                // known only under another language's name therefore still counts as existing and
                // is not added again.
                units istniejeJM = JednostkiMiar.Where(p => p.translations.Values.Any(t => t.name.ToLower() == jmToAdd.ToLower())).FirstOrDefault();

                if (istniejeJM == null)
                {
                    // The new unit has one translation, keyed by GlobalSettings.LangCode and
                    // carrying GlobalSettings.LangID. Once appended to the cache, it matches any
                    // later entry with the same name.
                    istniejeJM = new units();
                    units_translation jmTranslation = new units_translation();
                    jmTranslation.lang_id = GlobalSettings.LangID;
                    jmTranslation.name = jmToAdd;
                    istniejeJM.translations.Add(GlobalSettings.LangCode, jmTranslation);

                    WiadomoscLoga loga = null;

                    try
                    {
                        // Only units with a positive id are appended to the cache. A failure is
                        // logged as an error and the loop moves on to the next entry.
                        istniejeJM.unit_id = jmManager.Add(istniejeJM);
                        if (istniejeJM.unit_id > 0)
                        {
                            loga = new WiadomoscLoga("Dodano jednostkę miary: " + jmToAdd, ERodzajInfo.Informacja);
                            JednostkiMiar.Add(istniejeJM);
                        }
                        else
                            throw new Exception("Serwer nie zwrócił komunikatu z powodem błędu.");
                    }
                    catch (Exception exAddJM)
                    {
                        loga = new WiadomoscLoga("Nie udało się dodać jednostki miary: " + jmToAdd + ": " + exAddJM.Message, ERodzajInfo.Blad);
                    }

                    if (Worker != null && Worker.IsBusy)
                    {
                        Worker.ReportProgress(Lib.Functions.ObliczProcent(c + 1, ListaJM.Count), loga);
                    }
                }
            }

        }
        /// <summary>
        /// Dodaje grupę atrybutów o podanej nazwie
        /// </summary>
        /// <param name="name"></param>
        public attribute_groups DodajGrupeAtrybutow(string name)
        {
            // The new group is linked to every known category id.
            attribute_groups newGroup = new attribute_groups();

            newGroup.name = name;

            // The ids come from the manager's CategoriesList when it holds any, and otherwise from
            // a fresh GetAll. Distinct drops repeated ids, and .Value throws if a category has no
            // id.
            if (CategoryManager.CategoriesList != null && CategoryManager.CategoriesList.Count > 0)
            {
                newGroup.categories = CategoryManager.CategoriesList
                    .Select(c => c.category_id.Value)
                    .Distinct()
                    .ToList();
            }
            else
            {
                newGroup.categories = CategoryManager.GetAll()
                     .Select(c => c.category_id.Value)
                     .Distinct()
                     .ToList();
            }

            // On success the group is read back by its new id, so the returned object is what the
            // shop stored. It is not added to GrupyAtrybutow.
            int addResult = attGroupsManager.Add(newGroup);
            if (addResult > 0)
            {
                newGroup = attGroupsManager.Get(addResult);
            }
            else
            {
                // A zero or negative id ends in an exception and not in a null return, so callers
                // such as DodajAtrybuty do not receive an unsaved group.
                throw new Exception("Nie udało się dodać grupy atrybutów o nazwie \"" + name + "\" do shopera, ale serwer nie podał powodów błędu.");
            }
            return newGroup;
        }
        /// <summary>
        /// Dodaje atrybuty danego produktu do sklepu
        /// </summary>
        /// <param name="ListaAtrybutowToAdd"></param>
        public void DodajAtrybuty(List<ProductFeatureForDescription> ListaAtrybutowToAdd)
        {
            // Groups are reloaded on each call, so the shared group is looked up in current shop
            // data before a new one is created.
            PobierzGrupyAtrybutow();

            // All description features are placed in one shared group, found by its name
            // case-insensitively and created as "valdeVex" when it is missing.
            var gr = GrupyAtrybutow.Where(g => g.name.ToLower() == "valdevex").FirstOrDefault();
            if (gr == null)
            {
                gr = DodajGrupeAtrybutow("valdeVex");
            }

            // Only the shared group's attributes are loaded into AtrybutyProduktow. The lookups
            // below, and WczytajCechy if it is called afterwards, match feature names against this
            // group alone.
            PobierzAtrybuty(gr.attribute_group_id);

            for (int i = 0; i < ListaAtrybutowToAdd.Count; i++)
            {
                OnPostepPrac(i + 1, ListaAtrybutowToAdd.Count, "Dodawanie cech produktów");

                // Both the feature and the value pass through UsunSpacjePrzedPo.
                string attFeature = ListaAtrybutowToAdd[i].Feature.UsunSpacjePrzedPo();
                string attValue = ListaAtrybutowToAdd[i].Value.UsunSpacjePrzedPo();

                if (Worker != null && Worker.CancellationPending) break;

                // A feature is handled only when both results are non-empty. The value is used
                // only for this check: this method creates attribute definitions and does not
                // store any values.
                if (attFeature != "" && attValue != "")
                {
                    try
                    {
                        attributes attr = AtrybutyProduktow.Where(a => a.name.ToLower() == attFeature.ToLower()).FirstOrDefault();

                        if (attr == null)
                        {
                            // New attributes get type 0 and the shared group's id. After a
                            // positive id the attribute is read back and cached, so a repeated
                            // feature name later in the list reuses it.
                            attr = new attributes();
                            attr.attribute_group_id = gr.attribute_group_id;
                            attr.type = 0;
                            attr.name = attFeature;
                            attr.attribute_id = attManager.Add(attr);

                            if (attr.attribute_id > 0)
                            {
                                attr = attManager.Get(attr.attribute_id);
                                AtrybutyProduktow.Add(attr);
                            }
                            else
                            {
                                // A non-positive id gives a warning and no exception, and the loop
                                // continues with the next feature.
                                if (Worker != null && Worker.IsBusy)
                                    Worker.ReportProgress(-1, new WiadomoscLoga("Nie udało się dodać cechy " + attFeature + " (sklep nie zwrócił powodu błędu)", ERodzajInfo.Ostrzezenie));
                            }
                        }


                    }
                    catch (Exception exAddAtr)
                    {
                        // Exceptions from Add or Get are logged per feature, so one failed
                        // attribute does not stop the others.
                        if (Worker != null && Worker.IsBusy)
                            Worker.ReportProgress(-1, new WiadomoscLoga("Błąd dodawania atrybutu \"" + attFeature + "\":" + exAddAtr.Message, ERodzajInfo.Blad));
                    }

                }
            }

            // Clear empties the caller's list as well, because the same List object was passed in.
            // The caller's features are gone after this call.
            ListaAtrybutowToAdd.Clear();
            ListaAtrybutowToAdd = null;
        }
        /// <summary>
        /// Dodaje grupę wariantów o podanej nazwie
        /// </summary>
        /// <param name="name"></param>
        public option_groups DodajGrupeWariantow(string name)
        {
            // The group name is stored as one translation under GlobalSettings.LangCode with
            // GlobalSettings.LangID. Lookups elsewhere compare lower-cased translation names, so
            // "valdeVex" is found as "valdevex".
            option_groups newGroup = new option_groups();
            option_groups_translation newGroupTranslation = new option_groups_translation();
            newGroupTranslation.lang_id = GlobalSettings.LangID;
            newGroupTranslation.name = name;
            newGroup.translations.Add(GlobalSettings.LangCode, newGroupTranslation);

            // On success the group is read back and appended to GrupyWariantowProduktow. On
            // failure an exception is thrown, so a failed add never returns an unsaved group.
            int addResult = optGroupsManager.Add(newGroup);
            if (addResult > 0)
            {
                newGroup = optGroupsManager.Get(addResult);
                GrupyWariantowProduktow.Add(newGroup);
            }
            else
            {
                throw new Exception("Nie udało się dodać grupy wariantów o nazwie \"" + name + "\" do Shopera, ale serwer nie podał powodów błędu.");
            }
            return newGroup;
        }
        /// <summary>
        /// Dodaje warianty danego produktu do sklepu
        /// </summary>
        /// <param name="ListaWariantowToAdd"></param>
        public void DodajOpcjeWariantow(List<ProductFeatureForOrder> ListaWariantowToAdd)
        {
            // The group cache is reloaded on every call. The per-model overload below loads it
            // only when it is null or empty.
            PobierzGrupyWariantowProduktow();

            // Variant options not tied to a model go into one shared group whose translation is
            // named "valdevex", compared case-insensitively.
            var gr = GrupyWariantowProduktow.Where(g => g.translations.Any(t => t.Value.name.ToLower() == "valdevex")).FirstOrDefault();
            if (gr == null)
            {
                gr = DodajGrupeWariantow("valdeVex");
            }

            // The shared group's options replace the option cache, so the name search below sees
            // only options of that group.
            PobierzOpcjeWariantowProduktow(gr.group_id);

            for (int i = 0; i < ListaWariantowToAdd.Count; i++)
            {
                // Here the progress call is guarded, unlike in DodajAtrybuty, so a missing handler
                // does not stop the loop.
                try { OnPostepPrac(i + 1, ListaWariantowToAdd.Count, "Dodawanie wariantów produktów"); }
                catch { }

                string attFeature = ListaWariantowToAdd[i].Feature.UsunSpacjePrzedPo();
                string attValue = ListaWariantowToAdd[i].Value.UsunSpacjePrzedPo();

                if (Worker != null && Worker.CancellationPending) break;

                // Entries whose feature or value is empty after UsunSpacjePrzedPo are skipped.
                if (attFeature != "" && attValue != "")
                {
                    try
                    {
                        options opt = OpcjeWariantowProduktow
                            .Where(a => a.translations
                                .Any(t => t.Value.name.ToLower() == attFeature.ToLower()))
                            .FirstOrDefault();

                        if (opt == null)
                        {
                            // Options created in the shared group are optional "select" options
                            // with stock set to 0, and their translation has no lang_id. The
                            // per-model overload creates them with stock and required set to 1.
                            opt = new options();
                            options_translation optTrans = new options_translation();
                            optTrans.name = attFeature;
                            opt.translations.Add(GlobalSettings.LangCode, optTrans);
                            opt.group_id = gr.group_id;
                            opt.stock = 0;
                            opt.required = 0;
                            opt.type = "select";
                            opt.option_id = optManager.Add(opt);
                            if (opt.option_id > 0)
                            {
                                opt = optManager.Get(opt.option_id);
                                OpcjeWariantowProduktow.Add(opt);
                            }
                            else
                            {
                                Worker?.ReportProgress(-1, new WiadomoscLoga("Nie udało się dodać opcji wariantu " + attFeature + " (sklep nie zwrócił powodu błędu)", ERodzajInfo.Ostrzezenie));
                            }
                        }

                        if (opt != null)
                        {
                            // Values are searched in WartosciOpcjiWariantowProduktow as it stands,
                            // by option id and by case-insensitive translation value. This
                            // overload does not reload values first, so the result depends on what
                            // earlier calls left in the cache.
                            option_values optValue = WartosciOpcjiWariantowProduktow.Where(v => v.option_id == opt.option_id && v.translations.Values.Any(t => t.value.ToLower() == attValue.ToLower())).FirstOrDefault();
                            if (optValue == null)
                            {
                                // A new value has one translation under LangCode. After a positive
                                // id it is read back and cached, so the same value later in the
                                // list is reused.
                                optValue = new option_values();
                                option_values_translation ovTrans = new option_values_translation();
                                ovTrans.value = attValue;
                                optValue.translations.Add(GlobalSettings.LangCode, ovTrans);
                                optValue.option_id = opt.option_id;
                                optValue.ovalue_id = optValuesManager.Add(optValue);
                                if (optValue.ovalue_id > 0)
                                {
                                    optValue = optValuesManager.Get(optValue.ovalue_id);
                                    WartosciOpcjiWariantowProduktow.Add(optValue);
                                }
                                else
                                {
                                    Worker?.ReportProgress(-1, new WiadomoscLoga("Nie udało się dodać wartości " + attValue + " do opcji wariantu " + attFeature + " (sklep nie zwrócił powodu błędu)", ERodzajInfo.Ostrzezenie));
                                }
                            }
                        }
                    }
                    catch (Exception exAddAtr)
                    {
                        // Any exception for one feature and value pair is logged with both names,
                        // and the loop moves on to the next pair.
                        Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd dodawania opcji wariantu \"" + attFeature + "\" i wartości \"" + attValue + "\":" + exAddAtr.Message, ERodzajInfo.Blad));
                    }

                }
            }

            // As in DodajAtrybuty, the caller's list is emptied.
            ListaWariantowToAdd.Clear();
            ListaWariantowToAdd = null;
        }
        /// <summary>
        /// Dodaje do Shoper warianty danego produktu
        /// </summary>
        /// <param name="modelSymbol"></param>
        /// <param name="ListaWariantowToAdd"></param>
        public void DodajOpcjeWariantow(string modelSymbol, List<ProductFeatureForOrder> ListaWariantowToAdd)
        {
            // Groups are loaded only when the cache is null or empty. Each model uses its own
            // group named "eL_" plus the model symbol, and the search lower-cases both sides. For
            // model "AB12", any group with a translation whose lower-cased name is "el_ab12" is
            // reused.
            if (GrupyWariantowProduktow == null || (GrupyWariantowProduktow != null && GrupyWariantowProduktow.Count == 0)) PobierzGrupyWariantowProduktow();
            var grupaEL = GrupyWariantowProduktow.Where(g => g.translations.Any(t => t.Value.name.ToLower() == "el_" + modelSymbol.ToLower())).FirstOrDefault();
            if (grupaEL == null)
            {
                // A newly created group is logged to the worker. When no group can be created, the
                // method throws before it touches any option.
                grupaEL = DodajGrupeWariantow("eL_" + modelSymbol);
                if (grupaEL != null && grupaEL.group_id > 0)
                {
                    GrupyWariantowProduktow.Add(grupaEL);
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Dodano grupę wariantów " + modelSymbol, ERodzajInfo.Informacja));
                }
                else
                {
                    throw new Exception("Nie udało się dodać grupy wariantów dla modelu " + modelSymbol);
                }
            }

            // The options of this model's group replace the option cache. The searches below also
            // filter by group_id.
            PobierzOpcjeWariantowProduktow(grupaEL.group_id);

            for (int i = 0; i < ListaWariantowToAdd.Count; i++)
            {
                try { OnPostepPrac(i + 1, ListaWariantowToAdd.Count, "Dodawanie wariantów dla modelu " + modelSymbol); }
                catch { }

                string attFeature = ListaWariantowToAdd[i].Feature.UsunSpacjePrzedPo();
                string attValue = ListaWariantowToAdd[i].Value.UsunSpacjePrzedPo();

                if (Worker != null && Worker.CancellationPending) break;

                if (attFeature != "" && attValue != "")
                {
                    try
                    {
                        // An option counts as existing only if it is in this group and has a
                        // translation whose name matches the feature, ignoring case.
                        options opt = OpcjeWariantowProduktow
                            .Where(a => a.group_id == grupaEL.group_id)
                            .Where(a => a.translations
                                .Any(t => t.Value.name.ToLower() == attFeature.ToLower()))
                            .FirstOrDefault();

                        if (opt == null)
                        {
                            // Options in a model group are created as required "select" options
                            // with stock set to 1. Unlike the shared-group overload, their
                            // translation carries GlobalSettings.LangID.
                            opt = new options();
                            options_translation optTrans = new options_translation();
                            optTrans.name = attFeature;
                            optTrans.lang_id = GlobalSettings.LangID;
                            opt.translations.Add(GlobalSettings.LangCode, optTrans);
                            opt.group_id = grupaEL.group_id;
                            opt.stock = 1;
                            opt.required = 1;
                            opt.type = "select";
                            opt.option_id = optManager.Add(opt);

                            // A non-positive id may still mean the option was created. The code
                            // waits 5 s, reloads the group's options and only retries the add
                            // after a further 3 s when the option is still not found. If the
                            // reload finds it, that option is used.
                            if (opt.option_id < 1)
                            {
                                System.Threading.Thread.Sleep(5000);
                                PobierzOpcjeWariantowProduktow(grupaEL.group_id);
                                var istnieje = OpcjeWariantowProduktow.Where(a => a.group_id == grupaEL.group_id)
                                    .Where(a => a.translations
                                    .Any(t => t.Value.name.ToLower() == attFeature.ToLower()))
                                    .FirstOrDefault();
                                if (istnieje == null)
                                {
                                    System.Threading.Thread.Sleep(3000);
                                    opt.option_id = optManager.Add(opt);
                                }
                                else
                                    opt = istnieje;
                            }

                            // An option with a positive id is logged and appended to the cache. If
                            // the id is still not positive after the retry, a warning is logged,
                            // and the check below then skips the value for that feature.
                            if (opt.option_id > 0)
                            {
                                Worker?.ReportProgress(-1, new WiadomoscLoga("Dodano opcję wariantu " + attFeature + " do grupy eL_" + modelSymbol + " (id:" + grupaEL.group_id.ToString() + ")", ERodzajInfo.Informacja));
                                OpcjeWariantowProduktow.Add(opt);
                            }
                            else
                            {
                                Worker?.ReportProgress(-1, new WiadomoscLoga("Nie udało się dodać opcji wariantu " + attFeature + " do grupy eL_" + modelSymbol + " (id:" + grupaEL.group_id.ToString() + ") - sklep nie zwrócił powodu błędu", ERodzajInfo.Ostrzezenie));
                            }
                        }

                        // Values are handled only for an option with a positive id.
                        if (opt != null && opt.option_id > 0)
                        {
                            try
                            {
                                // The values cache is replaced with this option's values. A failed
                                // load is ignored, and the search then runs on whatever the cache
                                // holds.
                                PobierzWartosciOpcjiWariantowProduktow(opt.option_id);
                            }
                            catch (Exception) { }
                            option_values optValue = WartosciOpcjiWariantowProduktow
                                    .Where(v => v.option_id == opt.option_id)
                                    .Where(v => v.translations.Values
                                            .Any(t => t.value.ToLower() == attValue.ToLower()))
                                            .FirstOrDefault();

                            if (optValue == null)
                            {
                                optValue = new option_values();
                                option_values_translation ovTrans = new option_values_translation();
                                ovTrans.value = attValue;
                                ovTrans.lang_id = GlobalSettings.LangID;
                                optValue.translations.Add(GlobalSettings.LangCode, ovTrans);
                                optValue.option_id = opt.option_id;
                                optValue.ovalue_id = optValuesManager.Add(optValue);

                                // Values get the same wait, reload and single retry as options.
                                // After 5 s the values are reloaded, and if the value is still
                                // missing a second Add follows a further 3 s later. One pair can
                                // block the calling thread for up to 8 s this way.
                                if (optValue.ovalue_id < 1)
                                {
                                    System.Threading.Thread.Sleep(5000);
                                    try
                                    {
                                        PobierzWartosciOpcjiWariantowProduktow(opt.option_id);
                                    }
                                    catch (Exception) { }
                                    var istnieje = WartosciOpcjiWariantowProduktow
                                            .Where(v => v.option_id == opt.option_id)
                                            .Where(v => v.translations.Values
                                                    .Any(t => t.value.ToLower() == attValue.ToLower()))
                                                    .FirstOrDefault();
                                    if (istnieje == null)
                                    {
                                        System.Threading.Thread.Sleep(3000);
                                        optValue.ovalue_id = optValuesManager.Add(optValue);
                                    }
                                }

                                // A value with a positive id is logged and cached. Otherwise a
                                // warning names the value, the option and the group.
                                if (optValue.ovalue_id > 0)
                                {
                                    Worker?.ReportProgress(-1, new WiadomoscLoga("Dodano wartość " + attValue + " do opcji wariantu " + attFeature + " z grupy eL_" + modelSymbol + " (id:" + grupaEL.group_id.ToString() + ")", ERodzajInfo.Informacja));
                                    WartosciOpcjiWariantowProduktow.Add(optValue);
                                }
                                else
                                {
                                    Worker?.ReportProgress(-1, new WiadomoscLoga("Nie udało się dodać wartości " + attValue + " do opcji wariantu " + attFeature + " do grupy eL_" + modelSymbol + " (id:" + grupaEL.group_id.ToString() + ") (sklep nie zwrócił powodu błędu)", ERodzajInfo.Ostrzezenie));
                                }
                            }
                        }
                    }
                    catch (Exception exAddAtr)
                    {
                        // Any other error for the pair is logged together with the group id, and
                        // the loop continues.
                        Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd dodawania opcji wariantu \"" + attFeature + "\" i wartości \"" + attValue + "\" do grupy eL_" + modelSymbol + " (id: " + grupaEL.group_id.ToString() + "):" + exAddAtr.Message, ERodzajInfo.Blad));
                    }

                }
            }

            // As in the overload above, the caller's list is emptied.
            ListaWariantowToAdd.Clear();
            ListaWariantowToAdd = null;
        }
        /// <summary>
        /// Pobiera z Shoper informacje podstawowe dla wszystkich produktów, bądź produktów wybranej kategorii
        /// </summary>
        /// <param name="idCat">ID kategorii, dla której ma pobrać produkty</param>
        public List<LinkerProductBase> PobierzProdukty_DanePodstawowe(int idCat)
        {
            // Every product in the shop is fetched first.
            try { OnPostepPrac(0, 0, "Pobieranie produktów"); }
            catch { }
            List<products> sklepproducts = new List<products>();
            sklepproducts = ProductsManager.GetAll();

            // The category filter runs in memory after the full download. An idCat of 0 or less
            // keeps every product.
            if (idCat > 0)
            {
                sklepproducts = sklepproducts.Where(x => x.category_id == idCat).ToList();
            }

            List<LinkerProductBase> listaprod = new List<LinkerProductBase>();

            // Each product becomes a LinkerProductBase with only ShopID, Reference and Name set.
            // The loop stops early on cancellation and returns what has been mapped so far.
            for (int i = 0; i < sklepproducts.Count; i++)
            {
                if (Worker?.CancellationPending ?? false) break;
                LinkerProductBase lProd = new LinkerProductBase();
                lProd.ShopID = sklepproducts[i].product_id;
                lProd.Reference = sklepproducts[i].code;
                // PodajNazwePL throws when a product has no translation in GlobalSettings.LangID.
                // That exception is not caught here, so it ends the whole listing.
                lProd.Name = PodajNazwePL(sklepproducts[i]);

                listaprod.Add(lProd);

                try
                {
                    // Progress is reported as (i, count - 1), so the last product reports equal
                    // values. For 5 products the calls go from 0/4 to 4/4.
                    OnPostepPrac(i, sklepproducts.Count - 1, "Pobieranie produktów");
                }
                catch { }
            }

            return listaprod;
        }
        /// <summary>
        /// Pobiera z Shoper liste produktów
        /// </summary>
        public List<products> PobierzProdukty()
        {
            // ProductsManager.List is cleared. The method returns that property after GetAll, not
            // GetAll's return value. OnPostepPrac is called without a guard here.
            ProductsManager.List = null;
            OnPostepPrac(0, 0, "Pobieranie informacji o produktach ze sklepu");
            ProductsManager.GetAll();

            if (Worker != null && Worker.IsBusy)
            {
                if (Worker != null) Worker.ReportProgress(-1, new WiadomoscLoga("Zakończono pobieranie informacji o produktach ze sklepu", ERodzajInfo.Informacja));
            }
            return ProductsManager.List;
        }
        /// <summary>
        /// Pobiera produkt z Shopera
        /// </summary>
        /// <param name="shoperProduct">produkt ze sklepu</param>
        /// <returns>produkt w formacie LinkerTw</returns>
        public LinkerProduct PobierzProdukt(products shoperProduct, bool tylkoPodstawoweDane = false)
        {
            // Basic data is mapped first. Everything inside the !tylkoPodstawoweDane block is
            // skipped when only basic data is requested.
            LinkerProduct product = new LinkerProduct();

            // The active flag is copied only when GlobalSettings.PrzenosZnacznik is set. Otherwise
            // the LinkerProduct keeps its own default.
            if (GlobalSettings.PrzenosZnacznik)
            {
                product.ProductData.Active = (shoperProduct.stock.active > 0);
            }
            if (!string.IsNullOrEmpty(shoperProduct.ean))
            {
                product.ProductData.BarCodes.Add(shoperProduct.ean);
            }

            product.ProductData.ShopID = shoperProduct.product_id;

            // The name and the other text fields come from the translation whose lang_id equals
            // GlobalSettings.LangID. If there is no such translation, they stay null.
            product.ProductData.Name = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.name;
            // When the shop product has no code, the product id as text is used as Reference. For
            // example, id 123 gives "123".
            if (!string.IsNullOrEmpty(shoperProduct.code))
                product.ProductData.Reference = shoperProduct.code;
            else product.ProductData.Reference = shoperProduct.product_id.ToString();

            // The retail price is copied as it is. Missing wholesale, special and buying prices
            // become 0.
            product.ProductData.PriceSell = shoperProduct.stock.price;
            product.ProductData.PriceSell2 = shoperProduct.stock.price_wholesale.HasValue ? shoperProduct.stock.price_wholesale.Value : 0;
            product.ProductData.PriceSell3 = shoperProduct.stock.price_special.HasValue ? shoperProduct.stock.price_special.Value : 0;
            product.ProductData.PriceBuy = shoperProduct.stock.price_buying.HasValue ? shoperProduct.stock.price_buying.Value : 0;

            #region Dane dodatkowe
            if (!tylkoPodstawoweDane)
            {
                product.ProductData.DescriptionHTML = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.description;

                product.ProductData.DescriptionShort = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.short_description;

                // The manufacturer name is looked up in the Producenci cache as it stands. If the
                // cache was not loaded or lacks the id, ManufacturerName stays unset.
                if (shoperProduct.producer_id.HasValue)
                {
                    if (shoperProduct.producer_id.Value > 0)
                    {
                        var manuObj = Producenci.Where(m => m.producer_id == shoperProduct.producer_id).FirstOrDefault();

                        if (manuObj != null)
                        {
                            product.ProductData.ManufacturerName = manuObj.name;
                        }
                    }
                }

                #region Tworzenie SEO

                    product.ProductData.MetaDescription = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.seo_description;

                    product.ProductData.MetaKeywords = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.seo_keywords;

                    product.ProductData.MetaTitle = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.seo_title;
                
                #endregion

                // warn_level is cast to int, so any fraction is dropped.
                if (shoperProduct.stock.warn_level.HasValue)
                {
                    product.ProductData.MinimalQuantity = (int)shoperProduct.stock.warn_level.Value;
                }
                // category_id.Value throws when the shop product has no main category.
                product.ProductData.ShopCategoryDefaultID = shoperProduct.category_id.Value;

                // Dates that cannot be parsed leave the fields at DateTime.MinValue, because
                // TryParse writes that value on failure.
                DateTime.TryParse(shoperProduct.add_date, out product.ProductData.ShopDateAdded);
                DateTime.TryParse(shoperProduct.edit_date, out product.ProductData.ShopDateUpdated);

                product.ProductData.ShopID = shoperProduct.product_id;
                product.ProductData.ShopOnSale = shoperProduct.is_product_of_day;

                // The tax rate starts at 23 and is replaced only when tax_id is found in
                // StawkiVat. That list is not loaded here, so an empty list leaves the rate at 23.
                product.ProductData.TaxRate = 23M;

                if (shoperProduct.tax_id > 0)
                {
                    var taxes = StawkiVat.Where(s => s.tax_id == shoperProduct.tax_id).FirstOrDefault();
                    if (taxes != null) product.ProductData.TaxRate = taxes.value;
                }

                // Units are loaded when the cache is null or empty. If the product's unit_id is
                // not cached, it gets the name of the first unit that has a translation in the
                // current language.
                if (JednostkiMiar == null || (JednostkiMiar != null && JednostkiMiar.Count == 0)) PobierzJednostkiMiar();
                try
                {
                    units unitText = null;
                    // Any error in this lookup is ignored and Unity stays unset. This includes
                    // First throwing when the matched unit has no translation in
                    // GlobalSettings.LangID.
                    unitText = JednostkiMiar.Where(x => x.unit_id == shoperProduct.unit_id).FirstOrDefault();
                    if (unitText == null)
                        unitText = JednostkiMiar.Where(x => x.translations.Any(t => t.Value.lang_id == GlobalSettings.LangID)).FirstOrDefault();

                    if (unitText != null)
                        product.ProductData.Unity = unitText.translations.Where(x => x.Value.lang_id == GlobalSettings.LangID).First().Value.name;
                }
                catch (Exception) { }

                // Weight comes from the stock record, while the dimensions below come from the
                // product itself.
                product.ProductData.Weight = shoperProduct.stock.weight;

                // Width, depth and height map from dimension_w, dimension_l and dimension_h.
                // WczytajPodstawowe writes them back the same way.
                product.ProductData.Width = shoperProduct.dimension_w;
                product.ProductData.Depth = shoperProduct.dimension_l;
                product.ProductData.Height = shoperProduct.dimension_h;

                #region Atrybuty
                // GetAttributes gives a dictionary keyed by attribute group id, and each entry
                // maps attribute ids to values, all as strings. Keys that do not parse as integers
                // are skipped.
                Dictionary<string, Dictionary<string, string>> sklepAtrCatDic = shoperProduct.GetAttributes();

                for (int i = 0; i < sklepAtrCatDic.Count; i++)
                {
                    if (Worker != null && Worker.CancellationPending) break;
                    Dictionary<string, string> sklepAtrDic = sklepAtrCatDic.ElementAt(i).Value;

                    if (sklepAtrDic.Count > 0)
                    {
                        int idGrupy;
                        if (int.TryParse(sklepAtrCatDic.ElementAt(i).Key, out idGrupy))
                        {
                            // Each group's attributes are loaded into AtrybutyProduktow, replacing
                            // the cache. After this loop the cache holds the product's last
                            // attribute group.
                            List<attributes> sklepKategoria = PobierzAtrybuty(idGrupy);

                            for (int j = 0; j < sklepAtrDic.Count; j++)
                            {
                                OnPostepPrac(j + 1, sklepAtrDic.Count, "Pobieranie atrybutów");
                                if (Worker != null && Worker.CancellationPending) break;
                                int idAtr;
                                if (int.TryParse(sklepAtrDic.ElementAt(j).Key, out idAtr))
                                {
                                    // Attribute ids that are not in the loaded group are dropped
                                    // without a message.
                                    attributes attrMatch = sklepKategoria.Where(a => a.attribute_id == idAtr).FirstOrDefault();

                                    if (attrMatch != null)
                                    {
                                        ProductFeatureForDescription att = new ProductFeatureForDescription(attrMatch.name, sklepAtrDic.ElementAt(j).Value.ToString(), idAtr, 1);
                                        product.ProductData.FeaturesForDescription.Add(att);
                                    }
                                }
                            }
                        }
                    }

                }
                #endregion

                #region Kombinacje
                List<product_stocks> localCombinations = null;
                int ilekojb = 0;

                // Combinations are read only when GlobalSettings.GetProductOptions is set.
                if (GlobalSettings.GetProductOptions)
                {
                    localCombinations = ProductStocksManager.GetFrom(shoperProduct.product_id);
                    ilekojb = localCombinations.Count;
                }

                // Combinations are mapped only for a product with a positive group_id. Stocks
                // whose GetOptions list is null or empty are skipped.
                if (ilekojb > 0 && shoperProduct.group_id != null && shoperProduct.group_id > 0)
                {
                    for (int i = 0; i < ilekojb; i++)
                    {
                        List<product_stocks_options> ListaOpcji = localCombinations[i].GetOptions();

                        OnPostepPrac(i + 1, ilekojb, "Pobieranie wariantów");

                        if (Worker != null && Worker.CancellationPending)
                            break;

                        if (ListaOpcji?.Count > 0)
                        {
                            // Each combination is built from the product data mapped above, so the
                            // order matters. Descriptions, name, unit, tax rate, dimensions and
                            // description features must be set before this loop.
                            LinkerProductCombination comb = PobierzKombinacje(product, shoperProduct, localCombinations[i]);
                            comb.Shop_BaseProductID = shoperProduct.product_id;
                            product.Combinations.Add(comb);
                        }
                    }
                }

                #endregion

                #region Zdjęcia
                // Photos are read only in the full mapping, and PobierzZdjecia itself checks that
                // GlobalSettings.MaxPhotos is above 0.
                PobierzZdjecia(product, shoperProduct);
                #endregion

                // The shop address is the permalink of the current-language translation. It is
                // null when that translation is missing.
                product.ProductData.ShopWWW = shoperProduct.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.permalink;

                // A summary is logged only when at least one combination was mapped.
                if (Worker != null && product.Combinations.Count > 0) Worker?.ReportProgress(-1, new WiadomoscLoga("Pobrano " + product.Combinations.Count + " kombinacji produktu " + PodajNazwePL(shoperProduct), ERodzajInfo.Informacja));
            }
            #endregion                  

            return product;

        }
        /// <summary>
        /// Pobiera Kombinacje Produktu
        /// </summary>
        /// <param name="linkTw"></param>
        /// <param name="prestaProduct"></param>
        /// <param name="comb"></param>
        /// <returns></returns>
        private LinkerProductCombination PobierzKombinacje(LinkerProduct linkTw, products prestaProduct, product_stocks comb)
        {
            // The combination starts as a new LinkerProductBase. It copies the parent's
            // descriptions, name, unit, tax rate, dimensions and manufacturer data, while weight,
            // codes and prices come from the stock record.
            LinkerProductBase produkt = new LinkerProductBase();
            produkt.DescriptionHTML = linkTw.ProductData.DescriptionHTML;
            produkt.DescriptionShort = linkTw.ProductData.DescriptionShort;

            // Reference falls back in this order: the stock's own code, then the product code plus
            // "_" plus the stock id, then the product id plus "_" plus the stock id. For product
            // code "ABC" and stock 15 with no stock code, this gives "ABC_15". Kombinacja_Istnieje
            // runs a second lookup for references that contain "_".
            if (comb.code != "")
            {
                produkt.Reference = comb.code;
            }
            else if (prestaProduct.code != "")
            {
                produkt.Reference = prestaProduct.code + "_" + comb.stock_id;
            }
            else
            {
                produkt.Reference = prestaProduct.product_id + "_" + comb.stock_id;
            }
            // Only the stock's EAN is added as a barcode, and only when it is non-empty.
            if (!string.IsNullOrEmpty(comb.ean))
            {
                produkt.BarCodes.Add(comb.ean);
            }
            produkt.Active = linkTw.ProductData.Active;
            // ShopID and ShopAtributeID both take the stock id. The product id is set by the
            // caller on the wrapper as Shop_BaseProductID.
            produkt.ShopID = comb.stock_id;
            produkt.ShopAtributeID = comb.stock_id;

            produkt.Name = linkTw.ProductData.Name;
            produkt.Unity = linkTw.ProductData.Unity;
            produkt.TaxRate = linkTw.ProductData.TaxRate;

            produkt.Height = linkTw.ProductData.Height;
            produkt.Width = linkTw.ProductData.Width;
            produkt.Depth = linkTw.ProductData.Depth;
            // Weight comes from the stock record, unlike the dimensions copied from the parent
            // above.
            produkt.Weight = comb.weight;

            produkt.ManufacturerName = linkTw.ProductData.ManufacturerName;

            // The manufacturer reference is copied from the parent product data.
            produkt.ManufacturerReference = linkTw.ProductData.ManufacturerReference;

            // Kwota takes the base price as is and Nadpisz the combination's own price. Powieksz
            // adds the combination price and Pomniejsz subtracts it. For example, base 100.00 with
            // Pomniejsz 10.00 gives 90.00. Any other type leaves PriceSell unset.
            if (comb.price_type == (int)EtypCenyKomb.Kwota)
                produkt.PriceSell = prestaProduct.stock.price;
            else if (comb.price_type == (int)EtypCenyKomb.Nadpisz)
                produkt.PriceSell = comb.price;
            else if (comb.price_type == (int)EtypCenyKomb.Powieksz)
                produkt.PriceSell = comb.price + prestaProduct.stock.price;
            else if (comb.price_type == (int)EtypCenyKomb.Pomniejsz)
                produkt.PriceSell = prestaProduct.stock.price - comb.price;

            // Wholesale and special prices are computed only when the combination has its own
            // value, by the same rules against the product's matching price. All but Nadpisz read
            // that price through .Value, which throws when the product has none.
            if (comb.price_wholesale.HasValue)
            {
                // Example for Powieksz: a product wholesale price of 50.00 and a combination
                // wholesale price of 5.00 give PriceSell2 55.00.
                if (comb.price_type_wholesale == (int)EtypCenyKomb.Kwota)
                    produkt.PriceSell2 = prestaProduct.stock.price_wholesale.Value;
                else if (comb.price_type_wholesale == (int)EtypCenyKomb.Nadpisz)
                    produkt.PriceSell2 = comb.price_wholesale.Value;
                else if (comb.price_type_wholesale == (int)EtypCenyKomb.Powieksz)
                    produkt.PriceSell2 = comb.price_wholesale.Value + prestaProduct.stock.price_wholesale.Value;
                else if (comb.price_type_wholesale == (int)EtypCenyKomb.Pomniejsz)
                    produkt.PriceSell2 = prestaProduct.stock.price_wholesale.Value - comb.price_wholesale.Value;
            }

            // Special prices follow the same four rules against the product's price_special.
            if (comb.price_special.HasValue)
            {
                if (comb.price_type_special == (int)EtypCenyKomb.Kwota)
                    produkt.PriceSell3 = prestaProduct.stock.price_special.Value;
                else if (comb.price_type_special == (int)EtypCenyKomb.Nadpisz)
                    produkt.PriceSell3 = comb.price_special.Value;
                else if (comb.price_type_special == (int)EtypCenyKomb.Powieksz)
                    produkt.PriceSell3 = comb.price_special.Value + prestaProduct.stock.price_special.Value;
                else if (comb.price_type_special == (int)EtypCenyKomb.Pomniejsz)
                    produkt.PriceSell3 = prestaProduct.stock.price_special.Value - comb.price_special.Value;
            }

            // The buying price is taken from the stock's own value when present. No price-type
            // rule applies to it.
            if (comb.price_buying.HasValue)
            {
                produkt.PriceBuy = comb.price_buying.Value;
            }

            // A failure while resolving options is logged, and the combination is still returned
            // with the features found so far.
            try
            {
                List<product_stocks_options> opcje = comb.GetOptions();
                // The option cache is replaced with the options of the product's group for each
                // combination. Option names are resolved from this list, and values from the
                // shared values cache.
                List<options> AllOpcje = PobierzOpcjeWariantowProduktow(prestaProduct.group_id);

                for (int i = 0; i < opcje.Count; i++)
                {
                    OnPostepPrac(i + 1, opcje.Count, "Pobieranie wariantów kombinacji");

                    if (Worker != null && Worker.CancellationPending)
                        break;

                    #region  Warianty/Opcje                    
                    #region Warianty - globalne

                    // All option values are fetched only when the values cache is null or empty.
                    // Otherwise the values already cached are searched as they are.
                    if (WartosciOpcjiWariantowProduktow == null || (WartosciOpcjiWariantowProduktow != null && WartosciOpcjiWariantowProduktow.Count == 0)) PobierzWartosciOpcjiWariantowProduktow();

                    #endregion

                    // An option is matched by option_id and a value by value_id. If either is
                    // missing, a warning is logged and the pair is left out of FeaturesForOrder.
                    options optionProduct = AllOpcje.Where(x => x.option_id == opcje[i].option_id).FirstOrDefault();
                    option_values optionProductValue = WartosciOpcjiWariantowProduktow.Where(x => x.ovalue_id == opcje[i].value_id).FirstOrDefault();

                    if (optionProduct != null && optionProductValue != null)
                    {
                        // Names and values use the current language's translation and otherwise
                        // the first translation. First throws when there are none, and the catch
                        // below turns that into a warning.
                        string variantName = optionProduct.translations.Values.Where(x => x.lang_id == GlobalSettings.LangID).FirstOrDefault()?.name;

                        if (variantName == null)
                        {
                            variantName = optionProduct.translations.Values.First().name;
                        }

                        string variantValue = optionProductValue.translations.Values.Where(x => x.lang_id == GlobalSettings.LangID).FirstOrDefault()?.value;

                        if (variantValue == null)
                        {
                            variantValue = optionProductValue.translations.Values.First().value;
                        }

                        ProductFeatureForOrder att = new ProductFeatureForOrder(variantName, variantValue, optionProduct.option_id, optionProductValue.ovalue_id);
                        produkt.FeaturesForOrder.Add(att);
                    }
                    else
                        Worker?.ReportProgress(-1, new WiadomoscLoga("Nie znaleziono wartości atrybutu o ID=" + opcje[i].option_id, ERodzajInfo.Ostrzezenie));
                    // ShopWWW comes from the product permalink in the current language, or else
                    // from the first translation. It is assigned inside the loop, once per option,
                    // with the same value each time.
                    produkt.ShopWWW = prestaProduct.translations.Values.Where(x => x.lang_id == GlobalSettings.LangID).FirstOrDefault()?.permalink;
                    if (produkt.ShopWWW == null)  produkt.ShopWWW = prestaProduct.translations.Values.FirstOrDefault()?.permalink;
                    #endregion
                }

            }
            catch (Exception exOpcje)
            {
                Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas pobierania opcji wariantu " + produkt.Reference + ": " + exOpcje.Message, ERodzajInfo.Ostrzezenie));
            }

            // The parent's description features are reused for the combination.
            produkt.FeaturesForDescription = linkTw.ProductData.FeaturesForDescription;

            return new LinkerProductCombination(produkt);
        }
        /// <summary>
        /// Pobiera Zdjęcia Produktu
        /// </summary>
        /// <param name="linkTw"></param>
        /// <param name="prestaProduct"></param>
        private void PobierzZdjecia(LinkerProduct linkTw, products prestaProduct)
        {
            // Nothing is downloaded when GlobalSettings.MaxPhotos is 0 or less.
            if (GlobalSettings.MaxPhotos > 0)
            {

                // One WebClient serves the main image and all gallery downloads of this product.
                WebClient wc = new WebClient();

                try
                {
                    // The main image is downloaded only when the product has no DefaultImage yet
                    // and the shop reports a main image with a positive gfx_id.
                    if (linkTw.ProductData.DefaultImage == null)
                    {
                        if (prestaProduct.main_image != null && prestaProduct.main_image.gfx_id > 0)
                        {
                            linkTw.ProductData.DefaultImage = wc.DownloadData(prestaProduct.main_image.GetPhotoUrlFromStore(executor.UrlShop));
                        }
                    }
                    // The image list is read from the shop again, separately from main_image.
                    List<product_images> prodImages = ImageManager.GetFrom(prestaProduct.product_id);

                    // Gallery images are read only when the shop lists more than one image.
                    // MaxPhotos limits list positions, and that count includes the main image's
                    // position, which is skipped by gfx_id. With MaxPhotos 3 and images listed as
                    // [main, a, b, c], only a and b are downloaded.
                    if (prodImages != null && prodImages.Count > 1)
                    {

                        int maxItem = prodImages.Count;
                        int maxPhotos = GlobalSettings.MaxPhotos;

                        for (int j = 0; j < maxItem && j < maxPhotos; j++)
                        {
                            if (Worker != null && Worker.CancellationPending)
                                break;
                            OnPostepPrac(j + 1, maxItem, "Pobieranie zdjęć");
                            try
                            {
                                // The main image is skipped so it is not stored twice. A failed
                                // comparison or download for one image is logged as a warning, and
                                // the loop goes on.
                                if (prodImages[j].gfx_id != prestaProduct.main_image.gfx_id)
                                {
                                    byte[] imageBytes = wc.DownloadData(prodImages[j].GetPhotoUrlFromStore(executor.UrlShop));
                                    linkTw.ProductData.Images.Add(imageBytes);
                                }
                            }
                            catch (Exception exImg)
                            {
                                Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas pobierania zdjęcia: " + exImg.Message, ERodzajInfo.Ostrzezenie));
                            }
                        }
                    }
                }
                catch (Exception exZdjecia)
                {
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas pobierania zdjęć: " + exZdjecia.Message, ERodzajInfo.Ostrzezenie));
                }
                // Dispose is reached after either catch, because both end the try without
                // rethrowing.
                wc.Dispose();
            }
        }
        /// <summary>
        /// Podaje nazwę PL produktu
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public string PodajNazwePL(products p)
        {
            // Uses the translation for GlobalSettings.LangID. First throws
            // InvalidOperationException when the product has none.
            return p.translations.Where(n => n.Value.lang_id == GlobalSettings.LangID).First().Value.name;
        }
        /// <summary>
        /// Metoda Sprawdzająca czy produkt istnieje w sklepie
        /// </summary>
        /// <param name="idProduct">Id produktu</param>
        public products CzyIstnieje(int idProduct)
        {
            // Returns whatever ProductsManager.Get gives for the id.
            return ProductsManager.Get(idProduct);           
        }
        /// <summary>
        /// Metoda Sprawdzająca czy produkt istnieje w sklepie
        /// </summary>
        /// <param name="linkTw">Obiekt produktu z ERP</param>
        /// <param name="klucz">Czy mam rozpoznawać po kodzie(0) czy po nazwie(1) czy po ean(2)</param>
        public products CzyIstnieje(LinkerProductBase linkTw, int klucz = 0)
        {
            // klucz 2 needs at least one barcode, and only the first barcode is searched.
            if (klucz == 2 && linkTw.BarCodes.Count == 0)
            {
                throw new Exception("Rozpoznawanie towarów ustawiono po kodzie EAN, natomiast towar " + linkTw.Reference + " go nie ma posiada.");
            }

            products produktStworzony = null;
            List<products> listaProduktow = new List<products>();
            // 0 searches by code, 1 by name in "pl_PL", and 2 by EAN. Any other value leaves the
            // list empty, and the method returns null.
            switch (klucz)
            {
                case 0:
                    listaProduktow = ProductsManager.GetByCode(linkTw.Reference);
                    break;
                case 1:
                    listaProduktow = ProductsManager.GetByName(linkTw.Name, "pl_PL");
                    break;

                case 2:
                    listaProduktow = ProductsManager.GetByEAN(linkTw.BarCodes[0]);
                    break;
            }

            // A null or empty result returns null.
            if (listaProduktow != null && listaProduktow.Count > 0)
            {
                // More than one match is an error for every key, so a product is returned only
                // when exactly one is found.
                if (listaProduktow.Count > 1)
                {
                    switch (klucz)
                    {
                        case 0:
                            throw new Exception("Istnieje kilka produktów o takim symbolu(" + linkTw.Reference + ")");
                        case 1:
                            throw new Exception("Istnieje kilka produktów o takiej nazwie(" + linkTw.Name + ")");
                        case 2:
                            throw new Exception("Istnieje kilka produktów o takim kodzie EAN(" + linkTw.BarCodes[0] + ")");
                    }
                }
                else
                    produktStworzony = listaProduktow.FirstOrDefault();
            }

            return produktStworzony;
        }
        /// <summary>
        /// Metoda Sprawdzająca czy produkt istnieje w sklepie
        /// </summary>
        /// <param name="wartosc">Wartość identyfikująca produkt</param>
        /// <param name="RozpoznajWg">Czy mam rozpoznawać po kodzie(0) czy po nazwie(1) czy po ean(2)</param>
        public products CzyIstnieje(string wartosc, EFindBy RozpoznajWg = EFindBy.KodProduktu)
        {
            // A null result returns null, and an empty list also returns null through
            // FirstOrDefault.
            products produktStworzony = null;
            List<products> listaProduktow = new List<products>();

            switch (RozpoznajWg)
            {
                case EFindBy.KodProduktu:
                    listaProduktow = ProductsManager.GetByCode(wartosc);
                    break;
                case EFindBy.Nazwa:
                    listaProduktow = ProductsManager.GetByName(wartosc, "pl_PL");
                    break;
                case EFindBy.KodEAN:
                    listaProduktow = ProductsManager.GetByEAN(wartosc);
                    break;
            }
            // More than one match throws, and the message includes the count and the searched
            // value.
            if (listaProduktow != null)
            {
                if (listaProduktow.Count > 1)
                {
                    string ckz = "";
                    if (RozpoznajWg == EFindBy.KodProduktu) ckz = "takim kodzie produktu";
                    else if (RozpoznajWg == EFindBy.KodEAN) ckz = "takim kodzie EAN";
                    else if (RozpoznajWg == EFindBy.Nazwa) ckz = "takiej nazwie";
                    throw new Exception("Istnieje " + listaProduktow.Count + " produktów w sklepie o " + ckz + " - " + wartosc);
                }
                else produktStworzony = listaProduktow.FirstOrDefault();
            }
            return produktStworzony;
        }
        /// <summary>        
        /// Sprawdza, czy towar istnieje w sklepie, jeśli istnieje, to go zwraca
        /// </summary>
        /// <param name="linkTw"></param>
        /// <param name="RozpoznajWg"></param>
        /// <param name="niezwracajGdyWariant"></param>
        /// <returns></returns>
        public products CzyIstnieje(LinkerProductBase linkTw, EFindBy RozpoznajWg, bool niezwracajGdyWariant = true)
        {
            // Like the overload above, except that the search type is an EFindBy and a single
            // match can also be rejected by its code.
            if (RozpoznajWg == EFindBy.KodEAN && linkTw.BarCodes.Count == 0)
            {
                throw new Exception("Rozpoznawanie towarów ustawiono po kodzie EAN, natomiast towar " + linkTw.Reference + " go nie posiada lub jest on pusty.");
            }

            products produktStworzony = null;
            List<products> listaProduktow = new List<products>();
            switch (RozpoznajWg)
            {
                case EFindBy.KodProduktu:
                    listaProduktow = ProductsManager.GetByCode(linkTw.Reference);
                    break;
                case EFindBy.Nazwa:
                    listaProduktow = ProductsManager.GetByName(linkTw.Name, "pl_PL");
                    break;
                case EFindBy.KodEAN:
                    listaProduktow = ProductsManager.GetByEAN(linkTw.BarCodes[0]);
                    break;
            }

            // More than one match throws with a message for the search type. Exactly one match
            // goes through the code check below.
            if (listaProduktow != null && listaProduktow.Count > 0)
            {
                if (listaProduktow.Count > 1)
                {
                    switch (RozpoznajWg)
                    {
                        case EFindBy.KodProduktu:
                            throw new Exception("Istnieje kilka produktów o takim symbolu(" + linkTw.Reference + ")");
                        case EFindBy.Nazwa:
                            throw new Exception("Istnieje kilka produktów o takiej nazwie(" + linkTw.Name + ")");
                        case EFindBy.KodEAN:
                            throw new Exception("Istnieje kilka produktów o takim kodzie EAN(" + linkTw.BarCodes[0] + ")");
                    }
                }
                else if (listaProduktow.Count == 1)
                {
                    produktStworzony = listaProduktow.FirstOrDefault();
                    // With niezwracajGdyWariant set, a single match is returned only when its code
                    // equals linkTw.Reference, ignoring case. For example, an EAN search for an
                    // item with Reference "ABC_15" that finds a product coded "ABC" returns null.
                    if (produktStworzony.code.ToLower() != linkTw.Reference.ToLower() & niezwracajGdyWariant) produktStworzony = null;
                }
            }
            return produktStworzony;
        }

        /// <summary>
        /// Wyszukuje towar w sklepie
        /// </summary>
        /// <param name="wartosc"></param>
        /// <param name="RozpoznajWg"></param>
        /// <returns></returns>
        public List<products> Wyszukaj(string wartosc, EFindBy RozpoznajWg = EFindBy.KodProduktu)
        {
            // Unlike CzyIstnieje, this returns the list as the manager gives it, including more
            // than one match. An unknown search type returns an empty list.
            List<products> lista = new List<products>();

            switch (RozpoznajWg)
            {
                case EFindBy.KodProduktu:
                    lista = ProductsManager.GetByCode(wartosc);
                    break;
                case EFindBy.Nazwa:
                    lista = ProductsManager.GetByName(wartosc, "pl_PL");
                    break;
                case EFindBy.KodEAN:
                    lista = ProductsManager.GetByEAN(wartosc);
                    break;
            }

            return lista;
        }
        /// <summary>
        /// Dodaje produkt do sklepu
        /// </summary>
        /// <param name="linkTw">Produkt z valdeVexa</param>
        /// <returns>Zwraca produkt utworzony w sklepie</returns>
        public products Dodaj(LinkerProduct linkTw)
        {
            // The static flag is shared by every ProductsHelper instance. It is reset here and set
            // to false by any failed step, so it reflects this call only until another Dodaj or
            // Aktualizuj starts.
            CzyWszystkieOperacjeOk = true;

            products localProduct = new products();

            // Each step runs unless a Worker is set and cancelled.
            if (Worker?.CancellationPending != true)
            {
                // A failure in the basic data stops the add. The exception is rethrown with its
                // message, and nothing is sent to the shop.
                try
                {
                    WczytajPodstawowe(localProduct, linkTw.ProductData);
                }
                catch (Exception exPB)
                {
                    CzyWszystkieOperacjeOk = false;
                    throw new Exception("Błąd podczas wczytywania podstawowych informacji: " + exPB.Message);
                }

            }

            if (Worker?.CancellationPending != true)
            {

                try
                {
                    // Category errors are only logged. The check below still stops the add when no
                    // positive main category_id was set.
                    WczytajKategorie(localProduct, linkTw.ProductData);
                }
                catch (Exception exKat)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania do kategorii: " + exKat.Message, ERodzajInfo.Blad));
                }
                // This check sits inside the cancellation block, so a cancelled run skips it as
                // well.
                if (localProduct.category_id == null || localProduct.category_id < 1)
                {
                    throw new Exception("Dla tego produktu nie istnieje przypisana kategoria, dlatego nie można go dodać do shopera.");
                }
            }

            if (Worker?.CancellationPending != true)
            {

                try
                {
                    // Producer, prices, features, delivery time and availability are set in turn.
                    // Each failure is logged as a warning, and the next step still runs.
                    WczytajProducenta(localProduct, linkTw.ProductData);
                }
                catch (Exception exMan)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania producenta: " + exMan.Message, ERodzajInfo.Ostrzezenie));
                }

            }

            if (Worker?.CancellationPending != true)
            {

                try
                {
                    WczytajCeny(localProduct, linkTw.ProductData);
                }
                catch (Exception exCena)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania ceny: " + exCena.Message, ERodzajInfo.Ostrzezenie));
                }

            }

            if (Worker?.CancellationPending != true)
            {

                try
                {
                    // WczytajCechy matches names against AtrybutyProduktow as it stands.
                    // Attributes must therefore be loaded before Dodaj is called, for example by
                    // DodajAtrybuty or PobierzAtrybuty.
                    WczytajCechy(localProduct, linkTw.ProductData.FeaturesForDescription);
                }
                catch (Exception exCechy)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania cech: " + exCechy.Message, ERodzajInfo.Ostrzezenie));
                }

            }
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    // WczytajCzasDostawy and WczytajStanDostepnosci search caches that they do not
                    // load themselves. The matching Pobierz methods have to run first.
                    WczytajCzasDostawy(localProduct, linkTw.ProductData);
                }
                catch (Exception exCzD)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania czasu dostawcy produktu: " + exCzD.Message, ERodzajInfo.Ostrzezenie));
                }

            }
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    WczytajStanDostepnosci(localProduct, linkTw.ProductData);
                }
                catch (Exception exSdost)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania stanu dostępności produktu: " + exSdost.Message, ERodzajInfo.Ostrzezenie));
                }

            }

            if (Worker?.CancellationPending != true)
            {

                try
                {
                    // The product is sent once all fields are set. On success the new id is also
                    // written into linkTw.ProductData.ShopID, and any failure is rethrown.
                    localProduct.product_id = ProductsManager.Add(localProduct);
                    if (localProduct.product_id > 0)
                    {
                        linkTw.ProductData.ShopID = localProduct.product_id;

                    }
                    else
                    {
                        throw new Exception("Nie udało się dodać produktu do sklepu, ale nie zwrócił on komunikatu z powodem błędu.");
                    }
                }
                catch (Exception exAddTw)
                {
                    CzyWszystkieOperacjeOk = false;
                    throw new Exception("Błąd podczas zapisywania produktu: " + exAddTw.Message);
                }
            }

            // Photos are uploaded after the product exists, because DodajZdjecia needs its product
            // id. They are attempted only when MaxPhotos is above 0.
            if (Worker?.CancellationPending != true && GlobalSettings.MaxPhotos > 0)
            {
                try
                {
                    DodajZdjecia(localProduct, linkTw);
                }
                catch (Exception exZdj)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania zdjęć: " + exZdj.Message, ERodzajInfo.Ostrzezenie));
                }
            }

            // After a cancellation the returned product may be partly filled and unsaved, without
            // an id from the shop.
            return localProduct;
        }
        /// <summary>
        /// Aktualizuj cene produktu
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        /// <returns></returns>
        public bool AktualizujCeny(products product, LinkerProductBase linkTw)
        {
            // Only prices are reloaded. CzyWszystkieOperacjeOk is not reset here, so an earlier
            // false stays false.
            if (Worker?.CancellationPending != true)
            {
                try
                {
                    WczytajCeny(product, linkTw);
                }
                catch (Exception exCena)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania ceny: " + exCena.Message, ERodzajInfo.Ostrzezenie));
                }

            }

            bool madeChanges = false;
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    // options is cleared before Update. edit_date is then set locally to the
                    // current time as text and is not read back from the shop.
                    product.options = null;
                    ProductsManager.Update(product);
                    product.edit_date = DateTime.Now.ToString();
                    madeChanges = true;
                }
                catch (Exception exUpd)
                {
                    CzyWszystkieOperacjeOk = false;
                    throw new Exception("Błąd podczas aktualizacji produktu: " + exUpd.Message);
                }
            }
            return madeChanges;
        }
        /// <summary>
        /// Aktualizacja produktu wraz z jego kombinacjami
        /// </summary>
        /// <param name="product">Produkt ze sklepu do aktualizacji</param>
        /// <param name="linkTw">Produkt z valdeVex do uzupełnienia w sklepie</param>
        /// <returns></returns>
        public bool Aktualizuj(products product, LinkerProduct linkTw)
        {
            // With GlobalSettings.OnlyPricesUpdate set, only prices, delivery time, availability
            // and the final Update run. Every other step is skipped by that flag.
            CzyWszystkieOperacjeOk = true;

            if (Worker?.CancellationPending != true && !GlobalSettings.OnlyPricesUpdate)
            {
                try
                {
                    WczytajPodstawowe(product, linkTw.ProductData);
                }
                catch (Exception exPB)
                {
                    CzyWszystkieOperacjeOk = false;
                    throw new Exception("Błąd podczas wczytywania podstawowych informacji: " + exPB.Message);
                }


            }

            if (Worker?.CancellationPending != true && !GlobalSettings.OnlyPricesUpdate)
            {

                try
                {
                    // Unlike Dodaj, a missing main category is not checked here. Category errors
                    // are only logged.
                    WczytajKategorie(product, linkTw.ProductData);
                }
                catch (Exception exKat)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania do kategorii: " + exKat.Message, ERodzajInfo.Blad));
                }
            }

            if (Worker?.CancellationPending != true && !GlobalSettings.OnlyPricesUpdate)
            {

                try
                {
                    WczytajProducenta(product, linkTw.ProductData);
                }
                catch (Exception exMan)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania producenta: " + exMan.Message, ERodzajInfo.Ostrzezenie));
                }
            }

            // Prices are loaded whether or not OnlyPricesUpdate is set.
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    WczytajCeny(product, linkTw.ProductData);
                }
                catch (Exception exCena)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania ceny: " + exCena.Message, ERodzajInfo.Ostrzezenie));
                }

            }

            if (Worker?.CancellationPending != true && !GlobalSettings.OnlyPricesUpdate)
            {

                try
                {
                    WczytajCechy(product, linkTw.ProductData.FeaturesForDescription);
                }
                catch (Exception exCechy)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania cech: " + exCechy.Message, ERodzajInfo.Ostrzezenie));
                }

            }
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    WczytajCzasDostawy(product, linkTw.ProductData);
                }
                catch (Exception exCzD)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania czasu dostawcy produktu: " + exCzD.Message, ERodzajInfo.Ostrzezenie));
                }

            }
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    WczytajStanDostepnosci(product, linkTw.ProductData);
                }
                catch (Exception exSdost)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania stanu dostępności produktu: " + exSdost.Message, ERodzajInfo.Ostrzezenie));
                }

            }

            if (Worker?.CancellationPending != true && !GlobalSettings.OnlyPricesUpdate && GlobalSettings.RemoveProductPhotos)
            {
                try
                {
                    // Photos are cleared only when GlobalSettings.RemoveProductPhotos is set, and
                    // this happens before new ones are added. DodajZdjecia then compares against
                    // an empty gallery unless a delete failed.
                    WyczyscZdjecia(product);
                }
                catch (Exception exZdj)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas czyszczenia zdjęć: " + exZdj.Message, ERodzajInfo.Ostrzezenie));
                }
            }

            if (Worker?.CancellationPending != true && !GlobalSettings.OnlyPricesUpdate)
            {
                try
                {
                    // Here DodajZdjecia runs without the MaxPhotos check used in Dodaj. Its own
                    // loop and PobierzZdjeciaProduktu still read MaxPhotos.
                    DodajZdjecia(product, linkTw);
                }
                catch (Exception exZdj)
                {
                    CzyWszystkieOperacjeOk = false;
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania zdjęć: " + exZdj.Message, ERodzajInfo.Ostrzezenie));
                }

            }
            bool madeChanges = false;
            if (Worker?.CancellationPending != true)
            {

                try
                {
                    product.options = null;
                    // The update is sent even after earlier steps failed. Only the Update itself
                    // rethrows its error.
                    ProductsManager.Update(product);
                    product.edit_date = DateTime.Now.ToString();
                    madeChanges = true;
                }
                catch (Exception exUpd)
                {
                    CzyWszystkieOperacjeOk = false;
                    throw new Exception("Błąd podczas aktualizacji produktu: " + exUpd.Message);
                }
            }
            return madeChanges;
        }
        /// <summary>
        /// Zapisuje produkt do sklepu
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public int Zapisz(products product)
        {            
            // The result of Update is not checked. The method returns the id the product already
            // had.
            ProductsManager.Update(product);
            return product.product_id;
        }
        /// <summary>
        /// Wczytuje informacje podstawowe do produktu
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        public void WczytajPodstawowe(products product, LinkerProductBase linkTw)
        {
            // Only non-empty references overwrite the code, so an update keeps shop fields that
            // the source leaves empty.
            if (linkTw.Reference != "")
            {
                product.code = linkTw.Reference;
            }

            // The first barcode goes to both the product and its stock record.
            if (linkTw.BarCodes.Count > 0)
            {
                product.ean = linkTw.BarCodes[0];
                product.stock.ean = linkTw.BarCodes[0];
            }

            #region Stawki VAT
            // VAT is resolved for a new product, or when the source gives a rate or a rate name.
            // StawkiVat is loaded when it is null or empty.
            if (product.product_id < 1 || (product.product_id > 0 && linkTw.TaxRate != null || !string.IsNullOrWhiteSpace(linkTw.TaxRateName)))
            {
                if (StawkiVat == null || (StawkiVat != null && StawkiVat.Count == 0)) PobierzStawkiVAT();

                if (product.product_id < 1)
                {
                    // A new product first gets the rate whose value is 23, or else the first
                    // listed rate. First throws when StawkiVat is empty. A rate name or a numeric
                    // rate given below then replaces this default.
                    var taxDefault = StawkiVat.Where(x => x.value == 23).FirstOrDefault();
                    if (taxDefault != null) product.tax_id = taxDefault.tax_id;
                    else product.tax_id = StawkiVat.First().tax_id;
                }

                if (!string.IsNullOrWhiteSpace(linkTw.TaxRateName))
                {
                    // Rate names are compared trimmed and case-insensitively. An unknown name
                    // throws, and Dodaj treats that as a failure of the basic data.
                    var taxSelected = StawkiVat.Where(x => x.name.ToLower().Trim() == linkTw.TaxRateName.Trim().ToLower()).FirstOrDefault();
                    if (taxSelected != null)
                    {
                        product.tax_id = taxSelected.tax_id;
                    }
                    else
                    {
                        throw new Exception("Brak stawki VAT o symbolu \"" + linkTw.TaxRateName + "\" w sklepie");
                    }

                }
                else if (linkTw.TaxRate != null)
                {
                    // A rate of equal value wins. Only when there is none is a name containing the
                    // whole-number part taken; for example, TaxRate 8.00 looks for "8", which also
                    // matches a name such as "18%", and the first such match wins.
                    var taxSelected = StawkiVat.Where(s => s.value == linkTw.TaxRate).FirstOrDefault() ?? StawkiVat.Where(s => s.name.Contains(((int)(linkTw.TaxRate)).ToString().Replace(".", ",").Replace(",0000", "").Replace(",000", "").Replace(",00", "").Replace(",0", ""))).FirstOrDefault();

                    if (taxSelected != null)
                    {
                        product.tax_id = taxSelected.tax_id;
                    }
                    else
                    {
                        throw new Exception("Brak stawki VAT \"" + linkTw.TaxRate + "\" w sklepie");
                    }
                }
            }
            #endregion

            // The translation for GlobalSettings.LangID is edited in place. When it is missing, a
            // new one is added under LangCode.
            products_translation productTranslation = product.translations?.Values?.Where(n => n.lang_id == GlobalSettings.LangID)?.FirstOrDefault();

            if (productTranslation == null)
            {
                productTranslation = new products_translation();
                product.translations.Add(GlobalSettings.LangCode, productTranslation);
            }

            #region Ustawianie widoczności

                // active is always overwritten from the source's Active flag, unlike the fields
                // below, which change only when given.
                productTranslation.active = linkTw.Active  ? 1 : 0;

            #endregion

            #region Ustawianie informacji o produkcie
                // An empty name keeps the shop name. A null description or SEO field keeps the
                // current value, while an empty string clears it.
                if (linkTw.Name != "")
                {
                    productTranslation.name = linkTw.Name;
                }

                if (linkTw.DescriptionHTML != null)
                {
                    productTranslation.description = linkTw.DescriptionHTML;
                }

                if (linkTw.DescriptionShort != null)
                {
                    productTranslation.short_description = linkTw.DescriptionShort;
                }

                #region Tworzenie SEO
                if (linkTw.MetaTitle != null)
                {
                    productTranslation.seo_title = linkTw.MetaTitle;
                }
                if (linkTw.MetaDescription != null)
                {
                    productTranslation.seo_description = linkTw.MetaDescription;
                }
                if (linkTw.MetaKeywords != null)
                {
                    productTranslation.seo_keywords = linkTw.MetaKeywords;
                }
                if (linkTw.ShopWWW != null)
                {
                    productTranslation.seo_url = linkTw.ShopWWW;
                }
                #endregion

                // CategoryPriority goes into the translation's order, and ShopProductRecommended
                // into main_page as 1 or 0.
                if (linkTw.CategoryPriority != null)
                {
                    productTranslation.order = linkTw.CategoryPriority.Value;
                }

                if (linkTw.ShopProductRecommended != null)
                {
                    productTranslation.main_page = linkTw.ShopProductRecommended.Value ? 1 : 0;
                }
            #endregion

            #region Jednostki miar
            // Units are loaded when they are missing.
            if (JednostkiMiar == null || JednostkiMiar?.Count == 0) PobierzJednostkiMiar();

            if (product.product_id < 1 || (product.product_id > 0 && !string.IsNullOrWhiteSpace(linkTw.Unity)))
            {
                // A new product with no unit is given "szt.", and that value is also written back
                // into linkTw.Unity. An existing product changes its unit only when one is given.
                if(product.product_id < 1 && string.IsNullOrWhiteSpace(linkTw.Unity))
                {
                    linkTw.Unity = "szt.";
                }

                // Units are matched by any translation name, ignoring case. A name not found in
                // the cache leaves unit_id unchanged.
                units jmmatch = JednostkiMiar.Where(x => x.translations.Values.Any(t => t.name.ToLower() == linkTw.Unity.ToLower())).FirstOrDefault();
                if(jmmatch != null)
                {
                    product.unit_id = jmmatch.unit_id;
                }
            }

            // PackageQuantity is cast to decimal for the stock's package field.
            if (linkTw.PackageQuantity != null)
            {
                product.stock.package = (decimal)linkTw.PackageQuantity;
            }

            #endregion

            try
            {
                // Null dimensions and a null weight keep the product's current values. Any error
                // in this block is ignored.
                product.dimension_h = linkTw.Height != null ? linkTw.Height.Value : product.dimension_h;
                product.dimension_w = linkTw.Width != null ? linkTw.Width.Value : product.dimension_w;
                product.dimension_l = linkTw.Depth != null ? linkTw.Depth.Value : product.dimension_l;

                product.stock.weight = linkTw.Weight != null ? linkTw.Weight.Value : product.stock.weight;
            }
            catch (Exception) { }

            // ShopIsNew is applied only when set, as 1 or 0 in newproduct.
            if (linkTw.ShopIsNew != null)
            {
                product.newproduct = (bool)linkTw.ShopIsNew ? 1 : 0;
            }

            // --------------- uzupełnienie dodatkowych, nieobowiązkowych informacji

            product.additional_producer = linkTw.ManufacturerReference != null ? linkTw.ManufacturerReference : product.additional_producer;
            // These additional codes follow the same rule as ManufacturerReference above: a null
            // source value keeps the product's current value.
            product.additional_bloz12 = linkTw.BLOZ12 != null ? linkTw.BLOZ12 : product.additional_bloz12;
            product.additional_bloz7 = linkTw.BLOZ7 != null ? linkTw.BLOZ7 : product.additional_bloz7;
            product.additional_isbn = linkTw.ISBN != null ? linkTw.ISBN : product.additional_isbn;

            product.additional_kgo = linkTw.KGOPrice != null ? linkTw.KGOPrice : product.additional_kgo;
            product.additional_code39 = linkTw.Code39 != null ? linkTw.Code39 : product.additional_code39;


            #region Cena promocyjna

            // ShopProductOfDay is applied only when given.
            if (linkTw.ShopProductOfDay != null)
            {
                product.is_product_of_day = (bool)linkTw.ShopProductOfDay;
            }

            #endregion

            #region GTU
            // A blank GTU keeps the current value.
            if (!string.IsNullOrWhiteSpace(linkTw.GTU))
            {
                product.additional_gtu = linkTw.GTU;
            }
            #endregion

            #region Ustawianie Stanu
                // Stock is cast to int when given.
                if (linkTw.Stock != null)
                {
                    product.stock.stock = (int)linkTw.Stock;
                }

            #endregion

            #region Produkty Powiązane
            // Each related code is looked up in the shop by product code, one request per code.
            // CzyIstnieje throws when the code matches more than one product. Missing or ambiguous
            // codes are logged and skipped, and ids already in related are not added twice.
            for (int i = 0; i < linkTw.ShopRelatedProductsCodes.Count; i++)
            {
                string prodCode = linkTw.ShopRelatedProductsCodes[i];

                try
                {
                    products relProduct = CzyIstnieje(prodCode, EFindBy.KodProduktu);

                    if (relProduct == null) throw new Exception("Nie znaleziono w sklepie produktu o kodzie \"" + prodCode + "\".");
                    else if (!product.related.Any(x => x == relProduct.product_id))
                    {
                        product.related.Add(relProduct.product_id);
                    }
                }
                catch (Exception exRel)
                {
                    if (Worker != null && Worker.IsBusy)
                    {
                        Worker.ReportProgress(-1, new WiadomoscLoga("Błąd podczas dodawania produktu powiązanego [" + prodCode + "]: " + exRel.Message, ERodzajInfo.Blad));
                    }

                    continue;
                }
            }

            #endregion

            #region Ustawianie Waluty
            try
            {

                // SlownikWalut is not loaded here. A currency name that is not in the cache is
                // logged as an error, and currency_id stays unchanged.
                if (!string.IsNullOrWhiteSpace(linkTw.PriceCurrency))
                {
                    var walutaMatch = SlownikWalut
                                .Where(x => x.name.ToLower().Trim() == linkTw.PriceCurrency.ToLower().Trim()).FirstOrDefault();

                    if (walutaMatch == null) throw new Exception("Waluta o symbolu \"" + linkTw.PriceCurrency + "\" nie istnieje w bazie sklepu");

                    product.currency_id = walutaMatch.currency_id;
                }
            }
            catch (Exception exSetWal)
            {
                if (Worker != null && Worker.IsBusy)
                {
                    Worker.ReportProgress(-1, new WiadomoscLoga("Błąd podczas ustawiania waluty produktu [" + linkTw.Reference + "]: " + exSetWal.Message, ERodzajInfo.Blad));
                }
            }
            #endregion

        }
        /// <summary>
        /// Wczytuje informacje o producencie danego produktu
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        public void WczytajProducenta(products product, LinkerProductBase linkTw)
        {
            // Producers are loaded when the cache is null or empty.
            if (Producenci == null || (Producenci != null && Producenci.Count == 0))
            {
                PobierzProducentow();
            }

            if (!string.IsNullOrWhiteSpace(linkTw.ManufacturerName))
            {
                // The name is compared case-insensitively and without trimming. No match leaves
                // producer_id unchanged, and no producer is created.
                var producer = Producenci.Where(m => m.name.ToLower() == linkTw.ManufacturerName.ToLower()).FirstOrDefault();

                if (producer != null) product.producer_id = producer.producer_id;
            }
        }
        /// <summary>
        /// Wczytuje informacje o czasie dostawy
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        public void WczytajCzasDostawy(products product, LinkerProductBase linkTw)
        {
            // A blank name leaves the delivery time unchanged. The words "null", "0", "brak" and
            // "brak informacji", trimmed and in any case, clear delivery_id instead.
            if (!string.IsNullOrWhiteSpace(linkTw.DeliveryTimeName))
            {
                if (linkTw.DeliveryTimeName.ToLower().Trim() == "null" || linkTw.DeliveryTimeName.ToLower().Trim() == "0" || linkTw.DeliveryTimeName.ToLower().Trim() == "brak" || linkTw.DeliveryTimeName.ToLower().Trim() == "brak informacji")
                {
                    product.stock.delivery_id = null;
                    return;
                }

                deliveries czasMatch = null;

                // SlownikCzasowDostawy is searched as it stands. The first search is by
                // translation name, trimmed and case-insensitive, and errors in this search are
                // ignored.
                try { czasMatch = SlownikCzasowDostawy.Where(x => x.translations.Any(t => t.Value.name.ToLower().Trim() == linkTw.DeliveryTimeName.ToLower().Trim())).FirstOrDefault(); }
                catch (Exception) { }

                // Next the hours or days value written as text is tried. For example, "3" matches
                // an entry whose days value is 3.
                if (czasMatch == null)
                    czasMatch = SlownikCzasowDostawy.Where(x => (x.hours.ToString() == linkTw.DeliveryTimeName.Trim()) || (x.days.ToString() == linkTw.DeliveryTimeName.Trim())).FirstOrDefault();
                

                // The last attempt strips hour suffixes and matches the remaining number against
                // hours only.
                if(czasMatch == null)
                {
                    // The longest suffixes are stripped first, so "24h" becomes "24" and "48 godz."
                    // becomes "48".
                    var formated = linkTw.DeliveryTimeName.Trim().Replace("godz.", "").Replace("godz", "").Replace("g.", "").Replace("g", "").Replace("h", "").Trim();

                    czasMatch = SlownikCzasowDostawy.Where(x => x.hours.ToString() == formated).FirstOrDefault();
                }

                // No match throws, and Dodaj or Aktualizuj log it as a warning.
                if (czasMatch == null) throw new Exception("Nie znaleziono czasu dostawy o nazwie \"" + linkTw.DeliveryTimeName + "\". Należy dodać ją do sklepu.");
                else product.stock.delivery_id = czasMatch.delivery_id;
            }
        }
        /// <summary>
        /// Wczytuje informacje o stanie dostępności danego produktu
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        public void WczytajStanDostepnosci(products product, LinkerProductBase linkTw)
        {
            // "automatyczne", "automatycznie", "automatyczna", "null" and "0", in any case, clear
            // availability_id. These are compared without trimming, unlike the lookup below.
            if (!string.IsNullOrWhiteSpace(linkTw.AvailabityName))
            {
                if(linkTw.AvailabityName.ToLower() == "automatyczne" || linkTw.AvailabityName.ToLower() == "automatycznie" || linkTw.AvailabityName.ToLower() == "automatyczna" || linkTw.AvailabityName.ToLower() == "null" || linkTw.AvailabityName.ToLower() == "0")
                {
                    product.stock.availability_id = null;
                    return;
                }

                // Availabilities are matched by trimmed, case-insensitive translation name in
                // SlownikDostepnosci, which is not loaded here. No match throws.
                availabilities stanDostMatch = SlownikDostepnosci.Where(x => x.translations.Any(t => t.Value.name.ToLower().Trim() == linkTw.AvailabityName.ToLower().Trim())).FirstOrDefault();

                if (stanDostMatch == null) throw new Exception("Nie znaleziono stanu dostępności o nazwie \"" + linkTw.AvailabityName + "\". Należy dodać go do sklepu.");
                else product.stock.availability_id = stanDostMatch.availability_id;
            }

        }
        /// <summary>
        /// Wczytuje informacje o cenie
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        public void WczytajCeny(products product, LinkerProductBase linkTw)
        {
            // With PricesNetto the three sale prices are turned into gross prices before storing.
            // Otherwise they are stored as given, rounded to 2 places.
            const int domyslnaStawkaVAT = 23;

            if (linkTw.PricesNetto)
            {            
                if (linkTw.PriceSell != null || linkTw.PriceSell2 != null || linkTw.PriceSell3 != null)
                {

                    #region Ustalenie Stawki VAT
                    // A missing rate is taken from the existing product's tax_id, or set to 23 for
                    // a product without an id or tax. The rate is written back into
                    // linkTw.TaxRate. If the product's tax_id is not in StawkiVat, TaxRate stays
                    // null, the .Value below throws, and the callers log that as a price warning.
                    if (linkTw.TaxRate == null)
                    {
                        if (product.product_id > 0 && product.tax_id > 0)
                        {
                            if (StawkiVat == null || (StawkiVat != null && StawkiVat.Count == 0)) PobierzStawkiVAT();

                            var stawka = StawkiVat.Where(x => x.tax_id == product.tax_id).FirstOrDefault();
                            if (stawka != null)
                            {
                                linkTw.TaxRate = stawka.value;
                            }

                        }
                        else linkTw.TaxRate = domyslnaStawkaVAT;

                    }
                    #endregion

                    #region Ustawianie Cen
                    // Gross equals net × (rate / 100 + 1), rounded to 2 places. Net 100.00 at rate
                    // 23 gives 123.00. Math.Round's default rule rounds a midpoint to even, so
                    // 10.125 becomes 10.12.
                    if (linkTw.PriceSell != null) product.stock.price = Math.Round(linkTw.PriceSell.Value * ((linkTw.TaxRate.Value / 100) + 1), 2);
                    if (linkTw.PriceSell2 != null) product.stock.price_wholesale = Math.Round((decimal)(linkTw.PriceSell2 * ((linkTw.TaxRate / 100) + 1)), 2);
                    if (linkTw.PriceSell3 != null) product.stock.price_special = Math.Round((decimal)(linkTw.PriceSell3 * ((linkTw.TaxRate / 100) + 1)), 2);
                    #endregion
                }
            }
            else
            {             

                #region Ustawianie Cen
                // Gross input is stored as given, only rounded.
                if (linkTw.PriceSell != null) product.stock.price = Math.Round((decimal)(linkTw.PriceSell), 2);
                if (linkTw.PriceSell2 != null) product.stock.price_wholesale = Math.Round((decimal)(linkTw.PriceSell2), 2);
                if (linkTw.PriceSell3 != null) product.stock.price_special = Math.Round((decimal)(linkTw.PriceSell3), 2);

                #endregion
            }
            // The price in other shops and the buying price are stored as given, rounded to 2
            // places, with no VAT conversion.
            if (linkTw.PriceInAnotherShops != null)
            {
                product.other_price = Math.Round(linkTw.PriceInAnotherShops.Value, 2);
            }

            if (linkTw.PriceBuy != null)
            {
                product.stock.price_buying = Math.Round((decimal)(linkTw.PriceBuy), 2);
            }

            #region Cena Promocyjna
            // Only the first specific price is used, and its dates are written as yyyy.MM.dd.
            if (linkTw.SpecificPrices?.Count > 0)
            {
                if (product.special_offer == null) product.special_offer = new products_special_offer();

                product.special_offer.date_from = linkTw.SpecificPrices[0].DateFrom.ToString("yyyy.MM.dd");
                product.special_offer.date_to = linkTw.SpecificPrices[0].DateTo.ToString("yyyy.MM.dd");

                if (linkTw.SpecificPrices[0].PriceSell != null)
                {
                    // The discount is the price set above minus the promo price. A price of 100.00
                    // with a promo of 80.00 gives discount 20.00 and promo_price 80.00. Without a
                    // promo price the discount is 0 and promo_price equals the price.
                    product.special_offer.discount = product.stock.price - linkTw.SpecificPrices[0].PriceSell.Value;
                    product.promo_price = linkTw.SpecificPrices[0].PriceSell.Value;
                }
                else
                {
                    product.special_offer.discount = 0;
                    product.promo_price = product.stock.price;
                }
            }
            #endregion

            // ShopOnSale set to false removes the promotion. An existing promo_id is deleted
            // through SpecialOffersManager, and a failed delete is only logged. This runs after
            // the block above, so false overrides SpecificPrices.
            if (linkTw.ShopOnSale != null && linkTw.ShopOnSale == false)
            {
                if (product.special_offer != null && product.special_offer.promo_id > 0)
                {
                    try
                    {
                        if (!SpecialOffersManager.Delete(product.special_offer.promo_id.Value))
                        {
                            throw new Exception("Shoper nie mógł usunąć tej promocji");
                        }
                    }
                    catch (Exception exRem)
                    {
                        if (Worker != null && Worker.IsBusy)
                        {
                            Worker.ReportProgress(1, new WiadomoscLoga("Nie udało się usunąć promocji produktu [" + product.code + "]: " + exRem.Message, ERodzajInfo.Blad));
                        }
                    }
                }

                // The offer and the promo price are cleared whether or not the delete succeeded.
                product.special_offer = null;
                product.promo_price = null;
            }
        }
        /// <summary>
        /// Dodaje produkt do odpowiednich kategorii
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkTw"></param>
        public void WczytajKategorie(products product, LinkerProductBase linkTw)
        {

            // When the source lists extra categories, every current category is removed first, one
            // at a time. A cancellation can leave the list partly cleared. With no extra
            // categories the current list is kept.
            if (linkTw.ShopCategoriesID.Count > 0)
            {
                int c = 0;
                while (product.categories.Count > 0)
                {
                    if (Worker != null && Worker.CancellationPending)
                        break;
                    product.categories.RemoveAt(0);
                    OnPostepPrac(c + 1, product.categories.Count, "Czyszczenie starych kategorii");
                    c++;
                }
            }

            try
            {                
                // Kategorie is loaded when it is null or empty.
                if (Kategorie == null || (Kategorie != null && Kategorie.Count == 0)) PobierzKategorie();

                // A default of -1 or below keeps the main category. When the default changes, the
                // old main id is removed from categories, but the new main id is not added to that
                // list here.
                if (linkTw.ShopCategoryDefaultID > -1)
                {
                    if (product.category_id != linkTw.ShopCategoryDefaultID)
                    {
                        var lastMainCategory = product.category_id;
                        product.category_id = linkTw.ShopCategoryDefaultID;

                        if (lastMainCategory != null && lastMainCategory > 0)
                        {

                            // FindIndex removes only the first occurrence of the old main id.
                            var indeksStarejGlownej = product.categories.FindIndex(x => x == lastMainCategory.Value);

                            if (indeksStarejGlownej > -1)
                                product.categories.RemoveAt(indeksStarejGlownej);
                        }

                    }
                }

                #region Dodatkowe kategorie w ramach Linkera

                // Each id above -1 must exist in Kategorie, or an exception names it. Ids are
                // appended without a duplicate check. Example: main 5, categories [5, 7], default
                // 9 and extras [7, 11] end with main 9 and categories [7, 11].
                for (int i = 0; i < linkTw.ShopCategoriesID.Count; i++)
                {
                    if (Worker != null && Worker.CancellationPending)
                        break;
                    OnPostepPrac(i + 1, linkTw.ShopCategoriesID.Count, "Ustawianie kategorii");

                    if (linkTw.ShopCategoriesID[i] > -1)
                    {
                        category ct = null;
                        try
                        {
                            // First throws when the id is not cached. Because ct is still null
                            // then, the catch reports the missing id.
                            ct = Kategorie.Where(k => k.category_id == linkTw.ShopCategoriesID[i]).First();
                            product.categories.Add(ct.category_id.Value);
                        }
                        catch (Exception exCat)
                        {
                            if(ct == null)
                            {
                                throw new Exception("Nie znaleziono w sklepie kategorii o ID=" + linkTw.ShopCategoriesID[i]);
                            }
                            throw exCat;
                        }

                        
                    }
                }
                #endregion
            }
            catch (Exception exCO)
            {
                // Every error is rethrown with the product name, so the callers log one message
                // for the whole category step.
                throw new Exception("Błąd przy ustawianiu kategorii dla " + linkTw.Name + ": " + exCO.Message);
            }
        }
        /// <summary>
        /// Wczytuje cechy do produktu
        /// </summary> 
        /// <param name="product"></param>
        /// <param name="cechy"></param>
        public void WczytajCechy(products product, List<ProductFeatureForDescription> cechy)
        {
            // Attributes are rebuilt from scratch. The product's attributes are cleared, and only
            // features found by name in AtrybutyProduktow are set again, keyed by attribute id as
            // text. An empty feature list therefore leaves attributes null.
            product.attributes = null;

            for (int i = 0; i < cechy.Count; i++)
            {
                // OnPostepPrac is called here without a guard.
                OnPostepPrac(i + 1, cechy.Count, "Ustawianie atrybutów");

                if (Worker != null && Worker.CancellationPending)
                    break;
                if (cechy[i].Feature != "" && cechy[i].Value != "")
                {
                    try
                    {
                        // Names are matched case-insensitively against the group last loaded into
                        // the cache. Features that are not found are dropped without a message.
                        attributes attr = AtrybutyProduktow
                            .Where(x => x.name.ToLower() == cechy[i].Feature.ToLower())
                            .FirstOrDefault();

                        if (attr != null)
                        {
                            if (product.attributes == null)
                            {
                                Dictionary<string, string> atrybuty = new Dictionary<string, string>();

                                atrybuty.Add(attr.attribute_id.ToString(), cechy[i].Value);
                                product.attributes = atrybuty;
                            }
                            else
                            {
                                Dictionary<string, string> atrybuty = product.attributes as Dictionary<string, string>;
                                if (atrybuty != null)
                                {
                                    // A repeated feature name overwrites the earlier value, so the
                                    // last value wins.
                                    if (atrybuty.Keys.Where(x => x == attr.attribute_id.ToString()).FirstOrDefault() == null)
                                        atrybuty.Add(attr.attribute_id.ToString(), cechy[i].Value);
                                    else atrybuty[attr.attribute_id.ToString()] = cechy[i].Value;
                                }
                            }
                        }
                    }
                    catch (Exception exAddAtr)
                    {
                        Worker?.ReportProgress(-1, new WiadomoscLoga("Błąd dodawania cechy: \"" + cechy[i].Feature + "\" i wartości: \"" + cechy[i].Value + "\" - " + exAddAtr.Message, ERodzajInfo.Blad));
                    }
                }
            }
        }
        /// <summary>
        /// Dodaje zdjęcia produktu z valdeVexa do sklepu
        /// </summary>
        /// <param name="product">Produkt w sklepie</param>
        /// <param name="linkTw">Produkt w valdeVex</param>
        public void DodajZdjecia(products product, LinkerProduct linkTw)
        {

            // Images can be attached only to a saved product. If images are given and product_id
            // is 0, the method throws; Dodaj avoids this by calling it after ProductsManager.Add.
            if ((linkTw.ProductData.DefaultImage != null || linkTw.ProductData.Images.Count > 0) && product.product_id == 0) throw new Exception("Metoda może być używana tylko podczas aktualizacji produktu");

            if (linkTw.ProductData.DefaultImage != null || linkTw.ProductData.Images?.Count > 0)
            {
                OnPostepPrac(0, 0, "Pobieranie zdjęć wskazanych w pliku");
                // All current shop images are downloaded, so new images can be compared byte by
                // byte and only missing ones uploaded.
                List<LinkerImage> zdjeciaSklepu = PobierzZdjeciaProduktu(product);

                bool imageContains = false;
                int licznikZdjecia = 1;
                // ilezrobic is only the progress total: the smaller of the image count and
                // MaxPhotos.
                int ilezrobic = linkTw.ProductData.Images.Count < GlobalSettings.MaxPhotos ? linkTw.ProductData.Images.Count : GlobalSettings.MaxPhotos;

                // The default image is uploaded with order 1, unless the shop already holds an
                // image with the same bytes.
                if (linkTw.ProductData.DefaultImage != null && !zdjeciaSklepu.Any(img => LinkFunctions.UnsafeCompare(img.Image, linkTw.ProductData.DefaultImage)))
                {
                    // Order numbers start at 1 on each call, whatever images the shop already has.
                    // The default image takes order 1 when it is uploaded.
                    OnPostepPrac(1, ilezrobic, "[" + product.code + "] " + linkTw.ProductData.Name + " - Dodawanie zdjęcia głównego");

                    product_images zdjecie = new product_images();
                    zdjecie.content = Convert.ToBase64String(linkTw.ProductData.DefaultImage);
                    zdjecie.product_id = product.product_id;

                    zdjecie.order = licznikZdjecia++;
                    zdjecie.translations.Add(GlobalSettings.LangCode, new product_image_translation() { name = linkTw.ProductData.Reference + " " + linkTw.ProductData.Name });
                    int idres = ImageManager.Add(zdjecie);
                    if (idres > 0)
                    {
                        zdjeciaSklepu.Add(new LinkerImage(product.product_id, idres, linkTw.ProductData.DefaultImage));
                    }

                }

                // Up to MaxPhotos extra images are checked in order.
                for (int j = 0; j < linkTw.ProductData.Images.Count && j < GlobalSettings.MaxPhotos; j++)
                {
                    if (Worker != null && Worker.CancellationPending)
                        break;
                    imageContains = false;

                    OnPostepPrac(j + 1, ilezrobic, "[" + product.code + "] " + linkTw.ProductData.Name + " - " + "Dodawanie zdjęć (" + (j + 1).ToString() + "/" + linkTw.ProductData.Images.Count.ToString() + ")");
                    #region Sprawdzenie czy zdjęcie istnieje u klienta, żeby je dodać tylko, gdy go nie ma
                    // A match against any shop image or any image uploaded earlier in this call
                    // skips the upload. An image repeated in the source list is therefore uploaded
                    // once, provided the first upload succeeded.
                    foreach (LinkerImage img in zdjeciaSklepu)
                    {
                        if (Worker != null && Worker.CancellationPending)
                            break;


                        if (LinkFunctions.UnsafeCompare(img.Image, linkTw.ProductData.Images[j]))
                        {
                            imageContains = true;
                            break;
                        }
                    }
                    #endregion


                    if (!imageContains)
                    {
                        product_images zdjecie = new product_images();
                        zdjecie.content = Convert.ToBase64String(linkTw.ProductData.Images[j]);
                        zdjecie.product_id = product.product_id;

                        // The counter follows the default image, so extra images come after it.
                        zdjecie.order = licznikZdjecia++;
                        zdjecie.translations.Add(GlobalSettings.LangCode, new product_image_translation() { name = linkTw.ProductData.Reference + " " + linkTw.ProductData.Name });
                        int idres = ImageManager.Add(zdjecie);
                        if (idres > 0)
                        {
                            zdjeciaSklepu.Add(new LinkerImage(product.product_id, idres, linkTw.ProductData.Images[j]));
                        }
                    }


                }
                // ExistingImages is updated only when a Worker is set and not cancelled. Without a
                // Worker the uploaded list is not kept.
                if (Worker != null)
                {
                    if (Worker?.CancellationPending != true)
                    {
                        linkTw.ExistingImages = zdjeciaSklepu;
                    }
                }

            }
        }
        /// <summary>
        /// Czyszczenie aktualnych zdjęć produktu
        /// </summary>
        /// <param name="product"></param>
        public void WyczyscZdjecia(products product)
        {
            // Requires a saved product.
            if (product.product_id < 1) throw new Exception("Metoda może być używana tylko podczas aktualizacji produktu");

            List<product_images> zdjeciaProduktu = ImageManager.GetFrom(product.product_id);

            // Every image the shop lists for the product is deleted by gfx_id. A null list deletes
            // nothing, because the loop compares i with a null count, which is false.
            for (int i = 0; i < zdjeciaProduktu?.Count; i++)
            {
                try
                {

                    if (Worker != null && Worker.CancellationPending)
                        break;
                    OnPostepPrac(i + 1, zdjeciaProduktu.Count, "Czyszczenie zdjęć");
                    ImageManager.Delete(zdjeciaProduktu[i].gfx_id);
                }
                catch (Exception exRem)
                {
                    // A failed delete is logged with a progress value from ObliczProcent, and the
                    // next image is tried.
                    Worker?.ReportProgress(Lib.Functions.ObliczProcent(i, zdjeciaProduktu.Count), new WiadomoscLoga("Błąd podczas usuwania zdjęcia: " + exRem.Message, ERodzajInfo.Ostrzezenie));
                }

            }

        }
        /// <summary>
        /// Czyszczenie aktualnych dodatkowych kategorii
        /// </summary>
        /// <param name="product"></param>
        public void WyczyscKategorieDodatkowe(products product)
        {
            // Keeps only the main category in the list, and only for a saved product. The product
            // object is changed only locally.
            if (product.product_id > 0)
            {
                var glowna = product.category_id;

                product.categories.Clear();

                if (glowna != null && glowna > 0)
                {
                    product.categories.Add(glowna.Value);
                }
            }
        }
        /// <summary>
        /// Pobiera informacje o zdjęciach produktu ze sklepu
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private List<LinkerImage> PobierzZdjeciaProduktu(products p)
        {

            List<LinkerImage> result = new List<LinkerImage>();

            List<product_images> prodImages = new List<product_images>();

            // With MaxPhotos at 0 or below an empty list is returned, so DodajZdjecia treats the
            // gallery as empty. A failed image list is ignored the same way.
            if (GlobalSettings.MaxPhotos > 0)
            {

                try
                {
                    prodImages = ImageManager.GetFrom(p.product_id);
                }
                catch (Exception) { }

                // The loop stops on cancellation and returns the images read so far, so a
                // cancelled comparison may miss images that exist in the shop.
                for (int j = 0; j < prodImages.Count; j++)
                {
                    if (Worker != null && Worker.CancellationPending)
                        break;
                    OnPostepPrac(j + 1, prodImages.Count, "Analiza zdjęć");
                    LinkerImage zdj = new LinkerImage();
                    zdj.ProductId = p.product_id;
                    zdj.ImageId = prodImages[j].gfx_id;
                    // The full image bytes are kept for the byte comparison in DodajZdjecia.
                    zdj.Image = prodImages[j].DownloadPhoto(executor.UrlShop);
                    result.Add(zdj);
                }
            }

            return result;
        }
        /// <summary>
        /// Metoda do wczytywanie grupy wariantów w sklepie na podstawie jej nazwy
        /// </summary>
        /// <param name="nazwaGrupyWariantow">Nazwa grupy wariantu</param>
        public int WczytajGrupeWariantow(string nazwaGrupyWariantow)
        {
            // The group cache is not loaded here. It is searched for a translation named "el_"
            // plus the name, ignoring case, and a missing group throws.
            option_groups grupaAtr = GrupyWariantowProduktow.Where(g => g.translations.Any(t => t.Value.name.ToLower() == ("el_" + nazwaGrupyWariantow.ToLower()))).FirstOrDefault();

            if (grupaAtr == null)
            {
                throw new Exception("Nie znaleziono grupy wariantów o nazwie el_" + nazwaGrupyWariantow + " w Shoperze.");
            }
            else
            {
                try
                {
                    // The group's options and every option value are then loaded into the caches.
                    // Any load error is ignored, so the returned id can come with caches left as
                    // they were.
                    PobierzOpcjeWariantowProduktow(grupaAtr.group_id);
                    PobierzWartosciOpcjiWariantowProduktow();
                }
                catch (Exception)
                {
                }

                return grupaAtr.group_id;
            }
        }
        /// <summary>
        /// Sprawdza czy kombinacja właściwa istnieje w sklepie, zwraca ją jeśli tak
        /// </summary>
        /// <param name="linkComb"></param>
        public product_stocks Kombinacja_Istnieje(LinkerProductBase linkComb)
        {
            // The first search is by stock code.
            List<product_stocks> comb = ProductStocksManager.GetByCode(linkComb.Reference);

            if (comb == null || (comb != null && (comb.Count > 1 || comb.Count == 0)))
            {
                // When the first search finds none or several and the reference contains "_",
                // Lib.Functions.Pobierz_IdProduktu and Pobierz_IdKombinacji are applied to the
                // reference. The product is then found by code, and its stock with that id is
                // taken. References built by PobierzKombinacje from a code and a stock id contain
                // "_".
                if (linkComb.Reference.Contains("_"))
                {
                    var productId = Lib.Functions.Pobierz_IdProduktu(linkComb.Reference);
                    var prod = CzyIstnieje(productId, EFindBy.KodProduktu);

                    if (prod != null)
                    {

                        int idPrestaProduct = prod.product_id;
                        string idComb = Lib.Functions.Pobierz_IdKombinacji(linkComb.Reference);
                        int idCombination = -1;
                        int.TryParse(idComb, out idCombination);

                        if (idPrestaProduct > 0)
                        {
                            if (idCombination > 0)
                            {
                                comb = ProductStocksManager.GetFrom(idPrestaProduct).Where(x => x.stock_id == idCombination).ToList();
                            }
                        }
                    }

                }
            }

            // Several matches after both searches throw, one match is returned, and none gives
            // null.
            if (comb != null && comb.Count > 0)
            {
                if (comb.Count > 1) throw new Exception("Istnieje " + comb.Count + " kombinacji o takim indeksie (" + linkComb.Reference + ")");
                else return comb.First();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Metoda aktualizuje POJEDYNCZĄ kombinacje
        /// </summary>
        /// <param name="combination"></param>
        /// <param name="linkComb"></param>
        /// <param name="product"></param>
        public bool Kombinacja_Aktualizuj(product_stocks combination, LinkerProductBase linkComb, products product)
        {
            // Both inputs must be non-null.
            if (combination == null) throw new Exception("Dane aktualizowanego wariantu były puste");

            if (linkComb == null) throw new Exception("Dane do aktualizacji wariantu były puste");
            if (!GlobalSettings.OnlyPricesUpdate)
            {
                // product.group_id is cast to int, which throws when the product has no group.
                // Options and codes are skipped with OnlyPricesUpdate, while prices are recomputed
                // in either case.
                Kombinacja_WczytajDane(combination, linkComb, (int)product.group_id);
            }
            Kombinacja_WczytajCenyPodstawowe(combination, linkComb, product);

            OnPostepPrac(0, 0, "Wysyłanie danych do sklepu...");
            // The stock is sent with Update, and Update's result is returned.
            return ProductStocksManager.Update(combination);
        }
        /// <summary>
        /// Metoda dodaje POJEDYNCZĄ kombinację do sklepu
        /// </summary>
        /// <param name="product"></param>
        /// <param name="linkComb"></param>
        public int Kombinacje_Dodaj(products product, LinkerProductBase linkComb, List<LinkerImage> addedImages, bool isDefalut = false)
        {
            // A combination needs a product and at least one feature for order.
            if (product == null) throw new Exception("Błąd przy dodawaniu wariantu produktu w Shoperze - nie podano produktu.");

            if (linkComb.FeaturesForOrder.Count == 0) throw new Exception("Błąd przy dodawaniu kombinacji produktu w Shoperze - towar z ERP nie posiada atrybutów kombinacji.");

            product_stocks kombinacja = new product_stocks();
            kombinacja.product_id = product.product_id;
            // The new stock gets the product id and the default flag as 1 or 0. Its options and
            // prices are set before Add.
            kombinacja.@default = isDefalut ? 1 : 0;

            OnPostepPrac(0, 0, "Przypisywanie danych kombinacji");
            Kombinacja_WczytajDane(kombinacja, linkComb, (int)product.group_id);
            Kombinacja_WczytajCenyPodstawowe(kombinacja, linkComb, product);

            OnPostepPrac(0, 0, "Wysyłanie danych do sklepu...");
            // The id returned by Add is passed back unchecked, so the caller has to test for a
            // positive value.
            kombinacja.stock_id = ProductStocksManager.Add(kombinacja);

            return kombinacja.stock_id;
        }
        /// <summary>
        /// Czyszczenie aktualnych kombinacji
        /// </summary>
        /// <param name="product"></param>
        public void Kombinacje_Wyczysc(products product)
        {
            // Deletes every stock of the product except the product's own stock, matched by
            // stock_id.
            List<product_stocks> combinations = ProductStocksManager.GetFrom(product.product_id);

            for (int i = 0; i < combinations.Count; i++)
            {
                if (Worker != null && Worker.CancellationPending)
                    break;
                // Progress is reported only for stocks that are deleted.
                if (combinations[i].stock_id != product.stock.stock_id)
                {
                    OnPostepPrac(i + 1, combinations.Count, "[" + product.code + "] - Czyszczenie wariantów");
                    ProductStocksManager.Delete(combinations[i].stock_id);
                }
            }
        }
        /// <summary>
        /// Wczytuje hurtowo informacje daneo kombinacji
        /// </summary>
        /// <param name="combination"></param>
        /// <param name="linkComb"></param>
        private void Kombinacja_WczytajDane(product_stocks combination, LinkerProductBase linkComb, int group_id)
        {
            #region Wczytanie cech
            // With OnlyPricesUpdate nothing here changes.
            if (!GlobalSettings.OnlyPricesUpdate)
            {
                // The first barcode, or an empty string, becomes the EAN, and the reference
                // becomes the code. Minimal quantity and stock are copied only when given.
                combination.ean = linkComb.BarCodes.Count > 0 ? linkComb.BarCodes[0] : "";
                combination.code = linkComb.Reference;

                if (linkComb.MinimalQuantity != null) combination.warn_level = linkComb.MinimalQuantity;
                if (linkComb.Stock != null) combination.stock = (int)linkComb.Stock;

                // Options are loaded when the cache holds none of this group, so a cache loaded for
                // another group is replaced.
                if (OpcjeWariantowProduktow == null || !OpcjeWariantowProduktow.Any(a => a.group_id == group_id)) PobierzOpcjeWariantowProduktow(group_id);

                for (int i = 0; i < linkComb.FeaturesForOrder.Count; i++)
                {
                    if (Worker != null && Worker.CancellationPending)
                        break;

                    try
                    {
                        OnPostepPrac(i + 1, linkComb.FeaturesForOrder.Count, "Dodawanie opcji wariantu");
                    }
                    catch { }

                    try
                    {
                        // Each feature must match an option of the group by name, ignoring case. A
                        // missing option or value throws inside the loop and is logged, so that
                        // feature is left out while the others are still set.
                        options wariant = OpcjeWariantowProduktow
                            .Where(a => a.group_id == group_id)
                             .Where(a => a.translations
                                .Any(t => t.Value.name.ToLower() == linkComb.FeaturesForOrder[i].Feature.ToLower()))
                            .FirstOrDefault();

                        if (wariant == null) throw new Exception("Nie znaleziono opcji: " + linkComb.FeaturesForOrder[i].Feature + ", w grupie wariantu o id:" + group_id);
                        else
                        {
                            // The values cache is reloaded for this option before the search.
                            PobierzWartosciOpcjiWariantowProduktow(wariant.option_id);
                            option_values wariant_value = WartosciOpcjiWariantowProduktow
                                .Where(w => w.option_id == wariant.option_id)
                                               .Where(w => w.translations.Values
                                                       .Any(t => t.value.ToLower() == linkComb.FeaturesForOrder[i].Value.ToLower()))
                                                       .FirstOrDefault();

                            if (wariant_value == null) throw new Exception("Nie znaleziono wartości: " + linkComb.FeaturesForOrder[i].Value + ", dla opcji: " + linkComb.FeaturesForOrder[i].Feature + ", w grupie wariantu o id:" + group_id);
                            else
                            {
                                List<product_stocks_options> presKombinacjaOpcje = new List<product_stocks_options>();

                                // The stock's existing options are kept. The list comes from
                                // options when it already holds a List<product_stocks_options>,
                                // and otherwise from GetOptions.
                                if (combination.options == null)
                                {
                                    presKombinacjaOpcje = combination.GetOptions();
                                }
                                else
                                {
                                    presKombinacjaOpcje = combination.options as List<product_stocks_options>;

                                    if (presKombinacjaOpcje == null)
                                    {
                                        presKombinacjaOpcje = combination.GetOptions();
                                    }
                                }

                                // A value already present by value_id is not added twice.
                                if (!presKombinacjaOpcje.Any(x => x.value_id == wariant_value.ovalue_id))
                                {

                                    product_stocks_options nowaWartoscKombinacji = new product_stocks_options();

                                    nowaWartoscKombinacji.option_id = wariant.option_id;
                                    nowaWartoscKombinacji.value_id = wariant_value.ovalue_id;
                                    presKombinacjaOpcje.Add(nowaWartoscKombinacji);
                                    combination.options = presKombinacjaOpcje;
                                }
                            }
                        }
                    }
                    catch (Exception exAtt)
                    {
                        if (Worker != null)
                            Worker.ReportProgress(-1, new WiadomoscLoga("Błąd dodawania opcji wariantu: " + linkComb.FeaturesForOrder[i].Feature + " wartości: " + linkComb.FeaturesForOrder[i].Value + " - " + exAtt.Message, ERodzajInfo.Blad));
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Wczytuje ceny produktów
        /// </summary>
        /// <param name="combination"></param>
        /// <param name="linkComb"></param>
        private void Kombinacja_WczytajCenyPodstawowe(product_stocks combination, LinkerProductBase linkComb, products product)
        {
            // Combination prices are stored relative to the product's stock prices where the two
            // differ.
            const int domyslnaStawkaVAT = 23;
            const int roznicaWyjatkowa = -1;

            #region Ustawienie Ceny

            // The buying price is copied as given.
            if (linkComb.PriceBuy != null)
                combination.price_buying = linkComb.PriceBuy;

            #region Ustalenie Stawki VAT
            // The rate is resolved as in WczytajCeny, and only when a sale price is given. It is
            // written back to linkComb.TaxRate.
            if (linkComb.PriceSell != null || linkComb.PriceSell2 != null || linkComb.PriceSell3 != null)
            {
                if (linkComb.TaxRate == null)
                {
                    if (product.product_id > 0 && product.tax_id > 0)
                    {
                        if (StawkiVat == null || (StawkiVat != null && StawkiVat.Count == 0)) PobierzStawkiVAT();

                        var stawka = StawkiVat.Where(x => x.tax_id == product.tax_id).FirstOrDefault();
                        if (stawka != null)
                        {
                            linkComb.TaxRate = stawka.value;
                        }

                    }
                    else linkComb.TaxRate = domyslnaStawkaVAT;

                }
            }
            #endregion

            #region Ustawianie cen wariantów
            decimal? roznica = 0;
            decimal? roznica2 = 0;
            decimal? roznica3 = 0;

            // roznica is the product's gross price minus the combination's gross price, rounded to
            // 2 places. Zero or null gives Nadpisz with the full price. A positive difference
            // gives Pomniejsz with it, and a negative one gives Powieksz with its absolute value
            // through the -1 factor.
            if (linkComb.PriceSell != null)
            {
                roznica = 0;
                if (linkComb.PricesNetto)
                {
                    roznica = product.stock?.price - linkComb.PriceSell * (1 + (linkComb.TaxRate.Value / 100));
                    if (roznica != null)
                        roznica = Math.Round((decimal)roznica, 2);

                    combination.price_type = (int)EtypCenyKomb.Nadpisz;
                    // Example: base 100.00 and a net price of 90.00 at 23% give 110.70 and a
                    // difference of -10.70, so Powieksz 10.70. PobierzKombinacje reverses this as
                    // 100.00 + 10.70 = 110.70. The full price stored with Nadpisz is not rounded
                    // here.
                    combination.price = linkComb.PriceSell.Value * (1 + (linkComb.TaxRate.Value / 100));

                    if ((roznica != null) && (roznica != 0))
                    {
                        if (roznica > 0)
                        {
                            combination.price_type = (int)EtypCenyKomb.Pomniejsz;
                        }
                        else
                        {
                            combination.price_type = (int)EtypCenyKomb.Powieksz;
                            // Multiplying by -1 turns a difference of -10.70 into the positive
                            // amount 10.70.
                            roznica *= roznicaWyjatkowa;
                        }
                        combination.price = (decimal)roznica;
                    }
                }
                else
                {
                    // Gross input follows the same rules without the VAT factor. Base 100.00 and a
                    // price of 80.00 give a difference of 20.00 and Pomniejsz 20.00, which
                    // PobierzKombinacje turns back into 100.00 - 20.00 = 80.00.
                    roznica = product.stock?.price - linkComb.PriceSell;
                    if (roznica != null)
                        roznica = Math.Round((decimal)roznica, 2);

                    combination.price_type = (int)EtypCenyKomb.Nadpisz;
                    combination.price = (decimal)linkComb.PriceSell;

                    if ((roznica != null) && (roznica != 0))
                    {
                        if (roznica > 0)
                        {
                            combination.price_type = (int)EtypCenyKomb.Pomniejsz;
                        }
                        else
                        {
                            combination.price_type = (int)EtypCenyKomb.Powieksz;
                            roznica *= roznicaWyjatkowa;
                        }
                        combination.price = (decimal)roznica;
                    }
                }
            }
            // Wholesale follows the same rules against price_wholesale. When the product has no
            // wholesale price, the difference is null and the full price is stored with Nadpisz.
            if (linkComb.PriceSell2 != null)
            {
                roznica2 = 0;
                if (linkComb.PricesNetto)
                {
                    roznica2 = product.stock?.price_wholesale - linkComb.PriceSell2 * (1 + (linkComb.TaxRate.Value / 100));
                    if (roznica2 != null)
                        roznica2 = Math.Round((decimal)roznica2, 2);

                    combination.price_type_wholesale = (int)EtypCenyKomb.Nadpisz;
                    combination.price_wholesale = linkComb.PriceSell2 * (1 + (linkComb.TaxRate.Value / 100));

                    if ((roznica2 != null) && (roznica2 != 0))
                    {
                        if (roznica2 > 0)
                        {
                            combination.price_type_wholesale = (int)EtypCenyKomb.Pomniejsz;
                        }
                        else
                        {
                            combination.price_type_wholesale = (int)EtypCenyKomb.Powieksz;
                            roznica2 *= roznicaWyjatkowa;
                        }
                        combination.price_wholesale = (decimal)roznica2;
                    }
                }
                else
                {
                    roznica2 = product.stock?.price_wholesale - linkComb.PriceSell2;
                    if (roznica2 != null)
                        roznica2 = Math.Round((decimal)roznica2, 2);

                    combination.price_type_wholesale = (int)EtypCenyKomb.Nadpisz;
                    combination.price_wholesale = (decimal)linkComb.PriceSell2;

                    if ((roznica2 != null) && (roznica2 != 0))
                    {
                        if (roznica2 > 0)
                        {
                            combination.price_type_wholesale = (int)EtypCenyKomb.Pomniejsz;
                        }
                        else
                        {
                            combination.price_type_wholesale = (int)EtypCenyKomb.Powieksz;
                            roznica2 *= roznicaWyjatkowa;
                        }
                        combination.price_wholesale = (decimal)roznica2;
                    }

                }
            }
            // The special price follows the same rules against price_special.
            if (linkComb.PriceSell3 != null)
            {
                roznica3 = 0;
                if (linkComb.PricesNetto)
                {
                    roznica3 = product.stock?.price_special - linkComb.PriceSell3 * (1 + (linkComb.TaxRate.Value / 100));
                    if (roznica3 != null)
                        roznica3 = Math.Round((decimal)roznica3, 2);

                    combination.price_type_special = (int)EtypCenyKomb.Nadpisz;
                    combination.price_special = linkComb.PriceSell3 * (1 + (linkComb.TaxRate.Value / 100));

                    if ((roznica3 != null) && (roznica3 != 0))
                    {
                        if (roznica3 > 0)
                        {
                            combination.price_type_special = (int)EtypCenyKomb.Pomniejsz;
                        }
                        else
                        {
                            combination.price_type_special = (int)EtypCenyKomb.Powieksz;
                            roznica3 *= roznicaWyjatkowa;
                        }
                        combination.price_special = (decimal)roznica3;
                    }
                }
                else
                {
                    roznica3 = product.stock?.price_special - linkComb.PriceSell3;
                    if (roznica3 != null)
                        roznica3 = Math.Round((decimal)roznica3, 2);

                    combination.price_type_special = (int)EtypCenyKomb.Nadpisz;
                    combination.price_special = (decimal)linkComb.PriceSell3;

                    if ((roznica3 != null) && (roznica3 != 0))
                    {
                        if (roznica3 > 0)
                        {
                            combination.price_type_special = (int)EtypCenyKomb.Pomniejsz;
                        }
                        else
                        {
                            combination.price_type_special = (int)EtypCenyKomb.Powieksz;
                            roznica3 *= roznicaWyjatkowa;
                        }
                        combination.price_special = (decimal)roznica3;
                    }

                }
            }
            #endregion

            #endregion
        }
        /// <summary>
        /// Dodaje opcję dla wskazanej grupy wariantowej
        /// </summary>
        /// <param name="nazwaOpcji"></param>
        private options DodajOpcjeWariantu(string nazwaOpcji, int group_id)
        {
            // Groups are loaded only when the cache is null or empty, and an unknown group id
            // throws.
            if(GrupyWariantowProduktow == null || (GrupyWariantowProduktow != null && GrupyWariantowProduktow.Count == 0)) PobierzGrupyWariantowProduktow();

            option_groups grupa = GrupyWariantowProduktow.Where(g => g.group_id == group_id).FirstOrDefault();
            if(grupa == null)
            {
                throw new Exception("Nie znaleziono grupy wariantów od id:" + group_id);
            }

            // The option gets stock 1 and a translation with LangID. After a positive id it is
            // read back and cached, and a non-positive id throws below.
            options atrybut = new options();
            options_translation atrybutTranslation = new options_translation();
            atrybutTranslation.name = nazwaOpcji;
            atrybutTranslation.lang_id = GlobalSettings.LangID;
            atrybut.translations.Add(GlobalSettings.LangCode, atrybutTranslation);
            atrybut.group_id = grupa.group_id;
            atrybut.stock = 1;
            atrybut.option_id = optManager.Add(atrybut);

            if (atrybut.option_id > 0)
            {
                atrybut = optManager.Get(atrybut.option_id);
                OpcjeWariantowProduktow.Add(atrybut);
            }

            // Add or Get can leave a non-positive id, and this check turns that into an exception.
            if (atrybut.option_id < 1)
            {
                throw new Exception("Shoper nie zwrócił błędu podczas dodawania opcji wariantu " + nazwaOpcji);
            }

            return atrybut;
        }
        /// <summary>
        /// Dodaje wartość opcji dla wskazanego wariantu
        /// </summary>
        /// <param name="option_id"></param>
        /// <param name="wartosc"></param>
        private option_values DodajWartoscOpcjiWariantu(int option_id, string wartosc)
        {
            // Creates a value for option_id with one translation under LangCode, reads it back and
            // appends it to the values cache.
            option_values atrybutWartosc = new option_values();
            option_values_translation atrybutWartoscTrans = new option_values_translation();
            atrybutWartoscTrans.value = wartosc;
            atrybutWartoscTrans.lang_id = GlobalSettings.LangID;
            atrybutWartosc.translations.Add(GlobalSettings.LangCode, atrybutWartoscTrans);
            atrybutWartosc.option_id = option_id;
            atrybutWartosc.ovalue_id = optValuesManager.Add(atrybutWartosc);

            if (atrybutWartosc.ovalue_id > 0)
            {
                atrybutWartosc = optValuesManager.Get(atrybutWartosc.ovalue_id);
                WartosciOpcjiWariantowProduktow.Add(atrybutWartosc);
            }

            // A non-positive id throws, so a value is returned only after a successful add.
            if (atrybutWartosc.ovalue_id < 1)
            {
                throw new Exception("Shoper nie zwrócił błędu podczas dodawania wartości opcji wariantu " + wartosc);
            }

            return atrybutWartosc;
        }

        /// <summary>
        /// Dodaje kategorię produktów w Shoperze
        /// </summary>
        /// <param name="name">Nazwa kategorii</param>
        /// <param name="parentId">ID kategorii nadrzędnej</param>
        /// <param name="order">Pozycja kategorii</param>
        /// <returns></returns>
        public int DodajKategorie(string name, int parentId = 0, int order = 1)
        {
            // Builds a category with one translation under LangCode. parentId defaults to 0 and
            // order to 1. The id from CategoryManager.Add is returned as it is, and Kategorie is
            // not updated. WczytajKategorie reloads that list only when it is empty, so it does
            // not see the new id until the list is reloaded.
            category_insert kategoria = new category_insert();
            kategoria.order = order;
            kategoria.parent_id = parentId;

            category_insert_translation trans = new category_insert_translation();
            trans.name = name;
            kategoria.translations.Add(GlobalSettings.LangCode, trans);

            return CategoryManager.Add(kategoria);
        }


        #endregion
    }
}
