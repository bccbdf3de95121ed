/*
 * WPF control that loads an .xls, .xlsx or CSV file, maps each column to a product field on a
 * grid, and sends the rows to a Shoper shop through ShoperSharp on a background worker. A loader
 * fills dTable and PrzyporzadkujPolaDoKolumn rebuilds SchematNaDgv, which schema files save or
 * apply by position. The import button checks the settings and the mapping, then impToShoperWorker
 * turns rows into LinkerProduct objects, prepares shop dictionaries and adds or updates each
 * product or variant. Status text reaches the UI through the static opisPrac and ReportProgress. A
 * second worker deletes variant groups named with the eL_ prefix.
 */
using valdeVex.Dialogi;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LinkerObjects;
using Microsoft.Win32;
using OfficeOpenXml;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ShoperSharp;
using ShoperSharp.Entities;
using ShoperSharp.Lib;

namespace valdeVex.Towary
{
  /// <summary>
  /// Logika interakcji dla klasy Synchronizacja.xaml
  /// </summary>
  public partial class Synchronizacja : UserControl
  {
    #region statyczne

    private static WiadomoscLoga wiadomoscLog = null;
    private static List<LinkerProductBase> ListaWybranychProduktów = new List<LinkerProductBase>();
    /// <summary>
    /// Import counters: productSum takes the number of LinkerProduct objects built from the file,
    /// and productIdx goes up only for rows that finished without an exception. Both are reset in
    /// impToShoperWorker_DoWork before the product loop starts.
    /// </summary>
    private static int productIdx = 0;
    private static int productSum = 0;
    private static int subProductIdx = 0;
    private static int subProductSum = 0;
    /// <summary>
    /// Status text shared between threads. The worker writes it and then calls ReportProgress, and
    /// impToShoperWorker_ProgressChanged copies it to opisLabel on the UI thread, so a new text
    /// shows only after the next report.
    /// </summary>
    private static string opisPrac = "";
    private static bool Wczytano = false;
    /// <summary>
    /// Last CSV options chosen in CsvSettingsForm. Being static, they outlive this control and are
    /// reused when a sheet is reloaded without the dialog, that is, when wczytajCSV gets
    /// wyswietlajMessageBox false.
    /// </summary>
    private static char CsvKolumna = ';';
    private static char CsvTekst = '"';
    private static string CsvKodowanie = "UTF-8";
    private static bool CsvPierwszyHeader = true;
    private static string NazwaKolumny = "";
    private static bool ZapisanoSchematLokalnie = false;
    /// <summary>
    /// Schema read from a .impsch file or from the temporary copy: a table whose first row holds
    /// one EPoleSchematuProduktu name per column. WczytajSchematNaDGV applies it to SchematNaDgv by
    /// position.
    /// </summary>
    private static DataTable wczytanySchematDT = null;

    #endregion
    #region publiczne i ustawienia startowe

    /// <summary>
    /// One entry per column of dTable, in column order, built by PrzyporzadkujPolaDoKolumn. Each
    /// entry's WybranePole is the product field that column feeds. The list is bound to
    /// dataGridView1 and handed to FileReader when the import starts. It stays null until a file
    /// has been loaded.
    /// </summary>
    public List<DGVRow> SchematNaDgv { get; set; }
    public BackgroundWorker impToShoperWorker = new BackgroundWorker();
    public BackgroundWorker usunGrupyWariantowWorker = new BackgroundWorker();

    /// <summary>
    /// Data of the sheet or CSV file loaded last; every load replaces it, and
    /// impToShoperWorker_DoWork reads it when the import runs.
    /// </summary>
    DataTable dTable = new DataTable();
    private string NazwaWczytanegoPliku = "";
    private List<products> produktyShoper;
    //wyliczane dynamicznie jest w pierwszym Lambda a potem wykorzystywany w CellStyle pola checkboxa
    private List<PoleSchematuProduktu> ComboboxLista = new List<PoleSchematuProduktu>();

    /// <summary>
    /// Wires both workers, fills the recognition combo, restores the saved settings through
    /// UI_Wczytaj and only then sets UI_Zaladowane. Selection and check events raised while
    /// UI_Wczytaj sets the controls reach UI_Zapisz with UI_Zaladowane still false, so restoring
    /// the settings does not write them back.
    /// </summary>
    public Synchronizacja()
    {
      InitializeComponent();

      impToShoperWorker.DoWork += new DoWorkEventHandler(impToShoperWorker_DoWork);
      impToShoperWorker.ProgressChanged += new ProgressChangedEventHandler(impToShoperWorker_ProgressChanged);
      impToShoperWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(impToShoperWorker_RunWorkerCompleted);
      // ReportProgress throws unless WorkerReportsProgress is true, and CancelAsync throws unless
      // WorkerSupportsCancellation is true. Both workers use both calls.
      impToShoperWorker.WorkerReportsProgress = true;
      impToShoperWorker.WorkerSupportsCancellation = true;

      usunGrupyWariantowWorker.DoWork += new DoWorkEventHandler(UsunGrupyWariantowWorker_DoWork);
      usunGrupyWariantowWorker.ProgressChanged += new ProgressChangedEventHandler(UsunGrupyWariantowWorker_ProgressChanged);
      usunGrupyWariantowWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UsunGrupyWariantowWorker_RunWorkerCompleted);
      usunGrupyWariantowWorker.WorkerReportsProgress = true;
      usunGrupyWariantowWorker.WorkerSupportsCancellation = true;

      // Items must be empty before ItemsSource is assigned. DisplayMemberPath makes the combo show
      // each entry's Nazwa.
      comboBoxRozponajWg.Items.Clear();
      comboBoxRozponajWg.ItemsSource = null;
      comboBoxRozponajWg.ItemsSource = RozpoznawanieProduktow.PobierzListe();
      comboBoxRozponajWg.DisplayMemberPath = "Nazwa";
     

      UI_Wczytaj();

      UI_Zaladowane = true;
      
    }

    #endregion

    #region Ustawienia i start importu

    /// <summary>
    /// One button both starts and stops the import. When the worker is idle, a click checks the
    /// settings and starts it; when it is busy, a click asks it to cancel. A null sender marks a
    /// call from code: the confirmation is skipped, and the "not connected" and cancel branches do
    /// nothing. Only the catch still shows its box.
    /// </summary>
    public void buttonImportuj_Click(object sender, RoutedEventArgs e)
    {

      try
      {
       // The colour goes back to black on each click; answering No below paints it dark red.
       checkBoxUsunZdjeciaShop.Foreground = Brushes.Black;
      

        if( !impToShoperWorker.IsBusy )
        {
          if( UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony )
          {
            // Copies the control states into ParametryTowarow and GlobalSettings before the
            // checks, because both check methods read ParametryTowarow.
            PobierzUstawieniaSynchronizacji();

            MessageBoxResult result = MessageBoxResult.None;
            if( sender != null )
            {
              result = MessageBox.Show( "UWAGA!\nIstniejace produkty w Shoperze zostaną nadpisane zgodnie z ustawionymi parametrami.\n\nOperacja importu i aktualizacji jest nieodwracalna!\n\nJeśli nie jesteś pewien efektu, wykonaj próbny import na kilku produktach.\n\nCzy rozpocząć teraz import?", "Na pewno wykonać import?"
                , MessageBoxButton.YesNo, MessageBoxImage.Warning );
            }

            if( result == MessageBoxResult.Yes || sender == null )
            {
              // Both checks throw instead of returning false. A failed check therefore lands in
              // the catch below, which shows the message and re-enables the controls.
              if( SprawdzKluczNaSchemacie() && SprawdzPolaSchematu() )
              {
                // Disables the settings and changes the button text to ZATRZYMAJ;
                // impToShoperWorker_RunWorkerCompleted restores both.
                UI_UstawStatus( false );

                // Subscribes on the helper that exists now. DoWork builds a new ShoperHelper and
                // subscribes again on that one.
                UstawieniaGlobalne.ShoperHelper.Products.OnPostepPrac += ShopAPI_OnPostepPrac;
                // The delegate is static, so the handler of an earlier run is taken off first.
                FileReader.OnPostepPracZOpisem -= ShopAPI_OnPostepPrac;
                FileReader.OnPostepPracZOpisem += ShopAPI_OnPostepPrac;

                // Handed to FileReader before the start, so FileReader holds the current worker
                // when DoWork calls it.
                FileReader.Worker = impToShoperWorker;
                UstawieniaGlobalne.CzyWaznaLicencja();

                impToShoperWorker.RunWorkerAsync();
              }
            }
            else
            {
              checkBoxUsunZdjeciaShop.Foreground = Brushes.DarkRed;
            }

          }
          else if( sender != null )
          {
            MessageBox.Show( "Nie połączono ze sklepem. Ustaw połączenie z API sklepu w zakładce Start." );
          }
        }
        else if( sender != null )
        {
          // CancelAsync only sets CancellationPending. The worker stops at its next check, between
          // stages or between products, so the button shows a waiting text until
          // RunWorkerCompleted resets it.
          impToShoperWorker.CancelAsync();
          buttonImportuj.Content = "Zatrzymywanie...";
        }

      }
      catch( Exception ex )
      {
        UI_UstawStatus( true );
        MessageBox.Show( ex.Message, "Nie można rozpocząć importu", MessageBoxButton.OK, MessageBoxImage.Error );
      }
    }

    /// <summary>
    /// The field chosen for recognising products (code, EAN or name) must be mapped to some column,
    /// because the worker looks up shop products by it. Returns true when it is mapped and throws a
    /// message for the user when it is not. Any other EFindBy value also throws. Example:
    /// RozpoznajProduktWg = KodEAN with no row set to EAN throws the EAN message.
    /// </summary>
    private bool SprawdzKluczNaSchemacie()
    {
      if( ParametryTowarow.RozpoznajProduktWg == EFindBy.KodProduktu )
      {
        if( SchematNaDgv.FirstOrDefault( x => x.WybranePole.PoleSchematu == EPoleSchematuProduktu.Kod ) == null )
        {
          throw new Exception( "Wybrano rozpoznawanie według Kodu Produktu, ale na schemacie nie wybrano kolumny z Kodem Produktu. Trzeba wybrać kolumnę z Kodem Produktu, jeśli wybrano rozpoznawanie po tym polu." );
        }
        return true;
      }
      else if( ParametryTowarow.RozpoznajProduktWg == EFindBy.KodEAN )
      {
        if( SchematNaDgv.FirstOrDefault( x => x.WybranePole.PoleSchematu == EPoleSchematuProduktu.EAN ) == null )
        {
          throw new Exception( "Wybrano rozpoznawanie według Kodu EAN, ale na schemacie nie wybrano kolumny z Kodem EAN. Trzeba wybrać kolumnę z Kodem EAN, jeśli wybrano rozpoznawanie po tym polu." );
        }
        return true;
      }
      else if( ParametryTowarow.RozpoznajProduktWg == EFindBy.Nazwa )
      {
        if( SchematNaDgv.FirstOrDefault( x => x.WybranePole.PoleSchematu == EPoleSchematuProduktu.Nazwa ) == null )
        {
          throw new Exception( "Wybrano rozpoznawanie według Nazwy produktu, ale na schemacie nie wybrano kolumny z \"Nazwa\". Trzeba wybrać kolumnę z Nazwą, jeśli wybrano rozpoznawanie po tym polu." );
        }
        return true;
      }

      throw new Exception( "Pole rozpoznawanie nieobsługiwane" );
    }

    /// <summary>
    /// Only the update-and-import mode needs both the code and the name mapped, since new products
    /// are created from them. TylkoAktualizuj and any other mode pass. A missing field throws
    /// rather than returning false.
    /// </summary>
    private bool SprawdzPolaSchematu()
    {
      if( ParametryTowarow.RodzajSynchronizacjiTw == EProduktyRodzajOperacji.AktualizujImportuj )
      {
        if( SchematNaDgv.FirstOrDefault( x => x.WybranePole.PoleSchematu == EPoleSchematuProduktu.Kod ) == null )
        {
          throw new Exception( "Zaznacz na schemacie pole \"Kod produktu\".\n\nW przypadku operacji \"Aktualizuj i Importuj\" trzeba wybrać pola wymagane przez Shopera, kod produktu jest takim polem." );
        }
        
        if( SchematNaDgv.FirstOrDefault( x => x.WybranePole.PoleSchematu == EPoleSchematuProduktu.Nazwa ) == null )
        {
          throw new Exception( "Zaznacz na schemacie pole \"Nazwa\".\n\nW przypadku operacji \"Aktualizuj i Importuj\" trzeba wybrać pola wymagane przez Shopera, Nazwa produktu jest takim polem." );
        }
        
        return true;
      }
      return true;
    }

    /// <summary>
    /// Progress callback raised by the shop helper and by FileReader, possibly off the UI thread,
    /// so each control change goes through Dispatcher.BeginInvoke. With suma &gt; 0 the bar gets
    /// idx*100/suma in integer division, e.g. idx 3 of 8 gives 37; a result above 100 leaves the
    /// bar as it is. With suma 0 or below only the label changes, which also avoids dividing by
    /// zero. The opisPrac parameter hides the static field of the same name.
    /// </summary>
    private void ShopAPI_OnPostepPrac( int idx, int suma, string opisPrac )
    {
      if( suma > 0 )
      {

        int procent = idx * 100 / suma;
        if( procent <= 100 )
        {
          Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Render, new Action( () =>
        {
          productsProgressBar.Value = procent > 100 ? 100 : procent;
        } ) );
        }
        Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Render, new Action( () =>
      {
        opisLabel.Content = opisPrac;
      } ) );
      }
      else
      {
        Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Render, new Action( () =>
      {
        opisLabel.Content = opisPrac;
       } ) );
      }

    }

    /// <summary>
    /// Runs on a pool thread. It builds a fresh ShoperHelper, turns the file rows into
    /// LinkerProduct objects and loads the shop dictionaries (category tree, VAT rates,
    /// availability, delivery times, currencies). Then it creates the producers, attributes and
    /// units found in the file, and last it sends each product. Cancellation is checked before each
    /// stage and each product, and a skipped stage is not retried. An exception outside the
    /// per-product try ends the run with one log line.
    /// </summary>
    private void impToShoperWorker_DoWork( object sender, DoWorkEventArgs e )
    {
      try
      {
        // A new helper per run, built from the saved shop address and API credentials. It replaces
        // the global one, so the handler added in buttonImportuj_Click stays on the old helper,
        // and the new one is subscribed a few lines below.
        UstawieniaGlobalne.ShoperHelper = new ShoperHelper( UstawieniaGlobalne.ShopBaseUrl, UstawieniaGlobalne.ShopApiUser, UstawieniaGlobalne.ShopApiPass );

        // Progress -1 does not move the bar, because ProgressChanged accepts only 0..100. The
        // report only carries the log message in UserState.
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Pobrany limit zapytań na 1 sek.: " + UstawieniaGlobalne.ShoperHelper.Executor.ApiCallsLimit, ERodzajInfo.Event ) );
        UstawieniaGlobalne.ShoperHelper.Products.Worker = impToShoperWorker;
        UstawieniaGlobalne.ShoperHelper.Products.OnPostepPrac += ShopAPI_OnPostepPrac;
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Rozpoczęto wysyłkę plik -> Shoper", ERodzajInfo.Wykonanie ) );

        opisPrac = "Przygotowywanie produktów dla Sklepu... (to może chwilę potrwać)";
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Przygotowywanie produktów dla Shopera", ERodzajInfo.Wykonanie ) );
        var listaLinkerProduktów = new List<LinkerProduct>();

        //tu pobieram produkty z pliku, zazwyczaj excel i przekształcam je do postaci ulotnej klasy LinkerProduct
        try
        {
          // Converts each dTable row into a LinkerProduct, using the field chosen for each column
          // in SchematNaDgv. A failure here ends the whole run, with the message wrapped.
          listaLinkerProduktów = FileReader.PobierzLinkerProducts( dTable, SchematNaDgv );

        }
        catch( Exception ex )
        {
          throw new Exception( $"Nie udało się pobrać produktów z pliku { ex.Message}" );
        }

        opisPrac = "Ustalanie kategorii dla towarów... (może chwilę potrwać)";
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Ustalanie kategorii dla produktów", ERodzajInfo.Wykonanie ) );
        productSum = listaLinkerProduktów.Count;
        productIdx = 0;
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( $"Wyliczono {listaLinkerProduktów.Count} towarów przeznaczonych do sklepu na podstawie drzewka kategorii", ERodzajInfo.Event ) );

        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.PobierzDrzewkoKategorii();
        }
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.PobierzStawkiVAT();
        }
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.PobierzSlownikDostepnosci();
        }
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.PobierzSlownikCzasowDostawy();
        }
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.PobierzSlownikWalut();
        }

        // Producers are collected from all products and created in the shop before any product is
        // sent. The list is cleared and dropped right after.
        var listaProducentow = FileReader.PobierzWszystkichProducentow( listaLinkerProduktów );
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.DodajProducentow( listaProducentow );
        }
        listaProducentow.Clear();
        listaProducentow = null;

        // PobierzWszystkieAtrybuty fills FileReader.ListaWszystkichAtrybutow, which the next call
        // reads, so the two must stay in this order.
        FileReader.PobierzWszystkieAtrybuty( listaLinkerProduktów );
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.DodajAtrybuty( FileReader.ListaWszystkichAtrybutow );
        }
        List<string> listaJednostekMiaryzPliku;
        listaJednostekMiaryzPliku = FileReader.PobierzWszystkieNazwyJM( listaLinkerProduktów );
        if( !impToShoperWorker.CancellationPending )
        {
          UstawieniaGlobalne.ShoperHelper.Products.DodajJm( listaJednostekMiaryzPliku );
        }
        listaJednostekMiaryzPliku = null;

        LinkerProduct linkTw = null;
        products product = null;

        for( int cx = 0; cx < listaLinkerProduktów.Count; cx++ )
        {
          // In demo mode rows cx 0..4 are sent; at cx 5 a warning is logged and the loop ends.
          if( UstawieniaGlobalne.Demo && cx >= 5 )
          {
            impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Wersja DEMO, więc zatrzymanie po 5 produktach", ERodzajInfo.Ostrzezenie ) );
            break;
          }
          if( impToShoperWorker.CancellationPending )
          {
            break;
          }

          linkTw = listaLinkerProduktów[cx];
          try
          {

            // Category IDs are resolved before the product is searched or sent. UstawKategorie
            // logs its own errors and does not throw, so a missing category still lets the product
            // go out.
            UstawKategorie( linkTw );

            opisPrac = $"Wysyłanie towaru: {linkTw.ProductData.Name} ({cx + 1}/{listaLinkerProduktów.Count})";
            impToShoperWorker.ReportProgress( -1 );

            // Looks the product up in the shop by the chosen recognition field; null means no main
            // product matched.
            product = UstawieniaGlobalne.ShoperHelper.Products.CzyIstnieje( linkTw.ProductData, ParametryTowarow.RozpoznajProduktWg, true );

            // Variant options from FeaturesForOrder are sent under PW1 before any branch below.
            // This happens whether the row then updates a variant, adds one, or updates a product.
            if( linkTw.ProductData.FeaturesForOrder.Count > 0 )
            {
              UstawieniaGlobalne.ShoperHelper.Products.DodajOpcjeWariantow( linkTw.ProductData.PW1, linkTw.ProductData.FeaturesForOrder.ToList() );
            }


            // No main product matched, so the row is one of three kinds: an existing variant (a
            // stock found by Kombinacja_Istnieje), a new variant of the product whose code is in
            // PW1, or a new product. zrob stays true only for the last kind.
            if (product == null)
            {
              //tu zostaną takie z przypisaniami jak w PW lub po prostu nowe, i nie istnieją jeszcze w sklepie
              bool zrob = true;

              product_stocks pStock = UstawieniaGlobalne.ShoperHelper.Products.Kombinacja_Istnieje( linkTw.ProductData );
              if (pStock != null)
              {
                AktualizujWariant( pStock, linkTw.ProductData );
                zrob = false;
              }

              if (!string.IsNullOrWhiteSpace(linkTw.ProductData.PW1))
              {
                // A new variant needs PW1, order features and no existing stock. A price of 0
                // throws first, and the per-product catch logs it.
                if (linkTw.ProductData.FeaturesForOrder?.Count > 0 && (pStock == null))
                {
                  if (linkTw.ProductData.PriceSell == 0)
                  {
                    throw new Exception( "Pobrana cena sprzedaży produktu wynosi 0. Aby dodać produkt do Shopera musi mieć wartość większą od 0." );
                  }
                  DodajWariant( linkTw.ProductData );
                  zrob = false;
                }
              }

              // In update-only mode a row that matched neither a product nor a variant is an
              // error. When a stock was found or a variant was added, zrob is false and this check
              // is skipped.
              if( zrob && ParametryTowarow.RodzajSynchronizacjiTw == EProduktyRodzajOperacji.TylkoAktualizuj )
              {
                throw new Exception( $"Nie znaleziono produktu, ani wariantu: {EltarelFunkcje.NazwaProduktuDlaLog(linkTw.ProductData)}" );
              }

              if ( zrob)
              {
                // A new product needs a positive price: null or 0 throws, and the row is logged as
                // an error.
                if( linkTw.ProductData.PriceSell == null || linkTw.ProductData.PriceSell == 0 )
                {
                  throw new Exception( "Pobrana cena sprzedaży produktu wynosi 0. Aby dodać produkt do Shopera musi mieć wartość większą od 0." );
                }
                // product is null here; DodajProduktuDoSklepu takes its value from the helper's
                // result.
                DodajProduktuDoSklepu( product, linkTw );
              }
              
            }
            else
            {
              AktualizujProduktWShoperze( product, linkTw );
            }

            // Counted only when the row reached this point, so rows that threw are not included.
            productIdx++;
            if( impToShoperWorker.CancellationPending )
            {
              break;
            }
          }
          catch( Exception ex )
          {
            // An error in one product is logged with its name and reference, and the loop goes on
            // with the next row.
            impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Błąd podczas operacji wysyłki do sklepu " + listaLinkerProduktów[cx].ProductData.Name + " [" + listaLinkerProduktów[cx].ProductData.Reference + "]: " + ex.Message, ERodzajInfo.Blad ) );
          }

          // Each LinkerProduct is disposed after its row, whether the row succeeded or failed.
          if( linkTw != null )
          {
            linkTw.Dispose();
            linkTw = null;
          }
          if( product != null )
          {
            GC.SuppressFinalize( product );
            product = null;
          }

          impToShoperWorker.ReportProgress( EltarelFunkcje.LiczProcent( cx, listaLinkerProduktów.Count ) );
        }

        listaLinkerProduktów.Clear();
        listaLinkerProduktów = null;
      }
      catch( OutOfMemoryException ex )
      {
        // Out-of-memory is logged separately with the inner exception's message. Either catch ends
        // the run, and RunWorkerCompleted then resets the UI.
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Przekroczona ilość pamięci: " + ex.Message + "|" + ex.InnerException?.Message, ERodzajInfo.Blad ) );
      }
      catch( Exception ex )
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Błąd synchronizacji: " + ex.Message, ERodzajInfo.Blad ) );
      }
      

      

    }

    /// <summary>
    /// Maps the category paths from the file to shop category IDs. A path matches only a shop
    /// FullPath that lowers and trims to exactly the same text. A missing main category throws
    /// inside the try, so the error is logged and the additional categories of that product are not
    /// handled either. A missing additional category is only a warning and is skipped. Nothing is
    /// thrown to the caller.
    /// </summary>
    private void UstawKategorie( LinkerProduct linkTw )
    {
      try
      {
        //definicja kategorii głównej
        if( !string.IsNullOrWhiteSpace( linkTw.ProductData.ShopMainCategoryNameForTree ) )
        {
          string nazwaKategorii = PobierzNazweKategoriiDlaDrzewkaWewnetrznego( linkTw.ProductData.ShopMainCategoryNameForTree );
          // Example: "Odzież / Buty " with separator "/" becomes "odzież=>buty", and only a
          // category whose FullPath lowers and trims to that text is found.
          category_simple_info katShop = UstawieniaGlobalne.ShoperHelper.Products.CategoryManager.CategoryListWithFullName.FirstOrDefault( x => x.FullPath.ToLower().Trim() == nazwaKategorii );

          if( katShop == null )
          {
            throw new Exception( "Nie znaleziono w sklepie kategorii: " + linkTw.ProductData.ShopMainCategoryNameForTree );
          }
          else
          {
            linkTw.ProductData.ShopCategoryDefaultID = katShop.id;
          }
        }

        // definicja kategorii dodatkowych
        foreach( var kat in linkTw.ProductData.ShopAdditionalCategoriesNameForTree )
        {
          string nazwaKategorii = PobierzNazweKategoriiDlaDrzewkaWewnetrznego( kat );
          category_simple_info catShop = UstawieniaGlobalne.ShoperHelper.Products.CategoryManager.CategoryListWithFullName.FirstOrDefault( x => x.FullPath.ToLower().Trim() == nazwaKategorii );

          if( catShop == null )
          {
            impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Nie można przypisać kategorii dodatkowej dla [" + linkTw.ProductData.Reference + "] " + linkTw.ProductData.Name + ": Nie znaleziono kategorii " + kat, ERodzajInfo.Ostrzezenie ) );
            continue;
          }
          if( linkTw.ProductData.ShopCategoriesID.Any( x => x == catShop.id ) )
          {
            //jeżeli categoria już jest podana jako główna, lub była już dodana jako dodatkowa
            continue;
          }
          linkTw.ProductData.ShopCategoriesID.Add( catShop.id );
        }
      }
      catch( Exception ex )
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Błąd podczas ustalania kategorii dla [" + linkTw.ProductData.Reference + "] " + linkTw.ProductData.Name + ": " + ex.Message, ERodzajInfo.Blad ) );
      }


    }

    /// <summary>
    /// Turns a path from the file into the compared form. The separator becomes "=&gt;", one space
    /// on each side of it is removed, and the text is lowered and trimmed. An empty separator
    /// setting makes Replace throw, and UstawKategorie logs that.
    /// </summary>
    private string PobierzNazweKategoriiDlaDrzewkaWewnetrznego( string danePlik )
    {
      string separator = ParametryTowarow.SeparatorKategorii;
      string tekstDlaDrzewka = danePlik.Replace( separator, "=>" ).Replace( "=> ", "=>" ).Replace( " =>", "=>" ).ToLower().Trim();

      // A path ending in the separator is cut, e.g. "a/b/" becomes "a=>b=>" and then "a=>b".
      if( tekstDlaDrzewka.EndsWith( "=>" ) )
      {
        tekstDlaDrzewka = tekstDlaDrzewka.Substring( 0, tekstDlaDrzewka.Length - 2 );
      }

      return tekstDlaDrzewka;
    }
    #endregion

    #region Wątek zapisu + wątek ogólny i czyszczenie
    /// <summary>
    /// Runs on the UI thread. A percentage outside 0..100, like the -1 used with log messages,
    /// leaves the bar alone. The label is refreshed from opisPrac on every report, which is why the
    /// worker calls ReportProgress(-1) with no state after changing opisPrac. Only WiadomoscLoga
    /// objects reach the log list.
    /// </summary>
    void impToShoperWorker_ProgressChanged( object sender, ProgressChangedEventArgs e )
    {
      if( e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100 )
      {
        productsProgressBar.Value = e.ProgressPercentage;
      }

      opisLabel.Content = opisPrac;
      if( e.UserState != null )
      {
        WiadomoscLoga msgLog = e.UserState as WiadomoscLoga;
        if( msgLog != null )
        {
          FunkcjeUI.DodajLogListBox( listBoxLogi, msgLog );
        }
      }
    }

    /// <summary>
    /// Runs after DoWork returns, whether it finished, was cancelled or failed, because DoWork
    /// catches its own exceptions. Unlocks ZablokujBaze, restores the controls and logs ZAKOŃCZONO.
    /// </summary>
    void impToShoperWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
    {
      UstawieniaGlobalne.ZablokujBaze = false;

      UI_UstawStatus( true );
      buttonImportuj.IsEnabled = true;
      
      opisLabel.Content = "Zakończono";
      FunkcjeUI.DodajLogListBox( listBoxLogi, new WiadomoscLoga( "ZAKOŃCZONO", ERodzajInfo.Wykonanie ) );
      // Calls FileReader.UsunZdjeciaTemp after the run, then forces a full garbage collection and
      // waits for pending finalizers.
      FileReader.UsunZdjeciaTemp();
      GC.Collect();
      GC.WaitForPendingFinalizers();
    }

    #endregion

    #region metody API do import/aktualizacja produktów 
    /// <summary>
    /// Adds a row as a variant of the main product whose code is in PW1. That product must already
    /// be in the shop, so in the file its own row has to come earlier. A missing main product
    /// throws to the caller's per-product catch; errors after that point are logged here. A result
    /// of 0 or below from Kombinacje_Dodaj is logged as a failure.
    /// </summary>
    private void DodajWariant( LinkerProductBase linkTw )
    {

      if( !string.IsNullOrWhiteSpace( linkTw.PW1 ) )
      {
        if( linkTw.FeaturesForOrder?.Count > 0 )
        {
            opisPrac = "Dodawanie wariantu do " + linkTw.PW1;
            impToShoperWorker.ReportProgress( -1 );


            //UWAGA TUTAJ PW1 PRODUKTU MUSI POJAWIĆ SIĘ WCZEŚNIEJ PRZED WARIANTEM
            products produkt = UstawieniaGlobalne.ShoperHelper.Products.CzyIstnieje( linkTw.PW1, EFindBy.KodProduktu );
            if( produkt == null )
            {
              throw new Exception( "Nie można dodać wariantu, ponieważ produkt główny o kodzie \"" + linkTw.PW1 + "\" nie istnieje." );
            }

            try
            {
              //Id grupy o kodzie linkTw.PW1 --- jeżeli nie istnieje, zwróci 0
              int grupaID = UstawieniaGlobalne.ShoperHelper.Products.WczytajGrupeWariantow( linkTw.PW1 );
              if( grupaID > 0 )
              {
                if( produkt.group_id != null && produkt.group_id > 0 )
                {
                  if( produkt.group_id != grupaID )
                  {
                    impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Produkt \"" + linkTw.PW1 + "\" powinien mieć ustawioną inną grupę wariantów, jednakże nie da się jej zmienić automatycznie z poziomu API Shopera. Aby warianty produktu przeniosły się w pełni poprawnie należy ręcznie ustawić grupę wariantów na: \"eL_" + linkTw.PW1 + "\" lub usunąć produkt ze sklepu i dodać go ponownie od nowa za pomocą importera", ERodzajInfo.Ostrzezenie ) );
                  }
                }
                // A group ID above 0 replaces the product's group only on this local object, which
                // is then passed to Kombinacje_Dodaj. A product already in a different group only
                // gets the warning.
                produkt.group_id = grupaID;
              }

              // Called with no existing images (null) and with the default flag false.
              if( UstawieniaGlobalne.ShoperHelper.Products.Kombinacje_Dodaj( produkt, linkTw, null, false ) > 0 )
              {
                impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Dodano wariant [" + linkTw.Reference + "] " + linkTw.Name, ERodzajInfo.Event ) );
              }
              else
              {
                impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Nie udało się dodać wariantu [" + linkTw.Reference + "] " + linkTw.Name, ERodzajInfo.Blad ) );
              }

            }
            catch( Exception ex )
            {
              impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Wystąpił błąd podczas operacji wysyłki wariantu [" + linkTw.Reference + "] " + linkTw.Name + ": " + ex.Message, ERodzajInfo.Blad ) );
            }
        }

      }

    }
    /// <summary>
    /// Updates a stock entry already found for the row. The main product is fetched by the stock's
    /// product_id because Kombinacja_Aktualizuj needs it too. Every failure, including a missing
    /// main product, is logged here and nothing is thrown.
    /// </summary>
    private void AktualizujWariant( product_stocks pStock, LinkerProductBase linkTw )
    {

      if( linkTw != null && pStock != null )
      {
        opisPrac = "Aktualizowanie wariantu " + linkTw.Reference;
        impToShoperWorker.ReportProgress( -1 );

        try
        {
          products produkt = UstawieniaGlobalne.ShoperHelper.Products.CzyIstnieje( pStock.product_id );
          if( produkt == null )
          {
            throw new Exception( "Produkt główny o ID=" + pStock.product_id + " dla tego wariantu nie istnieje" );
          }

          if( UstawieniaGlobalne.ShoperHelper.Products.Kombinacja_Aktualizuj( pStock, linkTw, produkt ) )
          {
            impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Zaktualizowano wariant [" + linkTw.Reference + "] " + linkTw.Name, ERodzajInfo.Event ) );
          }
          else
          {
            impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Nie udało się zaktualizować wariantu [" + linkTw.Reference + "] " + linkTw.Name, ERodzajInfo.Blad ) );
          }


        }
        catch( Exception ex )
        {
          impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Wystąpił błąd podczas operacji aktualizacji wariantu [" + linkTw.Reference + "] " + linkTw.Name + ": " + ex.Message, ERodzajInfo.Blad ) );
        }



      }
    }

    /// <summary>
    /// The product parameter is replaced at once by the result of the helper's Dodaj, so the value
    /// the caller passes is not used. A product_id above 0 counts as added, and a null result
    /// counts as a failure.
    /// </summary>
    private void DodajProduktuDoSklepu( products product, LinkerProduct linkTw )
    {
      product = UstawieniaGlobalne.ShoperHelper.Products.Dodaj( linkTw );
      if( product?.product_id > 0 )
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( $"Dodano produkt: [{linkTw.ProductData.Reference}] {linkTw.ProductData.Name}", ERodzajInfo.Event ) );

        // With combinations present, the variant group found by the product's own code is set and
        // saved with Zapisz. A group that was not found gives 0, which is saved as well.
        if( linkTw.Combinations.Count > 0 )
        {
          opisPrac = "Dodawanie kombinacji do " + linkTw.ProductData.Name;
          impToShoperWorker.ReportProgress( -1 );

          int grupaID = UstawieniaGlobalne.ShoperHelper.Products.WczytajGrupeWariantow( linkTw.ProductData.Reference );
          product.group_id = grupaID;
          UstawieniaGlobalne.ShoperHelper.Products.Zapisz( product );
        }
      }
      else
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( $"Nie udało się dodać produktu:  [{linkTw.ProductData.Reference}] {linkTw.ProductData.Name}", ERodzajInfo.Blad ) );
      }
    }

    /// <summary>
    /// The order of steps matters. First the group ID is set on the local product, then variants,
    /// additional categories and photos are cleared as chosen in PobierzUstawieniaSynchronizacji,
    /// then Aktualizuj sends the data. Combinations are handled only after a successful update. A
    /// failed update logs an error and leaves the combinations untouched.
    /// </summary>
    private void AktualizujProduktWShoperze( products product, LinkerProduct linkTw )
    {

      if( linkTw.Combinations.Count > 0 )
      {
        int grupaID = UstawieniaGlobalne.ShoperHelper.Products.WczytajGrupeWariantow( linkTw.ProductData.Reference );
        if( grupaID > 0 )
        {
          if( product.group_id != null && product.group_id > 0 )
          {
            if( product.group_id != grupaID )
            {
              impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Produkt \"(" + linkTw.ProductData.Reference + ") " + linkTw.ProductData.Name + "\" powinien mieć ustawioną inną grupę wariantów, jednakże nie da się jej zmienić automatycznie z poziomu API Shopera. Aby warianty produktu przeniosły się w pełni poprawnie należy ręcznie ustawić grupę wariantów na: \"eL_" + linkTw.ProductData.Reference + "\" lub usunąć produkt ze sklepu i dodać go ponownie od nowa za pomocą valdeVexa", ERodzajInfo.Ostrzezenie ) );
            }
          }
          product.group_id = grupaID;
        }
      }

      // These flags come from the check boxes read before the start.
      if( ParametryTowarow.UsunWarianty )
      {
        UstawieniaGlobalne.ShoperHelper.Products.Kombinacje_Wyczysc( product );
      }

      if( ParametryTowarow.UsunKategorieDodatkowe )
      {
        UstawieniaGlobalne.ShoperHelper.Products.WyczyscKategorieDodatkowe( product );
      }

      if( ParametryTowarow.UsunZdjecia )
      {
        UstawieniaGlobalne.ShoperHelper.Products.WyczyscZdjecia( product );
      }

      // Combinations go one of two ways. With a full update and MaxPhotos above 0, all are cleared
      // and added again, the first one as the default, and the product is saved. Otherwise
      // existing combinations are updated, and missing ones are added unless only prices are
      // updated.
      if( UstawieniaGlobalne.ShoperHelper.Products.Aktualizuj( product, linkTw ) )
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( $"Zaktualizowano produkt: {linkTw.ProductData.Name} [{linkTw.ProductData.Reference}]", ERodzajInfo.Event ) );
        if( linkTw.Combinations.Count > 0 )
        {
          // A full rebuild happens only when more than prices are sent and photos are allowed;
          // both flags come from GlobalSettings.
          if( !GlobalSettings.OnlyPricesUpdate && GlobalSettings.MaxPhotos > 0 )
          {
            //usuń wszyskie i dodaj od nowa
            UstawieniaGlobalne.ShoperHelper.Products.Kombinacje_Wyczysc( product );
            opisPrac = "Dodawanie kombinacji do " + linkTw.ProductData.Name;
            // Progress 1 sets the bar to 1% and shows the new opisPrac in the label.
            impToShoperWorker.ReportProgress( 1 );

            for( int cx = 0; cx < linkTw.Combinations.Count; cx++ )
            {
              if( impToShoperWorker.CancellationPending )
              {
                break;
              }

              try
              {
                // The first combination, cx 0, is marked as the default one.
                bool czyDomyslna = cx == 0;
                DodajKombiancje( product, linkTw.Combinations[cx].ProductData, linkTw, czyDomyslna );
              }
              catch( Exception ex )
              {
                // A failed combination is logged and the loop goes on. The bar moves to the share
                // of combinations handled so far.
                impToShoperWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( cx + 1, linkTw.Combinations.Count ), new WiadomoscLoga( "Nie dodano kombinacji " + linkTw.Combinations[cx].ProductData.Reference + ": " + ex.Message, ERodzajInfo.Blad ) );
              }
            }

            // The product is saved once, after all combinations, then the method returns.
            UstawieniaGlobalne.ShoperHelper.Products.Zapisz( product );
            return;

          }
          else
          {
            //zaktualizuj kombinacje o ile już istnieją, a reszty nie ruszaj
            for( int cx = 0; cx < linkTw.Combinations.Count; cx++ )
            {

              if( impToShoperWorker.CancellationPending )
              {
                break;
              }

              try
              {
                // Each combination is looked up by its own data, and a found one is updated
                // against the main product.
                product_stocks pq = UstawieniaGlobalne.ShoperHelper.Products.Kombinacja_Istnieje( linkTw.Combinations[cx].ProductData );
                if( pq != null )
                {
                  opisPrac = "Aktualizowanie kombinacji " + linkTw.ProductData.Name;
                  impToShoperWorker.ReportProgress( 1);
                  UstawieniaGlobalne.ShoperHelper.Products.Kombinacja_Aktualizuj( pq, linkTw.Combinations[cx].ProductData, product );
                  impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Zaktualizowano kombinację " + linkTw.Combinations[cx].ProductData.Name + " (" + linkTw.Combinations[cx].ProductData.Reference + ")", ERodzajInfo.Event ) );
                }
                else
                {
                  // In price-only mode no combination is created; a missing one only produces a
                  // warning.
                  if( GlobalSettings.OnlyPricesUpdate )
                  {
                    impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Nie znaleziono w sklepie kombinacji "+linkTw.Combinations[cx].ProductData.Name + " ["+ linkTw.Combinations[cx].ProductData.Reference + "]", ERodzajInfo.Ostrzezenie ) );
                    continue;
                  }

                  opisPrac = "Dodawanie kombinacji do " + linkTw.ProductData.Name;
                  impToShoperWorker.ReportProgress( 1 );

                  try
                  {
                    DodajKombiancje( product, linkTw.Combinations[cx].ProductData, linkTw );
                  }
                  catch( Exception ex )
                  {
                    impToShoperWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( cx + 1, linkTw.Combinations.Count ), new WiadomoscLoga( "Nie dodano kombinacji " + linkTw.Combinations[cx].ProductData.Reference + ": " + ex.Message, ERodzajInfo.Blad ) );

                  }
                }
                
              }
              catch( Exception ex )
              {
                impToShoperWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( cx + 1, linkTw.Combinations.Count ), new WiadomoscLoga( "Błąd przy " + linkTw.Combinations[cx].ProductData.Reference + ": " + ex.Message, ERodzajInfo.Blad ) );
              }
            }

            return;
          }

        }

      }
      else
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( $"Nie udało się zaktualizować produktu {linkTw.ProductData.Name} [{linkTw.ProductData.Reference}]", ERodzajInfo.Blad ) );
      }

    }

    /// <summary>
    /// Adds one combination to the product. It passes the images the main product already has
    /// (linkTw.ExistingImages) and the default flag, and a result above 0 counts as success.
    /// Exceptions go to the caller, which logs them per combination.
    /// </summary>
    private void DodajKombiancje( products product, LinkerProductBase combination, LinkerProduct linkTw, bool CzyDomyslna = false )
    {
      if( UstawieniaGlobalne.ShoperHelper.Products.Kombinacje_Dodaj( product, combination, linkTw.ExistingImages, CzyDomyslna ) > 0 )
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Dodano kombinacje " + combination.Name + " (" + combination.Reference + ")", ERodzajInfo.Event ) );
      }
      else
      {
        impToShoperWorker.ReportProgress( -1, new WiadomoscLoga( "Nie udało się dodać kombinacji " + combination.Name + " (" + combination.Reference + ")", ERodzajInfo.Blad ) );
      }
    }


    #endregion

    #region wczytywanie plików do importu i schematu

    /// <summary>
    /// Choosing a file stores its path and name and clears the sheet list. It then loads the first
    /// sheet at once through buttonWczytajArkusz_Click with this click's sender, so errors there
    /// are shown.
    /// </summary>
    private void buttonPrzegladaj_Click( object sender, RoutedEventArgs e )
    {
      OpenFileDialog openFileDialog1 = new OpenFileDialog();
      openFileDialog1.Filter = "Wszystkie dostępne |*.xlsx;*.xls;*.csv; | Skoroszyt Excel (*.xlsx)|*.xlsx| Skoroszyt Excel 97-2003 (*.xls)|*.xls| Pliki CSV (*.csv)|*.csv";
      openFileDialog1.FilterIndex = 1;
      openFileDialog1.RestoreDirectory = true;

      if( openFileDialog1.ShowDialog() == true )
      {
        try
        {
          textBoxSciezka.Text = openFileDialog1.FileName;
          // SafeFileName, the name without its folder, becomes part of the default schema file
          // name.
          NazwaWczytanegoPliku = openFileDialog1.SafeFileName;

          buttonWczytajArkusz.IsEnabled = true;
          
          Stream wybranyPlik = openFileDialog1.OpenFile();
          if( wybranyPlik != null )
          {
            // The stream only shows that the file opens; the loaders open it themselves.
            wybranyPlik.Dispose();
            // With the sheet list empty, the loaders fill it from the new file and select the
            // first sheet.
            comboBoxArkusze.Items.Clear();
            buttonWczytajArkusz_Click( sender, e );
          }
        }
        catch( Exception ex )
        {
          System.Windows.Forms.MessageBox.Show( ex.Message );
        }
      }
    }
    
    /// <summary>
    /// Chooses the loader by the lowered file extension: .xls, .xlsx, .csv or .txt. Any other
    /// extension loads nothing but still re-enables the buttons. If an exception reaches the catch
    /// here, the buttons stay disabled. Example: "Cennik.XLSX" lowers to "...xlsx", which does not
    /// end with "xls", so it reaches the second branch.
    /// </summary>
    private void buttonWczytajArkusz_Click( object sender, RoutedEventArgs e )
    {

      // A null sender (a sheet change in the combo) hides the error boxes. For CSV it also skips
      // the settings dialog and reuses the stored static options.
      bool WyswietlajMessageBox = sender != null;

      try
      {
        string url = textBoxSciezka.Text;

        //Zablokuj buttony schematu
        zapiszSchematButton.IsEnabled = false;
        otworzSchematButton.IsEnabled = false;
        wyczyscSchematButton.IsEnabled = false;
        buttonImportuj.IsEnabled = false;


        if( url.ToLower().EndsWith( "xls" ) )
        {
          wczytajXLS( url, WyswietlajMessageBox );
        }

        else if( url.ToLower().EndsWith( "xlsx" ) )
        {
          wczytajXLSX( url, WyswietlajMessageBox );
        }

        else if( url.ToLower().EndsWith( "csv" ) || url.ToLower().EndsWith( "txt" ) )
        {
          wczytajCSV( url, WyswietlajMessageBox );
        }

        //Odblokuj buttony schematu
        zapiszSchematButton.IsEnabled = true;
        otworzSchematButton.IsEnabled = true;
        wyczyscSchematButton.IsEnabled = true;
        buttonImportuj.IsEnabled = true;

      }
      catch( Exception ex )
      {
        if( sender != null )
        {
          MessageBox.Show( ex.Message );
        }

      }
    }
    /// <summary>
    /// With messages on, CsvSettingsForm is shown, Cancel loads nothing, and the chosen encoding,
    /// column separator and text qualifier are stored in the static fields. With messages off the
    /// dialog is created but not shown, and the options stored last are used. When empty, the sheet
    /// combo gets a single "CSV" entry.
    /// </summary>
    private void wczytajCSV( string source, bool wyswietlajMessageBox = true )
    {
      using( var CsvForm = new Dialogi.CsvSettingsForm( source ) )
      {
        if( wyswietlajMessageBox == false || CsvForm.ShowDialog() == System.Windows.Forms.DialogResult.OK )
        {

          try
          {
            if( wyswietlajMessageBox )
            {
              CsvKodowanie = CsvForm.encode;
              CsvKolumna = CsvForm.column;
              CsvPierwszyHeader = true;
              CsvTekst = CsvForm.text;
            }

            // The last argument is true here, and the schema readers pass false. Errors from the
            // read are shown only when messages are on.
            dTable = FileReader.GetDataTableFromCsv( source, CsvKolumna, CsvTekst, CsvKodowanie, true );

            if( comboBoxArkusze.Items.Count == 0 )
            {
              comboBoxArkusze.Items.Add( "CSV" );
              comboBoxArkusze.SelectedIndex = 0;
            }

            PrzyporzadkujPolaDoKolumn();

          }
          catch( Exception ex )
          {
            if( wyswietlajMessageBox )
            {
              MessageBox.Show( ex.Message );
            }
          }

        }
      }
    }
    //zapisuje schemat do pliku
    private void zapiszSchematButton_Click( object sender, RoutedEventArgs e )
    {
      // Without a loaded schema there is nothing to save.
      if( SchematNaDgv == null || SchematNaDgv.Count == 0 )
      {
        return;
      }
      //zapisz plik z separatorem ;
      string plikTekst = "";

      //Zbuduj schemat
      for( int i = 0; i < SchematNaDgv.Count(); i++ )
      {
        // Each entry adds its field's enum name in quotes plus ';'. Entries Kod, Nazwa, Pomin give
        // "Kod";"Nazwa";"Pomin" once the last semicolon is cut. Only field names are written, not
        // the column headers, so a schema is applied by position.
        plikTekst += "\"" + SchematNaDgv.ElementAt( i ).WybranePole.PoleSchematu.ToString() + "\";";

      }
      // The check above leaves at least one row, so there is a semicolon to remove.
      plikTekst = plikTekst.Remove( plikTekst.Length - 1 ); //usuwa semikolon z konca

      //Zapisz schemat jako plik txt
      var sfd = new SaveFileDialog();
      sfd.Filter = "Pliki schematów|*.impsch";
      sfd.Title = "Zapisz schemat importu";
      // Default name is the loaded file's name plus the .impsch extension.
      sfd.FileName = "Schemat importu " + NazwaWczytanegoPliku + ".impsch";
      if( sfd.ShowDialog() == true )
      {
        try
        {
          File.WriteAllText( sfd.FileName, plikTekst );
        }
        catch( Exception ex )
        {
          MessageBox.Show( ex.Message );
        }
      }

    }
    /// <summary>
    /// Writes the same one-line format to schematTEMP.txt in the temp folder and reads it back into
    /// wczytanySchematDT, the form WczytajSchematNaDGV takes. SchematNaDgv must be non-null and
    /// non-empty, because the loop and Remove run before the try. Errors inside the try are
    /// swallowed, and ZapisanoSchematLokalnie is set true afterwards.
    /// </summary>
    private void ZapiszSchematLokalnie()
    {
      ZapisanoSchematLokalnie = false;
      //zapisz plik z separatoom ;
      string plikTekst = "";

      //Zbuduj schemat
      for( int i = 0; i < SchematNaDgv.Count(); i++ )
      {
        plikTekst += "\"" + SchematNaDgv.ElementAt( i ).WybranePole.PoleSchematu.ToString() + "\";";
      }
      plikTekst = plikTekst.Remove( plikTekst.Length - 1 ); //usuwa semikolon z konca

      //Zapisz schemat jako plik txt

      try
      {
        File.WriteAllText( Path.GetTempPath() + "//schematTEMP.txt", plikTekst );
        // The line is read back with the last argument false, and WczytajSchematNaDGV takes the
        // field names from Rows[0].
        wczytanySchematDT = FileReader.GetDataTableFromCsv( Path.GetTempPath() + "//schematTEMP.txt", ';', '"', "utf-8", false );


      }
      catch( Exception )
      {
      }
      ZapisanoSchematLokalnie = true;
    }
    //wczytuje schemat z pliku
    private void otworzSchematButton_Click( object sender, RoutedEventArgs e )
    {
      // A schema can only be applied once a loaded file has built SchematNaDgv.
      if( SchematNaDgv != null )
      {
        OpenFileDialog openFileDialog1 = new OpenFileDialog();
        openFileDialog1.Filter = "Plik schematu importu |*.impsch";
        openFileDialog1.FilterIndex = 1;
        openFileDialog1.RestoreDirectory = true;

        if( openFileDialog1.ShowDialog() == true )
        {

          try
          {
            if( openFileDialog1.FileName != null )
            {
              // Read with the same ';' and '"' settings used for writing, then applied with the
              // question about the column count.
              wczytanySchematDT = FileReader.GetDataTableFromCsv( openFileDialog1.FileName, ';', '"', "utf-8", false );
              WczytajSchematNaDGV( true );
            }



          }
          catch( Exception ex )
          {
            MessageBox.Show( ex.Message );
          }
        }
      }
      else
      {
        MessageBox.Show( "Musisz wczytać plik, który chce importować" );
      }
    }
    /// <summary>
    /// Applies wczytanySchematDT by position: cell jx of the first row names the field for grid row
    /// jx. When the counts differ, only the common part is applied. For example, 5 names for 7
    /// columns set rows 0..4 and leave rows 5 and 6 as they were. An empty file has no Rows[0], and
    /// the exception reaches the caller's catch.
    /// </summary>
    private void WczytajSchematNaDGV( bool wyswietlajBledy = true )
    {
      if( wczytanySchematDT != null )
      {
        int liczbaKolumnSchematu = wczytanySchematDT.Columns.Count;

        bool czyOtworzyc = true;
        // The count question is asked only when errors are shown; answering No leaves the grid
        // unchanged.
        if( wyswietlajBledy )
        {
          if( liczbaKolumnSchematu != SchematNaDgv.Count )
          {
            if( MessageBox.Show( "Ilość kolumn w pliku importu i w pliku schematu się nie zgadza. Czy chcesz otworzyć ten schemat mimo to?", "Czy na pewno chcesz otworzyć?", MessageBoxButton.YesNo, MessageBoxImage.Warning ) == MessageBoxResult.No )
            {
              czyOtworzyc = false;
            }
          }
        }

        if( czyOtworzyc )
        {
          var LISTA = PoleSchematuProduktu.Wszystkie();

          //LOOP ROW
          for( int jx = 0; jx < liczbaKolumnSchematu; jx++ )
          {
            if( SchematNaDgv.Count > jx && wczytanySchematDT.Columns.Count > jx )
            {
              EPoleSchematuProduktu pole;
              // Text that does not parse leaves its row unchanged. Enum.TryParse also accepts
              // numeric text, so "3" parses even if no member has that value. Such a value is not
              // in the field list and falls to the list's first entry.
              if( Enum.TryParse<EPoleSchematuProduktu>( wczytanySchematDT.Rows[0][jx].ToString(), out pole ) )
              {
                var poleDoWrzucenia = LISTA.FirstOrDefault( x => x.PoleSchematu == pole );

                if( poleDoWrzucenia != null )
                {
                  SchematNaDgv[jx].WybranePole = poleDoWrzucenia;
                }
                else
                {
                  //if jest nieznana, to daj mu do Pomiń
                  SchematNaDgv[jx].WybranePole = LISTA.FirstOrDefault();
                }
              }
            }

          }
          // Setting null first makes the grid read the list again; a List raises no change
          // notifications of its own.
          dataGridView1.ItemsSource = null;
          dataGridView1.ItemsSource = SchematNaDgv;
        }


      }
    }

    /// <summary>
    /// Resets every row to the first entry of ComboboxLista, the list refreshed by the last load,
    /// and rebinds the grid.
    /// </summary>
    private void wyczyscSchematButton_Click( object sender, RoutedEventArgs e )
    {
      if( SchematNaDgv != null )
      {
        for( int i = 0; i < SchematNaDgv.Count; i++ )
        {
          SchematNaDgv[i].WybranePole = ComboboxLista.FirstOrDefault();
        }

        dataGridView1.ItemsSource = null;
        dataGridView1.ItemsSource = SchematNaDgv;
      }

    }
    /// <summary>
    /// Reads legacy .xls through the Jet OLE DB 4.0 provider, which works only in 32-bit processes.
    /// HDR=YES takes the first row as column names, and IMEX=1 reads columns with mixed data as
    /// text. Errors are shown only when wyswietlajMessageBox is true.
    /// </summary>
    private void wczytajXLS( string source, bool wyswietlajMessageBox = true )
    {
      DataTable  excelSchema = null;
      // Each call, the nested one too, holds its own connection and closes it in finally.
      OleDbConnection excelConn = null;
      try
      {
        string conStr = null;

        //excel 2003
        conStr = "Provider=Microsoft.Jet.OleDb.4.0; data source=" + source + "; Extended Properties=\"Excel 8.0;HDR=YES;IMEX=1\"";

        excelConn = new OleDbConnection( conStr );
        excelConn.Open();

        excelSchema = excelConn.GetOleDbSchemaTable( OleDbSchemaGuid.Tables, null );

        //załatwione tak, bo schemat można ładować tylko raz
        if( comboBoxArkusze.Items.Count == 0 )
        {
          // The sheet list is filled from TABLE_NAME only when empty, and the first sheet is
          // selected. Later loads read whichever sheet the combo has selected.
          for( int i = 0; i < excelSchema.Rows.Count; i++ )
          {
            comboBoxArkusze.Items.Add( excelSchema.Rows[i]["TABLE_NAME"].ToString() );
          }
          comboBoxArkusze.SelectedIndex = 0;
        }

        // The combo's sheet name is used as a bracketed table name, e.g. a sheet listed as
        // Arkusz1$ gives select * from [Arkusz1$].
        OleDbDataAdapter oleAdapter = new OleDbDataAdapter( "select * from [" + comboBoxArkusze.SelectedItem.ToString() + "]", excelConn );

        //przetwarzanie
        System.Data.DataSet ds = new System.Data.DataSet();
        // The DataSet table takes the same bracketed name, so the lookup below must use the
        // identical string.
        oleAdapter.Fill( ds, $"[{comboBoxArkusze.SelectedItem.ToString()}]" );

        excelConn.Close();

        dTable = ds.Tables[$"[{comboBoxArkusze.SelectedItem.ToString()}]"];

        PrzyporzadkujPolaDoKolumn();
      }
      catch( Exception ex )
      {
        if( wyswietlajMessageBox )
        {
          MessageBox.Show( ex.Message );
        }
      }
      finally
      {
        excelConn?.Dispose();
      }
    }

    /// <summary>
    /// Reads .xlsx with EPPlus. The sheet list is filled only when empty, as for .xls, and errors
    /// are shown only when wyswietlajMessageBox is true.
    /// </summary>
    private void wczytajXLSX( string source, bool wyswietlajMessageBox = true )
    {
      try
      {
        using( var package = new ExcelPackage( new FileInfo( source ) ) )
        {
          if( comboBoxArkusze.Items.Count == 0 )
          {
            for( int i = 0; i < package.Workbook.Worksheets.Count; i++ )
            {
              // Worksheets are indexed from 1 here, so combo entry i comes from Worksheets[i + 1],
              // and the sheet read below is SelectedIndex + 1.
              comboBoxArkusze.Items.Add( package.Workbook.Worksheets[i + 1].Name );
            }
            comboBoxArkusze.SelectedIndex = 0;
          }

          dTable = FileReader.WorksheetToDataTable( package.Workbook.Worksheets[comboBoxArkusze.SelectedIndex + 1] );

          PrzyporzadkujPolaDoKolumn();


        }
      }
      catch( Exception ex )
      {
        if( wyswietlajMessageBox )
        {
          MessageBox.Show( ex.Message );
        }
      }
    }

    /// <summary>
    /// Builds a fresh entry for each dTable column and guesses its field from the header, ignoring
    /// case. Earlier columns take precedence, because a field already taken is not used again and
    /// the later column gets Pomin. Each entry receives its own copy of the field list for its
    /// combo.
    /// </summary>
    private void PrzyporzadkujPolaDoKolumn()
    {
      SchematNaDgv = new List<DGVRow>();
      ComboboxLista = PoleSchematuProduktu.Wszystkie();

      for( int i = 0; i < dTable.Columns.Count; i++ )
      {
        // Step one: a display name equal to the header.
        PoleSchematuProduktu polePodobne = ComboboxLista.Where( c => c.NazwaWyswietlana.ToLower() == dTable.Columns[i].ColumnName.ToLower() ).FirstOrDefault();

        if( polePodobne == null )
        {
          // Step two: the shortest display name that contains the header. An empty header is
          // contained in every name, so this step then picks the shortest display name.
          polePodobne = ComboboxLista.OrderBy( c => c.NazwaWyswietlana.Length ).FirstOrDefault( c => c.NazwaWyswietlana.ToLower().Contains( dTable.Columns[i].ColumnName.ToLower() ) );
        }
        if( polePodobne == null )
        {
          // Step three: the longest display name found inside the header. For example, a header
          // "Nazwa produktu PL" with no earlier match takes the longest name it contains.
          polePodobne = ComboboxLista.OrderByDescending( c => c.NazwaWyswietlana.Length ).FirstOrDefault( c => dTable.Columns[i].ColumnName.ToLower().Contains( c.NazwaWyswietlana.ToLower() ) );
        }

        PoleSchematuProduktu poleDoWstawienia = PoleSchematuProduktu.Pomin;

        // Guessing gives each field to one column at most; ComboBox_SelectionChanged keeps that
        // rule for single-use fields when the user edits the grid.
        if( polePodobne != null && !SchematNaDgv.Any( x => x.WybranePole.PoleSchematu == polePodobne.PoleSchematu ) )//nie może być kilka pól tego samego typu
        {
          poleDoWstawienia = polePodobne;
        }

        SchematNaDgv.Add( new DGVRow()
        {
          Index = i,
          ColExcel = dTable.Columns[i].ColumnName,
          WybranePole = poleDoWstawienia,
          ListaPol = ComboboxLista.ToList()
        } );
      }

      // Bound once here. Later changes to the entries need the rebind with null used elsewhere in
      // this control.
      dataGridView1.ItemsSource = SchematNaDgv;
    }

    /// <summary>
    /// Any sheet change reloads with a null sender, so errors stay silent and CSV keeps its stored
    /// options.
    /// </summary>
    private void arkuszeCombo_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      buttonWczytajArkusz_Click( null, null );
    }

    #endregion

    #region UI (zapis i odczyt ustawień)
    /// <summary>
    /// False while the constructor restores settings, and also while ComboBox_SelectionChanged puts
    /// a combo back. During those changes UI_Zapisz and the combo handler's own nested run do
    /// nothing.
    /// </summary>
    private bool UI_Zaladowane = false;

    /// <summary>
    /// With neither radio checked, ParametryTowarow keeps the mode it had.
    /// </summary>
    private void UstawWybranyRodzajSync()
    {
      if( updRadioButton.IsChecked.Value )
      {
        ParametryTowarow.RodzajSynchronizacjiTw = EProduktyRodzajOperacji.TylkoAktualizuj;
      }
      else if( updImpRadioButton.IsChecked.Value )
      {
        ParametryTowarow.RodzajSynchronizacjiTw = EProduktyRodzajOperacji.AktualizujImportuj;
      }
    }

    /// <summary>
    /// Runs on the UI thread before the worker starts. It reads the controls into the static
    /// ParametryTowarow and GlobalSettings, which the worker then reads. Without a recognition
    /// choice the old value stays, and a failure reading the separator setting keeps the old
    /// separator.
    /// </summary>
    private void PobierzUstawieniaSynchronizacji()
    {
      UstawWybranyRodzajSync();

      RozpoznawanieProduktow rp = comboBoxRozponajWg.SelectedItem as RozpoznawanieProduktow;
      if( rp != null )
      {
        ParametryTowarow.RozpoznajProduktWg = rp.RozpoznajProduktWg;
      }
      ParametryTowarow.UsunZdjecia = checkBoxUsunZdjeciaShop.IsChecked.Value;
      ParametryTowarow.UsunWarianty = checkBoxUsunWarianty.IsChecked.Value;
      ParametryTowarow.UsunKategorieDodatkowe = checkBoxUsunKategorieDodatkowe.IsChecked.Value;

      // RemoveProductPhotos takes the same check box as UsunZdjecia.
      GlobalSettings.RemoveProductPhotos = checkBoxUsunZdjeciaShop.IsChecked.Value;
      GlobalSettings.OnlyPricesUpdate = checkBoxTylkoCeny.IsChecked.Value;

      try
      {
        ParametryTowarow.SeparatorKategorii = Properties.Settings.Default.KategorieSeparator;
      }
      catch( Exception )
      {

      }

    }

    /// <summary>
    /// Called with false while an import runs and with true after it. The import button itself
    /// stays enabled so that it can stop the run.
    /// </summary>
    private void UI_UstawStatus( bool stan )
    {
      comboBoxRozponajWg.IsEnabled = stan;

      updRadioButton.IsEnabled = stan;
      updImpRadioButton.IsEnabled = stan;

      groupBoxUstawieniaSynchNexoShoper.IsEnabled = stan;

      zapiszSchematButton.IsEnabled = stan;
      otworzSchematButton.IsEnabled = stan;
      wyczyscSchematButton.IsEnabled = stan;
      buttonPrzegladaj.IsEnabled = stan;

      if( stan )
      {
        buttonImportuj.Content = "ROZPOCZNIJ WYSYŁANIE";
      }
      else
      {
        buttonImportuj.Content = "ZATRZYMAJ";
      }
    }

    /// <summary>
    /// Restores the recognition mode by its enum name, and the operation by the radio's caption
    /// text compared without case. A changed caption no longer matches values saved before. Errors
    /// are ignored and leave the defaults in place.
    /// </summary>
    private void UI_Wczytaj()
    {
      try
      {
        string rozpProdStr = Properties.Settings.Default.Prod_Rozpoznawanie;
        if( !string.IsNullOrWhiteSpace( rozpProdStr ) )
        {
          RozpoznawanieProduktow rozpPrd = RozpoznawanieProduktow.PobierzListe().FirstOrDefault( x => x.RozpoznajProduktWg.ToString() == rozpProdStr );
          if( rozpPrd != null )
          {
            comboBoxRozponajWg.SelectedItem = rozpPrd;
          }
        }
        string rodzOP = Properties.Settings.Default.Prod_Operacja;
        if( !string.IsNullOrWhiteSpace( rodzOP ) )
        {
          if( updRadioButton.Content.ToString().ToLower() == rodzOP.ToLower() )
          {
            updRadioButton.IsChecked = true;
          }
          else if( updImpRadioButton.Content.ToString().ToLower() == rodzOP.ToLower() )
          {
            updImpRadioButton.IsChecked = true;
          }
        }
      }
      catch( Exception )
      {
      }
    }

    /// <summary>
    /// Saves the same two settings after each change. It does nothing while UI_Zaladowane is false,
    /// and errors are ignored.
    /// </summary>
    private void UI_Zapisz()
    {
      if( UI_Zaladowane == true )
      {
        try
        {
          RozpoznawanieProduktow rozpProd = comboBoxRozponajWg.SelectedItem as RozpoznawanieProduktow;
          if( rozpProd != null )
          {
            Properties.Settings.Default.Prod_Rozpoznawanie = rozpProd.RozpoznajProduktWg.ToString();
          }

          if( updRadioButton.IsChecked == true )
          {
            Properties.Settings.Default.Prod_Operacja = updRadioButton.Content.ToString();
          }
          else if( updImpRadioButton.IsChecked == true )
          {
            Properties.Settings.Default.Prod_Operacja = updImpRadioButton.Content.ToString();
          }

          Properties.Settings.Default.Save();
        }
        catch( Exception )
        {  }
      }

    }
 
    #endregion

    #region wyświetlanie info pod kontrolkami


    private void buttonWyczyscLogi_Click( object sender, RoutedEventArgs e )
    {
      listBoxLogi.Items.Clear();
    }

    private void buttonKopiujLogi_Click( object sender, RoutedEventArgs e )
    {
      try
      {
        // Cast requires every entry to be a ListBoxItem. Otherwise it throws inside the try and
        // nothing is copied.
        string[] linijkiLogów = (from i in listBoxLogi.Items.Cast<ListBoxItem>()
                                 select i.Content.ToString()).ToArray();

        System.Windows.Clipboard.SetText( string.Join( Environment.NewLine, linijkiLogów ) );
      }
      catch( Exception )
      {
      }
    }

    /// <summary>
    /// The help key is "tw_" plus the control's Name, e.g. a control named buttonImportuj gives
    /// tw_buttonImportuj. Sources that are not controls get the general key.
    /// </summary>
    private void control_MouseEnter( object sender, MouseEventArgs e )
    {
      if( e.Source is Control )
      {
        WskazowkiPomoc.PobierzPomoc( textBlockPomocy, "tw_" + ( e.Source as Control ).Name );
      }
      else
      {
        WskazowkiPomoc.PobierzPomoc( textBlockPomocy, "Towary_Import" );
      }
    }

    private void labelWyslijSugestie_MouseUp( object sender, MouseButtonEventArgs e )
    {
      // Passes the licence NIP, the shop URL and the section name to the window, which is shown
      // modally.
      ZglosSugestieWindow zgl = new ZglosSugestieWindow( UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Towary" );
      zgl.ShowDialog();
    }

    private void labelZglosBlad_MouseUp( object sender, MouseButtonEventArgs e )
    {
      ZglosBladWindow zgl = new ZglosBladWindow( UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Towary" );
      zgl.ShowDialog();
    }
    #endregion

    #region Usuwanie grup wariantów
    /// <summary>
    /// The same button starts and cancels the deletion, and a cancel also asks for confirmation
    /// first. Nothing starts while the import worker runs. The import button stays disabled until
    /// this worker completes.
    /// </summary>
    private void buttonUsunGrupyWariantow_Click( object sender, RoutedEventArgs e )
    {
      var res = MessageBox.Show( "Usuniecie grup wariantów dodanych przez Importer spowoduje także usunięcie wariantów produktów, które ich używają.\n\nTa opcja usunie tylko grupy z przedrostkiem \"eL\".\n\nCzy na pewno usunąć te grupy wariantów z Shopera?", "Czy na pewno usunąć?", MessageBoxButton.YesNo, MessageBoxImage.Warning );
            
      if( res == MessageBoxResult.Yes )
      {
        try
        {
          if( impToShoperWorker.IsBusy )
          {
            MessageBox.Show( "Aktualnie trwa synchronizacja, więc nie można skorzystać z tej opcji.", "Proces w toku", MessageBoxButton.OK, MessageBoxImage.Error );
          }
          else if( usunGrupyWariantowWorker.IsBusy )
          {
            usunGrupyWariantowWorker.CancelAsync();
          }
          else
          {
            buttonImportuj.IsEnabled = false;
            usunGrupyWariantowWorker.RunWorkerAsync();
          }
        }
        catch( Exception )
        {
        }
      }
      
    }

    /// <summary>
    /// For each group picked by its name prefix, deletes every variant of every product in the
    /// group except the product's own base stock, then deletes the group. A failed variant or group
    /// is logged and the loops go on, and the group is deleted even when some variants failed.
    /// Progress is computed from the group index gr_i and the group count. Without a shop
    /// connection nothing runs, not even the final message.
    /// </summary>
    private void UsunGrupyWariantowWorker_DoWork( object sender, DoWorkEventArgs e )
    {
      if( UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony )
      {
        UstawieniaGlobalne.ShoperHelper.Products.OnPostepPrac += ShopAPI_OnPostepPrac;
        try
        {
          // The name prefix is the only test. Any group with a translation whose name starts with
          // "eL_", the prefix the importer gives its own groups, is selected.
          List<option_groups> grupyWariantowDoUsuniecia = UstawieniaGlobalne.ShoperHelper.Products.optGroupsManager.GetAll().Where( g => g.translations.Values.Any( t => t.name.StartsWith( "eL_" ) ) ).ToList();

          usunGrupyWariantowWorker.ReportProgress( -1, new WiadomoscLoga( "Znaleziono " + grupyWariantowDoUsuniecia.Count + " grup wariantów do usunięcia.", ERodzajInfo.Event ) );

          //LOOP po nazwach eLGRUPA....
          for( int gr_i = 0; gr_i < grupyWariantowDoUsuniecia.Count; gr_i++ )
          {
            string nazwaGrupyAura = "";
            try
            {
              // The first translation's name, in whatever language, is used only for log text.
              nazwaGrupyAura = grupyWariantowDoUsuniecia[gr_i].translations.Values.First().name;
              //LOOP po produktach w grupie
              var listaProduktow = UstawieniaGlobalne.ShoperHelper.Products.ProductsManager.GetByGroupID( grupyWariantowDoUsuniecia[gr_i].group_id );
              foreach( var produkt in listaProduktow )
              {
                //LOOP po wariantach produktu
                var listaWariantow = UstawieniaGlobalne.ShoperHelper.Products.ProductStocksManager.GetFrom( produkt.product_id );
                foreach( var wariant in listaWariantow )
                {
                  // Skips the stock whose ID equals the product's main stock, so the base product
                  // remains.
                  if( produkt.stock.stock_id != wariant.stock_id ) //nie usuwam wariantu bazowego produktu
                  {
                    // A product without a translation for GlobalSettings.LangID gives an empty name.
                    string nazwaWariantu = $"({wariant.code}) {produkt.translations.Values.Where( t => t.lang_id == GlobalSettings.LangID ).FirstOrDefault()?.name}";

                    try
                    {
                      if( UstawieniaGlobalne.ShoperHelper.Products.ProductStocksManager.Delete( wariant.stock_id ) )
                      { //usunięto wariant z produktu
                        usunGrupyWariantowWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( gr_i, grupyWariantowDoUsuniecia.Count ), new WiadomoscLoga( "Usunięto wariant: " + nazwaWariantu + " z grupy wariantów: " + nazwaGrupyAura, ERodzajInfo.Event ) );
                      }
                      else
                      {
                        usunGrupyWariantowWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( gr_i, grupyWariantowDoUsuniecia.Count ), new WiadomoscLoga( "Nie udało się usunąć wariantu: " + nazwaWariantu + " z grupy wariantów:" + nazwaGrupyAura + " - Shoper nie podał powodu błędu", ERodzajInfo.Blad ) );
                      }
                    }
                    catch( Exception ex )
                    {
                      usunGrupyWariantowWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( gr_i, grupyWariantowDoUsuniecia.Count ), new WiadomoscLoga( "Nie udało się usunąć wariantu: " + nazwaWariantu + " z grupy wariantów:" + nazwaGrupyAura + " - " + ex.Message, ERodzajInfo.Blad ) );
                    }
                  }
                  //koniec wariantów
                }
                //koniec produktów
              }


              //usuwam grupę wariantów po usunięciu wariantów
              if( UstawieniaGlobalne.ShoperHelper.Products.optGroupsManager.Delete( grupyWariantowDoUsuniecia[gr_i].group_id ) )
              {
                usunGrupyWariantowWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( gr_i, grupyWariantowDoUsuniecia.Count ), new WiadomoscLoga( "Usunięto grupę wariantów: " + nazwaGrupyAura, ERodzajInfo.Event ) );
              }
              else
              {
                usunGrupyWariantowWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( gr_i, grupyWariantowDoUsuniecia.Count ), new WiadomoscLoga( "Nie udało się usunąć grupy: " + nazwaGrupyAura + " - Shoper nie podał powodu błędu", ERodzajInfo.Blad ) );
              }

            }
            catch( Exception ex )
            {
              usunGrupyWariantowWorker.ReportProgress( ShoperSharp.Lib.Functions.ObliczProcent( gr_i, grupyWariantowDoUsuniecia.Count ), new WiadomoscLoga( "Nie udało się usunąć grupy: " + nazwaGrupyAura + " - " + ex.Message, ERodzajInfo.Blad ) );

            }
          }


        }
        catch( Exception ex )
        {
          usunGrupyWariantowWorker.ReportProgress( -1, new WiadomoscLoga( "Wystąpił nieoczekiwany błąd podczas usuwania grup wariantów: " + ex.Message, ERodzajInfo.Blad ) );
        }

        usunGrupyWariantowWorker.ReportProgress( -1, new WiadomoscLoga( "Zakończono usuwanie wariantów", ERodzajInfo.Wykonanie ) );
      }
    }

    /// <summary>
    /// Unlike the import handler, this one also ignores 0 and does not update the label.
    /// </summary>
    private void UsunGrupyWariantowWorker_ProgressChanged( object sender, ProgressChangedEventArgs e )
    {
      if( e.ProgressPercentage > 0 && e.ProgressPercentage <= 100 )
      {
        productsProgressBar.Value = e.ProgressPercentage;
      }
      if( e.UserState != null )
      {
        WiadomoscLoga msgLog = e.UserState as WiadomoscLoga;
        if( msgLog != null )
        {
          FunkcjeUI.DodajLogListBox( listBoxLogi, msgLog );
        }
      }
    }

    /// <summary>
    /// Sets the bar full and re-enables import, whether the run finished or was cancelled.
    /// </summary>
    private void UsunGrupyWariantowWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
    {
      productsProgressBar.Value = 100;
      buttonImportuj.IsEnabled = true;
      buttonUsunGrupyWariantow.Content = "Usuń grupy wariantów";
    }
    #endregion


    #region Nowe metody dla wysylania kontrolek 
    /// <summary>
    /// Each change is saved at once through UI_Zapisz.
    /// </summary>
    private void comboBoxRozponajWg_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UI_Zapisz();
    }


    /// <summary>
    /// Each change is saved at once through UI_Zapisz.
    /// </summary>
    private void radioButton_Checked(object sender, RoutedEventArgs e)
    {
      UI_Zapisz();
    }

    /// <summary>
    /// The grid row index is read from the TextBlock's ToolTip text. Text that is not a number, or
    /// a negative number, shows nothing.
    /// </summary>
    private void HelpIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (sender is TextBlock)
      {
        var senderText = sender as TextBlock;
        if (!string.IsNullOrWhiteSpace(senderText?.ToolTip?.ToString()) && int.TryParse(senderText.ToolTip.ToString(), out int idx) && idx > -1 && idx <= SchematNaDgv.Count)
        {
          MessageBox.Show( SchematNaDgv[idx].WybranePole.NazwaWyswietlana + ":\n\n" + SchematNaDgv[idx].WybranePole.OpisWyswietlany, "Opis pola" + SchematNaDgv[idx].WybranePole.NazwaWyswietlana, MessageBoxButton.OK, MessageBoxImage.Information );
        }
      }
    }

    /// <summary>
    /// Keeps single-use fields unique across rows. When a grid combo picks a field that is not
    /// JestMulti and another row already holds it, a warning shows that row counting from 1 and the
    /// previous field is put back. Example: Nazwa on row 0, picked again on row 3, shows "pozycji
    /// 1". An empty e.RemovedItems, as on the first binding, skips the check.
    /// </summary>
    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (UI_Zaladowane && e.RemovedItems.Count > 0)
      {
        var poleWczesniejWybrane = e.RemovedItems[0] as PoleSchematuProduktu;
        var senderCombo = sender as ComboBox;
        if (senderCombo != null && poleWczesniejWybrane != null)
        {
          var poleWybrane = senderCombo.SelectedItem as PoleSchematuProduktu;
          if (poleWybrane != null && !poleWybrane.JestMulti)
          {
            UI_Zaladowane = false;

            // The combo's ToolTip holds its row Index, so the search excludes the row being
            // edited. Putting the old item back raises this handler again, and the false flag set
            // above stops that nested run.
            if (!string.IsNullOrWhiteSpace(senderCombo?.ToolTip?.ToString()) && int.TryParse(senderCombo.ToolTip.ToString(), out int idx))
            {
              int znalezioneJuzPolePodanyTyp = SchematNaDgv.FindIndex(x => x.WybranePole.PoleSchematu == poleWybrane.PoleSchematu && x.Index != idx);

              if (znalezioneJuzPolePodanyTyp > -1)
              {
                MessageBox.Show( $"To pole jest już zaznaczone na pozycji {znalezioneJuzPolePodanyTyp + 1}", "Pole już wybrane", MessageBoxButton.OK, MessageBoxImage.Warning );
                
                //ReInit ten comboboxek żeby przywrócić mu poprzednią opcję
                senderCombo.SelectedItem = poleWczesniejWybrane;
              }
            }
            UI_Zaladowane = true;
          }
        }

      }

    }
    
    /// <summary>
    /// Sets the row named by the TextBlock's ToolTip to Pomin, but only when ComboboxLista contains
    /// a Pomin field, then rebinds the grid so the change shows.
    /// </summary>
    private void dgvButtonReset_Click(object sender, RoutedEventArgs e)
    {
      if (sender is TextBlock)
      {
        var senderText = sender as TextBlock;
        if (!string.IsNullOrWhiteSpace(senderText?.ToolTip?.ToString()) && int.TryParse(senderText.ToolTip.ToString(), out int idx) && idx > -1 && idx <= SchematNaDgv.Count)
        {
          if (ComboboxLista.FirstOrDefault(x => x.PoleSchematu == EPoleSchematuProduktu.Pomin) != null)
          {
            SchematNaDgv[idx].WybranePole = PoleSchematuProduktu.Pomin;
            dataGridView1.ItemsSource = null;
            dataGridView1.ItemsSource = SchematNaDgv;
          }
        }
      }
    }
    #endregion
  }
}
