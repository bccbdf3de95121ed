/*
 * Wraps the "attributes" resource: all attributes or one group's attributes, a single attribute by
 * id, and insert, update and delete through the shared Executor. Both list methods overwrite List,
 * so it holds the result of the latest list call.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class AttributesManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.attributes> List { get; set; }

        public AttributesManager(Executor shoperConnection)

        {
            shoperConn = shoperConnection;
            List = new List<attributes>();
        }
        /// <summary>
        /// Pobiera z Bazy Shopera wszystkie atrybuty ze wskazanej grupy atrybutów.
        /// </summary>
        /// <param name="attribute_group_id"></param>
        /// <returns></returns>
        public List<attributes> GetFrom(int attribute_group_id)
        {
            // Builds a filter that maps a field name to an operator-to-value map, so group 7 is
            // sent as attribute_group_id {"=": "7"}.
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            eqval.Add("=", attribute_group_id.ToString());
            sParams.Add("attribute_group_id", eqval);
            List = shoperConn.RequestForGetList<attributes>("attributes", sParams);
            return List;
        }
        public List<attributes> GetAll()
        {
            List = shoperConn.RequestForGetList<attributes>("attributes", null);
            return List;
        }
        public attributes Get(int id)
        {
            // Ids below 1 are rejected with the matching ShoperExceptions value before any request
            // is made, and Update and Delete follow the same rule.
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<attributes>("attributes", id);
        }
        /// <summary>
        /// Unlike Update and Delete, Add checks no id, and the int it returns comes straight from
        /// RequestForInsert.
        /// </summary>
        public int Add(attributes attribute)
        {

            return shoperConn.RequestForInsert("attributes", attribute);
        }
        public bool Update(attributes attribute)
        {
            if (attribute.attribute_id < 1)
                throw ShoperExceptions.NoIdForUpdate;

            return shoperConn.RequestForUpdate("attributes", attribute.attribute_id, attribute);

        }
        public bool Delete(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForDelete;

            return shoperConn.RequestForDelete("attributes", id);
        }
    }
}
