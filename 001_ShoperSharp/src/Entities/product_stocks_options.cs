namespace ShoperSharp.Entities {
    /// <summary>
    /// One option and value pair of a stock record.
    /// </summary>
    public class product_stocks_options {
        public int option_id { get; set; }
        public int value_id { get; set; }
        public product_stocks_options() { }
    }
}
