/*
 * Holds one user record for JavaScriptSerializer. ScriptIgnore hides the id, login, dates, origin,
 * newsletter, language, group list and additional fields, so only the remaining properties are
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities
{
    public class users
    {
        [ScriptIgnore]
        public int user_id { get; set; }

        [ScriptIgnore]
        public string login { get; set; }

        [ScriptIgnore]
        public string date_add { get; set; }

        [ScriptIgnore]
        public string lastvisit { get; set; }
        public int verify_email { get; set; }

        [ScriptIgnore]
        public int origin { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public decimal discount { get; set; }
        public string password { get; set; }

        [ScriptIgnore]
        public int newsletter { get; set; }
        public int active { get; set; }

        [ScriptIgnore]
        public int lang_id { get; set; }
        public string comment { get; set; }

        [ScriptIgnore]
        public List<int> groups { get; set; }
        /// <summary>
        /// Nullable, so a new instance holds no group id instead of 0.
        /// </summary>
        public Nullable<int> group_id { get; set; }

        [ScriptIgnore]
        public List<users_additional_fields> additional_fields { get; set; }

        /// <summary>
        /// The constructor sets active and lang_id to 1 and creates an empty additional_fields
        /// list. groups stays null until assigned.
        /// </summary>
        public users()
        {
            this.active = 1;
            this.lang_id = 1;
            this.additional_fields = new List<users_additional_fields>();
        }
    }
}
