/*
 * Reads the "currencies" resource: GetAll caches the full list in List, and Get fetches one
 * currency by id after rejecting ids below 1.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class CurrenciesManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.currencies> List { get; set; }

        public CurrenciesManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<currencies>();
        }

        public List<currencies> GetAll()
        {
            List = shoperConn.RequestForGetList<currencies>("currencies", null);
            return List;
        }
        public currencies Get(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<currencies>("currencies", id);
        }
        public bool HasFilledList()
        {
            // Returns true only when List is non-null and non-empty, so the constructor's empty
            // list and a null assignment both give false.
            if (List != null && List.Count > 0)
                return true;

            return false;
        }

    }

}
