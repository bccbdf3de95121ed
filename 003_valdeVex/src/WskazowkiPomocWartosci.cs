/*
 * Each public method hands a fixed Polish title and description to Ustaw for the TextBlock passed
 * in. The class holds no state, and the methods do not depend on each other. Ustaw only appends
 * and never clears Inlines. The caller must therefore empty the TextBlock before showing another
 * hint, or the texts pile up one after another.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace valdeVex.WskazowkiPomocNs
{
    /// <summary>
    /// Help texts shown by WskazowkiPomoc; each method fills the TextBlock with a bold title and a
    /// short description of the control that its name gives.
    /// </summary>
    public static class WskazowkiPomocWartosci
    {
        /// <summary>
        /// Appends three inlines in order: the bold title, a line break, then the plain
        /// description. A null TextBlock throws NullReferenceException.
        /// </summary>
        private static void Ustaw(TextBlock tb, string tytul, string opis)
        {
            tb.Inlines.Add(new Bold(new Run(tytul)));
            tb.Inlines.Add(new LineBreak());
            tb.Inlines.Add(new Run(opis));
        }

        /// <summary>
        /// Hint for when the pointer is over no described element.
        /// </summary>
        public static void Pobierz_Domyslna(TextBlock tb)
        {
            Ustaw(tb, "Pomoc", "Najedź kursorem na element okna, aby zobaczyć jego opis.");
        }

        public static void Pobierz_GroupBoxInfo(TextBlock tb)
        {
            Ustaw(tb, "Informacje o wersji", "Pokazuje zainstalowaną wersję programu i informuje, gdy dostępna jest nowsza.");
        }

        public static void Pobierz_ExpanderPolaczeniaZBaza(TextBlock tb)
        {
            Ustaw(tb, "Połączenie z bazą danych", "Adres serwera SQL, sposób logowania, użytkownik i hasło do bazy programu magazynowego.");
        }

        public static void Pobierz_ExpanderPolaczeniaZeSklepem(TextBlock tb)
        {
            // The URL rules stated here (http or https prefix, no trailing slash) are only told to
            // the user; nothing in this method checks them.
            Ustaw(tb, "Połączenie z API sklepu", "Podaj adres sklepu (zaczynający się od http lub https, bez / na końcu) oraz użytkownika i hasło WebAPI utworzonego w panelu sklepu, a następnie kliknij Połącz.");
        }

        public static void Pobierz_ExpanderPolaczeniaZNexo(TextBlock tb)
        {
            Ustaw(tb, "Połączenie z programem magazynowym", "Podmiot i operator, którymi program loguje się do systemu magazynowego.");
        }

        public static void Pobierz_ExpanderPolaczeniaZvaldeVexem(TextBlock tb)
        {
            Ustaw(tb, "Połączenie z valdeVex", "Ustawienia wymiany danych między programem a serwerem valdeVex.");
        }

        public static void Pobierz_ExpanderLicencji(TextBlock tb)
        {
            Ustaw(tb, "Licencja", "NIP firmy i klucz licencji. Bez ważnej licencji program działa w ograniczonym zakresie.");
        }

        public static void Pobierz_DomyslnaTwKategoria(TextBlock tb)
        {
            Ustaw(tb, "Kategorie", "Wczytaj plik ze ścieżkami kategorii, powiąż je z kategoriami sklepu i wyślij brakujące kategorie do sklepu.");
        }

        public static void Pobierz_DomyslnaTwParametry(TextBlock tb)
        {
            Ustaw(tb, "Parametry", "Ustawienia, według których produkty z pliku są rozpoznawane i przesyłane do sklepu.");
        }

        public static void Pobierz_DomyslnaTwImport(TextBlock tb)
        {
            Ustaw(tb, "Import produktów", "Wczytaj plik CSV, XLS lub XLSX, przypisz kolumnom pola produktu i rozpocznij wysyłanie do sklepu.");
        }

        public static void Pobierz_TwExpanderAtrybuty(TextBlock tb)
        {
            Ustaw(tb, "Atrybuty", "Atrybuty produktów wysyłane do sklepu jako grupa atrybutów.");
        }

        public static void Pobierz_TwExpanderCechy(TextBlock tb)
        {
            Ustaw(tb, "Cechy", "Cechy produktów, z których w sklepie powstają warianty.");
        }

        public static void Pobierz_TwSeparator(TextBlock tb)
        {
            // The examples match the KategorieSeparator setting, which is a string defaulting to
            // ">", so separators longer than one character are valid.
            Ustaw(tb, "Separator kategorii", "Znak lub ciąg znaków oddzielający poziomy ścieżki kategorii, np. \">\", \">>\" lub \"->\" w \"Odzież>>Sukienki\".");
        }

        public static void Pobierz_TwButtonSubiektPresta(TextBlock tb)
        {
            Ustaw(tb, "Wysyłanie do sklepu", "Rozpoczyna przesyłanie produktów z pliku do sklepu.");
        }

        public static void Pobierz_TwButtonPrestaSubiekt(TextBlock tb)
        {
            Ustaw(tb, "Pobieranie ze sklepu", "Pobiera produkty ze sklepu.");
        }

        public static void Pobierz_TwUsunZdjeciaPrestaCheckBox(TextBlock tb)
        {
            Ustaw(tb, "Usuń zdjęcia produktu w sklepie", "Przed dodaniem zdjęć z pliku usuwa zdjęcia, które produkt ma już w sklepie.");
        }

        public static void Pobierz_TwTylkoCenyPrestaCheckBox(TextBlock tb)
        {
            // Text for the price-only option; it lists which product data change (price,
            // availability, delivery time).
            Ustaw(tb, "Aktualizuj tylko ceny", "Zmienia w sklepie tylko ceny, dostępność i czas dostawy; pozostałe dane produktu zostają bez zmian.");
        }

        /// <summary>
        /// The four mode texts differ only in which products are touched: those found in the shop,
        /// those missing, or all from the file. Keep them consistent when a mode changes.
        /// </summary>
        public static void Pobierz_TwUpdImpRadioButton(TextBlock tb)
        {
            Ustaw(tb, "Aktualizuj i importuj", "Produkty znalezione w sklepie są aktualizowane, a brakujące dodawane.");
        }

        public static void Pobierz_TwImpRadioButton(TextBlock tb)
        {
            Ustaw(tb, "Tylko importuj", "Dodawane są tylko produkty, których nie ma w sklepie.");
        }

        public static void Pobierz_TwUpdRadioButton(TextBlock tb)
        {
            Ustaw(tb, "Tylko aktualizuj", "Aktualizowane są tylko produkty znalezione w sklepie; nowe nie są dodawane.");
        }

        public static void Pobierz_TwUpdImpAllRadioButton(TextBlock tb)
        {
            Ustaw(tb, "Aktualizuj i importuj wszystkie", "Wszystkie produkty z pliku są aktualizowane lub dodawane.");
        }

        public static void Pobierz_Stany(TextBlock tb)
        {
            Ustaw(tb, "Stany", "Przesyła do sklepu stany magazynowe produktów.");
        }

        public static void Pobierz_Zamowienia(TextBlock tb)
        {
            Ustaw(tb, "Zamówienia", "Pobiera zamówienia ze sklepu.");
        }
    }
}
