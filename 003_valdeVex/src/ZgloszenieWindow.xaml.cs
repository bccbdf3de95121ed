/*
 * The base window keeps the values given to its constructor. When the send button is clicked, it
 * passes them along with the typed text. The two subclasses fix only the kind and the title. Any
 * exception from the call counts as failure. Success closes the window, while failure keeps it
 * open with the text intact so it can be sent again.
 */
using System;
using System.Windows;

namespace valdeVex
{
    /// <summary>
    /// Sends the text typed by the user through ApiZenrilor.WyslijSugestie, with the screen it was
    /// opened from as the category, and says whether it went.
    /// </summary>
    public partial class ZgloszenieWindow : Window
    {
        private readonly string nip;
        private readonly string www;
        private readonly string app;
        private readonly string rodzaj;

        public ZgloszenieWindow(string nip, string www, string app, string rodzaj, string tytul)
        {
            // InitializeComponent creates textBlockOpis, so it must run before the text is set.
            InitializeComponent();
            this.nip = nip;
            this.www = www;
            this.app = app;
            this.rodzaj = rodzaj;
            Title = tytul;
            textBlockOpis.Text = tytul + ":";
        }

        private void buttonWyslij_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only or empty text returns silently, with no message and no call.
            if (string.IsNullOrWhiteSpace(textBoxTresc.Text))
                return;
            bool wyslano = false;
            try
            {
                // app goes in as the kategoria argument. The two literals and the version are
                // fixed for every report.
                wyslano = ApiZenrilor.WyslijSugestie(textBoxTresc.Text, UstawieniaGlobalne.Wersja, rodzaj, "excel", "shoper", nip, www, kategoria: app);
            }
            catch (Exception) { }

            if (wyslano)
            {
                MessageBox.Show("Wysłano. Dziękujemy!", Title, MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            else
                MessageBox.Show("Nie udało się wysłać. Spróbuj ponownie później.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public class ZglosSugestieWindow : ZgloszenieWindow
    {
        public ZglosSugestieWindow(string nip, string www, string app)
            : base(nip, www, app, "sugestia", "Wyślij sugestię")
        {
        }
    }

    public class ZglosBladWindow : ZgloszenieWindow
    {
        public ZglosBladWindow(string nip, string www, string app)
            : base(nip, www, app, "blad", "Zgłoś błąd")
        {
        }
    }
}
