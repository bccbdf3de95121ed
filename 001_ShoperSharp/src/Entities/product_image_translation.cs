/*
 * Holds an image's name for one language.
 */
namespace ShoperSharp.Entities {
    public class product_image_translation {
        public string name { get; set; }

        public product_image_translation() { }
    }
}
