/*
 * One language with its locale and currency_id. A new instance gets lang_id -1 and active 1.
 */
namespace ShoperSharp.Entities {
    public class languages {
        public int lang_id { get; set; }
        public string locale { get; set; }
        public int currency_id { get; set; }
        public int active { get; set; }
        public int order { get; set; }

        public languages() {
            lang_id = -1;
            active = 1;
        }
    }
}
