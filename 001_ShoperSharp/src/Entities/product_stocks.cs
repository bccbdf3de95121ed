/*
 * The stock entry of a product: price variants, quantity, sold count, codes, weight, linked
 * availability, delivery and image ids, and an options value whose shape varies. GetOptions turns
 * that options value into a list of option id and value id pairs. JavaScriptSerializer leaves
 * stock_id and extended out of the JSON it writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class product_stocks {
        [ScriptIgnore]
        public int stock_id { get; set; }
        public int product_id { get; set; }
        public decimal price { get; set; }
        [ScriptIgnore]
        public int extended { get; set; }
        public int price_type { get; set; }
        public int active { get; set; }
        public int @default { get; set; }
        public decimal stock { get; set; }
        public decimal? warn_level { get; set; }
        public decimal sold { get; set; }
        public string code { get; set; }
        public string ean { get; set; }
        public decimal weight { get; set; }
        public int weight_type { get; set; }
        public int? availability_id { get; set; }
        public int? delivery_id { get; set; }
        public int? gfx_id { get; set; }
        public decimal package { get; set; }
        public decimal? price_wholesale { get; set; }
        public decimal? price_special { get; set; }
        public decimal? price_buying { get; set; }
        public int price_type_wholesale { get; set; }
        public int price_type_special { get; set; }
        public int? calculation_unit_id { get; set; }
        public decimal? calculation_unit_ratio { get; set; }
        /// <summary>
        /// GetOptions gives a typed view of this loosely typed value.
        /// </summary>
        public Object options { get; set; }

        public product_stocks() {
            this.stock_id = -1;
            this.active = 1;
            this.price_special = null;
            this.@default = 1;
        }

        /// <summary>
        /// Parses options into a map of key strings to value strings, then converts each key to
        /// option_id and each value to value_id. For options JSON {"5":"17","6":"20"} it returns
        /// two entries, (5,17) and (6,20). A null options, or one that fails to parse, gives an
        /// empty list because the exception is swallowed.
        /// </summary>
        public List<product_stocks_options> GetOptions() {
            List<product_stocks_options> to_return = new List<product_stocks_options>();

            Dictionary<string, string> ops = null;
            try {
                if (this.options != null) {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // JSON text and JSON objects give their JSON through ToString; a parsed
                    // dictionary (from RestSharp's deserializer) is serialized back first.
                    ops = serializer.Deserialize<Dictionary<string, string>>(this.options is IDictionary<string, object> d ? serializer.Serialize(d) : this.options.ToString());
                }
            }
            catch (Exception) {

            }

            // Convert.ToInt32 runs outside the try, so each key and value must be a numeric
            // string; a null value converts to 0.
            if (ops != null) {
                for (int i = 0; i < ops.Count; i++) {
                    int key = Convert.ToInt32(ops.ElementAt(i).Key);
                    int value = Convert.ToInt32(ops.ElementAt(i).Value);
                    product_stocks_options ins_obj = new product_stocks_options();
                    ins_obj.option_id = key;
                    ins_obj.value_id = value;
                    to_return.Add(ins_obj);
                }
            }
            return to_return;
        }
    }
}
