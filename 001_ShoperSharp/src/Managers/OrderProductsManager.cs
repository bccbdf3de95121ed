/*
 * Wraps the "order-products" resource: the lines of one order, a single line by id, and insert,
 * update and delete through the shared Executor. Only GetFrom writes List, and the class has no
 * unfiltered list call.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class OrderProductsManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.order_products> List { get; set; }

        public OrderProductsManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<order_products>();
        }
        /// <summary>
        /// Pobiera z Bazy Shopera wszystkie produkty z wskazanego zamówienia.
        /// </summary>
        /// <param name="order_id"></param>
        /// <returns></returns>
        public List<order_products> GetFrom(int order_id)
        {
            // The filter maps order_id to the equality operator, so order 55 is requested as
            // order_id {"=": "55"}.
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            eqval.Add("=", order_id.ToString());
            sParams.Add("order_id", eqval);
            List = shoperConn.RequestForGetList<order_products>("order-products", sParams);
            return List;
        }
        public order_products Get(int id)
        {
            return shoperConn.RequestForGetById<order_products>("order-products", id);
        }
        public int Add(order_products orderProd)
        {
            return shoperConn.RequestForInsert("order-products", orderProd);
        }
        public bool Update(order_products orderProd)
        {
            // The line's id field selects the record to update, and ids go into every request here
            // without a range check.
            return shoperConn.RequestForUpdate("order-products", orderProd.id, orderProd);

        }
        public bool Delete(int id)
        {
            return shoperConn.RequestForDelete("order-products", id);
        }
    }
}
