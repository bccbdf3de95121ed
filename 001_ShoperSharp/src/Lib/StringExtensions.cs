namespace ShoperSharp
{
    /// <summary>
    /// Text helpers used on names sent to the shop.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the spaces before and after the text.
        /// </summary>
        public static string UsunSpacjePrzedPo(this string tekst)
        {
            return tekst.Trim();
        }
    }
}
