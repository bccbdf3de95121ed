/*
 * One weight range of a shipping, with from, to and price; shipping_id stays out of JSON written
 * by JavaScriptSerializer.
 */
using System.Linq;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class shippings_ranges {
        public int weight_id { get; set; }
        [ScriptIgnore]
        public int shipping_id { get; set; }
        public decimal from { get; set; }
        public decimal to { get; set; }
        public decimal price { get; set; }
    }
}
