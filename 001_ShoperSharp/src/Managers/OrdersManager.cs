/*
 * Wraps the "orders" resource: all orders or those from a given id upward, a single order, and
 * insert, update and delete through the shared Executor. Both list calls replace List with what
 * they fetched.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class OrdersManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.orders> List { get; set; }

        public OrdersManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<orders>();
        }
        /// <summary>
        /// Pobiera listę zamówień >= od order_id
        /// </summary>
        /// <param name="order_id"></param>
        /// <returns></returns>
        public List<orders> GetFrom(int order_id)
        {
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            // Uses ">=" instead of "=", so GetFrom(100) sends order_id {">=": "100"} and asks for
            // order 100 and every higher id.
            eqval.Add(">=", order_id.ToString());
            sParams.Add("order_id", eqval);
            List = shoperConn.RequestForGetList<orders>("orders", sParams);
            return List;
        }
        public List<orders> GetAll()
        {
            List = shoperConn.RequestForGetList<orders>("orders", null);
            return List;
        }
        public orders Get(int id)
        {
            return shoperConn.RequestForGetById<orders>("orders", id);
        }
        public int Add(orders order)
        {
            return shoperConn.RequestForInsert("orders", order);
        }
        public bool Update(orders order)
        {
            // The order_id of the passed order selects the record to update.
            return shoperConn.RequestForUpdate("orders", order.order_id, order);

        }
        public bool Delete(int id)
        {
            // Delete is the only method here that rejects ids below 1, throwing NoIdForDelete
            // before any request, while Get and Update pass ids on unchecked.
            if (id < 1)
                throw ShoperExceptions.NoIdForDelete;

            return shoperConn.RequestForDelete("orders", id);
        }
    }
}
