using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	/// <summary>
	/// CRUD for units; List keeps only the last GetAll result.
	/// </summary>
	public class UnitsManager
	{
		private Executor shoperConn;
		public List<units> List { get; set; }

		public UnitsManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<units>();
		}

		/// <summary>
		/// Pobierz wszystkie jednostki wagi
		/// </summary>
		/// <returns></returns>
		public List<units> GetAll()
		{
			List = shoperConn.RequestForGetList<units>("units");
			return List;
		}

		/// <summary>
		/// Pobierz jednostkę wagi o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public units Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<units>($"units", id);
		}

		/// <summary>
		/// Tworzy nową jednostke wagi
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public int Add(units unit)
		{
			return shoperConn.RequestForInsert($"units", unit);

		}


		/// <summary>
		/// Aktualizuje jednostke wagi
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public bool Update(units unit)
		{
			// Update is keyed by unit_id; values below 1 throw before any request.
			if (unit.unit_id < 1)
			{
				throw ShoperExceptions.NoIdForUpdate;
			}


			return shoperConn.RequestForUpdate($"units", unit.unit_id, unit);
		}


		public bool Delete(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForDelete;
			}

			return shoperConn.RequestForDelete($"units", id);
		}
	}
}
