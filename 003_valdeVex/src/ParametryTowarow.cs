/*
 * Holds product-synchronisation settings as static, mutable members shared across the program,
 * with defaults of update-only, matching by product code, and ">" as the category separator.
 */
using ShoperSharp;

namespace valdeVex
{
    public static class ParametryTowarow
    {
        public static EProduktyRodzajOperacji RodzajSynchronizacjiTw = EProduktyRodzajOperacji.TylkoAktualizuj;
        public static EFindBy RozpoznajProduktWg = EFindBy.KodProduktu;
        public static bool UsunZdjecia { get; set; }
        public static bool UsunWarianty { get; set; }
        public static bool UsunKategorieDodatkowe { get; set; }
        public static string SeparatorKategorii = ">";
    }
}
