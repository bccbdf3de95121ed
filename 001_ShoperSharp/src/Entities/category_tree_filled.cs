/*
 * A recursive node that pairs a category object with its id, name and subCategories. A new node
 * has id -1, an empty name and an empty child list. JavaScriptSerializer omits FullPath when it
 * writes JSON.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class category_tree_filled {
        public category category { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public List<category_tree_filled> subCategories { get; set; }
        [ScriptIgnore]
        public string FullPath { get; set; }

        public category_tree_filled() {
            this.id = -1;
            this.name = "";
            this.subCategories = new List<category_tree_filled>();
        }
    }
}
