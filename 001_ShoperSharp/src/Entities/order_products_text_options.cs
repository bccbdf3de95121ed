/*
 * The name and value of one text option on an order line. On a new instance,
 * order_products_text_id starts at -1.
 */
using ShoperSharp.Entities;
using ShoperSharp;
using RestSharp;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class order_products_text_options {
        public int order_products_text_id { get; set; }
        public string name { get; set; }
        public string value { get; set; }

        public order_products_text_options() {
            this.order_products_text_id = -1;
        }
    }
}
