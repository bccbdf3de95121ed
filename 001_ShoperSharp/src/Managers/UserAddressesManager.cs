/*
 * Manages user address records over the "user-addresses" endpoint. List reads, either all
 * addresses or those of one user, store their result in List, while Get, Add, Update and Delete go
 * straight to the Executor. Every call that takes an id checks that it is at least 1 before
 * sending.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	public class UserAddressesManager
	{
		private Executor shoperConn;
		public List<user_addresses> List { get; set; }

		public UserAddressesManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<user_addresses>();
		}

		/// <summary>
		/// Pobierz wszystkie adresy użytkowników
		/// </summary>
		/// <returns></returns>
		public List<user_addresses> GetAll()
		{
			List = shoperConn.RequestForGetList<user_addresses>("user-addresses");
			return List;
		}

		/// <summary>
		/// Pobierz adresy danego użytkownika
		/// </summary>
		/// <returns></returns>
		public List<user_addresses> GetByUser(int user_id)
		{

			// Builds {"user_id": {"=": "<id>"}} so only addresses of that user are requested; e.g.
			// user_id 7 is sent as the string "7".
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			filterItem.Add("=", user_id.ToString());
			filter.Add("user_id", filterItem);

			List = shoperConn.RequestForGetList<user_addresses>("user-addresses", filter);

			return List;
		}


		/// <summary>
		/// Pobierz adres o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public user_addresses Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<user_addresses>("user-addresses", id);
		}

		/// <summary>
		/// Tworzy nową adres
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		public int Add(user_addresses address)
		{
			// Add performs no id check and returns the int produced by RequestForInsert.
			return shoperConn.RequestForInsert("user-addresses", address);

		}


		/// <summary>
		/// Aktualizuje adres
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		public bool Update(user_addresses address)
		{
			// An address is keyed by address_book_id, not user_id, so that is the id checked here
			// and passed to the update request.
			if (address.address_book_id < 1)
			{
				throw ShoperExceptions.NoIdForUpdate;
			}


			return shoperConn.RequestForUpdate($"user-addresses", address.address_book_id, address);
		}

		public bool Delete(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForDelete;
			}

			return shoperConn.RequestForDelete($"user-addresses", id);
		}
	}
}
