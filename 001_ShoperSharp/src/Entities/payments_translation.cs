/*
 * One language version of a payment method: title, descriptions, active, notify texts and lang_id.
 * A new instance sets lang_id to 1, while the other ints stay 0.
 */
namespace ShoperSharp.Entities {
    public class payments_translation {
        public int translation_id { get; set; }
        public int payment_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string vendor_description { get; set; }
        public int active { get; set; }
        public string notify { get; set; }
        public string notify_mail { get; set; }
        public int lang_id { get; set; }

        public payments_translation() {
            lang_id = 1;
        }
    }
}
