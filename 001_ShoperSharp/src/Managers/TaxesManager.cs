using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	/// <summary>
	/// Taxes can only be read here, never created or changed.
	/// </summary>
	public class TaxesManager
	{
		private Executor shoperConn;
		public List<taxes> List { get; set; }

		public TaxesManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<taxes>();
		}


		/// <summary>
		/// Pobierz wszystkie grupy podatkowe
		/// </summary>
		/// <returns></returns>
		public List<taxes> GetAll()
		{
			List = shoperConn.RequestForGetList<taxes>("taxes");
			return List;
		}

		/// <summary>
		/// Pobierz grupę podatkową o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public taxes Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<taxes>("taxes", id);
		}

	}
}
