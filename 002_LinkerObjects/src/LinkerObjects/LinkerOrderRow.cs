namespace LinkerObjects
{
    public class LinkerOrderRow
    {
        /// <summary>
        /// Set only through the constructors, so a row cannot be repointed to another product.
        /// </summary>
        public LinkerProductOnOrder Product { get; private set; }

        public decimal UnitPriceNetto_NoDiscount { get; set; } // z uwzględnieniem ceny specjalnej
        public decimal UnitPriceNetto_WithDiscount { get; set; } // z uwzględnieniem ceny specjalnej
        public decimal UnitPriceBrutto_NoDiscount { get; set; } // z uwzględnieniem ceny specjalnej
        public decimal UnitPriceBrutto_WithDiscount { get; set; } // z uwzględnieniem ceny specjalnej
        public decimal PositionsPriceNetto_WithDiscount { get; set; } // cena za ilość podanych sztuk
        public decimal PositionsPriceBrutto_WithDiscount { get; set; } // cena za ilość podanych sztuk
        public decimal Quantity { get; private set; }
        /// <summary>
        /// Waluta sklepu
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// The prices keep their default of 0 until set.
        /// </summary>
        public LinkerOrderRow(LinkerProductOnOrder product, decimal quantity = 1)
        {
            Product = product;
            Quantity = quantity;
        }

        /// <summary>
        /// Only the discounted unit prices are filled. The no-discount and position prices stay 0
        /// unless set.
        /// </summary>
        public LinkerOrderRow(LinkerProductOnOrder product, decimal quantity, decimal unitPrice, decimal unitPriceWithTax)
        {
            Product = product;
            Quantity = quantity;
            UnitPriceNetto_WithDiscount = unitPrice;
            UnitPriceBrutto_WithDiscount = unitPriceWithTax;
        }
    }
}
