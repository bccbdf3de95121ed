/*
 * Converts orders read from a shop API into the order, customer, address and product-row objects
 * of the LinkerObjects library. GlobalSettings holds process-wide switches; its LangID picks which
 * translation is read for payment, status and option texts. OrdersHelper builds one manager per
 * shop resource on a shared Executor and then uses them to assemble results. PobierzZamowienia
 * fetches the order list, PobierzZamowienie maps one order by fetching its customer, addresses,
 * payment, status and product rows, and the status methods load the status list lazily. Progress
 * goes to the OnPostepPrac callback and log messages and cancellation go through the optional
 * BackgroundWorker.
 */
using LinkerObjects;
using ShoperSharp.Entities;
using ShoperSharp.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ShoperSharp
{
    public static class GlobalSettings
    {
        public static int MaxPhotos = 99999;
        /// <summary>
        ///  Wskazauje, czy w przypadku produktów wariantowych mają być pobierane opcje
        /// </summary>
        public static bool GetProductOptions = true;

        /// <summary>
        /// Language id matched against each translation's lang_id in every lookup of OrdersHelper;
        /// when no translation has this id the lookup yields null instead of a name.
        /// </summary>
        public static int LangID = 1;
        public static string LangCode = "pl_PL";

        /// <summary>
        ///  Jeżeli true - przy ponownej synchronizacji linker najpierw usunie wszystkie zdjęcia produktu.
        ///  Oznacza to, że nadal pozostaną zdjęcia dodane z poziomu sklepu a niewysłane z linkera.
        /// </summary>
        public static bool RemoveProductPhotos = false;

        /// <summary>
        /// Jeżeli true - linker aktualizuje tylko cenę, stan magazynowy i atrybuty produktu
        /// </summary>
        public static bool OnlyPricesUpdate = false;

        public static bool PrzenosZnacznik = true;
    }

    public class OrdersHelper
    {
        /// <summary>
        /// Progress callback with current index, total and a description; every call in this class
        /// passes 1 and 1, so it only reports which stage started.
        /// </summary>
        public delegate void PostepPrac(int idx, int suma, string opisPrac = "");
        public PostepPrac OnPostepPrac;

        /// <summary>
        /// Optional; when set, the product loop stops on CancellationPending and log entries are
        /// sent with ReportProgress(-1, WiadomoscLoga).
        /// </summary>
        public BackgroundWorker Worker;

        public CurrenciesManager CurrenciesManager;
        public DeliveriesManager DeliveriesManager;
        public OrderProductsManager OrderProductsManager;
        public OrdersManager OrdersManager;
        public PaymentsManager PaymentsManager;
        public ShippingsManager ShippingsManager;
        public StatusesManager StatusesManager;
        public UserAddressesManager UserAddressesManager;
        public UsersManager UsersManager;
        public ProductStocksManager ProductStocksManager;
        public OptionsManager OptionsManager;
        public OptionValuesManager OptionValuesManager;



        public List<statuses> StatusyZamowien;

        /// <summary>
        /// Holds the last list returned by PobierzZamowienia; each call replaces it.
        /// </summary>
        private List<orders> ListOrders;
        private List<statuses> ListOrderStatuses;

        /// <summary>
        /// Static, so it is shared by every OrdersHelper, and each constructor call overwrites it;
        /// each manager gets the value current at its own construction.
        /// </summary>
        private static Executor executor = new Executor();

        public OrdersHelper(Executor shopConn)
        {
            executor = shopConn;
            CurrenciesManager = new CurrenciesManager(executor);
            DeliveriesManager = new DeliveriesManager(executor);
            OrderProductsManager = new OrderProductsManager(executor);
            OrdersManager = new OrdersManager(executor);
            PaymentsManager = new PaymentsManager(executor);
            ShippingsManager = new ShippingsManager(executor);
            StatusesManager = new StatusesManager(executor);
            UserAddressesManager = new UserAddressesManager(executor);
            UsersManager = new UsersManager(executor);
            ProductStocksManager = new ProductStocksManager(executor);
            OptionsManager = new OptionsManager(executor);
            OptionValuesManager = new OptionValuesManager(executor);
        }

        /// <summary>
        /// Any id above zero fetches orders through GetFrom, while the default -1, zero and
        /// negative values all fetch every order through GetAll.
        /// </summary>
        public List<orders> PobierzZamowienia(int idZamowienOd = -1)
        {
            OnPostepPrac?.Invoke(1, 1, "Pobieranie zamówień ze sklepu");
            if (idZamowienOd > 0)
            {
                ListOrders = OrdersManager.GetFrom(idZamowienOd);
            }
            else
            {
                ListOrders = OrdersManager.GetAll();
            }
            return ListOrders;
        }

        /// <summary>
        /// Builds one LinkerOrder from a shop order; currency and carrier failures are swallowed,
        /// customer failures are rewrapped, and status, payment, address and product failures
        /// propagate to the caller.
        /// </summary>
        public LinkerOrder PobierzZamowienie(orders order)
        {
            LinkerOrder newLinkerOrder = new LinkerOrder();


            try
            {
                // The currency list is loaded from the shop only when empty, so later orders reuse
                // it; an unknown currency_id leaves Currency null.
                if (CurrenciesManager.HasFilledList() == false)
                    CurrenciesManager.GetAll();

                currencies Waluta = CurrenciesManager.List.Where(c => c.currency_id == order.currency_id).FirstOrDefault();
                newLinkerOrder.Currency = Waluta == null ? null : Waluta.name;
            }
            catch { }


            try
            {
                if (ShippingsManager.HasFilledList() == false)
                    ShippingsManager.GetAll();

                ShoperSharp.Entities.shippings shipment = ShippingsManager.List.Where(c => c.shipping_id == order.shipping_id).FirstOrDefault();
                newLinkerOrder.Carrier = shipment == null ? null : shipment.name;
            }
            catch { }



            newLinkerOrder.CarrierCostsBrutto = order.shipping_cost;
            // Net is gross divided by (tax/100 + 1); with a fractional tax type, a cost of 12.30
            // at tax 23 gives 12.30 / 1.23 = 10.00.
            newLinkerOrder.CarrierCostsNetto = order.shipping_cost / (order.shipping_tax_value / 100 + 1);


            //Klient
            LinkerCustomer linkerCustomer = null;
            // Any exception here, from the customer lookup, the billing address or adding it,
            // surfaces as one exception carrying only the inner message.
            try
            {
                linkerCustomer = PobierzKlienta(order.user_id);

                LinkerAddress billingAddr = PobierzAdres(order.billingAddress);
                // A guest order has no shop user, so a bare customer is created from the order's
                // e-mail to carry the billing address.
                if (linkerCustomer == null && billingAddr != null)
                {
                    linkerCustomer = new LinkerCustomer();
                    linkerCustomer.Email = order.email;
                }
                linkerCustomer.AddAddress(billingAddr);
            }
            catch (Exception svex)
            {
                throw new Exception("Błąd pobierania danych klienta: " + svex.Message);
            }

            // Status and payment are read with single Get calls and are not wrapped, so a failure
            // here aborts the whole order.
            ShoperSharp.Entities.statuses status = StatusesManager.Get(order.status_id);
            ShoperSharp.Entities.payments payment = PaymentsManager.Get(order.payment_id);

            try
            {
                // Uses the payment title for LangID; a missing translation makes FirstOrDefault
                // null and the .title access throw, which is swallowed so the check below falls
                // back to payment.name.
                newLinkerOrder.PaymentType = payment.translations.Values
                                .Where(x => x.lang_id == GlobalSettings.LangID)
                                .FirstOrDefault()
                                .title;
            }
            catch (Exception e) { }

            if (string.IsNullOrEmpty(newLinkerOrder.PaymentType))
                newLinkerOrder.PaymentType = payment.name;

            newLinkerOrder.Customer = linkerCustomer;
            newLinkerOrder.Date = order.date;

            // Passing true marks this as the delivery address, so a company name gets the contact
            // person appended.
            newLinkerOrder.DeliveryAddress = PobierzAdres(order.deliveryAddress, true);
            // The delivery address becomes the customer's address only when neither the shop
            // account nor the billing step supplied one.
            if (linkerCustomer.Address == null && newLinkerOrder.DeliveryAddress != null)
                linkerCustomer.AddAddress(newLinkerOrder.DeliveryAddress);

            newLinkerOrder.Products = PobierzProduktyZamowienia(order);

            newLinkerOrder.ShopID = order.order_id;
            newLinkerOrder.ShopOrderNumber = order.code;
            // Status text is the LangID translation name, or null when that translation is
            // missing.
            newLinkerOrder.Status = status.translations.Values.Where(n => n.lang_id == GlobalSettings.LangID).FirstOrDefault()?.name;
            newLinkerOrder.TotalPaidBrutto = order.sum;

            if (order.notes != null && order.notes != "")
                newLinkerOrder.Note = order.notes;

            // Appended to Note; with no notes Note is null, so the result starts with the newline
            // followed by the pickup point.
            if (order.pickup_point != null && order.pickup_point != "")
                newLinkerOrder.Note += ("\nPaczkomat: " + order.pickup_point);

            return newLinkerOrder;
        }

        /// <summary>
        /// Turns each shop status into a LinkerOrderState of translated name and color, in list
        /// order; the list is fetched only when null or empty.
        /// </summary>
        public List<LinkerOrderState> PobierzLinkerStatusyZamowien()
        {
            if (StatusesManager.List == null || (StatusesManager.List != null && StatusesManager.List.Count == 0))
            {
                StatusesManager.GetAll();
            }

            List<LinkerOrderState> linkerStatusList = new List<LinkerOrderState>();
            for (int x = 0; x < StatusesManager.List.Count; x++)
            {
                linkerStatusList.Add(new LinkerOrderState(
                                         StatusesManager.List[x].translations.Values
                                                            .Where(t => t.lang_id == GlobalSettings.LangID)
                                                            .FirstOrDefault()?.name,
                                         StatusesManager.List[x].color
                                    )
                );
            }

            return linkerStatusList;
        }

        /// <summary>
        /// Throws when the id is not in the loaded list, but returns null when the status exists
        /// without a LangID translation.
        /// </summary>
        public string PobierzNazweStatusu(int status_id)
        {
            if (StatusesManager.List == null || (StatusesManager.List != null && StatusesManager.List.Count == 0))
            {
                StatusesManager.GetAll();
            }
            ShoperSharp.Entities.statuses status = StatusesManager.List
                .Where(s => s.status_id == status_id)
                .FirstOrDefault();

            if (status != null)
            {
                return status.translations.Values
                                .Where(t => t.lang_id == GlobalSettings.LangID)
                                .FirstOrDefault()?.name;
            }
            else
            {
                throw new Exception("Nie znaleziono na sklepie statusu zamówienia o ID=" + status_id);
            }
        }

        /// <summary>
        /// Always refetches statuses, unlike the lazy loads in the other status methods, and logs
        /// completion through the worker.
        /// </summary>
        public List<statuses> PobierzStatusyZamowien()
        {
            ListOrderStatuses = new List<statuses>();
            OnPostepPrac?.Invoke(1, 1, "Pobieranie statusów zamówień");

            ListOrderStatuses = StatusesManager.GetAll();

            Worker?.ReportProgress(-1, new WiadomoscLoga("Pobrano statusy zamówień ze sklepu", ERodzajInfo.STATUS_OPERACJI));

            return ListOrderStatuses;
        }

        /// <summary>
        /// Matches the name case-insensitively against translations in every language, not only
        /// LangID, and returns the first matching status or null.
        /// </summary>
        public statuses ZnajdzStatus(string nazwaStatusu)
        {
            if (StatusesManager.List == null || (StatusesManager.List != null && StatusesManager.List.Count == 0))
            {
                StatusesManager.GetAll();
            }
            return StatusesManager.List
                                  .Where(s => s.translations.Values
                                                             .Any(t => t.name.ToLower() == nazwaStatusu.ToLower()))
                                  .FirstOrDefault();
        }


        /// <summary>
        /// A null user_id, as for guest orders, or a user not found, returns null;
        /// PobierzZamowienie then builds a customer from the order e-mail.
        /// </summary>
        public LinkerCustomer PobierzKlienta(int? user_id)
        {
            LinkerCustomer newCustomer = null;
            if (user_id != null)
            {
                users shopCustomer = UsersManager.GetByUser((int)user_id).FirstOrDefault();
                if (shopCustomer != null)
                {
                    newCustomer = new LinkerCustomer();

                    // A missing or failing saved address is ignored so the customer is still
                    // returned, just without an address.
                    try
                    {
                        newCustomer.AddAddress(Klient_PobierzAdres(shopCustomer));
                    }
                    catch (Exception addrEx)
                    {
                    }



                    // The shop's numeric active and newsletter fields become booleans: any value
                    // above zero is true.
                    newCustomer.Active = shopCustomer.active > 0;
                    newCustomer.Email = shopCustomer.email;
                    newCustomer.FirstName = shopCustomer.firstname;
                    newCustomer.LastName = shopCustomer.lastname;
                    newCustomer.Newsletter = shopCustomer.newsletter > 0;

                    newCustomer.ShopID = shopCustomer.user_id;

                    return newCustomer;

                }
            }
            return newCustomer;

        }

        /// <summary>
        /// Throws when the user has no saved address, and only the first address returned is used.
        /// </summary>
        private LinkerAddress Klient_PobierzAdres(users prestaCustomer)
        {
            user_addresses address = UserAddressesManager.GetByUser(prestaCustomer.user_id).FirstOrDefault();
            if (address == null)
            {
                throw new Exception("Brak dodanego adresu klienta o ID=" + prestaCustomer.user_id);
            }
            return PobierzAdres(address);

        }


        /// <summary>
        /// Maps a saved user address; here Name1Line carries the company or person name and
        /// Name2Line the two street lines joined by a space.
        /// </summary>
        private LinkerAddress PobierzAdres(user_addresses address)
        {
            LinkerAddress newAddr = new LinkerAddress();

            newAddr.PhoneMobile = address.phone;
            if (address.company_name != null && address.company_name != "")
                newAddr.Name1Line = address.company_name;
            else newAddr.Name1Line = address.firstname + " " + address.lastname;
            newAddr.Name2Line = address.street_1 + " " + address.street_2;
            newAddr.City = address.city;
            newAddr.PostCode = address.zip_code;
            newAddr.Country = address.country;
            newAddr.VAT_ID = address.tax_identification_number;

            // Name is left null when there is no company and either name part is null.
            if (address.company_name != null && address.company_name != "")
                newAddr.Name = address.company_name;
            else if (address.firstname != null && address.lastname != null)
                newAddr.Name = address.firstname + " " + address.lastname;

            return newAddr;
        }

        /// <summary>
        /// Maps an order address; unlike the user-address overload, Name1Line holds the street
        /// lines and Name2Line is not set.
        /// </summary>
        private LinkerAddress PobierzAdres(orders_address address, bool dostawy = false)
        {
            LinkerAddress newAddr = new LinkerAddress();

            newAddr.PhoneMobile = address.phone;
            if (address.company != null && address.company != "")
                newAddr.Name = address.company;
            else newAddr.Name = address.firstname + " " + address.lastname;
            newAddr.Name1Line = address.street1 + " " + address.street2;
            newAddr.City = address.city;
            newAddr.PostCode = address.postcode;
            newAddr.Country = address.country;
            newAddr.VAT_ID = address.tax_identification_number;

            // Name is set again here, so the earlier assignment above only survives when a name
            // part is null.
            if (address.company != null && address.company != "")
            {
                newAddr.Name = address.company;
                // Only one leading and one trailing space are cut from each name part, and the
                // trimmed values are written back into the passed order address.
                if (dostawy && address.firstname != null && address.lastname != null) //jeżeli firma to umieść obok imię i nazwisko
                {
                    if (address.firstname.StartsWith(" "))
                        address.firstname = address.firstname.Substring(1, address.firstname.Length - 1);

                    if (address.lastname.StartsWith(" "))
                        address.lastname = address.lastname.Substring(1, address.lastname.Length - 1);

                    if (address.firstname.EndsWith(" "))
                        address.firstname = address.firstname.Substring(0, address.firstname.Length - 1);

                    if (address.lastname.EndsWith(" "))
                        address.lastname = address.lastname.Substring(0, address.lastname.Length - 1);

                    // For example company "Firm", first name " X" and last name "Y " give the name
                    // "Firm (X Y)"; if the company already contains "X Y" nothing is appended.
                    if (!newAddr.Name.Contains(address.firstname + " " + address.lastname))
                        newAddr.Name += " (" + address.firstname + " " + address.lastname + ")";
                }
            }
            else if (address.firstname != null && address.lastname != null)
                newAddr.Name = address.firstname + " " + address.lastname;

            return newAddr;
        }

        /// <summary>
        /// Returns one row per ordered product; cancellation through the worker ends the loop early
        /// and returns the rows built so far.
        /// </summary>
        private List<LinkerOrderRow> PobierzProduktyZamowienia(orders order)
        {
            List<LinkerOrderRow> rows = new List<LinkerOrderRow>();

            List<order_products> order_products = OrderProductsManager.GetFrom(order.order_id);

            foreach (order_products prestaProduct in order_products)
            {
                if (Worker != null && Worker.CancellationPending)
                    break;

                LinkerProductOnOrder newProduct = new LinkerProductOnOrder(prestaProduct.product_id,
                                                                            prestaProduct.stock_id,
                                                                            prestaProduct.code,
                                                                            prestaProduct.name,
                                                                            null);

                try
                {
                    // A stock_id above zero marks a variant, whose option names and values are
                    // looked up from the stock combination.
                    if (prestaProduct.stock_id > 0)
                    {
                        product_stocks combination = ProductStocksManager.Get(prestaProduct.stock_id);

                        List<product_stocks_options> attOpts = combination.GetOptions();
                        if (attOpts != null)
                            for (int no = 0; no < attOpts.Count; no++)
                            {
                                try
                                {
                                    options option = OptionsManager.Get(attOpts[no].option_id);
                                    option_values value = OptionValuesManager.Get(attOpts[no].value_id);
                                    // Names and values are added as a pair only when both option
                                    // and value are found, keeping the two lists aligned; either
                                    // entry may be null when its LangID translation is missing.
                                    if (value != null && option != null)
                                    {
                                        newProduct.AttributeValues.Add(value.translations.Values
                                                                                        .Where(t => t.lang_id == GlobalSettings.LangID)
                                                                                        .FirstOrDefault()?.value);

                                        newProduct.AttributeNames.Add(option.translations.Values
                                                                                    .Where(t => t.lang_id == GlobalSettings.LangID)
                                                                                    .FirstOrDefault()?.name);

                                    }
                                }
                                catch (Exception optEx)
                                {
                                    // Rethrown with the variant code and product name, then caught
                                    // by the outer handler, so the product is still added with the
                                    // attributes gathered before the failure.
                                    throw new Exception("Błąd podczas pobierania produktu wariantowego (" + combination.code + " " + prestaProduct.name + " - " + optEx.Message);
                                }
                            }
                    }
                }
                catch (Exception ecb)
                {
                    // A failed variant lookup is only logged; the row is still built below.
                    Worker?.ReportProgress(-1, new WiadomoscLoga("Bład podczas pobierania wariantu: " + ecb.Message, ERodzajInfo.Informacja));
                }

                LinkerOrderRow row = new LinkerOrderRow(newProduct, prestaProduct.quantity);

                // Net price before discount divides gross by (tax/100 + 1), as for shipping.
                row.UnitPriceNetto_NoDiscount = prestaProduct.price / (prestaProduct.tax_value / 100 + 1);

                if (prestaProduct.discount_perc == 0)
                {
                    row.UnitPriceBrutto_NoDiscount = prestaProduct.price;
                    row.UnitPriceBrutto_WithDiscount = prestaProduct.price;
                    row.UnitPriceNetto_WithDiscount = row.UnitPriceNetto_NoDiscount;
                }
                else
                {
                    row.UnitPriceBrutto_NoDiscount = prestaProduct.price;
                    // With a fractional type, price 100, discount 10 and tax 23 give gross 100 *
                    // 0.90 = 90 and net 90 / 1.23 ≈ 73.17.
                    row.UnitPriceBrutto_WithDiscount = prestaProduct.price * (1 - (prestaProduct.discount_perc / 100));
                    row.UnitPriceNetto_WithDiscount = row.UnitPriceBrutto_WithDiscount / (prestaProduct.tax_value / 100 + 1);
                }

                rows.Add(row);
            }

            return rows;
        }
    }
}
