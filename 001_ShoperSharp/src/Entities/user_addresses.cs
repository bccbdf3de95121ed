/*
 * Holds one address-book entry as plain properties for JavaScriptSerializer; the attribute
 * namespace is the only import.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities
{
    public class user_addresses
    {
        /// <summary>
        /// ScriptIgnore keeps the identifier out of JavaScriptSerializer output, so a serialized
        /// address never carries it.
        /// </summary>
        [ScriptIgnore]
        public int address_book_id { get; set; }
        public string company_name { get; set; }
        public string tax_identification_number { get; set; }
        public string pesel { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string street_1 { get; set; }
        public string street_2 { get; set; }
        public string city { get; set; }
        public string zip_code { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword default serve as a property name; it serializes as
        /// default.
        /// </summary>
        public int @default { get; set; }
        public int shipping_default { get; set; }
        public string phone { get; set; }
        public string sortkey { get; set; }
        public string country_code { get; set; }
        public int user_id { get; set; }

        /// <summary>
        /// Both default flags start at 1; other integers start at 0 and strings at null.
        /// </summary>
        public user_addresses()
        {
            this.@default = 1;
            this.shipping_default = 1;
        }
    }
}
