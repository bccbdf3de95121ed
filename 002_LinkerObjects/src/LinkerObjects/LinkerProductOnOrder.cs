/*
 * Fixes the product IDs, EAN, reference and name at construction and keeps them read-only
 * afterwards. The attribute name and value lists stay public so they can be filled later.
 */
using System.Collections.Generic;

namespace LinkerObjects
{
    /// <summary>
    /// W tym obiekcie zawarte są najbardziej uproszczone informacje o produkcie, tylko takie jakie wchodzą w skład zamówienia
    /// </summary>
    public class LinkerProductOnOrder
    {
        #region Constructors

        public LinkerProductOnOrder(int IdProduct, int IdCombination, string Reference, string Name, string Ean)
        {
            this.IdProduct = IdProduct;
            this.IdCombination = IdCombination;
            this.Reference = Reference;
            this.Name = Name;
            this.Ean = Ean;
            // Builds a fallback reference from the IDs when none is given. IdProduct 12 with
            // IdCombination 3 gives 12_3, and with IdCombination 0 gives 12. A blank reference
            // with IdProduct zero or below is kept as passed.
            if (string.IsNullOrWhiteSpace(Reference) && IdProduct > 0)
            {
                this.Reference = IdProduct.ToString();
                if (IdCombination > 0)
                    this.Reference = this.Reference + "_" + IdCombination.ToString();
            }
        }
        #endregion

        public int IdProduct { get; private set; }
        public int IdCombination { get; private set; }
        public string Ean { get; private set; }
        public string Reference { get; private set; }
        public string Name { get; private set; }

        public List<string> AttributeNames = new List<string>();
        public List<string> AttributeValues = new List<string>();
    }
}
