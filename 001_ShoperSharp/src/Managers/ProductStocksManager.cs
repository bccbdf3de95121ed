/*
 * Wraps the "product-stocks" resource: stock records listed by product, by code or in full, a
 * single record by id, and insert, update and delete through the shared Executor. All three list
 * methods overwrite List, so it holds the most recent list fetched. Get, Update and Delete throw
 * the matching ShoperExceptions value for ids below 1 before any request is made.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;

namespace ShoperSharp.Managers
{
    public class ProductStocksManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.product_stocks> List { get; set; }

        public ProductStocksManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            List = new List<product_stocks>();
        }
        /// <summary>
        /// Pobiera z Bazy Shopera wszystkie kombinacje wskazanego produktu.
        /// </summary>
        /// <param name="product_id"></param>
        /// <returns></returns>
        public List<product_stocks> GetFrom(int product_id)
        {
            // Filters stock records by product_id with the equality operator, so product 9 is sent
            // as product_id {"=": "9"}.
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            eqval.Add("=", product_id.ToString());
            sParams.Add("product_id", eqval);
            List = shoperConn.RequestForGetList<product_stocks>("product-stocks", sParams);
            return List;
        }
        public List<product_stocks> GetByCode(string code)
        {
            Dictionary<string, object> sParams = new Dictionary<string, object>();
            Dictionary<string, string> eqval = new Dictionary<string, string>();
            // The code string goes into the filter exactly as given, so GetByCode("A1") sends code
            // {"=": "A1"}.
            eqval.Add("=", code);
            sParams.Add("code", eqval);
            List = shoperConn.RequestForGetList<product_stocks>("product-stocks", sParams);
            return List;
        }
        public List<product_stocks> GetAll()
        {
            List = shoperConn.RequestForGetList<product_stocks>("product-stocks", null);
            return List;
        }
        public product_stocks Get(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            return shoperConn.RequestForGetById<product_stocks>("product-stocks", id);
        }
        public int Add(product_stocks comb)
        {
            return shoperConn.RequestForInsert("product-stocks", comb);
        }
        public bool Update(product_stocks comb)
        {
            // The stock_id of the passed object is both checked here and used as the target id of
            // the request.
            if (comb.stock_id < 1)
                throw ShoperExceptions.NoIdForUpdate;

            return shoperConn.RequestForUpdate("product-stocks", comb.stock_id, comb);
        }
        public bool Delete(int id)
        {
            if (id < 1)
                throw ShoperExceptions.NoIdForDelete;

            return shoperConn.RequestForDelete("product-stocks", id);
        }
    }
}
