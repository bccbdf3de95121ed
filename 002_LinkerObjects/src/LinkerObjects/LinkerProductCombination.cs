namespace LinkerObjects
{
    /// <summary>
    /// A product variant. ProductData comes from the constructor, and the base-product IDs default
    /// to -1.
    /// </summary>
    public class LinkerProductCombination
    {
        public LinkerProductBase ProductData = null;

        /// <summary>
        /// Przy przesyłaniu sprawdza, czy po stronie ERP nie ma już produktu bazowego o podanym ID, jezeli nie to go importuje, a dopiero kombinacje
        /// jako że wszystkie certified producty są tworzone tak, że najpierw tworzy się producta bazowego, a dopiero potem kombinacje.
        /// </summary>
        public int ERP_BaseProductID = -1;

        public int Shop_BaseProductID = -1;

        public LinkerProductCombination() {
            ProductData = new LinkerProductBase();
        }
        public LinkerProductCombination(LinkerProductBase productData)
        {
            ProductData = productData;
        }
    }
}
