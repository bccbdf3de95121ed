using LinkerObjects;

namespace ShoperSharp.Lib
{
    /// <summary>
    /// Helper functions shared by the helpers; references of combinations are built as
    /// "&lt;product&gt;_&lt;stock id&gt;".
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Percent of i in suma, as LinkFunctions.CalcPercent counts it.
        /// </summary>
        public static int ObliczProcent(int i, int suma)
        {
            return LinkFunctions.CalcPercent(i, suma);
        }

        /// <summary>
        /// Product part of the reference, the text before its last "_" (the whole reference when
        /// there is none).
        /// </summary>
        public static string Pobierz_IdProduktu(string reference)
        {
            int idx = reference.LastIndexOf('_');
            return idx < 0 ? reference : reference.Substring(0, idx);
        }

        /// <summary>
        /// Stock id part of the reference, the text after its last "_" (empty when there is none).
        /// </summary>
        public static string Pobierz_IdKombinacji(string reference)
        {
            int idx = reference.LastIndexOf('_');
            return idx < 0 ? "" : reference.Substring(idx + 1);
        }
    }
}
