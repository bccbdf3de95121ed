/*
 * Reads and deletes shipping methods through the "shippings" endpoint. GetAll caches its result in
 * List, which HasFilledList then inspects.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	public class ShippingsManager
	{
		private Executor shoperConn;
		public List<shippings> List { get; set; }

		public ShippingsManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<shippings>();
		}

		/// <summary>
		/// Pobierz wszystkie metody dostawy
		/// </summary>
		/// <returns></returns>
		public List<shippings> GetAll()
		{
			List = shoperConn.RequestForGetList<shippings>("shippings");
			return List;
		}

		/// <summary>
		/// Pobierz metodę dostawy o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public shippings Get(int id)
		{
			// Ids below 1 throw before any request, as in Delete.
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<shippings>($"shippings", id);
		}

		public bool Delete(int id)
		{
			if (id < 1)
				throw ShoperExceptions.NoIdForDelete;

			return shoperConn.RequestForDelete($"shippings", id);
		}

		/// <summary>
		/// True only when List is non-null with at least one item, so before any GetAll it returns
		/// false for the empty list set in the constructor.
		/// </summary>
		public bool HasFilledList()
		{
			if (List != null && List.Count > 0)
				return true;

			return false;
		}
	}
}
