/*
 * Holds one extra user field: its string value plus integer id, type, locate, req, active and
 * order settings.
 */
using System.Web;

namespace ShoperSharp.Entities
{
    public class users_additional_fields
    {
        public string value { get; set; }
        public int field_id { get; set; }
        public int type { get; set; }
        public int locate { get; set; }
        public int req { get; set; }
        public int active { get; set; }
        public int order { get; set; }

        /// <summary>
        /// New fields start active at 1; every other integer starts at 0.
        /// </summary>
        public users_additional_fields()
        {
            this.active = 1;
        }
    }
}
