/*
 * One line of an order: product, stock entry, price, discount, quantity, tax, unit details and a
 * list of text options. JavaScriptSerializer leaves out id and text_options when it writes this
 * object. A new line has id -1 and an empty text_options list. The price and quantity fields are
 * decimal, while tax is a string kept next to the decimal tax_value.
 */
using System.Collections.Generic;
using ShoperSharp.Entities;
using ShoperSharp;
using RestSharp;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class order_products {
        [ScriptIgnore]
        public int id { get; set; }
        public int order_id { get; set; }
        public int product_id { get; set; }
        public int stock_id { get; set; }
        public decimal price { get; set; }
        public decimal discount_perc { get; set; }
        public decimal quantity { get; set; }
        public decimal delivery_time { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        public string pkwiu { get; set; }
        public string tax { get; set; }
        public decimal tax_value { get; set; }
        public string unit { get; set; }
        public string option { get; set; }
        public int unit_fp { get; set; }
        public decimal weight { get; set; }
        [ScriptIgnore]
        public List<order_products_text_options> text_options { get; set; }

        public order_products() {
            this.id = -1;
            this.text_options = new List<order_products_text_options>();
        }
    }
}
