/*
 * An option's settings and its translations keyed by string. Only option_id carries ScriptIgnore,
 * so JavaScriptSerializer writes every other property. A new option starts with option_id -1 and
 * an empty translations dictionary.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class options {
        [ScriptIgnore]
        public int option_id { get; set; }
        public int group_id { get; set; }
        public int order { get; set; }
        public string type { get; set; }
        public int stock { get; set; }
        public int filters { get; set; }
        public int required { get; set; }
        public int change_price_type { get; set; }
        public float change_price_value { get; set; }
        public int percent { get; set; }
        public Dictionary<string, options_translation> translations { get; set; }

        public options() {
            option_id = -1;
            translations = new Dictionary<string, options_translation>();
        }
    }
}
