/*
 * Synchronizes stock levels and delivery times from linker product entries to the shop. Stock
 * records are fetched into Stany, either directly or lazily by any lookup that finds the list
 * empty, and delivery times are fetched into SlownikCzasowDostawy. DodajDoWyslania matches a
 * linker entry to a record, PrzygotujStan edits that record in place and queues it in
 * StanyDoZmiany, and WyslijStany sends each queued record through ProductStocksManager.Update.
 * PobierzStany resets the queue, so it must not run between queuing and sending.
 */
using LinkerObjects;
using Newtonsoft.Json;
using RestSharp;
using ShoperSharp;
using ShoperSharp.Entities;
using ShoperSharp.Lib;
using ShoperSharp.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.Http;

namespace ShoperSharp
{
	public class StocksHelper
	{

		public delegate void PostepPrac(int idx, int suma, string opisPrac = "");
		public PostepPrac OnPostepPrac;

		public BackgroundWorker? Worker;
		/// <summary>
		/// Must hold the delivery dictionary before DodajDoWyslania is given delivery names; with
		/// an empty list every name counts as unknown.
		/// </summary>
		public List<deliveries> SlownikCzasowDostawy = new List<deliveries>();

		public ProductsManager ProductsManager;
		public ProductStocksManager ProductStocksManager;

		/// <summary>
		/// Each helper keeps the connection it was created with.
		/// </summary>
		private Executor executor = new Executor();

		private List<product_stocks> Stany = new List<product_stocks>();
		private List<product_stocks> StanyDoZmiany = new List<product_stocks>();

		public StocksHelper(Executor shopConn)
		{
			executor = shopConn;
			ProductsManager = new ProductsManager(executor);
			ProductStocksManager = new ProductStocksManager(executor);
		}

		public List<product_stocks> PobierzStany()
		{
			Stany = null;

			OnPostepPrac?.Invoke(1, 1, "Pobieranie stanów ze sklepu");
			Stany = new List<product_stocks>();
			StanyDoZmiany = new List<product_stocks>();

			Stany = ProductStocksManager.GetAll();
			Worker?.ReportProgress(-1, new WiadomoscLoga($"Pobrano aktualne stany ze sklepu ({Stany.Count.ToString()})", ERodzajInfo.Informacja));
			return Stany;
		}

		public List<deliveries> PobierzSlownikCzasowDostawy()
		{
			SlownikCzasowDostawy = null;
			try
			{
				// Called without a null check but inside an empty catch, so an unset or failing
				// callback doesn't stop the fetch.
				OnPostepPrac.Invoke(0, 0, "Pobieranie słownika czasów dostawy ze sklepu");
			}
			catch
			{
			}

			var manager = new DeliveriesManager(executor);
			SlownikCzasowDostawy = new List<deliveries>();
			SlownikCzasowDostawy = manager.GetAll();

			if (Worker != null && Worker.IsBusy)
			{
				Worker?.ReportProgress(-1, new WiadomoscLoga($"Pobrano słownik czasów dostawy ze sklepu", ERodzajInfo.Informacja));
			}

			return SlownikCzasowDostawy;

		}

		private product_stocks? ZnajdzProdukt(LinkerProductBase linkTw)
		{
			// A null or empty Stany triggers a fetch, so if the shop returns no stocks every
			// lookup fetches again.
			if (Stany == null || (Stany != null && Stany.Count == 0))
			{
				this.PobierzStany();
			}

			// The first attempt matches code against the reference, ignoring case; failing that,
			// the id that Functions.Pobierz_IdProduktu returns for the reference is matched
			// against product_id.
			product_stocks? znaleziony = Stany.Where(p => p.code.ToLower() == linkTw.Reference.ToLower()).FirstOrDefault();

			if (znaleziony == null)
			{
				string idstr = Functions.Pobierz_IdProduktu(linkTw.Reference);
				int idParsed = -1;
				if (int.TryParse(idstr, out idParsed))
				{
					znaleziony = Stany.Where(p => p.product_id == idParsed).FirstOrDefault();
				}
			}

			return znaleziony;
		}

		private product_stocks? ZnajdzKombinacje(LinkerProductBase linkTw)
		{

			if (Stany == null || (Stany != null && Stany.Count == 0))
			{
				this.PobierzStany();
			}

			product_stocks? znaleziony = Stany.Where(p => p.code.ToLower() == linkTw.Reference.ToLower()).FirstOrDefault();

			if (znaleziony == null)
			{
				// Unlike ZnajdzProdukt, the fallback id is matched against stock_id.
				string idstr = Functions.Pobierz_IdKombinacji(linkTw.Reference);
				int idParsed = -1;
				if (int.TryParse(idstr, out idParsed))
				{
					znaleziony = Stany.Where(p => p.stock_id == idParsed).FirstOrDefault();
				}
			}

			return znaleziony;
		}

		public product_stocks ZnajdzStan(int idProduct, int idStock = -1)
		{
			if (Stany == null || (Stany != null && Stany.Count == 0))
			{
				this.PobierzStany();
			}

			product_stocks znaleziony = null;

			// With a positive idStock both ids must match; otherwise ZnajdzStan(12), for example,
			// returns the first record with product_id 12 whatever its stock_id.
			if (idStock > 0)
			{
				znaleziony = Stany.Where(s => s.product_id == idProduct && s.stock_id == idStock).FirstOrDefault();
			}
			else
			{
				znaleziony = Stany.Where(s => s.product_id == idProduct).FirstOrDefault();
			}

			return znaleziony;
		}



		public void DodajDoWyslania(decimal stanNowy, LinkerProductBase linkTw, LinkerProductBase? linkComb = null)
		{

			product_stocks? poz = null;
			// The combination is tried first; the product entry is used only when no combination
			// is passed or none is found.
			if (linkComb != null)
			{

				poz = ZnajdzKombinacje(linkComb);

				if (poz != null)
				{

					product_stocks? gs = ZnajdzStan(poz.product_id, poz.stock_id);

					if (gs != null)
					{
						PrzygotujStan(gs, stanNowy, linkComb.DeliveryTimeName);
					}
				}
			}

			if (poz == null)
			{
				product_stocks? pz = ZnajdzProdukt(linkTw);

				if (pz != null)
				{


					product_stocks? gs = ZnajdzStan(pz.product_id, pz.stock_id);

					if (gs != null)
					{

						PrzygotujStan(gs, stanNowy, linkTw.DeliveryTimeName);
					}

					System.GC.SuppressFinalize(pz);
					pz = null;
				}
			}
		}

		private void PrzygotujStan(product_stocks stan, decimal stanNowy, string deliveryNameNowy)
		{
			bool czyZmieniono = false;

			// The record is the one held in Stany and is changed in place; e.g. stock 3 and
			// stanNowy 5 sets stock to 5 and marks it changed.
			if (stan.stock != stanNowy)
			{
				stan.stock = stanNowy;
				czyZmieniono = true;
			}

			if (!string.IsNullOrWhiteSpace(deliveryNameNowy))
			{
				// Matches any translation name of a delivery, ignoring case; an unknown name only
				// logs a warning, and a stock change is still queued.
				deliveries? dostawaNowa = SlownikCzasowDostawy.Where(x => x.translations.Any(t => t.Value?.name?.ToLower() == deliveryNameNowy.ToLower())).FirstOrDefault();

				if (dostawaNowa != null)
				{
					if (stan.delivery_id != dostawaNowa.delivery_id)
					{
						stan.delivery_id = dostawaNowa.delivery_id;
						czyZmieniono = true;
					}
				}

				if (dostawaNowa == null)
				{
					Worker?.ReportProgress(1, new WiadomoscLoga($"Nie można zmienić czasu dostawy dla [" + stan.code + "]: Na sklepie nie ma czasu dostawy o nazwie \"" + deliveryNameNowy + "\", należy go dodać", ERodzajInfo.Ostrzezenie));
				}
			}



			// Only changed records are queued; a record changed by two calls is added twice and is
			// sent twice with its latest values.
			if (czyZmieniono)
			{
				StanyDoZmiany.Add(stan);
			}
		}

		public void CzyscPamiec()
		{
			try
			{
				for (int i = 0; i < StanyDoZmiany.Count; i++)
				{
					var o = StanyDoZmiany[i];
					if (o != null)
					{
						System.GC.SuppressFinalize(o);
						o = null;
					}
				}
				// Leaves both lists null until PobierzStany, called directly or by the next
				// lookup, recreates them; any exception is swallowed.
				StanyDoZmiany.Clear();
				StanyDoZmiany = null;
				Stany.Clear();
				Stany = null;

			}
			catch (Exception ex)
			{

			}
		}

		public void WyslijStany()
		{

			if (StanyDoZmiany.Count > 0)
			{
				for (int i = 0; i < StanyDoZmiany.Count; i++)
				{
					if (Worker?.CancellationPending ?? false)
					{
						break;
					}


					try
					{
						if (ProductStocksManager.Update(StanyDoZmiany[i]))
						{
							Worker?.ReportProgress(-1, new WiadomoscLoga($"Zaktaulizowano pomyślnie stan produktu o indeksie {StanyDoZmiany[i].code} (id:{StanyDoZmiany[i].product_id.ToString()})", ERodzajInfo.Informacja));
						}
						else
						{
							// A false result is turned into an exception so it is logged like
							// other failures, and the loop moves on to the next record.
							throw new Exception("Shoper nie zwrócił powodu błędu.");
						}

						try
						{
							// Progress is reported only after a successful update; with three
							// records and the second failing, the callback gets 1/3 and 3/3.
							OnPostepPrac.Invoke(i + 1, StanyDoZmiany.Count);
						}
						catch
						{
						}
					}
					catch (Exception ex)
					{
						Worker?.ReportProgress(-1, new WiadomoscLoga($"Błąd aktualizacji stanu o indeksie {StanyDoZmiany[i].code}(id: {StanyDoZmiany[i].product_id.ToString()}) - {ex.Message}", ERodzajInfo.Blad));
					}


				}
			}
			else
			{
				Worker?.ReportProgress(-1, new WiadomoscLoga($"Nie wykryto stanów wymagających edycji", ERodzajInfo.Informacja));
			}
		}


	}
}
