/*
 * Gives read-only access to the "availabilities" endpoint through the Executor. GetAll replaces
 * List with the fetched collection and returns it, while Get fetches one record by id and leaves
 * List unchanged.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	public class AvailabilitiesManager
	{
		private Executor shoperConn;
		public List<availabilities> List { get; set; }

		public AvailabilitiesManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<availabilities>();
		}

		/// <summary>
		/// Pobierz wszystkie dostępności
		/// </summary>
		/// <returns></returns>
		public List<availabilities> GetAll()
		{
			List = shoperConn.RequestForGetList<availabilities>("availabilities");
			return List;
		}

		/// <summary>
		/// Pobierz dostępność o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public availabilities Get(int id)
		{
			// Ids of zero or below are rejected before any request is made.
			if (id <= 0)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<availabilities>($"availabilities", id);
		}

	}
}
