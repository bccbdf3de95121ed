namespace ShoperSharp.Entities {
    /// <summary>
    /// Category id with its full path of names, e.g. "Shoes=>Boots".
    /// </summary>
    public class category_simple_info {
        public int id { get; set; }
        public string FullPath { get; set; }
    }
}
