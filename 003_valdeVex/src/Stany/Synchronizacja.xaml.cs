/*
 * A WPF panel that runs a stock sync to the shop on a BackgroundWorker and shows its progress and
 * log. The same button starts the worker, after checking the connection and offering to save
 * unsaved settings, and asks a running worker to stop. Progress travels through static counters
 * and a static pending log message, which ProgressChanged reads on the UI thread. When the worker
 * finishes, the completion handler clears the database lock flag, unlocks the controls and logs
 * the end. Settings edits only set the edytowany flag, and only while the panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ShoperSharp.Entities;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Threading;

using LinkerObjects;
using System.Linq;

namespace valdeVex.Stany
{
    /// <summary>
    /// Interaction logic for Synchronizacja.xaml
    /// </summary>
    public partial class Synchronizacja : UserControl
    {
        /// <summary>
        /// A pending log entry shared through a static field. ProgressChanged adds it once and then
        /// clears it, so a second entry set before the next report replaces the first.
        /// </summary>
        private static WiadomoscLoga wiadomoscLog = null;

        /// <summary>
        /// Set by the change handlers while the panel is visible, and read by the sync button to
        /// offer saving before a run.
        /// </summary>
        private bool edytowany = false;

        /// <summary>
        /// Static progress counters and description, shared by every instance and turned into
        /// percentages by ProgressChanged. For example, stockIdx 3 of stockSum 12 gives 25.
        /// </summary>
        private static int stockIdx = 0;
        private static int stockSum = 0;
        private static int rowOrderIdx = 0;
        private static int rowsOrderSum = 0;
        private static string opisPrac = "";

        private List<products> produktyShoper;
        /// <summary>
        /// The constructor sets this worker to report progress and to accept cancellation, and
        /// attaches this panel's handlers to it.
        /// </summary>
        public BackgroundWorker erpToShoperWorker = new BackgroundWorker();
        /// <summary>
        /// Static, so every instance of the panel sees the same warehouse list.
        /// </summary>
        public static List<LinkerWarehouse> DostepneMagazyny = new List<LinkerWarehouse>();

        public Synchronizacja()
        {
            InitializeComponent();
            erpToShoperWorker.DoWork += new DoWorkEventHandler(erpToShoperWorker_DoWork);
            erpToShoperWorker.ProgressChanged += new ProgressChangedEventHandler(erpToShoperWorker_ProgressChanged);
            erpToShoperWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(erpToShoperWorker_RunWorkerCompleted);
            erpToShoperWorker.WorkerSupportsCancellation = true;
            erpToShoperWorker.WorkerReportsProgress = true;
            // Loads the help text for the "Stany" section into the help block.
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Stany");

        }

        public void LadujUstawienia(bool odswiez = false)
        {
           
            

            

        }

        /// <summary>
        /// A null sender marks a call from code rather than a click. In that case no message boxes
        /// are shown and the unsaved-settings question is skipped.
        /// </summary>
        public void synchronizujButton_Click(Object sender, RoutedEventArgs e)
        {
            if (!erpToShoperWorker.IsBusy)
            {
                if (UstawieniaGlobalne.StatusPolaczeniaShoper == EStatusPolaczeniaShoper.Polaczony)
                {
                    bool przerwijOperacje = false;
                    if (edytowany && sender != null)
                    {
                        // Yes saves first, No syncs with the settings left unsaved, and Cancel
                        // abandons the sync.
                        MessageBoxResult odp = MessageBox.Show("Zmieniono ustawienia, ale ich nie zapisano. Czy zapisać te ustawienia przed synchronizacją?", "Czy zapisać ustawienia?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (odp == MessageBoxResult.Yes)
                            zapiszButton_Click(null, null);
                        else if (odp == MessageBoxResult.Cancel)
                            przerwijOperacje = true;
                    }
                    if (!przerwijOperacje)
                    {
                        // The controls are locked and the license check runs on the UI thread
                        // before the worker starts.
                        UstawUI(false);
                        UstawieniaGlobalne.CzyWaznaLicencja();
                        // IsBusy is checked again right before RunWorkerAsync, which throws
                        // InvalidOperationException if the worker is already running.
                        if (!erpToShoperWorker.IsBusy)
                        {
                            erpToShoperWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    if (sender != null)
                        MessageBox.Show("Nie połączono ze sklepem. Ustaw połączenie ze API sklepu w zakładce Start.");
                }

            }
            else
            {
                // The stop button is visible only while UstawUI(false) is in effect, so a click
                // during a run becomes a cancel request. CancelAsync only sets
                // CancellationPending, and the run ends when the worker's code notices it.
                if (sender != null && synchronizujButtonPo.Visibility == Visibility.Visible)
                {
                    erpToShoperWorker.CancelAsync();
                    synchronizujButtonPo.Text = "Zatrzymywanie...";
                }
                else
                {
                    if (sender != null)
                        MessageBox.Show("Synchronizacja stanów do Sklepu z Subiekta nadal trwa lub wątek jeszcze nie zakończył się poprawnie. Jeżeli problem będzie występował nadal, uruchom ponownie program.");
                }
            }
        }

        private void erpToShoperWorker_DoWork(object sender, DoWorkEventArgs e)
        {
           
            
        }

        private void erpToShoperWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            // Each bar is updated only when its total is above zero, which avoids dividing by
            // zero. Integer division truncates the percentage, so 2 of 3 shows 66.
            if (Synchronizacja.stockSum > 0)
            {
                productsLabel.Content = "Synchronizacja: " + Synchronizacja.stockIdx.ToString() + "/" + Synchronizacja.stockSum.ToString();
                productsProgressBar.Value = (Synchronizacja.stockIdx * 100) / Synchronizacja.stockSum;
            }

            if (Synchronizacja.rowsOrderSum > 0)
            {
                subProductsProgressBar.Value = (Synchronizacja.rowOrderIdx * 100) / Synchronizacja.rowsOrderSum;
            }
            opisLabel.Content = Synchronizacja.opisPrac;

            // A log entry can arrive as the report's UserState or through the static field; each
            // one present is added.
            if (e.UserState != null)
            {
                WiadomoscLoga msgLog = e.UserState as WiadomoscLoga;
                if (msgLog != null)
                {
                    FunkcjeUI.DodajLogListBox(listBoxLogi, msgLog);
                }
            }
            if (wiadomoscLog != null)
            {
                FunkcjeUI.DodajLogListBox(listBoxLogi, wiadomoscLog);
                wiadomoscLog = null;
            }
           
        }
        private void erpToShoperWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread once the worker ends, whether it finished, was cancelled or
            // threw. In each case the database lock flag is cleared and the controls are restored.
            UstawieniaGlobalne.ZablokujBaze = false;
            UstawUI(true);
            opisLabel.Content = "Zakończono";
            productsLabel.Content = "";
            productsProgressBar.Value = 0;
            subProductsProgressBar.Value = 0;
            FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("ZAKOŃCZONO", ERodzajInfo.Sukces));
        }

        /// <summary>
        /// Safe to call from the worker thread because each UI update is queued to the dispatcher
        /// with BeginInvoke, without waiting for it. suma must be non-zero for the percentage. The
        /// description is queued at Render priority.
        /// </summary>
        private void GUI_OnPostepPrac(int idx, int suma, string opisPrac = null)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => productsProgressBar.Value = (idx * 100) / suma));
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => productsLabel.Content = idx.ToString() + "/" + suma.ToString()));
            if (opisPrac != null)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => opisLabel.Content = opisPrac));
        }
        

       

      

        private void zapiszButton_Click(object sender, RoutedEventArgs e)
        {
            
        }


        /// <summary>
        /// Changes raised while the panel isn't visible are not counted as edits.
        /// </summary>
        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                edytowany = true;
               
            }
        }
        /// <summary>
        /// Forwards to Combo_SelectionChanged, which doesn't use its arguments.
        /// </summary>
        private void CheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            this.Combo_SelectionChanged(null, null);
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
                edytowany = true;
            }
        }

        private void pomniejszStanTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                edytowany = true;
            }
        }

        /// <summary>
        /// Marks the input as handled, so it is dropped, when it holds any character outside 0-9.
        /// For example, "12" passes, while "1a" and "-" are blocked.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void buttonWyczyscLogi_Click(object sender, RoutedEventArgs e)
        {
            listBoxLogi.Items.Clear();
        }

        /// <summary>
        /// true unlocks the settings controls and shows the start button; false locks them and
        /// shows the stop button. The stop button's text is reset to ZATRZYMAJ on every call, which
        /// undoes the "Zatrzymywanie..." label set when cancelling.
        /// </summary>
        private void UstawUI(bool statusObjektow)
        {
            dgvMagazyny.IsEnabled = statusObjektow;
            pomniejszStanTextBox.IsEnabled = statusObjektow;
            zapiszButton.IsEnabled = statusObjektow;

            this.synchronizujButtonPo.Text = "ZATRZYMAJ";
            checkBoxUwzgledniajRezerwacje.IsEnabled = statusObjektow;
            if (!statusObjektow)
            {
                synchronizujButtonPrzed.Visibility = System.Windows.Visibility.Hidden;
                synchronizujButtonPo.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                synchronizujButtonPrzed.Visibility = System.Windows.Visibility.Visible;
                synchronizujButtonPo.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        /// <summary>
        /// The same feedback dialogs as in the about panel, tagged with the "Stany" section.
        /// </summary>
        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosSugestieWindow zgloszenie = new ZglosSugestieWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Stany");
            zgloszenie.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosBladWindow zgloszenie = new ZglosBladWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Stany");
            zgloszenie.ShowDialog();
        }

        /// <summary>
        /// Joins the log lines with newlines and puts them on the clipboard. Any exception is
        /// swallowed, such as a clipboard that is in use or an item that isn't a ListBoxItem
        /// failing the Cast.
        /// </summary>
        private void buttonKopiujLogi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] items = listBoxLogi.Items.Cast<ListBoxItem>().Select(i => { return i.Content.ToString(); }).ToArray();
                Clipboard.SetText(String.Join(Environment.NewLine, items));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows help for whichever control the pointer enters; a sender that isn't a Control is
        /// passed as null.
        /// </summary>
        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as Control);
        }
    }
}
