/*
 * The main image summary of a product. GetPhotoUrlFromStore appends "/userdata/gfx/", unic_name
 * and ".jpg" to the given url, or returns null when unic_name is null or empty.
 */
namespace ShoperSharp.Entities {
    public class products_main_image {
        public int gfx_id { get; set; }
        public int order { get; set; }
        public string name { get; set; }
        public string unic_name { get; set; }
        public int hidden { get; set; }

        public products_main_image() { }

        public string GetPhotoUrlFromStore(string url) {
            if (unic_name != null && unic_name != "") {
                return url + "/userdata/gfx/" + unic_name + ".jpg";
            }
            return null;
        }
    }
}
