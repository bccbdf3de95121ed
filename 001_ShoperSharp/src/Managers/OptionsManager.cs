/*
 * Wraps the "options" resource: all options or those of one group, a single option by id, and
 * insert, update and delete through the shared Executor. Both list methods replace List with their
 * result.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class OptionsManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.options> List { get; set; }

        public OptionsManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<options>();
        }
        /// <summary>
        /// Pobiera z Bazy Shopera wszystkie cechy ze wskazanej grupy (group_id).
        /// </summary>
        /// <param name="group_id"></param>
        /// <returns></returns>
        public List<options> GetFrom(int group_id)
        {
            // Sends the group as an equality filter, so group 4 becomes group_id {"=": "4"}.
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            eqval.Add("=", group_id.ToString());
            sParams.Add("group_id", eqval);
            List = shoperConn.RequestForGetList<options>("options", sParams);
            return List;
        }
        public List<options> GetAll()
        {
            List = shoperConn.RequestForGetList<options>("options", null);
            return List;
        }
        public options Get(int id)
        {
            return shoperConn.RequestForGetById<options>("options", id);
        }
        public int Add(options option)
        {
            return shoperConn.RequestForInsert("options", option);
        }
        public bool Update(options option)
        {
            // The caller's object is changed in place, so after Update its type is also null on
            // the client side.
            option.type = null; // W api sklepu nie zmienimy tego pola.
            // The option_id of the passed object selects the record, and no range check is made on
            // it.
            return shoperConn.RequestForUpdate("options", option.option_id, option);

        }
        public bool Delete(int id)
        {
            return shoperConn.RequestForDelete("options", id);
        }
    }
}
