/*
 * Offers the three ways of matching a product (by product code, by EAN or by name) as fixed
 * instances, each pairing an EFindBy value with a display label.
 */
using ShoperSharp;
using System.Collections.Generic;

namespace valdeVex
{
    public sealed class RozpoznawanieProduktow
    {
        public static readonly RozpoznawanieProduktow KodProduktu = new RozpoznawanieProduktow(EFindBy.KodProduktu, "Kod produktu");
        public static readonly RozpoznawanieProduktow EAN = new RozpoznawanieProduktow(EFindBy.KodEAN, "Kod EAN");
        public static readonly RozpoznawanieProduktow NazwaProduktu = new RozpoznawanieProduktow(EFindBy.Nazwa, "Nazwa produktu");

        public string Nazwa { get; set; }
        public EFindBy RozpoznajProduktWg { get; set; }

        private RozpoznawanieProduktow(EFindBy rozpoznajProduktWg, string nazwa)
        {
            RozpoznajProduktWg = rozpoznajProduktWg;
            Nazwa = nazwa;
        }

        /// <summary>
        /// Each call builds a new list holding the same three shared instances, always in this
        /// order.
        /// </summary>
        public static List<RozpoznawanieProduktow> PobierzListe() => new List<RozpoznawanieProduktow>
        {
            KodProduktu,
            EAN,
            NazwaProduktu
        };
    }
}
