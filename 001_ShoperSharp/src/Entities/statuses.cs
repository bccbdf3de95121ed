/*
 * A status with color, type, email_change, order and translations keyed by string. A new status is
 * active, has @default 1 and has an empty translations dictionary.
 */
using System.Collections.Generic;

namespace ShoperSharp.Entities {
    public class statuses {
        public int status_id { get; set; }
        public int active { get; set; }
        public int @default { get; set; }
        public string color { get; set; }
        public int type { get; set; }
        public int email_change { get; set; }
        public int order { get; set; }

        public Dictionary<string, statuses_translation> translations { get; set; }

        public statuses() {
            active = 1;
            @default = 1;
            translations = new Dictionary<string, statuses_translation>();
        }
    }
}
