/*
 * Runs a five-tab satisfaction survey and sends the answers to the server. Each forward button
 * checks the current tab's answers before selecting the next tab, and the back buttons move freely
 * without checks. A rating above -1 counts as answered. On send, Wyslij copies every control value
 * into an Ankieta and passes it to ApiZenrilor.WyslijAnkiete. The extended personal-data group is
 * enabled only while its checkbox is checked and a license lookup returns a non-empty key.
 */
using valdeVex.Ankiety;
using System;
using System.Windows;
using System.Windows.Controls;

namespace valdeVex
{
    /// <summary>
    /// Logika interakcji dla klasy AnkietaWindow.xaml
    /// </summary>
    public partial class AnkietaWindow : Window
    {
        public AnkietaWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every rating control starts at -1 until the user picks a value, so all four questions on
        /// the first tab must be above -1 before the second tab opens; otherwise a message is shown
        /// and the tab stays put.
        /// </summary>
        private void buttonDalej1_Click(object sender, RoutedEventArgs e)
        {
            if(Pytanie1.Ocena > -1 && Pytanie2.Ocena > -1 && Pytanie3.Ocena > -1 && Pytanie4.Ocena > -1)
            {
                tab2.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonDalej2_Click(object sender, RoutedEventArgs e)
        {
            // Second-tab check, with the same -1 rule for both ratings.
            if(Pytanie5.Ocena > -1 && Pytanie6.Ocena  > -1)
            {
                tab3.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonDalej3_Click(object sender, RoutedEventArgs e)
        {
            // Question 10 is a yes/no answer held in a nullable Odpowiedz, so it counts only once
            // it has a value; Wyslij later reads Odpowiedz.Value and relies on this check.
            if (Pytanie8.Ocena > -1 && Pytanie9.Ocena > -1 
                && Pytanie10.Odpowiedz.HasValue 
                )
            {
                tab4.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonDalej4_Click(object sender, RoutedEventArgs e)
        {
            // Wyslij casts SelectedItem to ComboBoxItem and reads its caption, so a selection is
            // required here. The opinion text only has to be non-empty, so a single space passes,
            // and at least one reason checkbox must be ticked.
            if (comboBoxPytanie11.SelectedItem != null 
                && Pytanie12.Ocena > -1
                && textBoxPytanie13.Text != ""
                &&  CzyZaznaczonoDlaczegoWybrano()
                )
            {
                tab5.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        /// <summary>
        /// With the extended part on, name, position and company must be filled and publication
        /// consent given before sending; e-mail is not checked. With it off, the user must confirm
        /// sending the short form.
        /// </summary>
        private void buttonWyslij_Click(object sender, RoutedEventArgs e)
        {
            if (checkBoxDuzaAnkieta.IsChecked.Value)
            {
                if(textBoxImieNazwisko.Text == "" || textBoxStanowisko.Text == "" || textBoxFirma.Text == "")
                {
                    MessageBox.Show("Nie wypełniono wszystkich pól");
                    return;
                }

                if(checkBoxZgodaNaPublikacje.IsChecked.Value == false)
                {
                    MessageBox.Show("Wyrażenie zgody jest konieczne do wysyłki ankiety w pełnej formie");
                    return;
                }
                Wyslij();
            }
            else
            {
                // Only Yes sends; No returns and leaves the window open with every answer kept.
                MessageBoxResult r  =  MessageBox.Show("Czy na pewno wysłać ankietę bez wypełnionej dodatkowej części ankiety?" +
                       "\n\nChodzi w niej głównie o możliwości udostępnienia ewentualnych referencji i opinii na temat programu" +
                       " np. na naszej stronie internetowej, tak jak to często można zobaczyć na stronach innych producentów. Przekazane dane nie zostaną" +
                       " wykorzystane przez inne firmy np. w celach marketingowych, ani w żaden inny sposób komuś udostępniane osobom trzecim." 
                        ,
                       "Czy na pewno nie wypełniać dodatkowej części?",
                       MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (r == MessageBoxResult.Yes)
                    Wyslij();
            }

          
        }

        /// <summary>
        /// Back buttons only select the previous tab; answers already given stay in their controls.
        /// </summary>
        private void buttonWstecz1_Click(object sender, RoutedEventArgs e)
        {
            tab1.IsSelected = true;
        }

        private void buttonWstecz2_Click(object sender, RoutedEventArgs e)
        {
            tab2.IsSelected = true;
        }

        private void buttonWstecz3_Click(object sender, RoutedEventArgs e)
        {
            tab3.IsSelected = true;
        }

        private void buttonWstecz4_Click(object sender, RoutedEventArgs e)
        {
            tab4.IsSelected = true;
        }

        /// <summary>
        /// Copies every answer into an Ankieta and sends it through ApiZenrilor. The window closes
        /// only when sending succeeds, so after a failure or exception the answers stay for another
        /// try.
        /// </summary>
        private void Wyslij()
        {
            try
            {
                Ankieta nowa = new Ankieta();
                nowa.Wygoda_UI = Pytanie1.Ocena;
                nowa.Wygoda_UI_Note = Pytanie1.Uwagi;

                nowa.Obsluga_UI = Pytanie2.Ocena;
                nowa.Obsluga_UI_Note = Pytanie2.Uwagi;

                nowa.Support = Pytanie3.Ocena;
                nowa.Support_Note = Pytanie3.Uwagi;

                nowa.Zrozumialosc_UI = Pytanie4.Ocena;
                nowa.Zrozumialosc_UI_Note = Pytanie4.Uwagi;

                nowa.Synchro_Tw = Pytanie5.Ocena;
                nowa.Synchro_Tw_Note = Pytanie5.Uwagi;

                nowa.Synchro_Stany = Pytanie6.Ocena;
                nowa.Synchro_Stany_Note = Pytanie6.Uwagi;

                nowa.Cena = Pytanie8.Ocena;
                nowa.Cena_Note = Pytanie8.Uwagi;

                nowa.Wspomaganie_Pracy = Pytanie9.Ocena;
                nowa.Wspomaganie_Pracy_Note = Pytanie9.Uwagi;

                nowa.Uzywa_Innych = Pytanie10.Odpowiedz.Value;
                nowa.Uzywa_Innych_Note = Pytanie10.Uwagi;

                // Stores the caption text of the chosen item; an item of another type makes the
                // cast throw, and the catch below reports it.
                nowa.Skad_Znaja = ((ComboBoxItem)comboBoxPytanie11.SelectedItem).Content.ToString();



                nowa.Ocena_Ogolna = Pytanie12.Ocena;
                nowa.Opinia = textBoxPytanie13.Text;


                nowa.Wspomaganie_Pracy = Pytanie9.Ocena;
                nowa.Uzywa_Innych_Note = Pytanie10.Uwagi;

                // Each ticked reason appends a semicolon and its caption to whatever
                // Wybrane_Poniewaz already holds, in box order. For example, with boxes 2 and 5
                // ticked, ";" + caption 2 + ";" + caption 5 is added.
                if (checkBoxWyborBo1.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo1.Content?.ToString();
                if (checkBoxWyborBo2.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo2.Content?.ToString();
                if (checkBoxWyborBo3.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo3.Content?.ToString();
                if (checkBoxWyborBo4.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo4.Content?.ToString();
                if (checkBoxWyborBo5.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo5.Content?.ToString();
                if (checkBoxWyborBo6.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo6.Content?.ToString();
                if (checkBoxWyborBo7.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo7.Content?.ToString();
                if (checkBoxWyborBo8.IsChecked.Value == true) nowa.Wybrane_Poniewaz += ";" + checkBoxWyborBo8.Content?.ToString();





                // These fields are copied only with the extra part on; the short form sends them
                // empty.
                if (checkBoxDuzaAnkieta.IsChecked.Value)
                {
                    nowa.Email = textBoxEmail.Text;
                    nowa.Imie_Nazwisko = textBoxImieNazwisko.Text;
                    nowa.Stanowisko = textBoxStanowisko.Text;
                    nowa.Firma = textBoxFirma.Text;
                    nowa.Zgoda = checkBoxZgodaNaPublikacje.IsChecked.Value;
                }

                // The API reports success as a bool; on false the window stays open and lists
                // likely causes.
                if (ApiZenrilor.WyslijAnkiete(nowa))
                {
                    MessageBox.Show("Ankieta wysłana poprawnie, dziękujemy!", "Wysłano", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Close();
                }
                else
                {
                    MessageBox.Show("Nie udało się wysłać ankiety. Możliwe powody:\n\n" +
                        "-wpisane dane zawierają znaki specjalne, które serwer odrzuca np. ze względów bezpieczeństwa\n" +
                        "-brak połączenia internetowego\n"+
                        "-blokowanie połączenia z serwerem np. przez firewalle i antywirusy\n" +
                        "-przerwa w działaniu serwera", "Błąd wysyłki", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

               
            }
            catch(Exception exc)
            {
                // Any exception from building or sending the survey, such as a failed cast or a
                // network error, is shown here and the window is not closed.
                MessageBox.Show("Wystąpił bład:\n"+exc.Message, "Bład", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Returns true as soon as any of the eight reason boxes is ticked and false when none is;
        /// the fourth-tab check uses it.
        /// </summary>
        bool CzyZaznaczonoDlaczegoWybrano()
        {
            if (checkBoxWyborBo1.IsChecked.Value == true) return true;
            if (checkBoxWyborBo2.IsChecked.Value == true) return true;
            if (checkBoxWyborBo3.IsChecked.Value == true) return true;
            if (checkBoxWyborBo4.IsChecked.Value == true) return true;
            if (checkBoxWyborBo5.IsChecked.Value == true) return true;
            if (checkBoxWyborBo6.IsChecked.Value == true) return true;
            if (checkBoxWyborBo7.IsChecked.Value == true) return true;
            if (checkBoxWyborBo8.IsChecked.Value == true) return true;
            return false;
        }

        /// <summary>
        /// The handler reads IsChecked rather than assuming a checked state, and disables the group
        /// whenever the box is off. When the box is on, a "demo" license NIP or a lookup without a
        /// key throws; the catch then disables the group and shows the message.
        /// </summary>
        private void checkBoxDuzaAnkieta_Checked(object sender, RoutedEventArgs e)
        {
            if(checkBoxDuzaAnkieta.IsChecked.Value)
            {
                try
                {
                    if (UstawieniaGlobalne.LicencjaNIP == "demo") throw new Exception("Ta część dostępna jest tylko dla użytkowników, którzy wykupili licencje." +
                        "\n\nJeżeli ją posiadasz (nawet wygasłą), wpisz jej dane w oknie START valdeVexa, w sekcji \"Licencja\".");
                    // Looks up the license by the globally stored NIP and web address; only a
                    // non-null, non-empty Klucz enables the group.
                    Licencja lic = ApiZenrilor.PobierzLicencje(UstawieniaGlobalne.LicencjaNIP, UstawieniaGlobalne.LicencjaAdresWWW);
                    if(lic.Klucz!=null && lic.Klucz!="")
                    {
                        groupBoxDodatkowaCzesc.IsEnabled = true;
                    }
                    else
                    {
                        // The message repeats the NIP and address that were used, so the user can
                        // compare them with the values entered in the START window.
                        throw new Exception("Nie znaleziono licencji dla danych:\n\nNIP: " + UstawieniaGlobalne.LicencjaNIP + "\nAdres www: " + UstawieniaGlobalne.LicencjaAdresWWW);
                    }
                }
                catch(Exception exc)
                {
                    groupBoxDodatkowaCzesc.IsEnabled = false;
                    MessageBox.Show(exc.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                groupBoxDodatkowaCzesc.IsEnabled = false;
            }
        }
    }
}
