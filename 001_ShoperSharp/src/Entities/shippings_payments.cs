/*
 * The cost of one payment method on a shipping, with a percent flag.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class shippings_payments {
        public int payment_id { get; set; }
        public decimal cost { get; set; }
        public bool percent { get; set; }
    }
}
