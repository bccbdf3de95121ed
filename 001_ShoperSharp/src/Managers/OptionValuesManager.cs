/*
 * Wraps the "option-values" resource: all values or those of one option, a single value by id, and
 * insert, update and delete through the shared Executor. GetAll and GetByOption both overwrite
 * List, so it holds whichever list was fetched last.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class OptionValuesManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.option_values> List { get; set; }

        public OptionValuesManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<option_values>();
        }

        public List<option_values> GetAll()
        {
            List = shoperConn.RequestForGetList<option_values>("option-values", null);
            return List;
        }

        public List<option_values> GetByOption(int option_id)
        {
            // Filters by option_id with the equality operator, so option 12 is sent as option_id
            // {"=": "12"}.
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            eqval.Add("=", option_id.ToString());
            sParams.Add("option_id", eqval);
            List = shoperConn.RequestForGetList<option_values>("option-values", sParams);
            return List;
        }
        public option_values Get(int id)
        {
            return shoperConn.RequestForGetById<option_values>("option-values", id);
        }
        public int Add(option_values optvalue)
        {
            return shoperConn.RequestForInsert("option-values", optvalue);
        }
        public bool Update(option_values optvalue)
        {
            // The value's ovalue_id picks the record to update, and no id is range-checked
            // anywhere in this class.
            return shoperConn.RequestForUpdate("option-values", optvalue.ovalue_id, optvalue);

        }
        public bool Delete(int id)
        {
            return shoperConn.RequestForDelete("option-values", id);
        }
    }
}
