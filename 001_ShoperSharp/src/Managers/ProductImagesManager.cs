using ShoperSharp.Entities;
using System.Collections.Generic;
using System.Net.Http;

namespace ShoperSharp.Managers
{
	/// <summary>
	/// List keeps the result of the last GetFrom or GetAll, whichever ran later.
	/// </summary>
	public class ProductImagesManager
	{
		private Executor shoperConn;
		public List<product_images> List { get; set; }

		public ProductImagesManager(Executor shoperConnection)
		{
			shoperConn = shoperConnection;
			List = new List<product_images>();
		}


		/// <summary>
		/// Pobierz grafiki danego produktu
		/// </summary>
		/// <returns></returns>
		public List<product_images> GetFrom(int product_id)
		{
			// Filters by {"product_id": {"=": id}}, so only that product's images return.
			Dictionary<string, object> filter = new Dictionary<string, object>();
			Dictionary<string, string> filterItem = new Dictionary<string, string>();

			filterItem.Add("=", product_id.ToString());
			filter.Add("product_id", filterItem);

			List = shoperConn.RequestForGetList<product_images>("product-images", filter);
			return List;
		}


		/// <summary>
		/// Pobierz wszystkie grafiki produktów
		/// </summary>
		/// <returns></returns>
		public List<product_images> GetAll()
		{
			List = shoperConn.RequestForGetList<product_images>("product-images");
			return List;
		}

		/// <summary>
		/// Pobierz grafike danego produktu
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public product_images Get(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForGet;
			}

			return shoperConn.RequestForGetById<product_images>("product-images", id);
		}

		/// <summary>
		/// Dodaj grafikę do produktu
		/// </summary>
		/// <param name="img"></param>
		/// <returns></returns>
		public int Add(product_images img)
		{
			return shoperConn.RequestForInsert("product-images", img);

		}


		/// <summary>
		/// Aktualizuje grafikę produktu 
		/// </summary>
		/// <param name="img"></param>
		/// <returns></returns>
		public bool Update(product_images img)
		{
			// Images are keyed by gfx_id; values below 1 throw.
			if (img.gfx_id < 1)
			{
				throw ShoperExceptions.NoIdForUpdate;
			}


			return shoperConn.RequestForUpdate($"product-images", img.gfx_id, img);
		}

		/// <summary>
		/// Usuwa wybraną grafikę
		/// </summary>
		/// <returns></returns>
		public bool Delete(int id)
		{
			if (id < 1)
			{
				throw ShoperExceptions.NoIdForDelete;
			}

			return shoperConn.RequestForDelete("product-images", id);
		}
	}
}
