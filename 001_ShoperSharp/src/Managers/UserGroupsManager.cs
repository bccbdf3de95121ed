using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	/// <summary>
	/// Keeps the last GetAll result in List; single lookups leave List untouched.
	/// </summary>
	public class UserGroupsManager
	{
		private Executor shoperConn;
		public List<user_groups> List { get; set; }

		public UserGroupsManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<user_groups>();
		}

		/// <summary>
		/// Pobierz wszystkie grupy użytkowników
		/// </summary>
		/// <returns></returns>
		public List<user_groups> GetAll()
		{
			List = shoperConn.RequestForGetList<user_groups>("user-groups");
			return List;
		}

		/// <summary>
		/// Pobierz grupę o danym ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public user_groups Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<user_groups>("user-groups", id);
		}

		/// <summary>
		/// Tworzy nową grupe
		/// </summary>
		/// <param name="group"></param>
		/// <returns></returns>
		public int Add(user_groups group)
		{
			return shoperConn.RequestForInsert("user-groups", group);

		}


		/// <summary>
		/// Aktualizuje grupę
		/// </summary>
		/// <param name="group"></param>
		/// <returns></returns>
		public bool Update(user_groups group)
		{
			// Update is keyed by group_id; values below 1 throw.
			if (group.group_id < 1)
			{
				throw ShoperExceptions.NoIdForUpdate;
			}


			return shoperConn.RequestForUpdate($"user-groups", group.group_id, group);
		}

		public bool Delete(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForDelete;
			}

			return shoperConn.RequestForDelete($"user-groups", id);
		}
	}
}
