/*
 * One language version of a shipping method's texts. JavaScriptSerializer skips translation_id and
 * shipping_id when it writes JSON. A new instance has lang_id and active set to 1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class shippings_translations {
        [ScriptIgnore]
        public int translation_id { get; set; }
        [ScriptIgnore]
        public int shipping_id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string vendor_description { get; set; }
        public int active { get; set; }
        public int is_default { get; set; }
        public int lang_id { get; set; }

        public shippings_translations() {
            lang_id = 1;
            active = 1;
        }
    }
}
