/*
 * An option group with its filters value and translations keyed by string. JavaScriptSerializer
 * writes only filters and translations, because group_id and both totals carry ScriptIgnore. A new
 * group has group_id -1.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class option_groups {
        [ScriptIgnore]
        public int group_id { get; set; }
        public int filters { get; set; }
        [ScriptIgnore]
        public int total_products { get; set; }
        [ScriptIgnore]
        public int total_stock { get; set; }
        public Dictionary<string, option_groups_translation> translations { get; set; }

        public option_groups() {
            group_id = -1;
            translations = new Dictionary<string, option_groups_translation>();
        }
    }
}
