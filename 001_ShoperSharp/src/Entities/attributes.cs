namespace ShoperSharp.Entities {
    /// <summary>
    /// Attribute of an attribute group; type 0 is a text attribute.
    /// </summary>
    public class attributes {
        public int attribute_id { get; set; }
        public int attribute_group_id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
    }
}
