/*
 * One language version of a product: name, descriptions, SEO fields, order and main page settings.
 * JavaScriptSerializer leaves out translation_id, product_id, isdefault, lang_id and permalink, so
 * those never reach the JSON it writes. A new translation has active, isdefault and lang_id all
 * set to 1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class products_translation {
        [ScriptIgnore]
        public int translation_id { get; set; }
        [ScriptIgnore]
        public int product_id { get; set; }
        public string name { get; set; }
        public string short_description { get; set; }
        public string description { get; set; }
        public int active { get; set; }
        [ScriptIgnore]
        public int isdefault { get; set; }
        [ScriptIgnore]
        public int lang_id { get; set; }
        public string seo_title { get; set; }
        public string seo_description { get; set; }
        public string seo_keywords { get; set; }
        public string seo_url { get; set; }
        [ScriptIgnore]
        public string permalink { get; set; }
        public int order { get; set; }
        public int main_page { get; set; }
        public int main_page_order { get; set; }

        public products_translation() {
            this.active = 1;
            this.isdefault = 1;
            this.lang_id = 1;
        }
    }
}
