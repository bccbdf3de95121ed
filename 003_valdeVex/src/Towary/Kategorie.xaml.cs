/*
 * Lets the user build a category tree from one column of a spreadsheet or CSV file and add the
 * categories the shop lacks through the ShoperSharp API. It shows them next to the categories
 * already in the shop. The path runs like this: buttonPrzegladaj_Click picks a file, the loaders
 * fill dTable and the sheet and column combo boxes, buttonWczytajKategorie_Click splits each cell
 * by the separator into kategorieWczytane, and BudujDrzewko merges that tree by name with the shop
 * tree in kategorieSklep into kategorieZbudowane, which the TreeView shows. Sending re-reads the
 * file, then a BackgroundWorker walks kategorieWczytane level by level and creates only categories
 * whose name is not found under the same parent; when it completes, the tree is reloaded from the
 * shop. Names are compared ignoring case throughout. The control also deletes shop categories,
 * removes category links and saves the separator in application settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using ProgressBar = System.Windows.Controls.ProgressBar;
using System.ComponentModel;
using ShoperSharp.Entities;
using ShoperSharp;
using OfficeOpenXml;
using Microsoft.Win32;
using Application = System.Windows.Application;
using valdeVex.Dialogi;

namespace valdeVex.Towary
{
    /// <summary>
    /// Interaction logic for Kategorie.xaml
    /// </summary>
    public partial class Kategorie : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Category tree last fetched from the shop. BudujDrzewko replaces it with a copy sorted by
        /// id, and when it is null the tree view is cleared.
        /// </summary>
        private List<category_tree_filled> kategorieSklep = new List<category_tree_filled>();
        /// <summary>
        /// Runs the upload off the UI thread. It is set up in the constructor to report progress
        /// and accept cancellation, and its IsBusy state is what turns the send button into a stop
        /// button.
        /// </summary>
        private BackgroundWorker bgWorkerWyslijKategorie = new BackgroundWorker();
        /// <summary>
        /// Rows of the loaded sheet or CSV. It starts empty and each loader replaces it, so reading
        /// categories before any file is loaded yields no categories and only rebuilds the tree.
        /// </summary>
        private DataTable dTable = new DataTable();
        private string NazwaWczytanegoPliku = "";
        /// <summary>
        /// Tree parsed from the file, with one node per distinct path prefix and every node marked
        /// Nowa. The worker reads it directly when sending, and refreshing from the shop clears it.
        /// </summary>
        private List<KategoriaDrzewka> kategorieWczytane = new List<KategoriaDrzewka>();

        /// <summary>
        /// Public flag set when category links are removed or changed, and reset whenever an upload
        /// is started or stopped.
        /// </summary>
        public bool edytowany = false;
        /// <summary>
        /// Stays false while the constructor runs, so UI_Zapisz cannot write settings during setup.
        /// </summary>
        private bool UI_Zaladowane = false;

        /// <summary>
        /// Merged tree bound to shopCategoryTree. It is null until the first BudujDrzewko, which
        /// creates a new list on each call.
        /// </summary>
        public List<KategoriaDrzewka> kategorieZbudowane;
        /// <summary>
        /// Pointer position at the left-button press, relative to the root element, compared on
        /// move against the system drag distances.
        /// </summary>
        Point startPoint;

        public Kategorie()
        {
            InitializeComponent();

            // Progress reports carry log messages as UserState. DoWork polls for cancellation
            // before each category.
            bgWorkerWyslijKategorie.WorkerReportsProgress = true;
            bgWorkerWyslijKategorie.WorkerSupportsCancellation = true;

            bgWorkerWyslijKategorie.DoWork += new DoWorkEventHandler(bgWorkerWyslijKategorie_DoWork);
            bgWorkerWyslijKategorie.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerWyslijKategorie_RunWorkerCompleted);
            bgWorkerWyslijKategorie.ProgressChanged += new ProgressChangedEventHandler(bgWorkerWyslijKategorie_ProgressChanged);

            // Settings are read before the flag is raised, so nothing is saved back while the
            // initial values load.
            UI_Wczytaj();
            UI_Zaladowane = true;
        }

        private void UI_ZmienStatus(bool stan)
        {
            // Locks the tree, the file and settings groups and the refresh button during an
            // upload. The send button is not in this list, so it stays usable as the stop button.
            shopCategoryTree.IsEnabled = stan;
            groupBoxWczytajPlik.IsEnabled = stan;
            groupBoxUstawienia.IsEnabled = stan;
            buttonOdswiezKat.IsEnabled = stan;
        }

        private void UI_Wczytaj()
        {
            try
            {
                // If reading the setting fails, the exception is swallowed, and both the textbox
                // and ParametryTowarow.SeparatorKategorii keep whatever they held.
                textBoxSeparator.Text = Properties.Settings.Default.KategorieSeparator;
                ParametryTowarow.SeparatorKategorii = Properties.Settings.Default.KategorieSeparator;
            }
            catch (Exception)
            {
                //to podtrzymanie, zeby nie wywalalo
            }
        }

        private void UI_Zapisz()
        {
            if (UI_Zaladowane)
            {
                try
                {
                    // An empty separator is never stored, but Save is still called for the other
                    // settings.
                    if (textBoxSeparator.Text.Length > 0)
                    {
                        Properties.Settings.Default.KategorieSeparator = textBoxSeparator.Text;
                        // ParametryTowarow.SeparatorKategorii changes only here and in UI_Wczytaj.
                        // Typing in the textbox therefore changes the saved setting but not this
                        // value.
                        ParametryTowarow.SeparatorKategorii = Properties.Settings.Default.KategorieSeparator;
                    }

                    Properties.Settings.Default.Save();
                }
                catch (Exception)
                {
                    //to podtrzymanie, zeby nie wywalalo
                }
            }
        }

        /// <summary>
        /// Buduje drzewko z kategorii pobranych ze sklepu i kategorii wczytanych z pliku
        /// </summary>
        public void BudujDrzewko()
        {

            labelLadowanie.Visibility = Visibility.Visible;
            try
            {
                // The loading label is stretched over the tree and refreshed before the build,
                // which then runs on the UI thread.
                labelLadowanie.Width = shopCategoryTree.ActualWidth;
                labelLadowanie.Visibility = Visibility.Visible;
                FunkcjeUI.Refresh(labelLadowanie);

                // A new list on each call. Shop nodes are built anew, so Expand or Selected state
                // set on the old shop nodes is not carried over.
                kategorieZbudowane = new List<KategoriaDrzewka>();

                #region kategorie drzewko
                if (kategorieSklep != null)
                {
                    //dodawanie głównych kategorii
                    kategorieSklep = kategorieSklep.OrderBy(k => k.id).ToList();
                    // Top-level shop categories are ordered by id, so ids 7, 2, 5 are shown as 2,
                    // 5, 7, while subcategories keep the order the shop returned. OrderBy with
                    // ToList makes a new list, so the caller's list is not reordered.
                    foreach (category_tree_filled k in kategorieSklep)
                    {
                        // A top-level node gets its own id as its parent id. GetSubKatDrzewka
                        // gives each child its parent's id instead.
                        KategoriaDrzewka kD = new KategoriaDrzewka(k.id, k.name, k.id, glowna: true);
                        kategorieZbudowane.Add(kD);

                        for (int i = 0; i < k.subCategories.Count; i++)
                        {
                            KategoriaDrzewka kDsub = GetSubKatDrzewka(k.subCategories[i], k.id);
                            kD.Podkategorie.Add(kDsub);
                        }
                    }

                    // A loaded top-level category whose name matches a shop category, ignoring
                    // case, is merged into it; otherwise the loaded node itself is appended after
                    // the shop categories. For example, loaded "dom" with child "Kuchnia" and shop
                    // "Dom" give one "Dom" node holding the shop children plus "Kuchnia".
                    foreach (KategoriaDrzewka k in kategorieWczytane)
                    {
                        KategoriaDrzewka istnKat = kategorieZbudowane.Where(x => x.Nazwa.ToLower() == k.Nazwa.ToLower()).FirstOrDefault();
                        if (istnKat == null)
                        {
                            kategorieZbudowane.Add(k);
                        }
                        else
                        {
                            // A matching name whose loaded node has no children adds nothing to
                            // the tree.
                            if (k.Podkategorie?.Count > 0)
                            {
                                UzupelnijKategorieDrzewka(k);
                            }
                        }
                    }

                    // A plain List raises no change notifications, so the view is rebound by
                    // clearing ItemsSource and then assigning the new list.
                    shopCategoryTree.ItemsSource = null;
                    shopCategoryTree.ItemsSource = kategorieZbudowane;
                }
                else
                {
                    // Without shop data the tree is left empty, and the file categories are not
                    // shown either.
                    shopCategoryTree.ItemsSource = null;
                }
                #endregion

            }
            catch (Exception)
            {
                // Any failure during the build shows one generic message. The label is hidden
                // afterwards in both cases.
                System.Windows.MessageBox.Show("Błąd podczas budowania drzewka kategorii", "Błąd drzewka kategorii", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            labelLadowanie.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Merges a loaded branch into kategorieZbudowane by name, ignoring case, one level at a
        /// time. At each level, a child missing from the existing node is attached as a whole
        /// subtree with its own children, and a matching child is descended into. Matching goes
        /// down to the sixth level; below a node matched there, loaded children are not added.
        /// Loaded nodes are attached by reference.
        /// </summary>
        private void UzupelnijKategorieDrzewka(KategoriaDrzewka kategoria)
        {
            KategoriaDrzewka z1 = kategorieZbudowane.Where(x => x.Nazwa.ToLower() == kategoria.Nazwa.ToLower()).FirstOrDefault();
            if (z1 == null)
            {
                // BudujDrzewko calls this only after finding the name, so this branch appends the
                // category only when the method is called without a match.
                kategorieZbudowane.Add(kategoria);
                return;
            }

            if (kategoria.Podkategorie?.Count > 0)
            {
                foreach (KategoriaDrzewka subC1 in kategoria.Podkategorie)
                {
                    KategoriaDrzewka z2 = z1.Podkategorie.Where(x => x.Nazwa.ToLower() == subC1.Nazwa.ToLower()).FirstOrDefault();
                    if (z2 == null)
                    {
                        // Example: an existing Dom > Kuchnia and a loaded Dom > Łazienka > Lustra
                        // attach Łazienka, together with Lustra, under Dom.
                        z1.Podkategorie.Add(subC1);
                        continue;
                    }

                    foreach (KategoriaDrzewka subC2 in subC1.Podkategorie)
                    {
                        KategoriaDrzewka z3 = z2.Podkategorie.Where(x => x.Nazwa.ToLower() == subC2.Nazwa.ToLower()).FirstOrDefault();
                        if (z3 == null)
                        {
                            z2.Podkategorie.Add(subC2);
                            continue;
                        }

                        foreach (KategoriaDrzewka subC3 in subC2.Podkategorie)
                        {
                            KategoriaDrzewka z4 = z3.Podkategorie.Where(x => x.Nazwa.ToLower() == subC3.Nazwa.ToLower()).FirstOrDefault();
                            if (z4 == null)
                            {
                                z3.Podkategorie.Add(subC3);
                                continue;
                            }

                            foreach (KategoriaDrzewka subC4 in subC3.Podkategorie)
                            {
                                KategoriaDrzewka z5 = z4.Podkategorie.Where(x => x.Nazwa.ToLower() == subC4.Nazwa.ToLower()).FirstOrDefault();
                                if (z5 == null)
                                {
                                    z4.Podkategorie.Add(subC4);
                                    continue;
                                }

                                foreach (KategoriaDrzewka subC5 in subC4.Podkategorie)
                                {
                                    KategoriaDrzewka z6 = z5.Podkategorie.Where(x => x.Nazwa.ToLower() == subC5.Nazwa.ToLower()).FirstOrDefault();
                                    if (z6 == null)
                                    {
                                        z5.Podkategorie.Add(subC5);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a shop category and its whole subtree into KategoriaDrzewka nodes by recursion,
        /// giving each node its parent's id. Depth is limited only by the shop data.
        /// </summary>
        private KategoriaDrzewka GetSubKatDrzewka(category_tree_filled c, int parentId)
        {
            KategoriaDrzewka kD = new KategoriaDrzewka(c.id, c.name, parentId);
            KategoriaDrzewka kDsub = null;
            for (int i = 0; i < c.subCategories.Count; i++)
            {
                kDsub = GetSubKatDrzewka(c.subCategories[i], c.id);
                kD.Podkategorie.Add(kDsub);
            }

            return kD;
        }

        /// <summary>
        /// Only stores the reference. The view changes after BudujDrzewko runs.
        /// </summary>
        public void UstawKategorieZeSklepu(List<category_tree_filled> kategorie)
        {
            kategorieSklep = kategorie;
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click only redraws the tree items and leaves the data unchanged.
            if (shopCategoryTree.SelectedItem != null)
            {
                RefreshViews();
            }
        }

        private void RefreshViews()
        {
            // Items.Refresh regenerates the item containers from the bound nodes, so in-place
            // edits such as link removals are redrawn without rebinding.
            shopCategoryTree.Items.Refresh();
            shopCategoryTree.UpdateLayout();
        }

        /// <summary>
        /// Looks up a node by ID breadth first: the top level, then each deeper level flattened
        /// with SelectMany, down to the seventh level, returning the first match. With duplicate
        /// IDs the shallowest and then the earliest node wins. An ID that is not found gives null.
        /// </summary>
        private KategoriaDrzewka ZnajdzKategorie(int idKategorii)
        {
            KategoriaDrzewka kat = kategorieZbudowane.Where(k => k.ID == idKategorii).FirstOrDefault();
            if (kat == null)
            {
                List<KategoriaDrzewka> p1 = kategorieZbudowane.SelectMany(k => k.Podkategorie).ToList();
                if (p1 != null)
                {
                    kat = p1.Where(k => k.ID == idKategorii).FirstOrDefault();
                    if (kat == null)
                    {
                        List<KategoriaDrzewka> p2 = p1.SelectMany(k => k.Podkategorie).ToList();
                        kat = p2.Where(k => k.ID == idKategorii).FirstOrDefault();

                        if (kat == null)
                        {
                            List<KategoriaDrzewka> p3 = p2.SelectMany(k => k.Podkategorie).ToList();
                            kat = p3.Where(k => k.ID == idKategorii).FirstOrDefault();

                            if (kat == null)
                            {
                                List<KategoriaDrzewka> p4 = p3.SelectMany(k => k.Podkategorie).ToList();
                                kat = p4.Where(k => k.ID == idKategorii).FirstOrDefault();

                                if (kat == null)
                                {
                                    List<KategoriaDrzewka> p5 = p4.SelectMany(k => k.Podkategorie).ToList();
                                    kat = p5.Where(k => k.ID == idKategorii).FirstOrDefault();

                                    if (kat == null)
                                    {
                                        List<KategoriaDrzewka> p6 = p5.SelectMany(k => k.Podkategorie).ToList();
                                        kat = p6.Where(k => k.ID == idKategorii).FirstOrDefault();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return kat;
        }

        private void buttonWysliKategorie_Click(object sender, RoutedEventArgs e)
        {
            // Sending needs an API connection. With no file path the click does nothing and shows
            // no message.
            if (UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony)
            {
                if (!string.IsNullOrWhiteSpace(textBoxSciezka.Text))
                {

                    // The flag is reset on both the start path and the stop path.
                    edytowany = false;
                    if (bgWorkerWyslijKategorie.IsBusy)
                    {
                        // While a send runs the button reads "Zatrzymaj" and only requests
                        // cancellation. DoWork stops at its next check, and RunWorkerCompleted
                        // restores the UI.
                        bgWorkerWyslijKategorie.CancelAsync();
                    }
                    else
                    {
                        if (System.Windows.MessageBox.Show("UWAGA!\n\nCzy na pewno chcesz rozpocząć dodawanie kategorii do sklepu?\n\nPodczas tej operacji należy nie wykonywać żadnych operacji na kategoriach w sklepie.", "Czy na pewno rozpocząć import?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // The file is re-read first, so the upload uses the current sheet,
                            // column and separator; this also rebuilds the tree. That handler
                            // reports its own read errors, and the upload still starts afterwards.
                            buttonWczytajKategorie_Click(null, null);

                            bgWorkerWyslijKategorie.RunWorkerAsync();

                            // The UI is locked right after the start. The worker reaches the UI
                            // only through ProgressChanged and RunWorkerCompleted, which run on
                            // the UI thread.
                            UI_ZmienStatus(false);
                            buttonWyslijKategorie.Content = "Zatrzymaj";
                            return;
                        }
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Aby skorzystać z tej funkcji połącz się z API Sklepu", "Brak połączenia ze sklepem", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Parses the chosen column of dTable into kategorieWczytane and rebuilds the tree. Each
        /// non-blank cell is a path from the top level down, and a node is reused when its name
        /// matches ignoring case. The rows "Dom&gt;&gt;Kuchnia" and "dom&gt;&gt;Łazienka" therefore
        /// yield one "Dom" with two children. Names are trimmed and keep the case of their first
        /// appearance.
        /// </summary>
        private void buttonWczytajKategorie_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty separator stops here with a message box, and nothing is parsed or
                // saved.
                if (textBoxSeparator.Text.Length == 0)
                {
                    throw new Exception("Separator kategorii nie może być pusty");
                }

                // Saves the separator to settings and to ParametryTowarow before parsing.
                UI_Zapisz();

                if (dTable != null)
                {
                    // Rebuilt from scratch each time, so the results of earlier parses are
                    // discarded.
                    kategorieWczytane = new List<KategoriaDrzewka>();
                    // The column combo lists the dTable columns in order, so its index is the
                    // column index. With nothing selected it is -1, and if there are rows the
                    // access below throws, which the catch reports.
                    int iKolumny = comboBoxKolumnaKategorii.SelectedIndex;
                    string[] separator = new[] { textBoxSeparator.Text };
                    string dCell = "";
                    for (int i = 0; i < dTable.Rows.Count; i++)
                    {
                        // DBNull and empty cells become empty strings and are skipped.
                        dCell = dTable.Rows[i][iKolumny].ToString()?.Trim();
                        if (!string.IsNullOrWhiteSpace(dCell))
                        {
                            // The whole separator text separates the levels. With ">>", the cell
                            // "Dom>>Kuchnia>>Noże" splits into "Dom", "Kuchnia" and "Noże". Empty
                            // pieces are skipped, so "Dom>>>>Noże" puts "Noże" directly under "Dom".
                            string[] podkategorie = dCell.Split(separator, StringSplitOptions.None);
                            // Split always returns at least one piece, so this condition holds for
                            // any cell.
                            if (podkategorie.Count() > 0)
                            {
                                // A blank first piece, as in ">>Kuchnia", drops the whole row.
                                string katGlownaNazwa = podkategorie[0].ToLower().Trim();
                                if (!string.IsNullOrWhiteSpace(katGlownaNazwa))
                                {
                                    KategoriaDrzewka katG = kategorieWczytane.Where(x => x.Nazwa.ToLower() == katGlownaNazwa).FirstOrDefault();
                                    if (katG == null)
                                    {
                                        katG = new KategoriaDrzewka();
                                        katG.Glowna = true;
                                        katG.Nazwa = podkategorie[0].Trim();
                                        katG.Nowa = true;

                                        kategorieWczytane.Add(katG);
                                    }

                                    // subK walks down the path: each non-blank piece is found or
                                    // created under the current node and then becomes the current
                                    // node.
                                    KategoriaDrzewka subK = katG;
                                    for (int k = 1; k < podkategorie.Count(); k++)
                                    {
                                        string subKatNazwa = podkategorie[k].ToLower().Trim();
                                        if (!string.IsNullOrWhiteSpace(subKatNazwa))
                                        {
                                            KategoriaDrzewka subKRek = subK.Podkategorie.Where(x => x.Nazwa.ToLower() == subKatNazwa).FirstOrDefault();
                                            if (subKRek == null)
                                            {
                                                subKRek = new KategoriaDrzewka();
                                                subKRek.Glowna = false;
                                                subKRek.Nazwa = podkategorie[k].Trim();
                                                subKRek.Nowa = true;

                                                subK.Podkategorie.Add(subKRek);
                                            }

                                            subK = subKRek;
                                        }
                                    }




                                }
                            }
                        }
                    }
                    // The rebuild also runs when no rows give categories, which shows the shop
                    // tree alone.
                    BudujDrzewko();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates the loaded categories in the shop on the worker thread. It refetches the shop
        /// tree first. For each loaded top-level category it finds a shop category with the same
        /// name, ignoring case, or creates one with parent 0, and it repeats this for the children
        /// under the matched or created parent, down to six levels. A failed create or a
        /// non-positive id skips that node's whole subtree; each failure is logged and the loop
        /// goes on.
        /// </summary>
        private void bgWorkerWyslijKategorie_DoWork(object sender, DoWorkEventArgs e)
        {
            bgWorkerWyslijKategorie.ReportProgress(0, new WiadomoscLoga($"Odświeżanie informacji o kategoriach w sklepie", ERodzajInfo.InformacjaPogrubioneCzerwone));
            // The fetched list is edited locally below and is never shown. The view is reloaded
            // from the shop when the worker completes.
            List<category_tree_filled> kategoriePobrane = UstawieniaGlobalne.ShoperHelper.Products.CategoryManager.GetTree();
            bgWorkerWyslijKategorie.ReportProgress(0, new WiadomoscLoga($"Znaleziono {kategoriePobrane.Count} aktualnych kategorii w sklepie", ERodzajInfo.Informacja));

            bgWorkerWyslijKategorie.ReportProgress(0, new WiadomoscLoga($"Rozpoczęto wysyłanie kategorii do sklepu", ERodzajInfo.InformacjaPogrubioneCzerwone));

            // Counts only top-level nodes marked Nowa in the merged tree, so top-level names
            // already in the shop are not counted. The value is used only for the log line.
            int ileDodania = kategorieZbudowane.Count(x => x.Nowa == true);

            bgWorkerWyslijKategorie.ReportProgress(0, new WiadomoscLoga($"Znaleziono {ileDodania} do dodania", ERodzajInfo.Informacja));

            for (int i = 0; i < kategorieWczytane.Count; i++)
            {
                // Cancellation is checked before each category at every level. A break leaves only
                // the inner loop, and each outer loop then stops at its own next check.
                if (bgWorkerWyslijKategorie.CancellationPending)
                {
                    break;
                }
                else
                {
                    KategoriaDrzewka kategoriaSprawdzana = kategorieWczytane[i];

                    category_tree_filled katGlowna = kategoriePobrane.Where(x => x.name.ToLower() == kategoriaSprawdzana.Nazwa.ToLower()).FirstOrDefault();

                    if (katGlowna == null)
                    {
                        try
                        {
                            katGlowna = new category_tree_filled();
                            // Parent 0 is passed for a top-level category. The returned id becomes
                            // the parent for this category's children.
                            katGlowna.id = UstawieniaGlobalne.ShoperHelper.Products.DodajKategorie(kategoriaSprawdzana.Nazwa, 0, 1);

                            katGlowna.name = kategoriaSprawdzana.Nazwa;

                            // Added to the fetched list even when the id is not positive. A later
                            // loaded category with the same name then matches it, and its subtree
                            // is skipped.
                            kategoriePobrane.Add(katGlowna);

                            if (katGlowna.id > 0)
                            {
                                // Progress is the 1-based position among the loaded top-level
                                // categories, passed to LiczProcent together with their count.
                                bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i + 1, kategorieWczytane.Count), new WiadomoscLoga($"Dodano kategorię \"{kategoriaSprawdzana.Nazwa}\", ID={katGlowna.id}", ERodzajInfo.Informacja));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Null skips the subtree of a category that could not be created.
                            katGlowna = null;
                            bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i + 1, kategorieWczytane.Count), new WiadomoscLoga($"Błąd podczas dodawania kategorii głównej \"{kategoriaSprawdzana.Nazwa}\": {ex.Message}", ERodzajInfo.Blad));
                        }



                    }

                    // From here the same find-or-create step repeats at each level, with the node
                    // just matched or created as the parent.
                    if (katGlowna != null && katGlowna.id > 0)
                    {
                        int idsubK1 = 0;
                        int i_sub1 = 0;
                        foreach (KategoriaDrzewka katP1 in kategorieWczytane[i].Podkategorie)
                        {
                            // idsubK1 holds the current parent's id. It is reassigned at each
                            // level before the add call uses it.
                            idsubK1 = katGlowna.id;

                            if (bgWorkerWyslijKategorie.CancellationPending)
                            {
                                break;
                            }

                            //szukamy czy się istnieje
                            category_tree_filled katP1Pobrana = katGlowna.subCategories.Where(x => x.name.ToLower() == katP1.Nazwa.ToLower()).FirstOrDefault();
                            if (katP1Pobrana == null)
                            {
                                try
                                {
                                    katP1Pobrana = new category_tree_filled();
                                    katP1Pobrana.id = UstawieniaGlobalne.ShoperHelper.Products.DodajKategorie(katP1.Nazwa, idsubK1, 1);

                                    katP1Pobrana.name = katP1.Nazwa;

                                    katGlowna.subCategories.Add(katP1Pobrana);

                                    if (katP1Pobrana.id > 0)
                                    {
                                        // Sub-level progress uses the position among siblings, so
                                        // the bar moves back and forth between levels. The counter
                                        // advances after failures and after matches with existing
                                        // categories as well.
                                        bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub1 + 1, kategorieWczytane[i].Podkategorie.Count), new WiadomoscLoga($"Dodano kategorię \"{katP1.Nazwa}\", ID={katP1Pobrana.id}", ERodzajInfo.Informacja));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    katP1Pobrana = null;
                                    bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub1 + 1, kategorieWczytane[i].Podkategorie.Count), new WiadomoscLoga($"Błąd podczas dodawania kategorii \"{katP1.Nazwa}\": {ex.Message}", ERodzajInfo.Blad));
                                }

                            }

                            if (katP1Pobrana != null && katP1Pobrana.id > 0)
                            {
                                int i_sub2 = 0;
                                foreach (KategoriaDrzewka katP2 in katP1.Podkategorie)
                                {
                                    idsubK1 = katP1Pobrana.id;

                                    if (bgWorkerWyslijKategorie.CancellationPending)
                                    {
                                        break;
                                    }

                                    //szukamy czy się istnieje

                                    category_tree_filled katP2Pobrana = katP1Pobrana.subCategories.Where(x => x.name.ToLower() == katP2.Nazwa.ToLower()).FirstOrDefault();
                                    if (katP2Pobrana == null)
                                    {
                                        try
                                        {
                                            katP2Pobrana = new category_tree_filled();
                                            katP2Pobrana.id = UstawieniaGlobalne.ShoperHelper.Products.DodajKategorie(katP2.Nazwa, idsubK1, 1);

                                            katP2Pobrana.name = katP2.Nazwa;

                                            katP1Pobrana.subCategories.Add(katP2Pobrana);

                                            if (katP2Pobrana.id > 0)
                                            {
                                                bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub2 + 1, katP1.Podkategorie.Count), new WiadomoscLoga($"Dodano kategorię \"{katP2.Nazwa}\", ID={katP2Pobrana.id}", ERodzajInfo.Informacja));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            katP2Pobrana = null;
                                            bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub2 + 1, katP1.Podkategorie.Count), new WiadomoscLoga($"Błąd podczas dodawania kategorii \"{katP2.Nazwa}\": {ex.Message}", ERodzajInfo.Blad));
                                        }

                                    }
                                    if (katP2Pobrana != null && katP2Pobrana.id > 0)
                                    {
                                        int i_sub3 = 0;
                                        foreach (KategoriaDrzewka katP3 in katP2.Podkategorie)
                                        {
                                            idsubK1 = katP2Pobrana.id;

                                            if (bgWorkerWyslijKategorie.CancellationPending)
                                            {
                                                break;
                                            }

                                            //szukamy czy się istnieje

                                            category_tree_filled katP3Pobrana = katP2Pobrana.subCategories.Where(x => x.name.ToLower() == katP3.Nazwa.ToLower()).FirstOrDefault();
                                            if (katP3Pobrana == null)
                                            {
                                                try
                                                {
                                                    katP3Pobrana = new category_tree_filled();
                                                    katP3Pobrana.id = UstawieniaGlobalne.ShoperHelper.Products.DodajKategorie(katP3.Nazwa, idsubK1, 1);

                                                    katP3Pobrana.name = katP3.Nazwa;

                                                    katP2Pobrana.subCategories.Add(katP3Pobrana);

                                                    if (katP3Pobrana.id > 0)
                                                    {
                                                        bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub3 + 1, katP2.Podkategorie.Count), new WiadomoscLoga($"Dodano kategorię \"{katP3.Nazwa}\", ID={katP3Pobrana.id}", ERodzajInfo.Informacja));
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    katP3Pobrana = null;
                                                    bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub3 + 1, katP2.Podkategorie.Count), new WiadomoscLoga($"Błąd podczas dodawania kategorii \"{katP3.Nazwa}\": {ex.Message}", ERodzajInfo.Blad));
                                                }

                                            }
                                            if (katP3Pobrana != null && katP3Pobrana.id > 0)
                                            {
                                                int i_sub4 = 0;
                                                foreach (KategoriaDrzewka katP4 in katP3.Podkategorie)
                                                {
                                                    idsubK1 = katP3Pobrana.id;

                                                    if (bgWorkerWyslijKategorie.CancellationPending)
                                                    {
                                                        break;
                                                    }

                                                    //szukamy czy się istnieje
                                                    category_tree_filled katP4Pobrana = katP3Pobrana.subCategories.Where(x => x.name.ToLower() == katP4.Nazwa.ToLower()).FirstOrDefault();
                                                    if (katP4Pobrana == null)
                                                    {
                                                        try
                                                        {
                                                            katP4Pobrana = new category_tree_filled();
                                                            katP4Pobrana.id = UstawieniaGlobalne.ShoperHelper.Products.DodajKategorie(katP4.Nazwa, idsubK1, 1);

                                                            katP4Pobrana.name = katP4.Nazwa;

                                                            katP3Pobrana.subCategories.Add(katP4Pobrana);

                                                            if (katP4Pobrana.id > 0)
                                                            {
                                                                bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub4 + 1, katP3.Podkategorie.Count), new WiadomoscLoga($"Dodano kategorię \"{katP4.Nazwa}\", ID={katP4Pobrana.id}", ERodzajInfo.Informacja));
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            katP4Pobrana = null;
                                                            bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub4 + 1, katP3.Podkategorie.Count), new WiadomoscLoga($"Błąd podczas dodawania kategorii \"{katP4.Nazwa}\": {ex.Message}", ERodzajInfo.Blad));
                                                        }

                                                    }
                                                    if (katP4Pobrana != null && katP4Pobrana.id > 0)
                                                    {
                                                        // The deepest sent level reads the parent id into
                                                        // its own variable. Children of the categories at
                                                        // this level are not sent.
                                                        int idsubK5 = katP4Pobrana.id;
                                                        int i_sub5 = 0;
                                                        foreach (KategoriaDrzewka katP5 in katP4.Podkategorie)
                                                        {
                                                            if (bgWorkerWyslijKategorie.CancellationPending)
                                                            {
                                                                break;
                                                            }
                                                            //szukamy czy się istnieje
                                                            category_tree_filled katP5Pobrana = katP4Pobrana.subCategories.Where(x => x.name.ToLower() == katP5.Nazwa.ToLower()).FirstOrDefault();
                                                            if (katP5Pobrana == null)
                                                            {

                                                                try
                                                                {
                                                                    katP5Pobrana = new category_tree_filled();
                                                                    katP5Pobrana.id = UstawieniaGlobalne.ShoperHelper.Products.DodajKategorie(katP5.Nazwa, idsubK5, 1);

                                                                    katP5Pobrana.name = katP5.Nazwa;

                                                                    katP4Pobrana.subCategories.Add(katP5Pobrana);

                                                                    if (katP5Pobrana.id > 0)
                                                                    {
                                                                        bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub5 + 1, katP4.Podkategorie.Count), new WiadomoscLoga($"Dodano kategorię \"{katP5.Nazwa}\", ID={katP5Pobrana.id}", ERodzajInfo.Informacja));
                                                                    }
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    katP5Pobrana = null;
                                                                    bgWorkerWyslijKategorie.ReportProgress(EltarelFunkcje.LiczProcent(i_sub5 + 1, katP4.Podkategorie.Count), new WiadomoscLoga($"Błąd podczas dodawania kategorii \"{katP5.Nazwa}\": {ex.Message}", ERodzajInfo.Blad));

                                                                }
                                                            }
                                                            i_sub5++;
                                                        }
                                                    }
                                                    i_sub4++;
                                                }
                                            }
                                            i_sub3++;
                                        }
                                    }

                                    i_sub2++;
                                }
                            }

                            i_sub1++;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. The percentage goes to the bar, and any WiadomoscLoga in
        /// UserState goes to the log list; reports without such an object only move the bar.
        /// </summary>
        private void bgWorkerWyslijKategorie_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBarPowiazania.Value = e.ProgressPercentage;

            if (e.UserState != null)
            {
                WiadomoscLoga w = e.UserState as WiadomoscLoga;
                if (w != null)
                {
                    FunkcjeUI.DodajLogListBox(listBoxLogi, w);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork finishes, is cancelled or throws. In every case the
        /// bar is set to 100.
        /// </summary>
        private void bgWorkerWyslijKategorie_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            buttonWyslijKategorie.Content = "WYŚLIJ DO SKLEPU";
            UI_ZmienStatus(true);
            progressBarPowiazania.Value = 100;
            if (e.Error != null)
            {
                // An exception that escapes DoWork, such as one from the initial tree fetch,
                // arrives here and is logged rather than shown in a dialog.
                FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("Błąd podczas wysyłania kategorii: " + e.Error.Message, ERodzajInfo.Blad));
            }
            FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("Zakończono", ERodzajInfo.InformacjaPogrubioneCzerwone));

            // The tree is reloaded from the shop, which also clears the loaded file categories.
            // They come back only when the file is read again.
            buttonOdswiezKat_Click(null, null);
        }

        /// <summary>
        /// The help key is "tw_" plus the control's Name, so a button named buttonOdswiezKat gives
        /// "tw_buttonOdswiezKat". Any other source shows the general key.
        /// </summary>
        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.Source is Control)
            {
                WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "tw_" + (e.Source as Control).Name);
            }
            else
            {
                WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Towary_Kategorie");
            }
        }

        private void Control_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving a control always returns the help panel to the general key.
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Towary_Kategorie");
        }

        private void labelWyslijSugestie_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens a modal suggestion dialog that receives the license NIP, the shop base URL and
            // the app name "Towary". The call blocks until the dialog closes.
            ZglosSugestieWindow z = new ZglosSugestieWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, app: "Towary");
            z.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the modal error-report dialog with the same license NIP, shop URL and app
            // name. The call blocks until the dialog closes.
            ZglosBladWindow z = new ZglosBladWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, app: "Towary");
            z.ShowDialog();
        }

        /// <summary>
        /// Public, so other code can trigger a reload. It clears the loaded file categories before
        /// fetching, so they are gone even if the fetch then fails.
        /// </summary>
        public void buttonOdswiezKat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                kategorieWczytane.Clear();
                // The tree is fetched here through Products.PobierzDrzewkoKategorii, while the
                // worker uses CategoryManager.GetTree.
                List<category_tree_filled> pobrane = UstawieniaGlobalne.ShoperHelper.Products.PobierzDrzewkoKategorii();
                UstawKategorieZeSklepu(pobrane);
                BudujDrzewko();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd przy odświeżaniu:\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// For every node down to the eighth level, removes each link the node shares with one of
        /// its direct children, then redraws the tree once.
        /// </summary>
        private void buttonUsunNadrzednej_Click(object sender, RoutedEventArgs e)
        {
            if (kategorieZbudowane != null)
            {
                foreach (KategoriaDrzewka k in kategorieZbudowane)
                {
                    SprawdzDubleKategorii(k);
                    foreach (KategoriaDrzewka p in k.Podkategorie)
                    {
                        SprawdzDubleKategorii(p);
                        foreach (KategoriaDrzewka x in p.Podkategorie)
                        {
                            SprawdzDubleKategorii(x);
                            foreach (KategoriaDrzewka x1 in x.Podkategorie)
                            {
                                SprawdzDubleKategorii(x1);
                                foreach (KategoriaDrzewka x2 in x1.Podkategorie)
                                {
                                    SprawdzDubleKategorii(x2);
                                    foreach (KategoriaDrzewka x3 in x2.Podkategorie)
                                    {
                                        SprawdzDubleKategorii(x3);
                                        foreach (KategoriaDrzewka x4 in x3.Podkategorie)
                                        {
                                            SprawdzDubleKategorii(x4);
                                            foreach (KategoriaDrzewka x5 in x4.Podkategorie)
                                            {
                                                SprawdzDubleKategorii(x5);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                RefreshViews();
            }

        }

        /// <summary>
        /// Compares a category only with its direct children. A link counts as shared when both
        /// Rodzaj and Wartosc match. Example: a parent with links A and B and a child with link B
        /// leaves the parent with only A.
        /// </summary>
        private void SprawdzDubleKategorii(KategoriaDrzewka kategoria)
        {
            for (int i = 0; i < kategoria.Podkategorie.Count; i++)
            {
                KategoriaDrzewka podKat = kategoria.Podkategorie[i];
                for (int j = 0; j < kategoria.Powiazania.Count; j++)
                {
                    PowiazanieDrzewko pow = kategoria.Powiazania[j];
                    if (podKat.Powiazania.Any(p => p.Rodzaj == pow.Rodzaj && p.Wartosc == pow.Wartosc))
                    {
                        // A removal shifts the list, so j is set to -1 and the loop increment
                        // restarts the scan at 0. The scan for a child ends only when none of the
                        // parent's remaining links is found in that child.
                        kategoria.Powiazania.Remove(pow);
                        edytowany = true;
                        j = -1;
                    }
                }

            }
        }

        /// <summary>
        /// Lets the user pick an Excel or CSV file, stores its path and loads it with the sender
        /// passed on, so the CSV settings dialog and any error messages are shown.
        /// </summary>
        private void buttonPrzegladaj_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The first filter entry combines all three extensions. FilterIndex is 1-based, so the
            // dialog opens on that entry.
            openFileDialog.Filter = "Wszystkie dostępne |*.xlsx;*.xls;*.csv; | Skoroszyt Excel (*.xlsx)|*.xlsx| Skoroszyt Excel 97-2003 (*.xls)|*.xls| Pliki CSV (*.csv)|*.csv";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    textBoxSciezka.Text = openFileDialog.FileName;
                    NazwaWczytanegoPliku = openFileDialog.SafeFileName;

                    buttonWczytajArkusz.IsEnabled = true;

                    Stream wybranyPlik = openFileDialog.OpenFile();
                    if (wybranyPlik != null)
                    {
                        // The stream only shows that the file opens; the loaders open it themselves.
                        wybranyPlik.Dispose();
                        // Clearing the sheet list makes the loader fill it from the new file.
                        // While the list holds items, the loaders keep the current selection.
                        comboBoxArkusze.Items.Clear();
                        buttonWczytajArkusz_Click(sender, e);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// These statics are shared by every instance of this control. The CSV settings persist
        /// between loads, so a reload without the dialog reuses the last choices.
        /// </summary>
        private static bool Wczytano = false;
        private static char CsvKolumna = ';';
        private static char CsvTekst = '"';
        private static string CsvKodowanie = "UTF-8";
        private static bool CsvPierwszyHeader = true;

        private static string NazwaKolumny = "";

        /// <summary>
        /// Picks the loader by the ending of the path, ignoring case. A path with any other ending
        /// loads nothing and leaves the load-categories button disabled. A non-null sender marks a
        /// load started by the user, which shows the CSV dialog and errors; with a null sender they
        /// stay hidden.
        /// </summary>
        private void buttonWczytajArkusz_Click(object sender, RoutedEventArgs e)
        {
            bool zRozkazu = sender != null;

            try
            {

                string zrodlo = textBoxSciezka.Text;
                // Re-enabled only by WczytajKolumnyDoComboBox after a successful load, so
                // categories cannot be read while the load has failed.
                buttonWczytajKategorie.IsEnabled = false;

                // The xls test comes first, but it does not match xlsx names, because those end in
                // "x".
                if (zrodlo.ToLower().EndsWith("xls"))
                {
                    wczytajXLS(zrodlo, zRozkazu);
                }
                else if (zrodlo.ToLower().EndsWith("xlsx"))
                {
                    wczytajXLSX(zrodlo, zRozkazu);
                }
                else if (zrodlo.ToLower().EndsWith("csv") || zrodlo.ToLower().EndsWith("txt"))
                {
                    wczytajCSV(zrodlo, zRozkazu);
                }
            }
            catch (Exception ex)
            {
                if (sender != null)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }

        }

        /// <summary>
        /// With wyswietlajMessageBox false, the settings form is created but not shown, and the
        /// stored static settings are used. When the form is shown, Cancel loads nothing.
        /// </summary>
        private void wczytajCSV(string source, bool wyswietlajMessageBox = true)
        {
            using (CsvSettingsForm csvFrom = new CsvSettingsForm(source))
            {
                if (!wyswietlajMessageBox || csvFrom.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        if (wyswietlajMessageBox)
                        {
                            CsvKodowanie = csvFrom.encode;
                            CsvKolumna = csvFrom.column;
                            CsvPierwszyHeader = true;
                            CsvTekst = csvFrom.text;
                        }

                        // The header flag is passed as true, so the first row always supplies the
                        // column names.
                        dTable = FileReader.GetDataTableFromCsv(source, CsvKolumna, CsvTekst, CsvKodowanie, true);
                        // A CSV file has a single table, listed as "CSV", and it is added only
                        // when the sheet list is empty.
                        if (comboBoxArkusze.Items.Count == 0)
                        {
                            comboBoxArkusze.Items.Add("CSV");
                            comboBoxArkusze.SelectedIndex = 0;
                        }

                        WczytajKolumnyDoComboBox();
                    }
                    catch (Exception e)
                    {
                        if (wyswietlajMessageBox)
                        {
                            System.Windows.MessageBox.Show(e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a legacy .xls file through the Jet OLE DB provider: HDR=YES takes column names
        /// from the first row, and IMEX=1 reads mixed columns as text. The sheet list comes from
        /// the TABLE_NAME values of the schema table and is filled only when empty; the selected
        /// sheet is then read into dTable.
        /// </summary>
        private void wczytajXLS(string source, bool wyswietlajMessageBox = true)
        {
            DataTable dtSheet = null;
            // Each call, the nested one too, holds its own connection and closes it in finally.
            OleDbConnection excelConn = null;
            try
            {
                string connString = null;
                connString = "Provider=Microsoft.Jet.OleDb.4.0; data source=" + source + "; Extended Properties=\"Excel 8.0;HDR=YES;IMEX=1\"";
                excelConn = new OleDbConnection(connString);
                excelConn.Open();
                dtSheet = excelConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                if (comboBoxArkusze.Items.Count == 0)
                {
                    for (int i = 0; i < dtSheet.Rows.Count; i++)
                    {
                        comboBoxArkusze.Items.Add(dtSheet.Rows[i]["TABLE_NAME"].ToString());
                    }
                    // If the workbook lists no sheets, this step or the read below fails, and the
                    // catch reports it.
                    comboBoxArkusze.SelectedIndex = 0; //ustawia na sztywno pierwszy z listboxa
                }

                string sheet = comboBoxArkusze.SelectedItem.ToString();
                // The sheet name is wrapped in brackets for the query. The same bracketed name is
                // used as the DataSet table name to find the result.
                OleDbDataAdapter dAdapter = new OleDbDataAdapter("select * from [" + sheet + "]", excelConn);

                DataSet dSet = new DataSet();
                dAdapter.Fill(dSet, "[" + sheet + "]");
                excelConn.Close();

                dTable = dSet.Tables["[" + sheet + "]"];

                WczytajKolumnyDoComboBox();

            }
            catch (Exception e)
            {
                if (wyswietlajMessageBox)
                {
                    System.Windows.MessageBox.Show(e.Message);
                }
            }
            finally
            {
                excelConn?.Dispose();
            }
        }

        /// <summary>
        /// Reads an .xlsx file with EPPlus. The sheet list is filled from the workbook only when
        /// empty, and the selected sheet becomes dTable.
        /// </summary>
        private void wczytajXLSX(string source, bool wyswietlajMessageBox = true)
        {
            try
            {
                var newFile = new FileInfo(source);

                using (var package = new ExcelPackage(newFile))
                {
                    if (comboBoxArkusze.Items.Count == 0)
                    {
                        for (int i = 0; i < package.Workbook.Worksheets.Count; i++)
                        {
                            // Worksheets is addressed from 1 here, so combo index 0 is
                            // Worksheets[1], the same mapping the read below uses.
                            comboBoxArkusze.Items.Add(package.Workbook.Worksheets[i + 1].Name);
                        }
                        comboBoxArkusze.SelectedIndex = 0;
                    }

                    dTable = FileReader.WorksheetToDataTable(package.Workbook.Worksheets[comboBoxArkusze.SelectedIndex + 1]);

                    WczytajKolumnyDoComboBox();

                }
            }
            catch (Exception e)
            {
                if (wyswietlajMessageBox)
                {
                    System.Windows.MessageBox.Show(e.Message);
                }
            }

        }

        /// <summary>
        /// Lists at most the first 200 column names, so a 250-column sheet offers columns 0 to 199.
        /// It then selects the first column and unlocks reading categories. Because the order is
        /// kept, the combo index equals the dTable column index used in
        /// buttonWczytajKategorie_Click.
        /// </summary>
        private void WczytajKolumnyDoComboBox()
        {
            comboBoxKolumnaKategorii.Items.Clear();
            for (int i = 0; i < dTable.Columns.Count; i++)
            {
                if (i >= 200)
                {
                    break;
                }

                comboBoxKolumnaKategorii.Items.Add(dTable.Columns[i].ColumnName);
            }

            if (comboBoxKolumnaKategorii.Items.Count > 0)
            {
                comboBoxKolumnaKategorii.SelectedIndex = 0;
            }
            buttonWczytajKategorie.IsEnabled = true;
        }

        /// <summary>
        /// Reloads with a null sender, so a CSV reload reuses the stored settings without the
        /// dialog, and load errors stay hidden.
        /// </summary>
        private void arkuszeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            buttonWczytajArkusz_Click(null, null);
        }

        private void buttonWyczyscLogi_Click(object sender, RoutedEventArgs e)
        {
            listBoxLogi.Items.Clear();
        }

        private void buttonKopiujLogi_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Every item is cast to ListBoxItem. If one is not, the cast throws, the catch
                // swallows the exception and the clipboard is left unchanged.
                string[] wszystkieLinie = listBoxLogi.Items.Cast<ListBoxItem>().Select(i => i.Content.ToString()).ToArray();

                System.Windows.Clipboard.SetText(string.Join(Environment.NewLine, wszystkieLinie));
            }
            catch (Exception)
            {
                //tutaj nic
            }
        }

        /// <summary>
        /// Delete or Backspace on a tree item removes that category from the shop after
        /// confirmation. Only nodes that came from the shop, meaning not Nowa and with an ID above
        /// 0, qualify; categories that exist only in the file are ignored.
        /// </summary>
        private void TreeViewItem_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                TreeViewItem t = sender as TreeViewItem;
                if (t != null)
                {
                    KategoriaDrzewka kD = t.Header as KategoriaDrzewka;
                    if (kD != null && !kD.Nowa && kD.ID > 0)
                    {
                        if (System.Windows.MessageBox.Show($"Czy na pewno usunąć kategorię \"{kD.Nazwa}\" [ID:{kD.ID.ToString()}] ze sklepu?", "Czy usunąć kategorię?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            try
                            {
                                UstawieniaGlobalne.ShoperHelper.Products.CategoryManager.Delete(kD.ID);
                                FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga($"Usunięto kategorię \"{kD.Nazwa}\" [ID:{kD.ID.ToString()}]", ERodzajInfo.Informacja));
                                // After a delete the tree is reloaded from the shop, which also
                                // drops the loaded file categories.
                                buttonOdswiezKat_Click(null, null);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show("Wystąpił błąd podczas usuwania:\n\n" + ex.Message, "Błąd usuwania kategorii", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the node as expanded on the bound object. Nothing here sets it back to false.
        /// </summary>
        private void TreeViewExpandedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                KategoriaDrzewka kD = tvi.Header as KategoriaDrzewka;
                if (kD != null)
                {
                    kD.Expand = true;
                }
            }
        }

        /// <summary>
        /// Marks the node as selected on the bound object. Nothing here sets it back to false.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                KategoriaDrzewka kD = tvi.Header as KategoriaDrzewka;
                if (kD != null)
                {
                    kD.Selected = true;
                }
            }
        }

        private void listBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Position is taken relative to the root, the same reference the move handler uses.
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Acts only once the left button has moved further than the system drag distance on either
        /// axis from the press point, and then looks for the ListBoxItem under the pointer.
        /// </summary>
        private void listBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePos = e.GetPosition(null);
                Vector diff = startPoint - mousePos;

                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    ListBox listBox = sender as ListBox;
                    ListBoxItem listBoxItem = FindAnchestor<ListBoxItem>((DependencyObject)e.OriginalSource);

                    if (listBoxItem != null)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree starting from the element itself and returns the first element
        /// of type T, or null when no element on the way to the root matches.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }

        /// <summary>
        /// Handles drops that carry the "myFormat" data format onto the tree. The target category
        /// id comes from FindDropTarget and the node from ZnajdzKategorie, and edytowany is set
        /// before the target is resolved.
        /// </summary>
        private void shopCategoryTree_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("myFormat"))
            {
                edytowany = true;
                int idKategorii = FindDropTarget(e);

                KategoriaDrzewka k = ZnajdzKategorie(idKategorii);
                if (k != null)
                {
                    PowiazanieDrzewko pD = null;
                    if (pD != null)
                    {
                        pD.IdKategoriiDrzewka = idKategorii;

                        if (k.Powiazania.Any(p => p.Rodzaj == pD.Rodzaj && p.Wartosc == pD.Wartosc))
                        {
                            MessageBox.Show("Taki już istnieje");
                        }
                        else
                        {
                            k.Powiazania.Add(pD);
                        }
                        edytowany = true;
                        RefreshViews();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the category id under the drop point by hit testing and then walking at most five
        /// steps. A TextBlock yields the integer in its ToolTip, a Border steps into its last
        /// child, a ContentPresenter showing a PowiazanieDrzewko yields that link's category id,
        /// and anything else steps to its parent. Example: a hit on a Border whose last child is a
        /// ContentPresenter holding a link gives that link's IdKategoriiDrzewka. Any dead end gives
        /// -1.
        /// </summary>
        private int FindDropTarget(DragEventArgs pDragEventArgs)
        {
            var vHitTestResult = VisualTreeHelper.HitTest(shopCategoryTree, pDragEventArgs.GetPosition(shopCategoryTree));
            var queryVisual = vHitTestResult.VisualHit;
            int limited = 0;
            while ((queryVisual != null) && limited < 5)
            {
                if (queryVisual is TextBlock)
                {
                    var levelTextBlock = queryVisual as TextBlock;
                    if (levelTextBlock.ToolTip != null)
                    {
                        // The ToolTip text must hold the category id as an integer for int.Parse.
                        return int.Parse(levelTextBlock.ToolTip.ToString());
                    }
                    return -1;
                }
                else if (queryVisual is Border)
                {
                    int ileChildrenow = VisualTreeHelper.GetChildrenCount(queryVisual);
                    // Steps into the last child of the Border, which is where its content sits.
                    queryVisual = VisualTreeHelper.GetChild(queryVisual, ileChildrenow - 1);
                    limited++;
                }
                else if (queryVisual is ContentPresenter)
                {
                    var levelContentPresenter = queryVisual as ContentPresenter;
                    PowiazanieDrzewko pD = levelContentPresenter.Content as PowiazanieDrzewko;
                    if (pD != null)
                    {
                        return pD.IdKategoriiDrzewka;
                    }
                    return -1;
                }
                else
                {
                    queryVisual = VisualTreeHelper.GetParent(queryVisual);
                    limited++;
                }
            }

            return -1;
        }

        private void shopCategoryTree_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Refuses the drop when the data lacks "myFormat" or when the event's Source is the
            // tree itself rather than an element inside it.
            if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Delete or Backspace in a link list removes the selected link from its owning category,
        /// which is found by ZnajdzKategorie from IdKategoriiDrzewka.
        /// </summary>
        private void DrzewkoPowiazaniaListBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                ListBox lB = sender as ListBox;
                if (lB != null)
                {
                    PowiazanieDrzewko pD = lB.SelectedItem as PowiazanieDrzewko;
                    if (pD != null)
                    {
                        KategoriaDrzewka kP = ZnajdzKategorie(pD.IdKategoriiDrzewka);
                        if (kP != null)
                        {
                            // The link is matched by Wartosc and kind, and only the first match in the
                            // owning category is removed.
                            int index = kP.Powiazania.FindIndex(p => p.Wartosc == pD.Wartosc && p.Rodzaj == pD.Rodzaj);
                            if (index >= 0)
                            {
                                kP.Powiazania.RemoveAt(index);
                                edytowany = true;
                                RefreshViews();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each key release with a non-empty separator saves and reloads the settings.
        /// ParametryTowarow is not updated here, only in UI_Zapisz when categories are read.
        /// </summary>
        private void textBoxSeparator_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (textBoxSeparator.Text.Length > 0)
                {
                    Properties.Settings.Default.KategorieSeparator = textBoxSeparator.Text;
                    Properties.Settings.Default.Save();
                    Properties.Settings.Default.Reload();
                }
            }
            catch (Exception)
            {
                //to podtrzymanie, zeby nie wywalało
            }
        }
    }
}
