using System.Collections.Generic;

namespace ShoperSharp.Entities {
    /// <summary>
    /// Availability setting with translations keyed by string.
    /// </summary>
    public class availabilities {
        public int availability_id { get; set; }
        public Dictionary<string, availabilities_translation> translations { get; set; }

        public availabilities() {
            // -1 marks an unsaved availability; the dictionary starts empty so translations can
            // be added directly.
            availability_id = -1;
            translations = new Dictionary<string, availabilities_translation>();
        }
    }
}
