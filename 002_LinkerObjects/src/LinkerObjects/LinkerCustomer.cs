/*
 * Holds a customer record whose ID fields default to -1 and whose strings default to empty. The
 * two addresses can only be set through AddAddress and AddAddressDelivery, and both also update
 * VatID from the address's VAT_ID. The main address always overwrites VatID, and the delivery
 * address does so only when it has a value, so the call order decides the final VatID.
 */
using System;
using System.Collections.Generic;

namespace LinkerObjects
{
    public class LinkerCustomer
    {
        #region Właściwości
        public bool Active = true;
        public int ShopID = -1;
        public string ShopRef = "";
        public int ErpID = -1;
        public string ErpKey = "";
        public List<int> GroupIDs = new List<int>();
        public int LangID = -1;

        public string FirstName = "";
        public string LastName = "";
        public CustomerType Type = CustomerType.Human;
        public string CompanyName = "";

        public string VatID = "";
        public string Email = "";
        public string WWW = "";

        // Zgoda na newsletter
        public bool Newsletter = false;
        public LinkerAddress Address { get; private set; }
        public LinkerAddress AddressDelivery { get; private set; }
        public Gender Gender;

        /// <summary>
        /// Podane przy importowaniu klientów!
        /// </summary>
        public DateTime Birthday;

        #endregion
        /// <summary>
        /// Należy zawsze tworzyc nowy obiekt adresu i do niego przepisać wartości
        /// </summary>
        /// <param name="address"></param>
        public void AddAddress(LinkerAddress address)
        {
            Address = address;
            // Copies even an empty VAT_ID, so setting the main address after the delivery one can
            // blank VatID. A null address throws.
            VatID = address.VAT_ID;
        }
        public void AddAddressDelivery(LinkerAddress address)
        {
            AddressDelivery = address;
            // An empty or whitespace VAT_ID leaves the current VatID in place, for example one
            // taken from the main address.
            if (!string.IsNullOrWhiteSpace(address.VAT_ID))
                VatID = address.VAT_ID;
        }
    }
}
