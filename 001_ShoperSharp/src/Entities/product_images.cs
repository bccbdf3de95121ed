/*
 * An image record of a product that can rebuild its file URL from a shop base address and download
 * the bytes at that URL.
 */
using System.Collections.Generic;
using System.Net;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class product_images {
        [ScriptIgnore]
        public int gfx_id { get; set; }
        public int product_id { get; set; }
        [ScriptIgnore]
        public int main { get; set; }
        [ScriptIgnore]
        public int order { get; set; }
        public string name { get; set; }
        [ScriptIgnore]
        public string unic_name { get; set; }
        public string content { get; set; }
        public string url { get; set; }
        public Dictionary<string, product_image_translation> translations { get; set; } = new Dictionary<string, product_image_translation>();

        public product_images() { }

        /// <summary>
        /// Returns shopUrl + "/userdata/gfx/" + unic_name + ".jpg". For example, base S and
        /// unic_name abc give S/userdata/gfx/abc.jpg. shopUrl is used as given, so a trailing slash
        /// on it doubles the separator. A null or empty unic_name gives null.
        /// </summary>
        public string GetPhotoUrlFromStore(string shopUrl) {
            if (unic_name != null && unic_name != "") {
                return shopUrl + "/userdata/gfx/" + unic_name + ".jpg";
            }
            return null;
        }

        /// <summary>
        /// Blocks until the download ends. The using block disposes the WebClient, and exceptions
        /// from DownloadData are not caught here.
        /// </summary>
        public byte[] DownloadPhoto(string shopUrl) {
            byte[] to_return = null;
            using (WebClient client = new WebClient()) {
                to_return = client.DownloadData(GetPhotoUrlFromStore(shopUrl));
            }
            return to_return;
        }
    }

}
