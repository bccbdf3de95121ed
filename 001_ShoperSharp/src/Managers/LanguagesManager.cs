/*
 * Reads the "languages" resource through the shared Executor: GetAll replaces List with the
 * fetched list, and Get returns one language by id after rejecting ids below 1 with NoIdForGet.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class LanguagesManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.languages> List { get; set; }

        public LanguagesManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<languages>();
        }

        public List<languages> GetAll()
        {
            List = shoperConn.RequestForGetList<languages>("languages", null);
            return List;
        }
        public languages Get(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<languages>("languages", id);
        }
    }
}
