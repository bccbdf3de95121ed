/*
 * Holds an error string and its description text.
 */
namespace ShoperSharp.Entities {
    public class error_response {
        public string error { get; set; }
        public string error_description { get; set; }

        public error_response() { }
    }
}
