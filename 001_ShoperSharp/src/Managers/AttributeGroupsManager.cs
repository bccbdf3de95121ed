/*
 * Wraps the "attribute-groups" resource in list, fetch-by-id, insert, update and delete calls,
 * each passed to the shared Executor under that resource name. Only GetAll writes List; until it
 * runs, List is the empty list the constructor creates.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class AttributeGroupsManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.attribute_groups> List { get; set; }

        public AttributeGroupsManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<attribute_groups>();
        }

        public List<attribute_groups> GetAll()
        {
            List = shoperConn.RequestForGetList<attribute_groups>("attribute-groups", null);
            return List;
        }
        public attribute_groups Get(int id)
        {
            return shoperConn.RequestForGetById<attribute_groups>("attribute-groups", id);
        }
        public int Add(attribute_groups attgroup)
        {
            // A negative lang_id counts as unset and is replaced by GlobalSettings.LangID, so -1
            // becomes the global language while 0 is sent unchanged.
            if (attgroup.lang_id < 0)
                attgroup.lang_id = GlobalSettings.LangID;
            return shoperConn.RequestForInsert("attribute-groups", attgroup);
        }
        public bool Update(attribute_groups attgroup)
        {
            return shoperConn.RequestForUpdate("attribute-groups", attgroup.attribute_group_id, attgroup);

        }
        public bool Delete(int id)
        {
            return shoperConn.RequestForDelete("attribute-groups", id);
        }
    }
}
