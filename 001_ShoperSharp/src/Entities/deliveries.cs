/*
 * One delivery entry with hours, days and translations keyed by string. The constructor sets
 * delivery_id to -1 and creates an empty translations dictionary.
 */
using System.Collections.Generic;

namespace ShoperSharp.Entities {
    public class deliveries {
        public int delivery_id { get; set; }
        public float hours { get; set; }
        public float days { get; set; }
        public Dictionary<string, deliveries_translation> translations { get; set; }

        public deliveries() {
            delivery_id = -1;
            translations = new Dictionary<string, deliveries_translation>();
        }
    }
}
