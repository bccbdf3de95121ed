/*
 * A product with its ids, prices, dimensions, codes, flags, translations, stock, categories,
 * related ids, special offer and attributes. The constructor creates empty collections and a new
 * product_stocks. GetAttributes turns the loosely typed attributes value into a two-level string
 * map. JavaScriptSerializer leaves product_id and main_image out of the JSON it writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using ShoperSharp.Entities;

namespace ShoperSharp.Entities {
    public class products {
        [ScriptIgnore]
        public int product_id { get; set; }
        public int? producer_id { get; set; }
        public int? group_id { get; set; }
        public int tax_id { get; set; }
        public int? category_id { get; set; }
        public int unit_id { get; set; }
        public string add_date { get; set; }
        public string edit_date { get; set; }
        public decimal? other_price { get; set; }
        public decimal? promo_price { get; set; }
        public string code { get; set; }
        public decimal dimension_w { get; set; }
        public decimal dimension_h { get; set; }
        public decimal dimension_l { get; set; }
        public string ean { get; set; }
        public string pkwiu { get; set; }
        public bool is_product_of_day { get; set; }
        public int? loyalty_score { get; set; }
        public int? loyalty_price { get; set; }
        public int in_loyalty { get; set; }
        public int bestseller { get; set; }
        public int newproduct { get; set; }
        public decimal vol_weight { get; set; }
        public int? gauge_id { get; set; }
        public int? currency_id { get; set; }
        public string additional_isbn { get; set; }
        public string additional_kgo { get; set; }
        public string additional_bloz7 { get; set; }
        public string additional_bloz12 { get; set; }
        public string additional_code39 { get; set; }
        public string additional_gtu { get; set; }
        public string additional_producer { get; set; }
        public List<int> options { get; set; }
        [ScriptIgnore]
        public products_main_image main_image { get; set; }
        public product_stocks stock { get; set; }
        public Dictionary<string, products_translation> translations { get; set; }
        /// <summary>
        /// attributes may hold a Dictionary&lt;string, object&gt; or some other value whose
        /// ToString gives JSON; GetAttributes reads both shapes.
        /// </summary>
        public Object attributes { get; set; }
        public List<int> categories { get; set; }
        public List<int> related { get; set; } = new List<int>();
        public products_special_offer special_offer { get; set; }
        public int unit_price_calculation { get; set; }

        /// <summary>
        /// Sets product_id to -1 and tax_id, newproduct and currency_id to 1. It creates a new
        /// product_stocks with its own defaults and empty options, translations and categories, and
        /// leaves main_image null.
        /// </summary>
        public products() {
            this.product_id = -1;
            this.tax_id = 1;
            this.group_id = 1;
            this.newproduct = 1;
            this.currency_id = 1;
            this.stock = new product_stocks();
            this.options = new List<int>();
            this.main_image = null; 
            this.translations = new Dictionary<string, products_translation>();
            this.categories = new List<int>();
            this.group_id = null;
        }

        /// <summary>
        /// Returns attribute groups keyed by the outer key, each mapping inner keys to value
        /// strings. When attributes is already a Dictionary&lt;string, object&gt;, each entry whose
        /// value is itself a Dictionary&lt;string, object&gt; is copied, with every inner value
        /// turned to text by ToString; entries of any other type are skipped. For
        /// {"2":{"7":"red","8":5}} the result is {"2":{"7":"red","8":"5"}}.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetAttributes() {
            Dictionary<string, Dictionary<string, string>> to_return = new Dictionary<string, Dictionary<string, string>>();

            Dictionary<string, object> attributes_object = attributes as Dictionary<string, object>;
            if (attributes_object != null) {
                for (int i = 0; i < attributes_object.Keys.Count(); i++) {
                    Dictionary<string, object> value_pairs = attributes_object.Values.ElementAt(i) as Dictionary<string, object>;
                    if (value_pairs != null) {
                        Dictionary<string, string> values = new Dictionary<string, string>();
                        for (int y = 0; y < value_pairs.Keys.Count; y++) {
                            // Add can't hit a duplicate key, because the keys come from a
                            // dictionary.
                            values.Add(value_pairs.Keys.ElementAt(y), value_pairs.Values.ElementAt(y).ToString());
                        }

                        to_return.Add(attributes_object.ElementAt(i).Key, values);
                    }
                }
            }
            else {
                // Otherwise the value's ToString text is parsed as nested JSON. A parse failure is
                // swallowed and a null result falls through, so both end with the empty map.
                try {
                    if (this.attributes != null) {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        var deserialized = serializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(this.attributes.ToString());
                        if (deserialized != null)
                            return deserialized;
                    }
                } catch (Exception) {

                }
            }
            return to_return;
        }
    }
}
