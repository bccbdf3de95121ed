using System.Collections.Generic;

namespace ShoperSharp.Entities {
    /// <summary>
    /// Product category with its translations keyed by language code.
    /// </summary>
    public class category {
        public int? category_id { get; set; }
        public Dictionary<string, category_translation> translations { get; set; }

        public category() {
            translations = new Dictionary<string, category_translation>();
        }
    }
}
