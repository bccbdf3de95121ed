/*
 * A producer with a name and web field. JavaScriptSerializer writes only those two and skips
 * producer_id, gfx and isdefault; producer_id starts at -1.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class producers {
        [ScriptIgnore]
        public int producer_id { get; set; }
        public string name { get; set; }
        public string web { get; set; }
        [ScriptIgnore]
        public string gfx { get; set; }
        [ScriptIgnore]
        public int isdefault { get; set; }

        public producers() {
            producer_id = -1;
        }
    }
}
