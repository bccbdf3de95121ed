/*
 * The name of an option group in one language. Only name reaches the JSON that
 * JavaScriptSerializer writes, and translation_id starts at -1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class option_groups_translation {
        [ScriptIgnore]
        public int translation_id { get; set; }
        [ScriptIgnore]
        public int group_id { get; set; }
        public string name { get; set; }
        [ScriptIgnore]
        public int lang_id { get; set; }

        public option_groups_translation() {
            translation_id = -1;
        }
    }
}
