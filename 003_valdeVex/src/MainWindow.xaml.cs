/*
 * Drives the main window: it links a store, reached through ShoperSharp's ShoperHelper, with a
 * licence server reached through ApiZenrilor, and keeps window geometry, connection fields and
 * named profiles in settings objects that UI_UserSettings.Manager loads and saves. At start the
 * constructor loads the profile list and the Start settings. When a profile has Glowny set, only
 * the geometry is restored, and Window_ContentRendered selects that profile so
 * listBoxProfile_SelectionChanged fills the fields, connects and checks the licence. Connect and
 * licence results go into the static UstawieniaGlobalne (helper, status, Demo flag) for the other
 * tabs. Calls made from code pass a null sender to the connect and licence handlers, which skips
 * their final save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;

using valdeVex.UI_UserSettings;

using System.Data.SqlClient;

using System.Windows.Interop;
using valdeVex.Properties;
using System.ComponentModel;
using ShoperSharp;
using ShoperSharp.Entities;

namespace valdeVex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set true at the end of the constructor. Until then listBoxProfile_SelectionChanged
        /// ignores selection changes, so filling the list during construction does not load a
        /// profile.
        /// </summary>
        public bool Zaladowany { get; private set; }

        SqlConnection sqlConn = new SqlConnection();

        SqlConnectionStringBuilder serverConnBuilder;

        string nieSkopiowanyPlik = "";
        List<string> PomijajBledyLista = new List<string>();
        bool uruchomBylKlikniety = false;

        /// <summary>
        /// Counts MouseEnter events only up to 1: the first one after start is swallowed, and every
        /// later one shows help for the hovered control.
        /// </summary>
        int countNajechania = 0;

        /// <summary>
        /// Start-up settings (shop fields, licence key and NIP, window geometry).
        /// UI_ZaladujDomyslne replaces it with the loaded instance, and UI_ZapiszDomyslne and
        /// Window_SizeChanged write it back.
        /// </summary>
        UI_UserSettings.Start UI_Start;
        /// <summary>
        /// Holds the stored profile list. Every WczytajListBoxProfili call replaces it with a
        /// freshly loaded object, so profile objects taken earlier no longer belong to it after an
        /// add, save or delete.
        /// </summary>
        UI_UserSettings.Profile Profile;

        /// <summary>
        /// Set once the user chose to discard unsaved category links, so the tab switches made by
        /// TabControl_SelectionChanged itself do not ask again. Cleared when tab 0 or tab 1 is
        /// selected.
        /// </summary>
        bool pytaloZapisParametrow = false;

        public MainWindow()
        {
            Thread.Sleep(100);
            InitializeComponent();

            // This default instance is kept if Manager.Wczytaj throws inside UI_ZaladujDomyslne.
            UI_Start = new UI_UserSettings.Start();
            
            // Must run before the checks below, which read Profile.ProfileLista.
            WczytajListBoxProfili();

            // Net effect of the three branches: the restore is limited to window geometry
            // (argument true) only when a stored profile has Glowny set, because
            // Window_ContentRendered will then select that profile and fill the shop and licence
            // fields from it. In every other case the fields come from the Start settings.
            if (Profile.ProfileLista != null && Profile.ProfileLista.Count > 0)
            {
                if (Profile.ProfileLista.Any(p => p.Glowny))
                {
                    UI_ZaladujDomyslne(true);
                    Zaladowany = true;
                }
                else
                {
                    UI_ZaladujDomyslne(false);
                    Zaladowany = true;
                }
            }
            else
            {
                UI_ZaladujDomyslne(false);
                Zaladowany = true;
            }

            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, expanderLicencja);
            try
            {
                // Started without being awaited because the method is async void; the version
                // labels fill in later, when the background request finishes.
                PobierzInfoONowejWersji();
            }
            catch (Exception) { }

            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "");

            // Gives the settings control references to this window's two synchronisation controls.
            Ustawienia_Ustawienia.SynchroTowaryWindow = Towary_Synchronizacja;
            Ustawienia_Ustawienia.SynchroStanyWindow = Stany_Synchronizacja;
        }

        
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs after the first render, when Zaladowany is already true, so setting
            // SelectedItem here raises listBoxProfile_SelectionChanged and loads the main profile.
            // The profiles expander is opened and the loading label shown first, so the label is
            // visible while that handler connects.
            if (Profile.ProfileLista != null && Profile.ProfileLista.Count > 0)
            {
                if (Profile.ProfileLista.Any(p => p.Glowny))
                {
                    expanderProfile.IsExpanded = true;
                    labelLadowanieProfilu.Visibility = Visibility.Visible;
                    FunkcjeUI.Refresh(labelLadowanieProfilu);

                    // With several Glowny profiles the first in list order wins; the add and save
                    // handlers refuse a second one.
                    var profilDoZaladowania = Profile.ProfileLista.Where(p => p.Glowny).First();

                    listBoxProfile.SelectedItem = profilDoZaladowania;
                }
            }
        }

        private void UI_ZaladujDomyslne(bool tylkoPodstawowe = false)
        {
            try
            {
                UI_Start = valdeVex.UI_UserSettings.Manager.Wczytaj(typeof(valdeVex.UI_UserSettings.Start)) as valdeVex.UI_UserSettings.Start;
                
                if (UI_Start.Window_StateMaxim)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }

                // Stored sizes are applied only when positive; a zero or negative value keeps the
                // size from XAML.
                if(UI_Start.Window_height > 0)
                    this.Height = UI_Start.Window_height;
                if (UI_Start.Window_width > 0)
                    this.Width = UI_Start.Window_width;
                // A stored position is applied only if it is not negative and not beyond the width
                // (or height) of the screen returned by Screen.FromHandle. For example,
                // Window_posX 1950 on a 1920-pixel-wide screen, or -1200 on a monitor left of the
                // primary one, leaves Left unchanged.
                if (UI_Start.Window_posX >= 0)
                {
                    if(UI_Start.Window_posX <= System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).Bounds.Width)
                        this.Left = UI_Start.Window_posX;
                }
                if (UI_Start.Window_posY >= 0)
                {
                    if(UI_Start.Window_posY <= System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).Bounds.Height)
                        this.Top = UI_Start.Window_posY;
                }

                // The shop, API and licence fields are filled only in the full restore; with
                // tylkoPodstawowe the selected profile supplies them.
                if (!tylkoPodstawowe)
                {
                    textBoxWWW.Text = UI_Start.SHOP_WWW;
                    textBoxApiUser.Text = UI_Start.SHOP_ApiUser;
                    textBoxApiPass.Password = UI_Start.SHOP_ApiKey;
                    textBoxKlucz.Text = UI_Start.Licencja_Klucz;
                    UstawieniaGlobalne.LicencjaNIP = UI_Start.Licencja_NIP;
                    
                    // Reconnects with the stored credentials only when the last save recorded a
                    // working connection. The null sender skips the handler's trailing save.
                    if (UI_Start.SHOP_SkonfigurowanoPolaczenie)
                    {
                        buttonPolaczZeSklepem_Click(null, null);
                    }

                    // The licence check follows in every full restore, also without a connection,
                    // since it reads only the key, NIP and address.
                    buttonSprawdzLicencje_Click(null, null);
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas wczytywania ustawień użytkownika:\n\n" + ex.Message);
            }
        }

        private void UI_ZapiszDomyslne()
        {
            try
            {
                UI_Start.SHOP_WWW = textBoxWWW.Text;
                UI_Start.SHOP_ApiUser = textBoxApiUser.Text;
                UI_Start.SHOP_ApiKey = textBoxApiPass.Password;

                // The stored connection flag mirrors the live status, so a session that ended
                // disconnected will not auto-connect at the next start.
                if (UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony)
                {
                    UI_Start.SHOP_SkonfigurowanoPolaczenie = true;
                }
                else
                {
                    UI_Start.SHOP_SkonfigurowanoPolaczenie = false;
                }

                // Licencja_NIP is read in UI_ZaladujDomyslne but not written here, so the stored
                // value stays as loaded.
                UI_Start.Licencja_Klucz = textBoxKlucz.Text;

                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    UI_Start.Window_StateMaxim = true;
                }
                else
                {
                    UI_Start.Window_StateMaxim = false;
                }

                UI_Start.Window_posX = this.Left;
                UI_Start.Window_posY = this.Top;
                UI_Start.Window_height = this.Height;
                UI_Start.Window_width = this.Width;

                valdeVex.UI_UserSettings.Manager.Zapisz(UI_Start);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas zapisywania ustawień użytkownika:\n\n" + ex.Message);
            }
        }

        async private void PobierzInfoONowejWersji()
        {
            // The installed version is shown at once, before the request that may take time.
            labelWersjaZainstalowana.Content = UstawieniaGlobalne.Wersja;
            
            try
            {
                // Runs the ApiZenrilor request on the thread pool; the await resumes on the UI
                // thread, so the code after it can set controls. Element 0 holds the newest
                // version string and element 1 an optional message. A null or shorter array ends
                // in the outer catch.
                string[] innfoLista = await Task.Run(() => ApiZenrilor.PobierzInfoWersji("excel", "shoper"));

                if (innfoLista[0] != null)
                {
                    textBoxWersjaNajnowszaWartosc.Text = innfoLista[0];

                    try
                    {
                        // Versions are compared part by part, so "1.1.10" counts as newer than
                        // "1.1.9" and "1.2.0" as newer than "1.1.1".
                        Version nasza = new Version(UstawieniaGlobalne.Wersja);
                        Version inna = new Version(innfoLista[0]);

                        // Equal versions colour the newest-version text as success. An older
                        // installed version colours the installed label as error and the newest
                        // text as warning. An installed version newer than the reported one
                        // changes no colour. A missing part compares lower, so installed "1.1"
                        // against reported "1.1.0" counts as older. A string Version cannot parse,
                        // such as a single number, leaves the text uncoloured.
                        if (inna == nasza)
                        {
                            textBoxWersjaNajnowszaWartosc.Foreground = UstawieniaGlobalne.KolorSukces;
                        }
                        else if (nasza < inna)
                        {
                            labelWersjaZainstalowana.Foreground = UstawieniaGlobalne.KolorBledu;
                            textBoxWersjaNajnowszaWartosc.Foreground = UstawieniaGlobalne.KolorOstrzezenia;
                        }

                    }
                    catch (Exception)
                    {

                    }
                }

                // The message box stays hidden unless the second element is non-null.
                if (innfoLista[1] != null)
                {
                    textBoxWersjaInfo.Visibility = Visibility.Visible;
                    textBoxWersjaInfo.Text = innfoLista[1];
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonPolaczZeSklepem_Click(object sender, RoutedEventArgs e)
        {
            // The summary labels are refreshed from the input fields before connecting, so this
            // happens even when the connection fails.
            PrzeniesDoDanychProfilu();

            try
            {
                // Spaces are stripped from the address and user, but the password is used as
                // typed.
                UstawieniaGlobalne.ShopBaseUrl = textBoxWWW.Text.Replace(" ", "");
                UstawieniaGlobalne.ShopApiUser = textBoxApiUser.Text.Replace(" ", "");
                UstawieniaGlobalne.ShopApiPass = textBoxApiPass.Password;

                // Replaces the global helper used by the other tabs. If this constructor throws,
                // the assignment does not happen and the old helper stays, while the three values
                // above already hold the new input.
                UstawieniaGlobalne.ShoperHelper = new ShoperHelper(UstawieniaGlobalne.ShopBaseUrl, UstawieniaGlobalne.ShopApiUser, UstawieniaGlobalne.ShopApiPass);
                try
                {
                    // A failure in the language lookup only shows a warning; the connection is
                    // still reported as made further down.
                    List<languages> jezykiLista = UstawieniaGlobalne.ShoperHelper.GetLangages();
                    Ustawienia_Ustawienia.comboBoxJezykSklepu.ItemsSource = jezykiLista;
                    Ustawienia_Ustawienia.comboBoxJezykSklepu.DisplayMemberPath = "locale";
                    Ustawienia_Ustawienia.comboBoxJezykSklepu.SelectedValuePath = "lang_id";
                    // -1 means no language was chosen by hand; the value also stays -1 if reading
                    // the setting throws.
                    long ustawioneRecznieIdJezyka = -1;
                    try
                    {
                        ustawioneRecznieIdJezyka = Properties.Settings.Default.Shop_IdJezyka;
                    }
                    catch (Exception) { }

                    languages jezykSklepu = null;
                    if (ustawioneRecznieIdJezyka == -1)
                    {
                        // Case-insensitive search on locale: "pl_PL" matches through "pl" and
                        // "en_US" does not. The first match in the shop's order wins.
                        jezykSklepu = jezykiLista.Where(l => l.locale.ToLower().Contains("pl") || l.locale.ToLower().Contains("polski") || l.locale.ToLower().Contains("polska")).FirstOrDefault();
                    }
                    else
                    {
                        jezykSklepu = jezykiLista.Where(l => l.lang_id == ustawioneRecznieIdJezyka).FirstOrDefault();
                    }

                    // If no language matches, GlobalSettings.LangID and LangCode keep their
                    // earlier values.
                    if (jezykSklepu != null)
                    {
                        GlobalSettings.LangID = jezykSklepu.lang_id;
                        GlobalSettings.LangCode = jezykSklepu.locale;

                        Ustawienia_Ustawienia.comboBoxJezykSklepu.SelectedItem = jezykSklepu;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd przy pobieraniu ID języka polskiego ze sklepu:\n\n" + ex.Message, "Ostrzeżenie", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                try
                {
                    // Errors from the category request are ignored, and Towary_Kategorie is not
                    // given a new list.
                    List<ShoperSharp.Entities.category_tree_filled> kategorieLista = UstawieniaGlobalne.ShoperHelper.Products.PobierzDrzewkoKategorii();
                    Towary_Kategorie.UstawKategorieZeSklepu(kategorieLista);
                }
                catch (Exception)
                {

                }

                // Reached whenever the ShoperHelper constructor returned, even if both requests
                // above failed.
                labelStatusPolaczeniaAPI.Content = "Połączono";
                labelStatusExpAPI.Content = "Połączono";
                UstawieniaGlobalne.StatusPolaczeniaShoper = EStatusPolaczeniaShoper.Polaczony;
                // Saved once the status is Polaczony, so SHOP_SkonfigurowanoPolaczenie records the
                // connection also when it was made at start-up.
                UI_ZapiszDomyslne();
                ZmienExpanderNaZielono(expanderPolaczenieAPI);

                // The licence check runs after every successful connect, using whatever key and
                // NIP are current at that moment.
                buttonSprawdzLicencje_Click(null, null);
            }
            catch (Exception ex)
            {
                // On failure the category tree is emptied and rebuilt, so no categories from an
                // earlier shop remain shown.
                Towary_Kategorie.UstawKategorieZeSklepu(null);
                Towary_Kategorie.BudujDrzewko();

                MessageBox.Show(ex.Message);

                labelStatusPolaczeniaAPI.Content = "Błąd połączenia";
                labelStatusExpAPI.Content = "Błąd połączenia";
                UstawieniaGlobalne.StatusPolaczeniaShoper = EStatusPolaczeniaShoper.BladPolaczenia;
                ZmienExpanderNaCzerwono(expanderPolaczenieAPI);
            }

            // Only a real click saves again; after a failure this stores
            // SHOP_SkonfigurowanoPolaczenie as false. Calls from Enter, start-up and profile
            // loading pass null and skip this save.
            if (sender != null) UI_ZapiszDomyslne();
        }

        private void buttonSprawdzLicencje_Click(object sender, RoutedEventArgs e)
        {
            PrzeniesDoDanychProfilu();
            // Demo starts true, and only the path for an active key of the matching ERP type
            // clears it; every other outcome leaves demo mode on.
            UstawieniaGlobalne.Demo = true;

            UstawieniaGlobalne.LicencjaKlucz = textBoxKlucz.Text;
            // The server query uses the address as typed, while the key it is compared with has
            // its spaces removed: " AB 12 " compares as "AB12".
            UstawieniaGlobalne.LicencjaAdresWWW = textBoxWWW.Text;

            UstawieniaGlobalne.ShopBaseUrl = textBoxWWW.Text;


            // The key "demo", in any letter case, skips the server and keeps demo mode with a
            // green expander.
            if (textBoxKlucz.Text.ToLower() != "demo")
            {
                string kluczPorownania = textBoxKlucz.Text.Replace(" ", "").Trim();
                string formatDaty = "dd-MM-yyyy";
                try
                {
                    Licencja licencja = ApiZenrilor.PobierzLicencje(UstawieniaGlobalne.LicencjaNIP, textBoxWWW.Text);
                    // Decision order: first an empty key from the server; then, for a matching
                    // key, expiry, block and ERP type; then a different key on a still-valid
                    // licence; then a different key on an expired one. Each outcome writes the
                    // same text to both label pairs.
                    if (licencja.Klucz != null && licencja.Klucz != "")
                    {
                        if (licencja.Klucz == kluczPorownania)
                        {
                            // WaznaDo is compared with the local DateTime.Now, time of day
                            // included.
                            if (licencja.WaznaDo >= DateTime.Now)
                            {
                                if (!licencja.Zablokowana)
                                {
                                    // A valid key issued for another ERP type is rejected and demo
                                    // mode stays on; only "excel", in any letter case, activates
                                    // it.
                                    if (licencja.Erp.ToLower() != "excel")
                                    {
                                        labelStatusLicencji.Content = "Błąd:";
                                        labelStatusLicencjiDo.Content = "Klucz dla wersji " + licencja.Erp;
                                        labelStatusLicencjiDo.Foreground = UstawieniaGlobalne.KolorBledu;
                                        labelStatusExpLicencji.Content = "Błąd:";
                                        labelStatusExpLicencjiDo.Content = "Klucz dla wersji " + licencja.Erp;
                                        labelStatusExpLicencjiDo.Foreground = UstawieniaGlobalne.KolorBledu;

                                        ZmienExpanderNaCzerwono(expanderLicencja);

                                        expanderLicencja.IsExpanded = true;
                                        UstawieniaGlobalne.Demo = true;
                                    }
                                    else
                                    {
                                        labelStatusLicencji.Content = "Aktywna";
                                        // The expiry date is shown as day, month and four-digit
                                        // year joined by dashes.
                                        labelStatusLicencjiDo.Content = "do " + licencja.WaznaDo.ToString(formatDaty);
                                        labelStatusLicencjiDo.Foreground = UstawieniaGlobalne.KolorSukces;
                                        labelStatusExpLicencji.Content = "Aktywna";
                                        labelStatusExpLicencjiDo.Content = "do " + licencja.WaznaDo.ToString(formatDaty);
                                        labelStatusExpLicencjiDo.Foreground = UstawieniaGlobalne.KolorSukces;

                                        ZmienExpanderNaZielono(expanderLicencja);

                                        expanderLicencja.IsExpanded = false;
                                        UstawieniaGlobalne.Demo = false;
                                    }
                                }
                                else
                                {
                                    // The heading gets a colon only when a non-empty reason
                                    // follows.
                                    labelStatusLicencji.Content = licencja.ZablokowanaPowod != "" ? $"Zablokowana:" : "Zablokowana";
                                    labelStatusLicencjiDo.Content = $"{licencja.ZablokowanaPowod}";
                                    labelStatusLicencjiDo.Foreground = UstawieniaGlobalne.KolorBledu;
                                    labelStatusExpLicencji.Content = licencja.ZablokowanaPowod != "" ? $"Zablokowana:" : "Zablokowana";
                                    labelStatusExpLicencjiDo.Content = $"{licencja.ZablokowanaPowod}";
                                    labelStatusExpLicencjiDo.Foreground = UstawieniaGlobalne.KolorBledu;

                                    ZmienExpanderNaCzerwono(expanderLicencja);

                                    expanderLicencja.IsExpanded = false;
                                    UstawieniaGlobalne.Demo = true;
                                }
                            }
                            else
                            {
                                labelStatusLicencji.Content = "Wygasła";
                                labelStatusLicencjiDo.Content = licencja.WaznaDo.ToString(formatDaty);
                                labelStatusLicencjiDo.Foreground = UstawieniaGlobalne.KolorBledu;
                                labelStatusExpLicencji.Content = "Wygasła";
                                labelStatusExpLicencjiDo.Content = licencja.WaznaDo.ToString(formatDaty);
                                labelStatusExpLicencjiDo.Foreground = UstawieniaGlobalne.KolorBledu;

                                ZmienExpanderNaCzerwono(expanderLicencja, true);
                            }
                        }
                        else if(licencja.Klucz != kluczPorownania && licencja.WaznaDo >= DateTime.Now)
                        {
                            labelStatusLicencji.Content = "Błędny klucz";
                            labelStatusLicencjiDo.Content = "";
                            labelStatusExpLicencji.Content = "Błędny klucz";
                            labelStatusExpLicencjiDo.Content = "";

                            ZmienExpanderNaCzerwono(expanderLicencja, true);
                        }
                        else
                        {
                            labelStatusLicencji.Content = "Błąd licencji";
                            labelStatusLicencjiDo.Content = "";
                            labelStatusExpLicencji.Content = "Błąd licencji";
                            labelStatusExpLicencjiDo.Content = "";

                            ZmienExpanderNaCzerwono(expanderLicencja, true);
                        }
                    }
                    else
                    {
                        labelStatusLicencji.Content = "Brak takiej licencji";
                        labelStatusLicencjiDo.Content = "";
                        labelStatusExpLicencji.Content = "Brak takiej licencji";
                        labelStatusExpLicencjiDo.Content = "";

                        ZmienExpanderNaCzerwono(expanderLicencja, true);
                    }
                }
                catch (Exception)
                {
                    // Any exception from the request or the checks above is shown as a licence
                    // server error and switches demo mode on.
                    labelStatusLicencji.Content = "Błąd serwera licencji";
                    labelStatusLicencjiDo.Content = "";
                    labelStatusExpLicencji.Content = "Błąd serwera licencji";
                    labelStatusExpLicencjiDo.Content = "";

                    ZmienExpanderNaCzerwono(expanderLicencja, true);
                }
            }
            else
            {
                UstawieniaGlobalne.Demo = true;

                labelStatusLicencji.Content = "DEMO";
                labelStatusExpLicencji.Content = "DEMO";

                ZmienExpanderNaZielono(expanderLicencja);
            }

            // The address is read on the UI thread before Task.Run, because WPF controls may only
            // be read on the thread that created them. The log call then runs in the background
            // and is not awaited.
            string shopUrl = textBoxWWW.Text;
            Task.Run(() =>
            {
                ApiZenrilor.WyslijLog("brak", shopUrl, "start", "licencja");
            });

            // Same rule as in the connect handler: only a real click saves the settings.
            if (sender != null) UI_ZapiszDomyslne();
        }

        public void ZmienExpanderNaZielono(Expander expander)
        {
            // An alpha of 20 out of 255 gives a faint green tint over the expander.
            expander.Background = new SolidColorBrush(Color.FromArgb(20, 06, 122, 27));
        }

        /// <summary>
        /// Applies the same faint tint in red. ZmienNaDemo also switches demo mode on; the licence
        /// failure paths use it.
        /// </summary>
        public void ZmienExpanderNaCzerwono(Expander expander, bool ZmienNaDemo = false)
        {
            expander.Background = new SolidColorBrush(Color.FromArgb(20, 211, 05, 05));
            if (ZmienNaDemo)
            {
                UstawieniaGlobalne.Demo = true;
            }
        }

        private void textBoxApi_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the API fields connects like the button but with a null sender, so the
            // handler's final save is skipped; a successful connect still saves inside its try
            // block.
            if (e.Key == Key.Return)
            {
                buttonPolaczZeSklepem_Click(null, null);
            }
        }

        private void textBoxLicencja_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the key field runs the licence check without its final save.
            if (e.Key == Key.Return)
            {
                buttonSprawdzLicencje_Click(null, null);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link target is handed to Process.Start, and marking the event handled stops it
            // from being routed further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            // Help is looked up for the control the handler is attached to; a sender that is not a
            // Control is passed as null.
            if (countNajechania > 0) WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as Control);
            else countNajechania += 1;
        }

        private void control_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // The sender is the window, which is a Control in WPF, so this shows the window's own
            // help.
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as Control);
        }

        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Both report windows open modally and receive the current NIP and shop address from
            // UstawieniaGlobalne.
            ZglosSugestieWindow zglosSugestieWindow = new ZglosSugestieWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "");
            zglosSugestieWindow.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosBladWindow zglosBladWindow = new ZglosBladWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "");
            zglosBladWindow.ShowDialog();
        }

        private void tamItemStart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the start tab asks the server for version information again.
            PobierzInfoONowejWersji();
        }

        private void tabItemStany_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // IsMouseOver is true while the pointer is over the category or synchronisation
            // controls. Clicks inside them that bubble up here are therefore ignored, and only
            // clicks outside them react.
            if (!Towary_Kategorie.IsMouseOver && !Towary_Synchronizacja.IsMouseOver)
            {
                if (TowaryKategorieTab.IsSelected)
                {
                    if(UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony)
                    {
                        // The tree is built on the first visit only. Later visits reuse it until
                        // it is cleared, for example by a failed connect.
                        if (Towary_Kategorie.kategorieZbudowane == null || Towary_Kategorie.kategorieZbudowane.Count <= 0)
                        {
                            Towary_Kategorie.BudujDrzewko();
                        }
                    }
                    else
                    {
                        // Without a connection the tree is not built, and the loading label shows
                        // the no-connection text.
                        Towary_Kategorie.labelLadowanie.Content = "Brak połączenia";
                    }

                    WskazowkiPomoc.PobierzPomoc(Towary_Kategorie.textBlockPomocy, "Towary_Kategorie");
                }
                else if (TowarySynchronizacjaTab.IsSelected)
                {
                    WskazowkiPomoc.PobierzPomoc(Towary_Synchronizacja.textBlockPomocy, "Towary_Import");
                }
            }
        }
        
        

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing always saves, so the last window geometry and the connection flag reach the
            // Start settings.
            UI_ZapiszDomyslne();

        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards leaving the category tab (index 0) with unsaved links. Trace: the user edits
            // on tab 0 and picks tab 2, which brings up the prompt. Yes sets index 0, which
            // re-enters this handler and clears the flag. No sets the flag, drops the edits,
            // reloads the categories and reselects tab 2; that re-entry sees edytowany false and
            // does not ask again.
            if (TabControlTowary.SelectedIndex != 0 && Towary_Kategorie.edytowany && !pytaloZapisParametrow)
            {
                int selectedTabId = TabControlTowary.SelectedIndex;
                if (MessageBox.Show("Nie zapisano zmienionych powiązań.\n\nCzy chcesz wrócić i zapisać powiązania?", "Nie zapisano zmian", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    TabControlTowary.SelectedIndex = 0;
                }
                else
                {
                    pytaloZapisParametrow = true;
                    Towary_Kategorie.edytowany = false;
                    Towary_Kategorie.buttonOdswiezKat_Click(null, null);
                    TabControlTowary.SelectedIndex = selectedTabId;
                }
            }
            else if (TabControlTowary.SelectedIndex == 0) 
            { 
                pytaloZapisParametrow = false;
                
            }

            // Selecting tab 1 also clears the flag, so the next departure from tab 0 with new
            // edits asks again.
            if (TabControlTowary.SelectedIndex == 1)
            {
                pytaloZapisParametrow = false;
            }
        }

        private void comboBoxOperatorNexo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing an operator only refreshes the summary labels.
            PrzeniesDoDanychProfilu();
        }

        /// <summary>
        /// Saves geometry on every size change, apart from the save on close. Errors are ignored,
        /// so resizing never shows a message. Moving the window without resizing does not raise
        /// this event.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    UI_Start.Window_StateMaxim = true;
                }
                else
                {
                    UI_Start.Window_StateMaxim = false;
                }

                UI_Start.Window_posX = this.Left;
                UI_Start.Window_posY = this.Top;
                UI_Start.Window_height = this.Height;
                UI_Start.Window_width = this.Width;

                valdeVex.UI_UserSettings.Manager.Zapisz(UI_Start);
            }
            catch (Exception)
            {
            }
        }

        private void buttonDodajProfil_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty name is refused; a name made of spaces passes.
            if (textBoxNazwaProfilu.Text == "")
            {
                MessageBox.Show("Nazwa profilu nie może być pusta");
                return;
            }

            // Czy nazwa profilu jest zajęta
            if (Profile.ProfileLista.Any(p => p.Nazwa != null && p.Nazwa.ToLower() == textBoxNazwaProfilu.Text.ToLower()))
            {
                MessageBox.Show("Nie można dodać nowego profilu, jeśli istnieje już zapisany o takiej nazwie.");
                return;
            }

            // At most one profile may be the main one; adding a second main profile is refused
            // before anything is saved.
            if (checkBoxProfilGlowny.IsChecked.Value)
            {
                if (Profile.ProfileLista.Any(p => p.Glowny))
                {
                    MessageBox.Show("Nie można dodać jako profil główny, ponieważ główny już istnieje. Usuń lub odznacz profil główny, aby dodać inny.");
                    return;
                }
            }

            try
            {
                UI_UserSettings.Profil profil = new UI_UserSettings.Profil();
                // Fields are copied from the current inputs and connection status, so a profile
                // added while not connected will not connect when loaded.
                PrzygotujProfilDoZapisu(profil);

                Profile.ProfileLista.Add(profil);
                // The whole list is written and then read back, which replaces Profile and its
                // items and clears the list selection.
                valdeVex.UI_UserSettings.Manager.Zapisz(Profile);

                WczytajListBoxProfili();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas zapisywania profilu:\n\n" + ex.Message);
            }
        }

        private void buttonZapiszProfil_Click(object sender, RoutedEventArgs e)
        {
            var profil = listBoxProfile.SelectedItem as UI_UserSettings.Profil;
            if (profil != null)
            {
                // Renaming "Shop" to "SHOP" passes the duplicate check below, because the only
                // case-insensitive match is the selected profile itself, which the p.Nazwa !=
                // profil.Nazwa test excludes.
                if (textBoxNazwaProfilu.Text == "")
                {
                    MessageBox.Show("Nazwa profilu nie może być pusta");
                    return;
                }

                // Czy po zmianie nazwa profilu jest zajęta
                if (Profile.ProfileLista.Any(p => p.Nazwa != null && p.Nazwa.ToLower() == textBoxNazwaProfilu.Text.ToLower() && p.Nazwa != profil.Nazwa))
                {
                    MessageBox.Show("Nie można zapisać profilu, ponieważ istnieje już inny o takiej nazwie.");
                    return;
                }

                // The main-flag check also excludes the selected profile by name, so re-saving the
                // current main profile is allowed.
                if (checkBoxProfilGlowny.IsChecked == true)
                {
                    if (Profile.ProfileLista.Any(p => p.Glowny && profil.Nazwa != p.Nazwa))
                    {
                        MessageBox.Show("Nie można zapisać jako profil główny, ponieważ główny już istnieje. Usuń lub odznacz profil główny, aby móc zapisać.");
                        return;
                    }
                }
                
                if (MessageBox.Show("Czy na pewno zapisać zmiany na tym profilu?", "Czy zapisać?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        // The list entry is found by the selected profile's current name and then
                        // overwritten from the input fields, which renames it when the name box
                        // has changed.
                        var selectedProfil = Profile.ProfileLista.Where(p => p.Nazwa == profil.Nazwa).FirstOrDefault();
                        PrzygotujProfilDoZapisu(selectedProfil);

                        valdeVex.UI_UserSettings.Manager.Zapisz(Profile);

                        WczytajListBoxProfili();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Błąd podczas zapisywania profilu:\n\n" + ex.Message);
                    }
                }
            }
        }

        private void buttonUsunProfil_Click(object sender, RoutedEventArgs e)
        {
            if(MessageBox.Show("Czy na pewno usunąć ten profil?", "Czy usunąć?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                try
                {
                    // With no selection the cast gives null and reading Nazwa throws, which lands
                    // in the catch and shows the error box. Removing a null entry leaves the list
                    // unchanged.
                    var selectedNazwa = ((UI_UserSettings.Profil)listBoxProfile.SelectedItem).Nazwa;
                    var profilDoUsuniecia = Profile.ProfileLista.Where(p => p.Nazwa == selectedNazwa).FirstOrDefault();

                    Profile.ProfileLista.Remove(profilDoUsuniecia);
                    valdeVex.UI_UserSettings.Manager.Zapisz(Profile);

                    WczytajListBoxProfili();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd podczas zapisywania profilu:\n\n" + ex.Message);
                }
            }
        }

        private void listBoxProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Zaladowany)
            {
                try
                {
                    var profil = listBoxProfile.SelectedItem as UI_UserSettings.Profil;

                    if (profil != null)
                    {
                        // The loading label is collapsed again only when the profile is found, so
                        // after an exception it stays visible.
                        labelLadowanieProfilu.Visibility = Visibility.Visible;
                        FunkcjeUI.Refresh(labelLadowanieProfilu);
                        Thread.Sleep(500);

                        var selectedProfil = Profile.ProfileLista.Where(p => p.Nazwa == profil.Nazwa).FirstOrDefault();
                        if(selectedProfil != null)
                        {
                            buttonZapiszProfil.IsEnabled = true;

                            // The shop fields must be filled before buttonPolaczZeSklepem_Click,
                            // which reads them. A successful connect there also saves them as the
                            // Start settings, so the last loaded profile's shop becomes the
                            // start-up default.
                            textBoxWWW.Text = selectedProfil.SHOP_WWW;
                            textBoxApiUser.Text = selectedProfil.SHOP_ApiUser;
                            textBoxApiPass.Password = selectedProfil.SHOP_ApiKey;
                            if (selectedProfil.SHOP_SkonfigurowanoPolaczenie)
                            {
                                buttonPolaczZeSklepem_Click(null, null);
                            }
                            else
                            {
                                // A profile saved without a connection keeps nothing of the previous
                                // shop.
                                UstawieniaGlobalne.ShoperHelper = null;
                                UstawieniaGlobalne.StatusPolaczeniaShoper = EStatusPolaczeniaShoper.Niepolaczony;
                                labelStatusPolaczeniaAPI.Content = "Brak połączenia";
                                labelStatusExpAPI.Content = "Brak połączenia";
                                Towary_Kategorie.UstawKategorieZeSklepu(null);
                                Towary_Kategorie.BudujDrzewko();
                            }
                            // The key and NIP are set only after the connect, whose own licence
                            // check therefore ran with the previous values; the call below repeats
                            // the check with this profile's key and NIP.
                            textBoxNazwaProfilu.Text = selectedProfil.Nazwa;
                            textBoxKlucz.Text = selectedProfil.Licencja_Klucz;
                            UstawieniaGlobalne.LicencjaNIP = selectedProfil.Licencja_NIP;

                            // checkBoxZapisujHasloNexo is read from and saved to ERP_Uruchamiaj.
                            checkBoxZapisujHasloNexo.IsChecked = selectedProfil.ERP_Uruchamiaj;
                            checkBoxProfilGlowny.IsChecked = selectedProfil.Glowny;
                            
                            buttonSprawdzLicencje_Click(null, null);

                            labelLadowanieProfilu.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // With no selection, such as after the list is reloaded, saving is
                        // disabled.
                        buttonZapiszProfil.IsEnabled = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd podczas wczytywania profilu:\n\n" + ex.Message);
                }
            }
        }

        private void listBoxProfile_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
        }

        private void PrzygotujProfilDoZapisu(Profil profil)
        {
            // Licencja_NIP is not set here.
            profil.Nazwa = textBoxNazwaProfilu.Text;
            profil.SHOP_WWW = textBoxWWW.Text;
            profil.SHOP_ApiUser = textBoxApiUser.Text;
            profil.SHOP_ApiKey = textBoxApiPass.Password;
            // The connection flag records the live status at save time, not whether the fields are
            // filled.
            profil.SHOP_SkonfigurowanoPolaczenie = UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony ? true : false;
            profil.Licencja_Klucz = textBoxKlucz.Text;
            profil.ERP_Uruchamiaj = checkBoxZapisujHasloNexo.IsChecked.Value;
            profil.Glowny = checkBoxProfilGlowny.IsChecked.Value;
        }

        private void WczytajListBoxProfili()
        {
            try
            {
                // Reloads from storage each time instead of reusing the in-memory list.
                Profile = UI_UserSettings.Manager.Wczytaj(typeof(UI_UserSettings.Profile)) as UI_UserSettings.Profile;
                // Clearing ItemsSource first makes the ListBox rebuild its items even if the same
                // list instance comes back, since assigning an unchanged value raises no change.
                listBoxProfile.ItemsSource = null;
                listBoxProfile.ItemsSource = Profile.ProfileLista;
                listBoxProfile.DisplayMemberPath = "Nazwa";
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas ładowania profili:\n\n" + ex.Message);
            }
        }

        private void PrzeniesDoDanychProfilu()
        {
            try
            {
                labelDomena.Content = textBoxWWW.Text;
                // The password is shown as one asterisk per character; 8 characters give ********.
                labelApiPass.Content = new string('*', textBoxApiPass.Password.Length);
                labelApiUser.Content = textBoxApiUser.Text.Replace(" ", "");
                
                labelNIP.Content = UstawieniaGlobalne.LicencjaNIP;
                labelKluczLicencji.Content = textBoxKlucz.Text;
            }catch(Exception){}
        }

        private void buttonAnkieta_Click(object sender, RoutedEventArgs e)
        {
            AnkietaWindow ank = new AnkietaWindow();
            // The survey window opens modeless, unlike the report windows.
            ank.Show();
        }

        private void Towary_Synchronizacja_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
