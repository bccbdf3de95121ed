using System;
using System.Collections.Generic;
using System.Linq;

namespace LinkerObjects
{
    /// <summary>
    /// Status zamówienia
    /// Typ dokumentu ERP
    /// </summary>
    public class LinkerOrder
    {
        #region Constructors
        public LinkerOrder() { }
        /// <summary>
        /// All other fields keep their defaults: -1 IDs, empty strings, currency PLN.
        /// </summary>
        public LinkerOrder(int ShopID, int ErpID)
        {
            this.ShopID = ShopID;
            this.ErpID = ErpID;
        }
        #endregion

        #region Properties

        public int ShopID = -1;
        public int ErpID = -1;

        public string Carrier = ""; // nazwa przewoźnika
        public string CarrierNote = "";
        public LinkerAddress DeliveryAddress = null;

        public int ShopCartID = -1;
        public string ShopOrderNumber = ""; // nr zamówienia prestashop
        public string ShopOrderInvoiceNumber = ""; // po wystawieniu faktury w Prestashop wpiszemy tutaj numer
        public string ErpOrderNumber = ""; // numer zamówienia ERP numer przypisany do dokumentu "DO_Id"
        /// <summary>
        /// Starts at 1, not -1 like the other IDs.
        /// </summary>
        public int ErpInvoiceNumber = 1; // po wpisaniu faktury do systemu tutaj zapiszemy jej numer


        /// <summary>
        /// Utworzona na podstawie klienta w oknie wyboru klienta w sklepie Prestashop/ERP
        /// </summary>
        public LinkerCustomer Customer = null;
        public List<LinkerOrderRow> Products = new List<LinkerOrderRow>();
        public decimal CarrierCostsNetto = 0;
        /// <summary>
        /// Null means no gross carrier cost was supplied, unlike the net cost, which defaults to 0.
        /// </summary>
        public decimal? CarrierCostsBrutto = null;

        /// <summary>
        /// Defaults to DateTime.MinValue until set.
        /// </summary>
        public DateTime Date = new DateTime();
        public decimal OrderTotalDiscoutNetto = 0;
        public decimal OrderTotalDiscoutBrutto = 0;
        public decimal TotalPaidNetto = 0;
        public decimal TotalPaidBrutto = 0;

        public string Status = ""; // status wg prestashop
        public string Note = "";
        public string PaymentType = ""; // sposób płatności
        public string Currency = "PLN";
        /// <summary>
        /// Typ dokumentu do wystawienia na ERP, w przypadku gdy na ERP włączona jest magazynizacja
        /// </summary>
        public EDocTypes SellDocType;
        #endregion

        /// <summary>
        /// Builds one base product per distinct shop product ID, taking the first row's reference,
        /// name and EAN. Rows that differ only by combination therefore collapse into one entry. A
        /// null row Product throws.
        /// </summary>
        public List<LinkerProductBase> GetProductBases()
        {
            List<LinkerProductBase> products = new List<LinkerProductBase>();
            for (int i = 0; i < Products.Count; i++)
            {
                if (products.Where(x => x.ShopID == Products[i].Product.IdProduct).FirstOrDefault() == null)
                {
                    LinkerProductBase p = new LinkerProductBase();
                    p.Reference = Products[i].Product.Reference;
                    p.Name = Products[i].Product.Name;
                    p.ShopID = Products[i].Product.IdProduct;
                    if (!string.IsNullOrEmpty(Products[i].Product.Ean))
                        p.BarCodes.Add(Products[i].Product.Ean);
                    products.Add(p);
                }
            }
            return products;
        }
    }
}
