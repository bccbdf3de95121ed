/*
 * Holds the fields sent for one language of a category when it is created; active starts at 1
 * unless the caller changes it.
 */
namespace ShoperSharp.Entities {
    public class category_insert_translation {
        public string name { get; set; }
        public string description { get; set; }
        public string description_bottom { get; set; }
        public string seo_title { get; set; }
        public string seo_description { get; set; }
        public string seo_keywords { get; set; }
        public string seo_url { get; set; }
        public int active { get; set; } = 1;
    }
}
