/*
 * Settings panel that shows and saves the automatic sync intervals, in minutes, and the shop
 * language, and runs two countdowns that trigger stock and product sync. Each timer ticks once a
 * second and counts seconds in a static field. When the count reaches the interval, the handler
 * resets it and calls the sync button handler of the assigned window on the UI thread.
 * LadujUstawienia fills the boxes from Properties.Settings and then calls ZaladujTimery, which
 * restarts both countdowns; the save button calls ZaladujTimery again.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using valdeVex.Properties;
using ShoperSharp;

namespace valdeVex.Ustawienia
{
    /// <summary>
    /// Logika interakcji dla klasy Ustawienia.xaml
    /// </summary>
    public partial class Ustawienia : UserControl
    {
        /// <summary>
        /// Assigned from outside; while it is null, the stock timer only counts down and shows the
        /// remaining time.
        /// </summary>
        public valdeVex.Stany.Synchronizacja SynchroStanyWindow
        {
            get; set;
        }
        public valdeVex.Towary.Synchronizacja SynchroTowaryWindow
        {
            get; set;
        }
        /// <summary>
        /// Static, so both timers and counters are shared by every Ustawienia instance; at 1000 ms,
        /// each tick adds one second to the counter.
        /// </summary>
        static System.Timers.Timer timerSyncStanyNexoSklep = new System.Timers.Timer(1000);
        static int timerSyncStanyNexoSklep_Sekund = 0;

        static System.Timers.Timer timerSyncTowaryNexoSklep = new System.Timers.Timer(1000);
        static int timerSyncTowaryNexoSklep_Sekund = 0;

        public Ustawienia()
        {
            InitializeComponent();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
            // handlers reach the controls only through Dispatcher.BeginInvoke.
            timerSyncStanyNexoSklep.Elapsed += new ElapsedEventHandler(timerSyncStanyNexoSklep_Elapsed);
            timerSyncTowaryNexoSklep.Elapsed += new ElapsedEventHandler(timerSyncTowaryNexoSklep_Elapsed);
            LadujUstawienia();
        }
        public void LadujUstawienia()
        {
            #region ladowanie standardowe
            // Fills the five interval boxes; if one read throws, the boxes after it keep their
            // current text.
            try
            {
                textBox_SyncTwNexoSklep.Text = Properties.Settings.Default.auto_sync_tw_nexoSklep.ToString();
                textBox_SyncStanyNexoSklep.Text = Properties.Settings.Default.auto_sync_stany_nexoSklep.ToString();
                textBox_SyncZamSklepNexo.Text = Properties.Settings.Default.auto_sync_zam_sklepNexo.ToString();
                textBox_SyncZamNexoSklep.Text = Properties.Settings.Default.auto_sync_zam_nexoSklep.ToString();
                textBox_SyncTwSklepNexo.Text = Properties.Settings.Default.auto_sync_tw_sklepNexo.ToString(); 
            }
            catch (Exception) { }
            // A language id of zero or less leaves both the combo box and GlobalSettings.LangID
            // untouched.
            try { if (Properties.Settings.Default.Shop_IdJezyka > 0) { comboBoxJezykSklepu.SelectedValue = Properties.Settings.Default.Shop_IdJezyka; GlobalSettings.LangID = Properties.Settings.Default.Shop_IdJezyka;} } catch (Exception) { }
            #endregion
            ZaladujTimery();
        }
        /// <summary>
        /// Stops each timer and zeroes its counter before enabling it again, so a changed interval
        /// restarts from the full count; an interval of 0 leaves that timer off.
        /// </summary>
        void ZaladujTimery()
        {
            #region czasomierz synchronizacji stanow magazynowych
            timerSyncStanyNexoSklep.Enabled = false;
            timerSyncStanyNexoSklep_Sekund = 0;
            timerSyncStanyNexoSklep.AutoReset = true;
            if (valdeVex.Properties.Settings.Default.auto_sync_stany_nexoSklep > 0) { timerSyncStanyNexoSklep.Enabled = true; }
            #endregion
            #region czasomierz synchronizacji towarow
            timerSyncTowaryNexoSklep.Enabled = false;
            timerSyncTowaryNexoSklep_Sekund = 0;
            timerSyncTowaryNexoSklep.AutoReset = true;
            if (valdeVex.Properties.Settings.Default.auto_sync_tw_nexoSklep > 0) { timerSyncTowaryNexoSklep.Enabled = true; }
            #endregion
        }

        #region synchro stanow
        private void timerSyncStanyNexoSklep_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Interval in seconds: a setting of 15 gives 900, so a sync starts on the tick after
            // the counter reaches 900.
            int minuty = (valdeVex.Properties.Settings.Default.auto_sync_stany_nexoSklep) * 60;
            // A sync starts only when a window is set, the interval is non-zero and due, and the
            // worker is idle.
            if ((SynchroStanyWindow != null) && (minuty <= timerSyncStanyNexoSklep_Sekund) && (minuty != 0) && (SynchroStanyWindow.erpToShoperWorker.IsBusy == false))
            {
                // Reset before dispatching, so the next countdown runs while the sync is under
                // way.
                timerSyncStanyNexoSklep_Sekund = 0;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SynchroStanyWindow.synchronizujButton_Click(null, null);
                }));
            }
            else if ((SynchroStanyWindow != null) && (SynchroStanyWindow.erpToShoperWorker != null) && (SynchroStanyWindow.erpToShoperWorker.IsBusy == true))
            {
                // While the worker is busy, the counter stays where it is and the label shows a
                // waiting message instead of a time.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelPozostaloStanyNexoSklep.Content = "(oczekiwanie na zakończenie operacji)";
                }));
            }
            else
            {
                timerSyncStanyNexoSklep_Sekund++; //sekunda wiecej
                // Remaining time: with 900 seconds and a counter of 1, this gives 899, shown as 0d
                // 00g 14m 59s.
                var time = TimeSpan.FromSeconds(minuty - timerSyncStanyNexoSklep_Sekund); //sekundy - sekundy od ostatniego uplywu czasomierza
                string pozostalo = string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelPozostaloStanyNexoSklep.Content = "(do następnej pozostało: " + pozostalo + ")";
                }));
            }
        }
        #endregion
        #region synchro towarow
        private void timerSyncTowaryNexoSklep_Elapsed(object sender, ElapsedEventArgs e)
        {
            int minuty = (valdeVex.Properties.Settings.Default.auto_sync_tw_nexoSklep) * 60;
            // Same scheme as the stock timer, but it uses the product window's impToShoperWorker
            // and buttonImportuj_Click.
            if ((SynchroTowaryWindow != null) && (minuty <= timerSyncTowaryNexoSklep_Sekund) && (minuty != 0) && (SynchroTowaryWindow.impToShoperWorker.IsBusy == false))
            {
                timerSyncTowaryNexoSklep_Sekund = 0;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SynchroTowaryWindow.buttonImportuj_Click(null, null);
                }));
            }
            else if ((SynchroTowaryWindow != null) && (SynchroTowaryWindow.impToShoperWorker != null) && (SynchroTowaryWindow.impToShoperWorker.IsBusy == true))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelPozostaloTwNexoSklep.Content = "(oczekiwanie na zakończenie operacji)";
                }));
            }
            else
            {
                // The counter grows only in this branch, so busy ticks do not count toward the
                // next sync.
                timerSyncTowaryNexoSklep_Sekund++; //sekunda wiecej
                var time = TimeSpan.FromSeconds(minuty - timerSyncTowaryNexoSklep_Sekund); //sekundy - sekundy od ostatniego uplywu czasomierza
                string pozostalo = string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelPozostaloTwNexoSklep.Content = "(do następnej pozostało: " + pozostalo + ")";
                }));
            }
        }
        #endregion
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Marks input containing any non-digit as handled, so typed text is limited to the
            // digits 0 to 9.
            e.Handled = regex.IsMatch(e.Text);
        }
        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal window with the licence NIP, the shop URL and this panel's name.
            ZglosSugestieWindow okno = new ZglosSugestieWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Ustawienia"); okno.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosBladWindow okno = new ZglosBladWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Ustawienia"); okno.ShowDialog();
        }

        private void zapiszButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on an empty box or on a number too large for int; the catch
                // then reports it, and Save is skipped, so values assigned before the failure stay
                // only in memory.
                Properties.Settings.Default.auto_sync_tw_nexoSklep = int.Parse(textBox_SyncTwNexoSklep.Text);
                Properties.Settings.Default.auto_sync_stany_nexoSklep = int.Parse(textBox_SyncStanyNexoSklep.Text);
                Properties.Settings.Default.auto_sync_zam_sklepNexo = int.Parse(textBox_SyncZamSklepNexo.Text);
                Properties.Settings.Default.auto_sync_tw_sklepNexo = int.Parse(textBox_SyncTwSklepNexo.Text);
                Properties.Settings.Default.auto_sync_zam_nexoSklep = int.Parse(textBox_SyncZamNexoSklep.Text);

                // With no selection, the cast throws; the empty catch lets the rest of the save
                // continue.
                try { Properties.Settings.Default.Shop_IdJezyka = (int)comboBoxJezykSklepu.SelectedValue; } catch (Exception) {}
                try { GlobalSettings.LangID = (int)comboBoxJezykSklepu.SelectedValue; GlobalSettings.LangCode = comboBoxJezykSklepu.Text;} catch (Exception) { }
                // Save writes the values to the user settings file, and Reload then reads them
                // back.
                valdeVex.Properties.Settings.Default.Save();
                valdeVex.Properties.Settings.Default.Reload();
                MessageBox.Show("Zapisano ustawienia", "Zapisano", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex) { MessageBox.Show("Błąd podczas zapisu:\n\n" + ex.Message, "Błąd zapisu", MessageBoxButton.OK, MessageBoxImage.Error); }
            // Runs even after a failed save, restarting both countdowns from the values now held
            // in Properties.Settings.
            ZaladujTimery();
        }
    }
}
