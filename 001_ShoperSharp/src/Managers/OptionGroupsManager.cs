/*
 * Wraps the "option-groups" resource in list, fetch, insert, update and delete calls through the
 * shared Executor, and only GetAll writes List. No method checks the range of an id, so any value
 * goes straight into the request.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class OptionGroupsManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.option_groups> List { get; set; }

        public OptionGroupsManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<option_groups>();
        }

        public List<option_groups> GetAll()
        {
            List = shoperConn.RequestForGetList<option_groups>("option-groups", null);
            return List;
        }
        public option_groups Get(int id)
        {
            return shoperConn.RequestForGetById<option_groups>("option-groups", id);
        }
        public int Add(option_groups optgroup)
        {
            return shoperConn.RequestForInsert("option-groups", optgroup);
        }
        public bool Update(option_groups optgroup)
        {
            // The object's own group_id selects the group to update, so it has to be set on the
            // object passed in.
            return shoperConn.RequestForUpdate("option-groups", optgroup.group_id, optgroup);

        }
        public bool Delete(int id)
        {
            return shoperConn.RequestForDelete("option-groups", id);
        }
    }
}
