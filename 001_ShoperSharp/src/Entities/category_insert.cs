using System.Collections.Generic;

namespace ShoperSharp.Entities {
    /// <summary>
    /// Body for creating a category; parent_id 0 places it at the top level.
    /// </summary>
    public class category_insert {
        public int order { get; set; }
        public int parent_id { get; set; }
        public Dictionary<string, category_insert_translation> translations { get; set; }

        public category_insert() {
            // The dictionary starts empty so translations can be added directly.
            translations = new Dictionary<string, category_insert_translation>();
        }
    }
}
