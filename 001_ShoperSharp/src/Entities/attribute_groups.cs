using System.Collections.Generic;

namespace ShoperSharp.Entities {
    /// <summary>
    /// Group of attributes bound to the listed categories.
    /// </summary>
    public class attribute_groups {
        public int attribute_group_id { get; set; }
        public string name { get; set; }
        public int lang_id { get; set; }
        public List<int> categories { get; set; }

        public attribute_groups() {
            // -1 marks an unset language, which AttributeGroupsManager.Add replaces with the
            // global one.
            lang_id = -1;
            categories = new List<int>();
        }
    }
}
