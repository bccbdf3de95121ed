/*
 * A tax with its id, decimal value and name.
 */
namespace ShoperSharp.Entities {
    public class taxes {
        public int tax_id { get; set; }
        public decimal value { get; set; }
        public string name { get; set; }

        public taxes() { }
    }
}
