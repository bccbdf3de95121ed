/*
 * A plain record for one currency and its rate fields. A new instance has currency_id -1 and
 * active 1. The @ lets the property be named default.
 */
namespace ShoperSharp.Entities {
    public class currencies {
        public int currency_id { get; set; }
        public string name { get; set; }
        public float rate { get; set; }
        public int active { get; set; }
        public int order { get; set; }
        public int @default { get; set; }
        public float rate_sync { get; set; }
        public string rate_date { get; set; }

        public currencies() {
            currency_id = -1;
            active = 1;
        }
    }
}
