/*
 * A payment method with its name, order, install and visible values, translations keyed by string
 * and a list of currency ids. A new instance has payment_id 1 and empty translations and
 * currencies collections.
 */
using System.Collections.Generic;

namespace ShoperSharp.Entities {
    public class payments {
        public int payment_id { get; set; }
        public string name { get; set; }
        public int order { get; set; }
        public int install { get; set; }
        public int visible { get; set; }
        public Dictionary<string, payments_translation> translations { get; set; }
        public List<int> currencies { get; set; }

        public payments() {
            payment_id = 1;
            translations = new Dictionary<string, payments_translation>();
            currencies = new List<int>();
        }
    }
}
