/*
 * Reads and deletes special offers, typed as products_special_offer, through the "specialoffers"
 * endpoint. GetAll stores the fetched list in List; Get and Delete work by id and leave List
 * unchanged.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	public class SpecialOffersManager
	{
		private Executor shoperConn;
		public List<products_special_offer> List { get; set; }

		public SpecialOffersManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<products_special_offer>();
		}

		/// <summary>
		/// Pobierz wszystkie oferty specjalne
		/// </summary>
		/// <returns></returns>
		public List<products_special_offer> GetAll()
		{
			List = shoperConn.RequestForGetList<products_special_offer>("specialoffers");
			return List;
		}



		/// <summary>
		/// Pobierz oferte specjalna o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public products_special_offer Get(int id)
		{
			// Ids below 1 throw NoIdForGet before a request is made; Delete applies the same bound
			// with NoIdForDelete.
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<products_special_offer>($"specialoffers", id);
		}


		public bool Delete(int id)
		{
			if (id < 1)
				throw ShoperExceptions.NoIdForDelete;

			return shoperConn.RequestForDelete($"specialoffers", id);
		}
	}
}
