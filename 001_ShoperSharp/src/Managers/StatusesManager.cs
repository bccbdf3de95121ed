using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	/// <summary>
	/// Order statuses can only be read here.
	/// </summary>
	public class StatusesManager
	{
		private Executor shoperConn;
		public List<statuses> List { get; set; }

		public StatusesManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<statuses>();
		}

		/// <summary>
		/// Pobierz wszystkie statusy zamówień
		/// </summary>
		/// <returns></returns>
		public List<statuses> GetAll()
		{
			List = shoperConn.RequestForGetList<statuses>("statuses");
			return List;
		}

		/// <summary>
		/// Pobierz status zamówienia o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public statuses Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<statuses>($"statuses", id);
		}
	}
}
