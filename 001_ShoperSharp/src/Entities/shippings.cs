/*
 * A shipping method: name and texts, cost and weight limits, tax, zone and engine, plus weight
 * ranges, per-payment costs, gauge ids, countries and translations. Only shipping_id carries
 * ScriptIgnore, so JavaScriptSerializer writes every other property. The constructor sets lang_id
 * and active to 1 and creates every collection empty, so a new instance serializes them as empty
 * arrays or objects rather than null.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class shippings {
        [ScriptIgnore]
        public int shipping_id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string vendor_description { get; set; }
        public decimal cost { get; set; }
        public int depend_on_w { get; set; }
        public int tax_id { get; set; }
        public decimal max_weight { get; set; }
        public decimal min_weight { get; set; }
        public decimal free_shipping { get; set; }
        /// <summary>
        /// order is a decimal here, unlike the int order fields on the other entities.
        /// </summary>
        public decimal order { get; set; }
        public int lang_id { get; set; }
        public int is_default { get; set; }
        public string pkwiu { get; set; }
        public decimal max_cost { get; set; }
        public int active { get; set; }
        public string engine { get; set; }
        public int zone_id { get; set; }
        public List<shippings_ranges> ranges { get; set; }
        public List<shippings_payments> payments { get; set; }
        public List<int> gauges { get; set; }
        /// <summary>
        /// String and string are the same type, so this is an ordinary string-to-string map.
        /// </summary>
        public Dictionary<String, string> countries { get; set; }
        public Dictionary<string, shippings_translations> translations { get; set; }

        public shippings() {
            lang_id = 1;
            active = 1;
            ranges = new List<shippings_ranges>();
            payments = new List<shippings_payments>();
            gauges = new List<int>();
            countries = new Dictionary<string, string>();
            translations = new Dictionary<string, shippings_translations>();
        }
    }
}
