/*
 * The text of an option value in one language. JavaScriptSerializer writes only value to JSON, and
 * trans_id starts at -1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class option_values_translation {
        [ScriptIgnore]
        public int trans_id { get; set; }
        [ScriptIgnore]
        public int ovalue_id { get; set; }
        public string value { get; set; }
        [ScriptIgnore]
        public int lang_id { get; set; }

        public option_values_translation() {
            trans_id = -1;
        }
    }
}
