/*
 * A recursive node: an id that starts at -1, and a child list that the constructor creates empty.
 */
using System.Collections.Generic;

namespace ShoperSharp.Entities {
    public class category_tree {
        public int id { get; set; }
        public List<category_tree> children { get; set; }

        public category_tree() {
            this.id = -1;
            this.children = new List<category_tree>();
        }
    }
}
