/*
 * The name of a delivery in one language. A new instance starts with trans_id and lang_id both set
 * to 1.
 */
namespace ShoperSharp.Entities {
    public class deliveries_translation {
        public int trans_id { get; set; }
        public int delivery_id { get; set; }
        public string name { get; set; }
        public int lang_id { get; set; }

        public deliveries_translation() {
            trans_id = 1;
            lang_id = 1;
        }
    }
}
