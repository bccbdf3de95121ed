/*
 * Defines the fixed set of product fields that an import column can be mapped to. Each field is a
 * shared instance that ties an EPoleSchematuProduktu value to a Polish display name, a help text
 * and a JestMulti flag. Every instance is created once, in a static field, through the private
 * constructor, so two references to the same field are always the same object and can be compared
 * by reference. Wszystkie returns a new list of these instances for choosing a column's field,
 * sorted by display name, with the skip entry at the top.
 */
using System.Collections.Generic;
using System.Linq;

namespace valdeVex
{
    /// <summary>
    /// Works like an enumeration that carries data: the static fields below are its only values,
    /// and PoleSchematu links each one to its EPoleSchematuProduktu member.
    /// </summary>
    public sealed class PoleSchematuProduktu
    {
        /// <summary>
        /// Entry for a column that is left out of the import, as its help text says. It is also the
        /// initial value of PoleSchematu, and its JestMulti is true, like Atrybut and WariantCecha,
        /// whose help texts say they may be chosen for several columns.
        /// </summary>
        public static readonly PoleSchematuProduktu Pomin = new PoleSchematuProduktu(EPoleSchematuProduktu.Pomin, "---", "Pomija kolumnę przy imporcie, dane z tego pola nie są pobierane.", true);
        public static readonly PoleSchematuProduktu Nazwa = new PoleSchematuProduktu(EPoleSchematuProduktu.Nazwa, "Nazwa", "Określna nazwę produktu w sklepie");
        /// <summary>
        /// The help text tells the user that the code must be unique for each product;
        /// RozpoznawanieProduktow offers the product code as one of the keys for matching products.
        /// </summary>
        public static readonly PoleSchematuProduktu Kod = new PoleSchematuProduktu(EPoleSchematuProduktu.Kod, "Kod produktu", "Określna kod produktu w sklepie.\n\nKod musi być unikalny dla każdego produktu.");
        public static readonly PoleSchematuProduktu EAN = new PoleSchematuProduktu(EPoleSchematuProduktu.EAN, "Kod kreskowy EAN", "Określna kod kreskowy produktu na sklepie.\n\nKod musi być poprawny, ponieważ Shoper przyjmuje tylko poprawne kody w formacie EAN, UPC, GTIN, ITF-14");
        /// <summary>
        /// BLOZ12, BLOZ7, Kod39 and ISBN, like Tag and the four SEO entries, are given an empty
        /// help text, not null.
        /// </summary>
        public static readonly PoleSchematuProduktu BLOZ12 = new PoleSchematuProduktu(EPoleSchematuProduktu.BLOZ12, "Kod BLOZ12", "");
        public static readonly PoleSchematuProduktu BLOZ7 = new PoleSchematuProduktu(EPoleSchematuProduktu.BLOZ7, "Kod BLOZ7", "");
        public static readonly PoleSchematuProduktu Kod39 = new PoleSchematuProduktu(EPoleSchematuProduktu.Kod39, "Kod 39", "");
        public static readonly PoleSchematuProduktu GTU = new PoleSchematuProduktu(EPoleSchematuProduktu.GTU, "Kod GTU", "Określna kod GTU na potrzeby JPK");
        public static readonly PoleSchematuProduktu ISBN = new PoleSchematuProduktu(EPoleSchematuProduktu.ISBN, "Kod ISBN", "");
        public static readonly PoleSchematuProduktu KosztKGO = new PoleSchematuProduktu(EPoleSchematuProduktu.KosztKGO, "Koszt KGO", "Określna wartość kosztu KGO produktu");
        public static readonly PoleSchematuProduktu KodUProducenta = new PoleSchematuProduktu(EPoleSchematuProduktu.KodUProducenta, "Kod u Producenta", "Pozwala przypisać kod produktu u producenta, który może być inny niż kod produktu ustalony w naszym sklepie");
        public static readonly PoleSchematuProduktu Producent = new PoleSchematuProduktu(EPoleSchematuProduktu.Producent, "Producent", "Określna nazwę producenta.\n\nJeśli nie istnieje w sklepie - zostanie dodany automatycznie");
        /// <summary>
        /// The help lists the accepted words 1/0, TRUE/FALSE, TAK/NIE and Aktywny/Nieaktywny;
        /// ProduktPolecany, Promocja and ProduktDnia list the same set without the last pair.
        /// </summary>
        public static readonly PoleSchematuProduktu Aktywny = new PoleSchematuProduktu(EPoleSchematuProduktu.Aktywny, "Aktywny", "Określna czy produkt ma być aktywny w sklepie.\n\nPole przyjmuje wartości: 1/0/TRUE/FALSE/TAK/NIE/Aktywny/Nieaktywny");
        /// <summary>
        /// Units appear only in help texts: Waga is in kilograms, and Dlugosc, Szerokosc and
        /// Wysokosc are in centimetres.
        /// </summary>
        public static readonly PoleSchematuProduktu Waga = new PoleSchematuProduktu(EPoleSchematuProduktu.Waga, "Waga", "Określna wagę produktu w kg");
        public static readonly PoleSchematuProduktu CenaWaluta = new PoleSchematuProduktu(EPoleSchematuProduktu.CenaWaluta, "Cena Waluta", "Określna walutę, w jakiej podawane są ceny produktu");
        /// <summary>
        /// The help texts describe CenaPodstawowa, both wholesale prices and PromocjaCena as gross
        /// amounts and CenaZakupu as net, while CenaWaluta names the currency these prices are
        /// given in.
        /// </summary>
        public static readonly PoleSchematuProduktu CenaPodstawowa = new PoleSchematuProduktu(EPoleSchematuProduktu.CenaPodstawowa, "Cena podstawowa", "Wartość ceny podstawowej brutto");
        public static readonly PoleSchematuProduktu CenaHurtowa1 = new PoleSchematuProduktu(EPoleSchematuProduktu.CenaHurtowa1, "Cena hurtowa 1", "Wartość ceny hurtowej  brutto");
        public static readonly PoleSchematuProduktu CenaHurtowa2 = new PoleSchematuProduktu(EPoleSchematuProduktu.CenaHurtowa2, "Cena hurtowa 2", "Wartość ceny hurtowej 2 brutto");
        public static readonly PoleSchematuProduktu CenaZakupu = new PoleSchematuProduktu(EPoleSchematuProduktu.CenaZakupu, "Cena zakupu", "Wartość ceny zakupu w hurtowni lub u producenta netto");
        public static readonly PoleSchematuProduktu CenaWInnychSklepach = new PoleSchematuProduktu(EPoleSchematuProduktu.CenaWInnychSklepach, "Cena w innych sklepach", "Wartość dla pola Cena w innych sklepach");
        public static readonly PoleSchematuProduktu Vat = new PoleSchematuProduktu(EPoleSchematuProduktu.Vat, "Vat", "Symbol stawki VAT, czyli np. 23, 5%, np. 0, Zw.");
        /// <summary>
        /// The help says a unit missing from the shop is added and the default unit is "szt."; the
        /// help for Producent says the same of missing producers, and the help for Atrybut of
        /// missing attributes.
        /// </summary>
        public static readonly PoleSchematuProduktu JednostkaMiary = new PoleSchematuProduktu(EPoleSchematuProduktu.JednostkaMiary, "Jednostka miary", "Definiuje jednostkę miary dla produktu.\n\nDomyślna jednostka, to szt..\n\nProgram doda automatycznie brakującą jednostkę miary do sklepu jeśli nie istaniała do tej pory dodana.");
        public static readonly PoleSchematuProduktu Opakowanie = new PoleSchematuProduktu(EPoleSchematuProduktu.Opakowanie, "Opakowanie", "Określna ile produktu w podanej jednostce miary jest w opakowaniu.");
        public static readonly PoleSchematuProduktu StanDostepnosci = new PoleSchematuProduktu(EPoleSchematuProduktu.StanDostepnosci, "Stan dostępności", "Określa stan dostępności na magazynie.\n\nPole przyjmuje wartości ze słownika sklepu, czyli: Automatyczne/Spodziewana dostawa/Dostępny na zamówienie/Wycofany z oferty/Brak informacji/Tymczasowo niedostępny/Trwale niedostępny.");
        public static readonly PoleSchematuProduktu CzasRealizacji = new PoleSchematuProduktu(EPoleSchematuProduktu.CzasRealizacji, "Czas realizacji", "Określna czas realizacji.\n\nPole przyjmuje wartość ze słownika sklepu, czyli:\nBrak/24/24h/24 godziny/48/48h/48 godzin/3/3 dni/4/4 dni/5/5 dni/10/10 dni/14/14 dni.");
        /// <summary>
        /// In the help example, the path "Odzież damska&gt;&gt;Sukienki&gt;&gt;Wieczorowe" uses
        /// "&gt;&gt;" as the separator, and its last segment, "Wieczorowe", becomes the main
        /// category; the help refers to a separator set on the "Kategorie" tab, and
        /// ParametryTowarow.SeparatorKategorii starts as "&gt;".
        /// </summary>
        public static readonly PoleSchematuProduktu KategoriaGlowna = new PoleSchematuProduktu(EPoleSchematuProduktu.KategoriaGlowna, "Kategoria Główna", "Kategorię należy definiować zgodnie z ustawionym separatorem w zakładce \"Kategorie\".\n\nZakładając, że ustawiony separator, to np. \">>\" zdefiniowanie kategorii będzie wyglądało nastęująco:\n\nOdzież damska>>Sukienki>>Wieczorowe - tym samym główną kategorią będzie podkategoria o nazwie \"Wieczorowe\"");
        public static readonly PoleSchematuProduktu KategoriaPriorytet = new PoleSchematuProduktu(EPoleSchematuProduktu.KategoriaPriorytet, "Kategoria priorytet", "Określna priorytet wyświetlania produktu w jego kategorii głównej.\n\nIm wyższy numer, tym produkt będzie wyżej wyświetlany.");
        /// <summary>
        /// Unlike KategoriaGlowna, this field is built with JestMulti true; its help example
        /// "Części-&gt;Osobowe-&gt;Silnik" uses "-&gt;", so the two examples show different
        /// separators, each standing for whichever one is configured.
        /// </summary>
        public static readonly PoleSchematuProduktu KategoriaDodatkowa = new PoleSchematuProduktu(EPoleSchematuProduktu.KategoriaDodatkowa, "Kategoria dodatkowa", "Pozwala na przypisanie produktu do dodatkowej kategorii.\n\nKategorię należy definiować zgodnie z ustawionym separatorem w zakładce \"Kategorie\".\n\nZakładając, że ustawiony separator, to np. \"->\" zdefiniowanie kategorii będzie wyglądało nastęująco:\n\nCzęści->Osobowe->Silnik - tym samym kategorią dodatkową będzie podkategoria o nazwie \"Silnik\"",true);
        public static readonly PoleSchematuProduktu ProduktPolecany = new PoleSchematuProduktu(EPoleSchematuProduktu.ProduktPolecany, "Produkt polecany", "Parametr określna, czy produkt ma być wyświetlany na stronie głównej sklepu.\n\nPole przyjmuje wartości: 1/0/TAK/NIE/TRUE/FALSE.");
        public static readonly PoleSchematuProduktu Tag = new PoleSchematuProduktu(EPoleSchematuProduktu.Tag, "Tag produktu", "");
        public static readonly PoleSchematuProduktu KrotkiOpis = new PoleSchematuProduktu(EPoleSchematuProduktu.KrotkiOpis, "Krótki opis", "Pole dla krótkiego opisu. Przyjmuje także tagi HTML.");
        public static readonly PoleSchematuProduktu Opis = new PoleSchematuProduktu(EPoleSchematuProduktu.Opis, "Opis", "Opis produktu w kodzie HTML");
        /// <summary>
        /// Zdjecie has JestMulti true, while ZdjecieGlowne does not; both help texts accept a local
        /// file path or a web address and recommend local files, because servers may block heavy
        /// download traffic.
        /// </summary>
        public static readonly PoleSchematuProduktu Zdjecie = new PoleSchematuProduktu(EPoleSchematuProduktu.Zdjecie, "Zdjęcie", "Link do zdjęcia, które ma zostać wysłane do sklepu.\n\nLinkiem może być ścieżka do pliku na dysku lokalnym, czyli np.: D:\\Photo\\prod_1.jpg lub link do zdjęcia na serwerze, czyli np.: http://strona.com.pl/images/foto_3.jpg. \n\nPrzy podawaniu linków do stron należy liczyć się z możliwością ustanowienia automatycznej blokady przez różne mechanizmy serwera, które mogą się aktywować ze względu na duże obciążenie pochodzące z naszej sieci.\n\nDlatego zalecamy sposobem wysyłki zdjęć jest korzystanie z plików na dysku lokalnym.", true);
        public static readonly PoleSchematuProduktu ZdjecieGlowne = new PoleSchematuProduktu(EPoleSchematuProduktu.ZdjecieGlowne, "Zdjęcie główne", "Link do zdjęcia, które ma zostać wysłane do sklepu i ustawione jako główne.\n\nLinkiem może być ścieżka do pliku na dysku lokalnym, czyli np.: D:\\Photo\\prod_1.jpg lub link do zdjęcia na serwerze, czyli np.: http://strona.com.pl/images/foto_3.jpg. \n\nPrzy podawaniu linków do stron należy liczyć się z możliwością ustanowienia automatycznej blokady przez różne mechanizmy serwera, które mogą się aktywować ze względu na duże obciążenie pochodzące z naszej sieci.\n\nDlatego zalecamy sposobem wysyłki zdjęć jest korzystanie z plików na dysku lokalnym.");
        /// <summary>
        /// Values follow "Name:Value", for example "Materiał:Złoto", one attribute per column; the
        /// help says the field can be chosen several times, and it carries JestMulti true.
        /// </summary>
        public static readonly PoleSchematuProduktu Atrybut = new PoleSchematuProduktu(EPoleSchematuProduktu.Atrybut, "Atrybut", "Atrybuty określanym według wzoru:\n\n[Nazwa]:[Wartość], czyli np.:\nMateriał:Złoto\nSkład:Bawełna\nRodzaj:Zimowe.\n\nImporter automatycznie doda brakujące atrybuty do sklepu, nie muszą one istnieć w sklepie.\n\nAtrybuty można wybierać kilkukrotnie na schemacie. Jeden atrybut powinien być podany w jednej kolumnie.",true);
        /// <summary>
        /// The help links this field to PromocjaCena, PromocjaOd and PromocjaDo: the promotional
        /// price shows only while the promotion is on, and without dates the promotion is said to
        /// run from today for seven days.
        /// </summary>
        public static readonly PoleSchematuProduktu Promocja = new PoleSchematuProduktu(EPoleSchematuProduktu.Promocja, "Promocja", "Określa czy produkt ma oznaczony parametr \"W promocji\".\n\nPole przyjmuje wartości: 1/0/TAK/NIE/TRUE/FALSE.\n\nNależy też wskazać cenę w promocji przy użyciu pola \"Promocja-Cena\".\n\nMożna także wskazać datę rozpoczęcia i zakończenia promocji, ale nie są to pola obowiązkowe. Jeśli nie zostaną użyte, to promocja rozpocznie się w dniu dzisiejszym, a jako data jej zakończenia ustawi się data za 7 dni.");
        public static readonly PoleSchematuProduktu PromocjaCena = new PoleSchematuProduktu(EPoleSchematuProduktu.PromocjaCena, "Promocja-Cena", "Cena produktu po promocji wraz z podatkiem (brutto).\n\nAby cena pojawiła się na sklepie produkt musi być w promocji. Należy ją aktywować przy użyciu pola \"Promocja\" lub z poziomu panelu admina bezpośrednio w sklepie.");
        /// <summary>
        /// According to their help texts, PromocjaOd and PromocjaDo expect dates in the date format
        /// set on the computer that runs the importer.
        /// </summary>
        public static readonly PoleSchematuProduktu PromocjaOd = new PoleSchematuProduktu(EPoleSchematuProduktu.PromocjaOd, "Promocja-Data od", "Należy podać datę rozpoczęcia promocji w formacie ustawionym na komputerze, z którego jest uruchamiany importer.\n\nAby pole zadziałało na sklepie produkt musi być w promocji. Należy ją aktywować przy użyciu pola \"Promocja\" lub z poziomu panelu admina bezpośrednio w sklepie.");
        public static readonly PoleSchematuProduktu PromocjaDo = new PoleSchematuProduktu(EPoleSchematuProduktu.PromocjaDo, "Promocja-Data do", "Należy podać datę zakończenia promocji w formacie ustawionym na komputerze, z którego jest uruchamiany importer.\n\nAby pole zadziałało na sklepie produkt musi być w promocji. Należy ją aktywować przy użyciu pola \"Promocja\" lub z poziomu panelu admina bezpośrednio w sklepie.");
        public static readonly PoleSchematuProduktu ProduktDnia = new PoleSchematuProduktu(EPoleSchematuProduktu.ProduktDnia, "Produkt dnia", "Określa czy produkt ma oznaczony parametr \"Produkt dnia\".\n\nPole przyjmuje wartości: 1/0/TAK/NIE/TRUE/FALSE.");
        /// <summary>
        /// Takes the code of another product to link to, and is built with JestMulti true.
        /// </summary>
        public static readonly PoleSchematuProduktu ProduktPowiazany = new PoleSchematuProduktu(EPoleSchematuProduktu.ProduktPowiazany, "Produkt powiązany", "Należy podać kod produktu, który ma być przypisany jako powiązany.", true);
        /// <summary>
        /// Holds the code of the parent product, for example "ABC", which makes this row a variant
        /// of that product; WariantCecha on the next line works only together with this field.
        /// </summary>
        public static readonly PoleSchematuProduktu WariantDla = new PoleSchematuProduktu(EPoleSchematuProduktu.WariantDla, "Wariant dla", "Należy podać kod produktu, który jest głównym produktem dla tej pozycji.\n\nProdukt z tego wiersza będzie ustawiony jako dostępny wariant dla wskazanego produktu.\n\nNp. wpisując kod produktu \"ABC\" importer będzie się starął dodać ten produkt jako wariant produktu o kodzie \"ABC\".");
        /// <summary>
        /// Uses "Name:Value" like Atrybut, for example "Rozmiar:L", one trait per column, and is
        /// one of the six fields built with JestMulti true.
        /// </summary>
        public static readonly PoleSchematuProduktu WariantCecha = new PoleSchematuProduktu(EPoleSchematuProduktu.WariantCecha, "Wariant-Cecha", "Pozwala przypisać cechę przesyłanego wariantu.\n\nPole zadziała tylko przy współpracy z polem \"Wariant dla\", w którym podajemy do jakiego produktu ma się przypisać pozycja z tego wiersza jako wariant.\n\nCechę wariantu definiujemy według schematu:\n[Nazwa]:[Wartość], czyli np.:\n\nRozmiar:L\nKolor:Czerwony\nWysokość:180\nitd..\n\nCechy wariantów można wybierać wielokrotnie na jednym schemacie.\n\nJedna cecha wariantu powinna być podawana w jednej kolumnie. Zatem jeśli chcemy jednocześnie przypisać np. rozmiar i kolor, nalży utworzyć dwie kolumny w excelu - jedną z informacją o kolorze, a drugą z informacją o rozmiarze.",true);
        public static readonly PoleSchematuProduktu Dlugosc = new PoleSchematuProduktu(EPoleSchematuProduktu.Dlugosc, "Długość", "Określa długość produktu w cm");
        public static readonly PoleSchematuProduktu Szerokosc = new PoleSchematuProduktu(EPoleSchematuProduktu.Szerokosc, "Szerokość", "Określa szerokość produktu w cm");
        public static readonly PoleSchematuProduktu Wysokosc = new PoleSchematuProduktu(EPoleSchematuProduktu.Wysokosc, "Wysokość", "Określa wysokość produktu w cm");
        public static readonly PoleSchematuProduktu SEO_Title = new PoleSchematuProduktu(EPoleSchematuProduktu.SEO_Title, "SEO-Tytuł", "");
        public static readonly PoleSchematuProduktu SEO_Desc = new PoleSchematuProduktu(EPoleSchematuProduktu.SEO_Desc, "SEO-META Opis", "");
        public static readonly PoleSchematuProduktu SEO_Key = new PoleSchematuProduktu(EPoleSchematuProduktu.SEO_Key, "SEO-META Keywords", "");
        public static readonly PoleSchematuProduktu SEO_URL = new PoleSchematuProduktu(EPoleSchematuProduktu.SEO_URL, "SEO-URL", "");
        public static readonly PoleSchematuProduktu Stan = new PoleSchematuProduktu(EPoleSchematuProduktu.Stan, "Stan", "Określa ilość produktu na magazynie");

        /// <summary>
        /// NazwaWyswietlana is both the label the user sees and the sort key in Wszystkie. All four
        /// properties have public setters, so changing one on a shared instance changes it
        /// everywhere that field is used, including in later Wszystkie results.
        /// </summary>
        public string NazwaWyswietlana { get; set; }
        public string OpisWyswietlany { get; set; }
        /// <summary>
        /// These initial values never remain after construction, because the only constructor
        /// assigns JestMulti and PoleSchematu from its arguments.
        /// </summary>
        public bool JestMulti { get; set; } = false;
        public EPoleSchematuProduktu PoleSchematu { get; set; } = EPoleSchematuProduktu.Pomin;

        /// <summary>
        /// Private, so the static fields above are the only instances; jestMulti defaults to false,
        /// which lets most fields pass only three arguments.
        /// </summary>
        private PoleSchematuProduktu(EPoleSchematuProduktu pole, string nazwa, string opis, bool jestMulti = false)
        {
            PoleSchematu = pole;
            NazwaWyswietlana = nazwa;
            OpisWyswietlany = opis;
            JestMulti = jestMulti;
        }

        /// <summary>
        /// Builds a new list on each call, so a caller may reorder or trim it, but its elements are
        /// the shared static instances. OrderBy is stable and, for strings, compares by the current
        /// culture, so character case only breaks ties: "Kategoria dodatkowa" sorts before
        /// "Kategoria Główna", where an ordinal comparison would put the capital G first. Digits
        /// compare one character at a time, so "Kod BLOZ12" precedes "Kod BLOZ7" because '1'
        /// precedes '7', and "Kod 39" comes before both.
        /// </summary>
        public static List<PoleSchematuProduktu> Wszystkie()
        {
            var lista = new List<PoleSchematuProduktu> {
                Nazwa,
                Kod,
                EAN,
                BLOZ12,
                BLOZ7,
                Kod39,
                GTU,
                ISBN,
                KosztKGO,
                KodUProducenta,
                Producent,
                Aktywny,
                Waga,
                CenaWaluta,
                CenaPodstawowa,
                CenaHurtowa1,
                CenaHurtowa2,
                CenaZakupu,
                CenaWInnychSklepach,
                Vat,
                JednostkaMiary,
                Opakowanie,
                StanDostepnosci,
                CzasRealizacji,
                KategoriaGlowna,
                KategoriaPriorytet,
                KategoriaDodatkowa,
                ProduktPolecany,
                KrotkiOpis,
                Opis,
                Zdjecie,
                ZdjecieGlowne,
                Atrybut,Promocja,
                PromocjaCena,
                PromocjaOd,
                PromocjaDo,
                ProduktDnia,
                ProduktPowiazany,
                WariantDla,
                WariantCecha,
                Dlugosc,
                Szerokosc,
                Wysokosc,
                SEO_Title,
                SEO_Desc,
                SEO_Key,
                SEO_URL,
                Stan
            }.OrderBy(x => x.NazwaWyswietlana).ToList();
            // Inserted after sorting so "---" stays at index 0 whatever the other names sort to.
            // With the 49 sorted fields, the result has 50 entries.
            lista.Insert(0, Pomin);
            return lista;
        }
    }
}
