/*
 * The name of an option in one language. Only name reaches the JSON that JavaScriptSerializer
 * writes, and a new instance has trans_id -1 and lang_id 1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class options_translation {
        [ScriptIgnore]
        public int trans_id { get; set; }
        [ScriptIgnore]
        public int option_id { get; set; }
        public string name { get; set; }
        [ScriptIgnore]
        public int lang_id { get; set; }

        public options_translation() {
            trans_id = -1;
            lang_id = 1;
        }
    }
}
