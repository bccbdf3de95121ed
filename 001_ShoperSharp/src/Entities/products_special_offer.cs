/*
 * Special offer dates kept as strings, plus discount amounts. promo_id is nullable and left out of
 * the JSON that JavaScriptSerializer writes.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class products_special_offer {
        [ScriptIgnore]
        public int? promo_id { get; set; }
        public string date_from { get; set; }
        public string date_to { get; set; }
        public decimal discount { get; set; }
        public decimal? discount_wholesale { get; set; }
        public decimal? discount_special { get; set; }
    }
}
