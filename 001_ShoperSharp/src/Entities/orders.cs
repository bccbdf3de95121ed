/*
 * Order header: customer, status, payment, shipping, money totals, notes, currency and the billing
 * and delivery addresses. Most of the properties carry ScriptIgnore. JSON written by
 * JavaScriptSerializer therefore holds only user_id, delivery_date, status, payment, shipping and
 * its cost, email, confirm, the three notes, currency, paid, origin and both addresses. The ids,
 * dates, sums, discounts, tax details and payment flags stay out.
 */
using System;
using ShoperSharp.Entities;
using ShoperSharp;
using RestSharp;
using System.Web.Script.Serialization;

namespace ShoperSharp.Entities {
    public class orders {
        [ScriptIgnore]
        public int order_id { get; set; }
        public int? user_id { get; set; }
        /// <summary>
        /// date is a non-nullable DateTime, unlike the string status_date and confirm_date, so an
        /// order that never gets a date holds DateTime.MinValue.
        /// </summary>
        [ScriptIgnore]
        public DateTime date { get; set; }
        [ScriptIgnore]
        public string status_date { get; set; }
        [ScriptIgnore]
        public string confirm_date { get; set; }
        public string delivery_date { get; set; }
        public int status_id { get; set; }
        [ScriptIgnore]
        public decimal sum { get; set; }
        public int payment_id { get; set; }
        [ScriptIgnore]
        public int user_order { get; set; }
        public int shipping_id { get; set; }
        public decimal shipping_cost { get; set; }
        public string email { get; set; }
        [ScriptIgnore]
        public string code { get; set; }
        public int confirm { get; set; }
        public string notes { get; set; }
        public string notes_priv { get; set; }
        public string notes_pub { get; set; }
        public int currency_id { get; set; }
        /// <summary>
        /// currency_rate is a double while the money fields are decimal, so arithmetic that mixes
        /// them needs an explicit conversion in C#.
        /// </summary>
        [ScriptIgnore]
        public double currency_rate { get; set; }
        public decimal paid { get; set; }
        [ScriptIgnore]
        public string ip_address { get; set; }
        [ScriptIgnore]
        public decimal discount_client { get; set; }
        [ScriptIgnore]
        public decimal discount_group { get; set; }
        [ScriptIgnore]
        public decimal discount_levels { get; set; }
        [ScriptIgnore]
        public decimal discount_code { get; set; }
        [ScriptIgnore]
        public int shipping_tax_id { get; set; }
        [ScriptIgnore]
        public decimal shipping_tax_value { get; set; }
        [ScriptIgnore]
        public string shipping_tax_name { get; set; }
        [ScriptIgnore]
        public int? code_id { get; set; }
        [ScriptIgnore]
        public int? lang_id { get; set; }
        public int origin { get; set; }
        [ScriptIgnore]
        public int registered { get; set; }
        [ScriptIgnore]
        public string promo_code { get; set; }
        [ScriptIgnore]
        public bool is_paid { get; set; }
        [ScriptIgnore]
        public bool is_underpayment { get; set; }
        [ScriptIgnore]
        public bool is_overpayment { get; set; }
        [ScriptIgnore]
        public int total_products { get; set; }
        [ScriptIgnore]
        public int total_parcels { get; set; }
        [ScriptIgnore]
        public string pickup_point { get; set; }
        /// <summary>
        /// Both addresses stay null until they are assigned, because the constructor doesn't create
        /// them.
        /// </summary>
        public orders_address billingAddress { get; set; }
        public orders_address deliveryAddress { get; set; }

        /// <summary>
        /// Sets only order_id, to -1; every other property keeps its type's default.
        /// </summary>
        public orders() {
            this.order_id = -1;
        }
    }
}
