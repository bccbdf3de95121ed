/*
 * An about panel whose handlers open feedback dialogs and hand fixed mail and web targets to the
 * operating system. The suggestion window and the bug-report window both receive the license NIP,
 * the shop address and the section tag "Ustawienia". ShowDialog blocks until the user closes them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Diagnostics;

namespace valdeVex.OProgramie
{
    /// <summary>
    /// Interaction logic for OProgramie.xaml
    /// </summary>
  
    public partial class OProgramie : UserControl
    {
        public OProgramie()
        {
            InitializeComponent();
            
        }
        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosSugestieWindow zgloszenie = new ZglosSugestieWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Ustawienia");
            zgloszenie.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosBladWindow zgloszenie = new ZglosBladWindow(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.ShopBaseUrl, "Ustawienia");
            zgloszenie.ShowDialog();
        }

        /// <summary>
        /// The hyperlink's own target in the event args isn't used. Process.Start opens the fixed
        /// mailto target in the system's default mail handler.
        /// </summary>
        private void Email_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("mailto:info@vendor.example?subject=W sprawie Shoper - importer towarów z excela");
        }

        /// <summary>
        /// Likewise opens a fixed address in the default browser, not the one carried by the
        /// hyperlink.
        /// </summary>
        private void Strona_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("https://www.vendor.example");
        }

        private void valdeVex_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("https://www.vendor.example/valdevex_gt_shoper.html");
        }
    }
}
