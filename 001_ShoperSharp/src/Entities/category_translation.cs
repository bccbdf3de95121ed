/*
 * Carries one language version of a category, with its name, descriptions, SEO fields and active
 * value. JavaScriptSerializer leaves properties marked ScriptIgnore out of the JSON it writes, so
 * trans_id, category_id, permalink, isdefault, items, lang_id and presentations stay on the object
 * only. The constructor creates presentations as an empty list.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class category_translation {
        [ScriptIgnore]
        public int? trans_id { get; set; }
        [ScriptIgnore]
        public int? category_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string seo_title { get; set; }
        public string seo_description { get; set; }
        public string seo_keywords { get; set; }
        public string seo_url { get; set; }
        [ScriptIgnore]
        public string permalink { get; set; }
        public int? active { get; set; }
        [ScriptIgnore]
        public int? isdefault { get; set; }
        [ScriptIgnore]
        public int? items { get; set; }
        [ScriptIgnore]
        public int? lang_id { get; set; }
        [ScriptIgnore]
        public List<int> presentations { get; set; }

        public category_translation() {
            presentations = new List<int>();
        }
    }
}
