/*
 * Manages shop users through the "users" endpoint. List queries overwrite List with their result,
 * while single-record and write calls leave it alone.
 */
using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	public class UsersManager
	{
		private Executor shoperConn;
		public List<users> List { get; set; }

		public UsersManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<users>();
		}

		/// <summary>
		/// Pobierz wszystkich utworzonych użytkowników 
		/// </summary>
		/// <returns></returns>
		public List<users> GetAll()
		{
			List = shoperConn.RequestForGetList<users>("users");
			return List;
		}

		/// <summary>
		/// Pobierz użytkowników o danym user_id
		/// </summary>
		/// <returns></returns>
		public List<users> GetByUser(int user_id)
		{

			// Filters the user list by user_id with an exact match, e.g. {"user_id": {"=": "15"}};
			// the result is still a list even though a single id is given.
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			filterItem.Add("=", user_id.ToString());
			filter.Add("user_id", filterItem);

			List = shoperConn.RequestForGetList<users>("users", filter);

			return List;
		}



		/// <summary>
		/// Pobierz użytkoniwka o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public users Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<users>("users", id);
		}


		public int Add(users user)
		{
			return shoperConn.RequestForInsert("users", user);

		}

		public bool Update(users user)
		{
			// Update and Delete throw on ids below 1 before any request; Add performs no such
			// check.
			if (user.user_id < 1)
			{
				throw ShoperExceptions.NoIdForUpdate;
			}


			return shoperConn.RequestForUpdate($"users", user.user_id, user);
		}

		public bool Delete(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForDelete;
			}

			return shoperConn.RequestForDelete($"users", id);
		}
	}
}
