/*
 * Holds order-synchronisation settings as static, mutable fields shared across the program; the
 * defaults are Smart synchronisation, a starting value of 1, and "MAG" for the Magazyn, Kategoria
 * and NazwaPwAdvZK strings.
 */
namespace valdeVex
{
    public static class valdeVex_ParametryZamowien
    {
        public static ERodzajSynchronizacjiZamowien RodzajSynchronizacji = ERodzajSynchronizacjiZamowien.Smart;
        public static int ZacznijOd = 1;
        public static bool DodajBrakujaceTowary = true;
        public static bool PominBledneWczesniej = true;
        public static bool BrakujaceDodajJakoUslJedn = false;
        public static string Magazyn = "MAG";
        public static string Kategoria = "MAG";
        public static string NazwaPwAdvZK = "MAG";
        public static string StatusZK = "Bez rezerwacji";
    }
}
