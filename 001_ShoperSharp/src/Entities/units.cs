/*
 * A unit with its floating_point setting and translations keyed by string. unit_id is left out of
 * the JSON that JavaScriptSerializer writes.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class units {
        [ScriptIgnore]
        public int unit_id { get; set; }
        public int floating_point { get; set; }
        public Dictionary<string, units_translation> translations { get; set; }

        public units() {
            translations = new Dictionary<string, units_translation>();
        }
    }
}
