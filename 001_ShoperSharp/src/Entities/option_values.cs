/*
 * One value of an option, with its order, price change settings, color and translations keyed by
 * string. JavaScriptSerializer leaves out ovalue_id, products and stocks when it writes this
 * object, so the JSON carries option_id and the remaining fields. A new value has ovalue_id -1 and
 * an empty translations dictionary.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class option_values {
        [ScriptIgnore]
        public int ovalue_id { get; set; }
        public int option_id { get; set; }
        public int order { get; set; }
        [ScriptIgnore]
        public int products { get; set; }
        [ScriptIgnore]
        public int stocks { get; set; }
        public int change_price_type { get; set; }
        public float change_price_value { get; set; }
        public int percent { get; set; }
        public string color { get; set; }
        public Dictionary<string, option_values_translation> translations { get; set; }

        public option_values() {
            ovalue_id = -1;
            translations = new Dictionary<string, option_values_translation>();
        }
    }
}
