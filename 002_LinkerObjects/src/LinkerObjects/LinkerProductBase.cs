using System;
using System.Collections.Generic;

namespace LinkerObjects
{
    /// <summary>
    /// Do przesyłania informacji o produktach między sklepem i ERP
    /// </summary>
    public class LinkerProductBase
    {
        #region Identyfikacja produktu

        /// <summary>
        /// -1 by default from the constructor. The trailing comment says -2 marks a product that
        /// exists as a combination.
        /// </summary>
        public int ShopID { get; set; } // ID produktu w prestashop -1 jeżeli nie ma jako produkt główny -2 jeżeli ma jako kombinacja
        public int ShopAtributeID = -1; // ID kombinacji w prestashop
        public int ErpID = -1;

        public string Reference { get; set; } // kod SKU
        public string SupplierReference; // KatalogowyDostawcy
        public string ManufacturerReference; // KatalogowyWProducenta
        public string ManufacturerName;
        public string SupplierName;

        public List<string> BarCodes = new List<string>();

        #endregion

        #region Cena

        // Flaga decydująca, czy podane ceny można na Prestashopie podać jako netto czy wymagać w Tax excluded?
        public bool PricesNetto = true;

        // Cena sprzedaży
        public decimal? PriceSell;
        public decimal? PriceSell2;
        public decimal? PriceSell3;
        public decimal? PriceBuy;

        // Cena innego sklepu
        public decimal? PriceInAnotherShops;

        // Symbol waluty ISO 4217
        public string PriceCurrency;

        /// <summary>
        /// Held as a percent, for example 23 for 23%, not 0.23.
        /// </summary>
        public decimal? TaxRate; // "23"
        public string TaxRateName;

        // Dodatkowe koszty transportu 
        public decimal? ShippingCostAdditional;

        // Ceny specjalne lub promocje czasowe na sztuki
        public List<LinkerProductSpecificPrice> SpecificPrices = new List<LinkerProductSpecificPrice>();
        #endregion

        #region Produkt

        public bool Active = true;
        // new = the product is new and youre selling this product for the first time, 
        // refurbished = the product is re-manufactured, but not by the brand, suchas a generic repaired device, 
        // used = the product has only been used with no repair
        public string Condition = "new"; // new, refurbished, used
        public bool ShopVisibility = true;
        public bool ShopShowPrice = true;
        public string Name { get; set; }

        // id kategorii domyślnej, dla potrzeb eksportu po kategoriach
        public int ShopCategoryDefaultID = -1;

        // name kategorii do wyswietlenia użytkownikowi - nazwa kategorii z podaną ścieżką
        // Np.: Home > Garden and Tools > Bird Feeders > Henrys Bird Feeders Backyard Bird Feeder
        public string ShopMainCategoryNameForTree { get; set; }
        public List<string> ShopAdditionalCategoriesNameForTree { get; set; } = new List<string>();

        public List<int> ShopCategoriesID = new List<int>();
        public List<int> ErpCategoriesID = new List<int>();

        // Lista powiązanych produktów jako ID - Linker prześle to po swojemu (jako Reference)
        public List<int> ShopRelatedProductsId = new List<int>();

        // Lista powiązanych produktów jako Reference - Jeżeli nie ma ID
        public List<string> ShopRelatedProductsCodes = new List<string>();

        // Obrazki pierwotny format jpg, png
        public List<byte[]> Images = new List<byte[]>();
        public byte[] DefaultImage;

        public DateTime ShopDateAdded;
        public DateTime ShopDateUpdated;
        public DateTime ErpDateEdited;

        // wymiary jednostkowe
        public decimal? Width;
        public decimal? Height;
        public decimal? Weight;
        public decimal? Depth;
        #endregion

        #region Opis

        public string MetaDescription;
        public string MetaKeywords;
        public string MetaTitle;

        public string ShopWWW;
        public string DescriptionHTML;
        public string DescriptionShort;
        public string Notes;

        public string PW1 = "";
        public string PW2 = "";
        public string PW3 = "";
        public string PW4 = "";
        public string PW5 = "";
        public string PW6 = "";
        public string PW7 = "";
        public string PW8 = "";

        public List<ProductFeatureForDescription> FeaturesForDescription = new List<ProductFeatureForDescription>();
        public List<ProductFeatureForOrder> FeaturesForOrder = new List<ProductFeatureForOrder>();
        #endregion

        #region Magazyn

        public decimal? Stock;
        public string DeliveryTimeName;
        public string AvailabityName;

        public bool ShopIsVirtual;

        // Jest nowościa w prestashopie
        public bool? ShopIsNew;
        public bool? ShopOnSale;
        public bool ShopOnlineOnly;
        public bool ShopCustomizable;
        public bool? ShopProductOfDay;
        public bool? ShopProductRecommended;

        public int? MinimalQuantity;
        public string BLOZ12;
        public string BLOZ7;
        public string Code39;
        public string GTU;
        public string ISBN;
        public string KGOPrice;

        // Typ produktu
        public ProductType Type;
        public string Unity; // "op."
        public decimal? PackageQuantity; // Linker  "Stan w op.",
        #endregion

        #region Do przemapowania kategorii

        // Tutaj można wpisać rekomendowaną kolejność wyświetlania produktu w danej kategorii w razie przemapowania
        public int? CategoryPriority = null;
        #endregion

        /// <summary>
        /// Not IDisposable. Several lists are set to null, so methods that iterate them, such as
        /// LinkerProduct.GetFeaturesForDescription, will throw afterwards. Images alone is
        /// recreated empty. ErpCategoriesID and the related-product lists are left untouched.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (BarCodes != null) BarCodes.Clear();
                BarCodes = null;
                if (DefaultImage != null)
                {
                    DefaultImage = null;
                }
                if (FeaturesForDescription != null)
                    FeaturesForDescription.Clear();
                FeaturesForDescription = null;
                if (FeaturesForOrder != null)
                    FeaturesForOrder.Clear();
                FeaturesForOrder = null;
                if (ShopCategoriesID != null)
                    ShopCategoriesID.Clear();
                ShopCategoriesID = null;
                if (SpecificPrices != null)
                    SpecificPrices.Clear();
                SpecificPrices = null;
            }
            catch (Exception)
            {
            }
            try
            {
                if (Images != null)
                    Images.Clear();
                Images = null;
                Images = new List<byte[]>();
            }
            catch (Exception)
            {
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Name and Reference start empty rather than null. The comment below gives the lookup that
        /// depends on this.
        /// </summary>
        public LinkerProductBase() {
            ShopID = -1;
            Name = "";
            // Na wszelki wypadek, bo jak jest null to nie pyta się o nazwe produktu w bazie
            Reference = "";
        }
    }
}
