/*
 * Exercises OrdersHelper by reading back data it has just created. The first test adds a customer,
 * an option variant, a product, an order with a plain row and a variant row, and a guest order. It
 * then checks how each order becomes a LinkerOrder, including net amounts derived from 23% tax and
 * trimmed names. The second test checks the status list, its Linker mapping, lookup by ID and by
 * name, and the log entry the fetch writes. The exact counts asserted assume no other orders or
 * statuses reach the shop.
 */
using LinkerObjects;
using ShoperSharp;
using ShoperSharp.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// OrdersHelper against the shop stand-in: orders to LinkerOrder and order statuses.
    /// </summary>
    [Collection("Sklep")]
    public class ZamowieniaTesty : SklepTesty
    {
        /// <summary>
        /// The Sklep collection makes xUnit share one fixture across these tests and run them one
        /// at a time.
        /// </summary>
        public ZamowieniaTesty(SklepFixture fx) : base(fx) { }

        /// <summary>
        /// The names carry stray spaces so the expected delivery name can show that they are
        /// trimmed. Passing null as the company leaves the address without a firm.
        /// </summary>
        static orders_address Adres(string firma) => new orders_address
        {
            company = firma, firstname = " Jan", lastname = "Kowalski ", street1 = "Długa 1", street2 = "m. 2",
            city = "Kraków", postcode = "30-001", country = "Polska", phone = "500600700", tax_identification_number = "1234567890"
        };

        [Fact]
        public void PobierzZamowienie_KlientAdresyIPozycje()
        {
            ShoperHelper h = Polacz();
            OrdersHelper o = h.Orders;
            string email = Unikalny("jan") + "@example.com";
            // active = 0 is what later makes Customer.Active false.
            int userId = o.UsersManager.Add(new users { email = email, firstname = "Jan", lastname = "Kowalski", active = 0 });
            o.UserAddressesManager.Add(new user_addresses { user_id = userId, firstname = "Jan", lastname = "Kowalski", street_1 = "Polna", street_2 = "5", city = "Gdańsk", zip_code = "80-001", country = "Polska", phone = "600" });

            // A variant in the shop, for the row with options.
            var og = new option_groups(); og.translations.Add("pl_PL", new option_groups_translation { name = Unikalny("G") });
            int grupa = h.Products.optGroupsManager.Add(og);
            var opcja = new options { group_id = grupa, type = "select" }; opcja.translations.Add("pl_PL", new options_translation { name = "Rozmiar" });
            int idOpcji = h.Products.optManager.Add(opcja);
            var wartosc = new option_values { option_id = idOpcji }; wartosc.translations.Add("pl_PL", new option_values_translation { value = "XL" });
            int idWartosci = h.Products.optValuesManager.Add(wartosc);
            var towar = new LinkerProduct();
            towar.ProductData.Reference = Unikalny("ZAM"); towar.ProductData.Name = "Bluza"; towar.ProductData.PriceSell = 100M;
            towar.ProductData.ShopCategoryDefaultID = h.Products.DodajKategorie(Unikalny("Bluzy"));
            int idProduktu = h.Products.Dodaj(towar).product_id;
            // The options dictionary maps the option ID to the value ID, both as strings, so that
            // a row with this stock_id can report Rozmiar = XL.
            int idStanu = h.Products.ProductStocksManager.Add(new product_stocks { product_id = idProduktu, code = towar.ProductData.Reference + "-XL", options = new Dictionary<string, string> { { idOpcji.ToString(), idWartosci.ToString() } } });

            var zam = new orders { user_id = userId, email = email, status_id = 2, payment_id = 1, shipping_id = 1, currency_id = 1, shipping_cost = 24.60M, notes = "Proszę dzwonić", billingAddress = Adres(null), deliveryAddress = Adres("Firma Sp. z o.o.") };
            int idZam = o.OrdersManager.Add(zam);
            o.OrderProductsManager.Add(new order_products { order_id = idZam, product_id = idProduktu, name = "Bluza", code = towar.ProductData.Reference, price = 12.30M, tax_value = 23, quantity = 2 });
            o.OrderProductsManager.Add(new order_products { order_id = idZam, product_id = idProduktu, stock_id = idStanu, name = "Bluza XL", price = 123M, tax_value = 23, discount_perc = 10, quantity = 1 });
            // An order of a guest without an account.
            int idGosc = o.OrdersManager.Add(new orders { email = "gosc@example.com", status_id = 1, payment_id = 1, shipping_id = 1, currency_id = 1, billingAddress = Adres(null), deliveryAddress = Adres(null) });

            // The list is expected to start at idZam and hold both new orders in ID order.
            List<orders> lista = o.PobierzZamowienia(idZam);
            Assert.Equal(new[] { idZam, idGosc }, lista.Select(z => z.order_id));

            LinkerOrder lo = o.PobierzZamowienie(lista[0]);
            Assert.Equal(email, lo.Customer.Email);
            Assert.Equal(userId, lo.Customer.ShopID);
            Assert.False(lo.Customer.Active);
            // The customer's address is the order's billing address.
            Assert.Equal(("Długa 1 m. 2", "Kraków"), (lo.Customer.Address.Name1Line, lo.Customer.Address.City));
            // The company comes first, followed by the trimmed first and last names in brackets.
            Assert.Equal("Firma Sp. z o.o. (Jan Kowalski)", lo.DeliveryAddress.Name);
            // Status ID 2 maps to "w realizacji", and ID 1 maps to PLN, Kurier and Przelew
            // bankowy.
            Assert.Equal(("PLN", "Kurier", "Przelew bankowy", "w realizacji"), (lo.Currency, lo.Carrier, lo.PaymentType, lo.Status));
            // With 23% tax, the net shipping is 24.60 / 1.23 = 20.00.
            Assert.Equal(20.00M, Math.Round(lo.CarrierCostsNetto, 2));
            // The expected total is shipping 24.60, plus 2 × 12.30 = 24.60 for the plain row, plus
            // 123 less 10% = 110.70 for the variant row.
            Assert.Equal(24.60M + 24.60M + 110.70M, lo.TotalPaidBrutto);
            Assert.Equal("Proszę dzwonić", lo.Note);

            Assert.Equal(2, lo.Products.Count);
            LinkerOrderRow zwykly = lo.Products[0], wariant = lo.Products[1];
            // 12.30 / 1.23 = 10.00 net per unit, and with no discount the gross price stays 12.30.
            Assert.Equal((2M, 10.00M, 12.30M), (zwykly.Quantity, Math.Round(zwykly.UnitPriceNetto_WithDiscount, 2), zwykly.UnitPriceBrutto_WithDiscount));
            // A row without stock_id carries no attributes.
            Assert.Empty(zwykly.Product.AttributeNames);
            // The 10% discount takes 123 to 110.70 gross, which is 110.70 / 1.23 = 90.00 net.
            Assert.Equal((123M, 110.70M, 90.00M), (wariant.UnitPriceBrutto_NoDiscount, wariant.UnitPriceBrutto_WithDiscount, Math.Round(wariant.UnitPriceNetto_WithDiscount, 2)));
            Assert.Equal(new[] { "Rozmiar" }, wariant.Product.AttributeNames);
            Assert.Equal(new[] { "XL" }, wariant.Product.AttributeValues);

            // The guest gets a customer from the order's e-mail and billing address.
            LinkerOrder gosc = o.PobierzZamowienie(lista[1]);
            // A guest has no account, so ShopID is expected to be -1.
            Assert.Equal(("gosc@example.com", -1), (gosc.Customer.Email, gosc.Customer.ShopID));
            Assert.Equal("Długa 1 m. 2", gosc.Customer.Address.Name1Line);
            // The VAT ID comes from the billing address's tax_identification_number.
            Assert.Equal("1234567890", gosc.Customer.VatID);
        }

        [Fact]
        public void StatusyZamowien_ListaNazwyIWyszukiwanie()
        {
            OrdersHelper o = Polacz().Orders;
            List<statuses> statusy = o.PobierzStatusyZamowien();
            // The fetch is expected to write a STATUS_OPERACJI log entry.
            Assert.Equal(3, statusy.Count);
            Assert.Contains(Logi, l => l.RodzajInfo == ERodzajInfo.STATUS_OPERACJI);

            var linker = o.PobierzLinkerStatusyZamowien();
            Assert.Equal(new[] { "złożone", "w realizacji", "wysłane" }, linker.Select(s => s.StateName));
            Assert.Equal("#468847", linker[2].ColorCode);
            Assert.Equal("w realizacji", o.PobierzNazweStatusu(2));
            // Name lookup ignores case, so "WYSŁANE" finds status 3.
            Assert.Equal(3, o.ZnajdzStatus("WYSŁANE").status_id);
            // An unknown name gives null, while an unknown ID throws, as checked below.
            Assert.Null(o.ZnajdzStatus("anulowane"));
            var ex = Assert.Throws<Exception>(() => o.PobierzNazweStatusu(99));
            Assert.Equal("Nie znaleziono na sklepie statusu zamówienia o ID=99", ex.Message);
        }
    }
}
