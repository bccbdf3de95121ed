/*
 * Holds a postal address as public string fields that start empty rather than null. The
 * constructor fills the name lines, street parts, post code, city and phone. It leaves Name,
 * Country, State, PhoneMobile and VAT_ID empty for the caller to set. Equals compares all thirteen
 * fields one by one and stops at the first difference.
 */
namespace LinkerObjects
{
    public class LinkerAddress
    {
        public LinkerAddress() { }
        /// <summary>
        /// ContactPhone is stored in Phone. Any argument passed as null replaces the empty default
        /// with null.
        /// </summary>
        public LinkerAddress(string Name1Line, string StreetName, string PostCode, string City, string ContactPhone = "", string StreetNumber = "", string LocalNumber = "", string Name2Line = "")
        {
            this.Name1Line = Name1Line;
            this.StreetName = StreetName;
            this.PostCode = PostCode;
            this.City = City;
            Phone = ContactPhone;
            this.StreetNumber = StreetNumber;
            this.LocalNumber = LocalNumber;
            this.Name2Line = Name2Line;
        }

        public string Name = "";
        public string StreetName = "";
        public string StreetNumber = "";
        public string LocalNumber = "";
        public string PostCode = "";
        public string City = "";
        public string Country = "";
        public string State = "";
        public string Phone = "";
        public string PhoneMobile = "";
        public string Name1Line = "";
        public string Name2Line = "";
        public string VAT_ID = "";

        /// <summary>
        /// Takes a LinkerAddress, so it overloads object.Equals rather than overriding it, and ==
        /// still compares references. The string comparison is ordinal and case-sensitive, and null
        /// differs from empty. A null obj throws.
        /// </summary>
        public bool Equals(LinkerAddress obj)
        {
            // Name
            if (Name != obj.Name)
                return false;
            
            // StreetName
            if (StreetName != obj.StreetName)
                return false;
            
            // StreetNumber
            if (StreetNumber != obj.StreetNumber)
                return false;

            // LocalNumber
            if (LocalNumber != obj.LocalNumber)
                return false;
            
            // PostCode
            if (PostCode != obj.PostCode)
                return false;
            
            // City
            if (City != obj.City)
                return false;
            
            // Country
            if (Country != obj.Country)
                return false;
            
            // State
            if (State != obj.State)
                return false;
            
            // Phone
            if (Phone != obj.Phone)
                return false;
            
            // PhoneMobile
            if (PhoneMobile != obj.PhoneMobile)
                return false;
            
            // Name1Line
            if (Name1Line != obj.Name1Line)
                return false;
            
            // Name2Line
            if (Name2Line != obj.Name2Line)
                return false;

            // NIP
            if (VAT_ID != obj.VAT_ID)
                return false;

            return true;
        }
    }
}
