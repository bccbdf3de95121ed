using System;

namespace LinkerObjects
{
    /// <summary>
    /// Informacje o ceny specjalnej produktu
    /// </summary>
    public class LinkerProductSpecificPrice
    {
        /// <summary>
        /// Cena zakupu, nieobowiązkowa -1 jeżeli nieaktualna
        /// </summary>
        public decimal? PriceBuy { get; set; }

        /// <summary>
        /// Cena sprzedaży netto
        /// </summary>
        public decimal? PriceSell { get; set; }

        /// <summary>
        /// Ilość od którego produktu zaczyna obowiązywać cena specjalna, -1 jeżeli nieaktualne
        /// </summary>
        public int? PriceFromQuantity { get; set; }

        /// <summary>
        /// Data od - do których ta cena obowiązuje
        /// </summary>
        public DateTime DateFrom = System.DateTime.Now;
        public DateTime DateTo = System.DateTime.Now.AddDays(7);
    }
}
