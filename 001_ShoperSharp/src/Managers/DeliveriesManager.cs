/*
 * Reads the "deliveries" resource through the shared Executor: GetAll replaces List with the
 * fetched list, and Get returns one delivery by id after rejecting ids below 1 with
 * ShoperExceptions.NoIdForGet.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class DeliveriesManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.deliveries> List { get; set; }

        public DeliveriesManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<deliveries>();
        }

        public List<deliveries> GetAll()
        {
            List = shoperConn.RequestForGetList<deliveries>("deliveries", null);
            return List;
        }
        public deliveries Get(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<deliveries>("deliveries", id);
        }
    }
}
