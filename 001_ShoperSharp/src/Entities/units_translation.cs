/*
 * The name of a unit in one language. JavaScriptSerializer writes only name, and lang_id starts at
 * 1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class units_translation {
        [ScriptIgnore]
        public int trans_id { get; set; }
        [ScriptIgnore]
        public int unit_id { get; set; }
        public string name { get; set; }
        [ScriptIgnore]
        public int lang_id { get; set; }

        public units_translation() {
            lang_id = 1;
        }
    }
}
