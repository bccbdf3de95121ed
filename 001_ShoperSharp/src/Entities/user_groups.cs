/*
 * Holds a group's name, discount, price level and auto-add flag; ScriptIgnore keeps group_id out
 * of JavaScriptSerializer output.
 */
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities
{
    public class user_groups
    {
        [ScriptIgnore]
        public int group_id { get; set; }
        public string name { get; set; }
        public decimal discount { get; set; }
        public int price_level { get; set; }
        public int auto_add { get; set; }
    }
}
