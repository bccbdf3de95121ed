/*
 * Reads the "payments" resource through the shared Executor: GetAll replaces List with the fetched
 * list, and Get returns one payment by id after rejecting ids below 1 with NoIdForGet.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class PaymentsManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.payments> List { get; set; }

        public PaymentsManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<payments>();
        }

        public List<payments> GetAll()
        {
            List = shoperConn.RequestForGetList<payments>("payments", null);
            return List;
        }
        public payments Get(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<payments>("payments", id);
        }
    }
}
