/*
 * Reads and writes shop products through the Executor's "products" endpoint. Each lookup method
 * builds a one-entry filter that maps a field name to an operator and value, then stores the
 * fetched result in List, so List holds the latest list query. Add and Update first move the first
 * entry of GetAttributes into attributes. Add also copies the product-level code and ean into the
 * stock part when that part lacks them.
 */
using ShoperSharp.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	public class ProductsManager
	{
		private Executor shoperConn;
		public List<products> List { get; set; }

		public ProductsManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<products>();
		}

		public List<products> GetByCode(string code)
		{
			// The filter nests the operator under the field, here {"stock.code": {"=": code}},
			// which asks for an exact match on the stock-level code.
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			filterItem.Add("=", code);
			filter.Add("stock.code", filterItem);

			List = shoperConn.RequestForGetList<products>("products", filter);
			return List;
		}

		public List<products> GetByEAN(string ean)
		{
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			filterItem.Add("=", ean);
			filter.Add("stock.ean", filterItem);

			List = shoperConn.RequestForGetList<products>("products", filter);
			return List;
		}

		public List<products> GetByName(string name, string translation_code = "pl_PL")
		{
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			// Wrapping the name in % turns LIKE into a substring match; for name "mug" and the
			// default translation the filter is {"translations.pl_PL.name": {"LIKE": "%mug%"}}.
			filterItem.Add("LIKE", $"%{name}%");
			filter.Add($"translations.{translation_code}.name", filterItem);

			List = shoperConn.RequestForGetList<products>("products", filter);
			return List;
		}

		public List<products> GetByGroupID(int group_id)
		{
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			filterItem.Add("=", group_id.ToString());
			filter.Add("group_id", filterItem);

			List = shoperConn.RequestForGetList<products>("products", filter);
			return List;
		}


		/// <summary>
		/// Pobierz wszystkie produkty 
		/// </summary>
		/// <returns></returns>
		public List<products> GetAll()
		{
			List = shoperConn.RequestForGetList<products>("products");
			return List;
		}

		/// <summary>
		/// Pobierz produkt o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public products Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<products>("products", id);
		}


		/// <summary>
		/// Dodaj producta do sklepu
		/// </summary>
		/// <param name="product"></param>
		/// <returns></returns>
		public int Add(products product)
		{
			var attrDicti = product.GetAttributes();

			// Only the first entry of the attribute dictionary is sent; a null or empty result
			// leaves attributes as it was.
			if (attrDicti != null && attrDicti.Count > 0)
			{
				product.attributes = attrDicti.ElementAt(0).Value;
			}

			try
			{
				// Fills stock.code from product.code when stock.code is null, or is empty while
				// product.code is not; e.g. stock.code "" and code "A1" gives stock.code "A1". Any
				// exception raised here, including one from a null stock, is swallowed and the
				// insert still runs.
				if (product.stock?.code == null || (product.stock?.code == "" && product.code != ""))
				{
					product.stock.code = product.code;
				}
			}
			catch (Exception ex)
			{
			}

			try
			{
				// Same rule as above, applied to the EAN.
				if (product.stock?.ean == null || (product.stock?.ean == "" && product.ean != ""))
				{
					product.stock.ean = product.ean;
				}
			}
			catch (Exception ex)
			{
			}



			return shoperConn.RequestForInsert("products", product);

		}

		/// <summary>
		/// Aktualizuje dane producta 
		/// </summary>
		/// <param name="product"></param>
		/// <returns></returns>
		public bool Update(products product)
		{
			// Updates need an existing product_id; values below 1 throw before any request.
			if (product.product_id < 1)
			{
				throw ShoperExceptions.NoIdForUpdate;
			}

			var attrDicti = product.GetAttributes();

			if (attrDicti != null && attrDicti.Count > 0) product.attributes = attrDicti.ElementAt(0).Value;

			return shoperConn.RequestForUpdate($"products", product.product_id, product);
		}

		/// <summary>
		/// Usuwa wybransego producta
		/// </summary>
		/// <returns></returns>
		public bool Delete(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForDelete;
			}

			return shoperConn.RequestForDelete("products", id);
		}
	}
}
