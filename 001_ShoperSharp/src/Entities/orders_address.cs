/*
 * Plain data holder for one order address: ten string properties with public get and set and no
 * checks, so any of them may be null or empty.
 */
namespace ShoperSharp.Entities {
    /// <summary>
    /// Billing or delivery address of an order.
    /// </summary>
    public class orders_address {
        public string phone { get; set; }
        public string company { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string street1 { get; set; }
        public string street2 { get; set; }
        public string city { get; set; }
        public string postcode { get; set; }
        public string country { get; set; }
        public string tax_identification_number { get; set; }
    }
}
