/*
 * The name and message texts of a status in one language. A new instance starts with trans_id and
 * lang_id both set to 1.
 */
namespace ShoperSharp.Entities {
    public class statuses_translation {
        public int trans_id { get; set; }
        public int status_id { get; set; }
        public string name { get; set; }
        public int lang_id { get; set; }
        public string message { get; set; }
        public string message_html { get; set; }

        public statuses_translation() {
            trans_id = 1;
            lang_id = 1;
        }
    }
}
