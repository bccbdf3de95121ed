/*
 * Wraps the "producers" resource in list, fetch, insert, update and delete calls through the
 * shared Executor, and GetAll caches its result in List.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class ProducersManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.producers> List { get; set; }

        public ProducersManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<producers>();
        }

        public List<producers> GetAll()
        {
            List = shoperConn.RequestForGetList<producers>("producers", null);
            return List;
        }
        public producers Get(int id)
        {
            // Get, Update and Delete all reject ids below 1 with the matching ShoperExceptions
            // value before sending anything, while Add has no check.
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<producers>("producers", id);
        }
        public int Add(producers producer)
        {

            return shoperConn.RequestForInsert("producers", producer);
        }
        public bool Update(producers producer)
        {
            // The check reads producer_id from the object, which is also the id used in the
            // request, so an object whose producer_id is 0 or negative throws NoIdForUpdate.
            if (producer.producer_id < 1)
                throw ShoperExceptions.NoIdForUpdate;

            return shoperConn.RequestForUpdate("producers", producer.producer_id, producer);

        }
        public bool Delete(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForDelete;

            return shoperConn.RequestForDelete("producers", id);
        }
    }
}
