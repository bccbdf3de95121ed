// Stands in for the Shoper shop: the in-memory records of every resource ShoperSharp's managers use,
// with the shop's own rules (main stock of a product, attributes grouped by attribute group, images
// kept as files, translations tied to the shop's languages, list filters and pages).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ShoperShop
{
    /// <summary>
    /// A refusal of the shop, answered as {error, error_description} with the given HTTP status.
    /// </summary>
    public class ShopError : Exception
    {
        public int Status;
        public string Error;

        public ShopError(int status, string error, string description) : base(description)
        {
            Status = status;
            Error = error;
        }
    }

    /// <summary>
    /// Records of the shop as JSON objects, one table per resource, keyed by the resource's id field.
    /// </summary>
    public class ShopStore
    {
        /// <summary>
        /// Resource name in the API path and the name of its id field.
        /// </summary>
        public static readonly Dictionary<string, string> IdFields = new Dictionary<string, string>
        {
            { "products", "product_id" }, { "product-stocks", "stock_id" }, { "product-images", "gfx_id" },
            { "categories", "category_id" }, { "producers", "producer_id" }, { "taxes", "tax_id" },
            { "units", "unit_id" }, { "currencies", "currency_id" }, { "languages", "lang_id" },
            { "availabilities", "availability_id" }, { "deliveries", "delivery_id" },
            { "attribute-groups", "attribute_group_id" }, { "attributes", "attribute_id" },
            { "option-groups", "group_id" }, { "options", "option_id" }, { "option-values", "ovalue_id" },
            { "orders", "order_id" }, { "order-products", "id" }, { "statuses", "status_id" },
            { "payments", "payment_id" }, { "shippings", "shipping_id" }, { "users", "user_id" },
            { "user-addresses", "address_book_id" }, { "user-groups", "group_id" }, { "specialoffers", "promo_id" }
        };

        /// <summary>
        /// Fields of a product stock the shop knows; anything else sent is ignored, as the shop does.
        /// </summary>
        static readonly HashSet<string> StockFields = new HashSet<string>
        {
            "stock_id", "product_id", "extended", "price", "price_type", "active", "default", "stock", "warn_level",
            "sold", "code", "ean", "weight", "weight_type", "availability_id", "delivery_id", "gfx_id", "package",
            "price_wholesale", "price_special", "price_buying", "price_type_wholesale", "price_type_special",
            "calculation_unit_id", "calculation_unit_ratio", "options"
        };

        /// <summary>
        /// Records and image files exist only in these in-memory dictionaries, so every added,
        /// changed or deleted object is lost when the process ends, unlike the real shop, which
        /// keeps its data.
        /// </summary>
        readonly Dictionary<string, SortedDictionary<int, JObject>> tabele = new Dictionary<string, SortedDictionary<int, JObject>>();
        readonly Dictionary<string, int> nastepneId = new Dictionary<string, int>();
        readonly Dictionary<string, byte[]> pliki = new Dictionary<string, byte[]>();

        public ShopStore(JObject dane)
        {
            foreach (var zasob in IdFields.Keys)
            {
                tabele[zasob] = new SortedDictionary<int, JObject>();
                nastepneId[zasob] = 1;
            }
            foreach (var zasob in IdFields.Keys)
            {
                if (!(dane[zasob] is JArray lista)) continue;
                foreach (JObject rek in lista)
                {
                    int id = (int)rek[IdFields[zasob]];
                    tabele[zasob][id] = rek;
                    nastepneId[zasob] = Math.Max(nastepneId[zasob], id + 1);
                }
            }
            foreach (var rek in tabele.Values.SelectMany(t => t.Values))
                UzupelnijJezyki(rek);
        }

        /// <summary>
        /// Reads JSON keeping decimals exact and dates as text.
        /// </summary>
        public static JToken Parsuj(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { FloatParseHandling = FloatParseHandling.Decimal, DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        public static bool Istnieje(string zasob) => IdFields.ContainsKey(zasob);

        #region Odczyt
        public JObject Lista(string zasob, int limit, int strona, string filtry)
        {
            limit = Math.Max(1, Math.Min(50, limit));
            strona = Math.Max(1, strona);
            List<KeyValuePair<string, JObject>> warunki = PrzygotujFiltry(filtry);
            var wszystkie = tabele[zasob].Keys.Select(id => Widok(zasob, id)).Where(r => warunki.All(w => Spelnia(r, w.Key, w.Value))).ToList();
            return new JObject
            {
                ["count"] = wszystkie.Count,
                ["pages"] = (wszystkie.Count + limit - 1) / limit,
                ["page"] = strona,
                ["list"] = new JArray(wszystkie.Skip((strona - 1) * limit).Take(limit))
            };
        }

        public JObject Pobierz(string zasob, int id)
        {
            Wymagaj(zasob, id);
            return Widok(zasob, id);
        }

        /// <summary>
        /// The category tree: a bare array of {id, children} built from parent_id, in category order.
        /// </summary>
        public JArray Drzewo(int rodzic = 0)
        {
            var dzieci = tabele["categories"].Values.Where(k => ((int?)k["parent_id"] ?? 0) == rodzic)
                .OrderBy(k => (int?)k["order"] ?? 0).ThenBy(k => (int)k["category_id"]);
            return new JArray(dzieci.Select(k => new JObject { ["id"] = k["category_id"], ["children"] = Drzewo((int)k["category_id"]) }));
        }

        public byte[] Plik(string unicName) => pliki.TryGetValue(unicName, out var b) ? b : null;

        /// <summary>
        /// A record as the shop shows it: a product with its main stock, its attributes grouped by
        /// attribute group, its main image and its special offer; an image without its content; an
        /// order with its sum and shipping tax.
        /// </summary>
        JObject Widok(string zasob, int id)
        {
            JObject rek = (JObject)tabele[zasob][id].DeepClone();
            if (zasob == "products")
            {
                rek["stock"] = GlownyStan(id)?.DeepClone();
                var grupy = new JObject();
                foreach (var p in ((JObject)rek["attributes"] ?? new JObject()).Properties())
                {
                    string grupa = tabele["attributes"][int.Parse(p.Name)]["attribute_group_id"].ToString();
                    if (grupy[grupa] == null) grupy[grupa] = new JObject();
                    ((JObject)grupy[grupa])[p.Name] = p.Value;
                }
                rek["attributes"] = grupy;
                var glowne = Zdjecia(id).FirstOrDefault(z => (int)z["main"] == 1);
                rek["main_image"] = glowne == null ? null : new JObject
                {
                    ["gfx_id"] = glowne["gfx_id"], ["order"] = glowne["order"], ["name"] = glowne["name"],
                    ["unic_name"] = glowne["unic_name"], ["hidden"] = 0
                };
                rek["special_offer"] = tabele["specialoffers"].Values.FirstOrDefault(o => (int)o["product_id"] == id)?.DeepClone();
            }
            else if (zasob == "product-images")
                rek.Remove("content");
            else if (zasob == "orders")
            {
                decimal suma = (decimal?)rek["shipping_cost"] ?? 0;
                foreach (var poz in tabele["order-products"].Values.Where(p => (int)p["order_id"] == id))
                    suma += Math.Round((decimal)poz["price"] * (decimal)poz["quantity"] * (1 - ((decimal?)poz["discount_perc"] ?? 0) / 100), 2);
                rek["sum"] = suma;
                if (tabele["shippings"].TryGetValue((int?)rek["shipping_id"] ?? 0, out var wysylka) && tabele["taxes"].TryGetValue((int)wysylka["tax_id"], out var podatek))
                {
                    rek["shipping_tax_id"] = podatek["tax_id"];
                    rek["shipping_tax_value"] = podatek["value"];
                    rek["shipping_tax_name"] = podatek["name"];
                }
            }
            return rek;
        }

        JObject GlownyStan(int productId) =>
            tabele["product-stocks"].Values.FirstOrDefault(s => (int)s["product_id"] == productId && (int)s["extended"] == 0);

        IEnumerable<JObject> Zdjecia(int productId) =>
            tabele["product-images"].Values.Where(z => (int)z["product_id"] == productId).OrderBy(z => (int)z["order"]);
        #endregion

        #region Zapis
        public int Dodaj(string zasob, JObject body)
        {
            string idPole = IdFields[zasob];
            body.Remove(idPole);
            UsunNulle(body);
            int id = nastepneId[zasob];
            JObject stan = null;
            switch (zasob)
            {
                case "products":
                    Wymagaj("categories", (int?)body["category_id"] ?? 0, 400);
                    Wymagaj("taxes", (int?)body["tax_id"] ?? 0, 400);
                    if (!(body["translations"] is JObject t) || !t.HasValues)
                        throw new ShopError(400, "validation_error", "translations: produkt musi mieć nazwę");
                    stan = body["stock"] as JObject ?? new JObject();
                    body.Remove("stock");
                    UstawPromocje(id, body);
                    body["attributes"] = Atrybuty(body["attributes"]);
                    body["add_date"] = body["edit_date"] = Teraz();
                    break;
                case "product-stocks":
                    Wymagaj("products", (int?)body["product_id"] ?? 0, 400);
                    body = NowyStan(body);
                    body["extended"] = 1;
                    // A product without a variant group takes the group of the options of the
                    // first variant added to it; a product that has a group keeps it.
                    JObject produkt = tabele["products"][(int)body["product_id"]];
                    var opcja = (body["options"] as JObject)?.Properties().FirstOrDefault();
                    if (((int?)produkt["group_id"] ?? 0) == 0 && opcja != null)
                        produkt["group_id"] = tabele["options"][int.Parse(opcja.Name)]["group_id"];
                    break;
                case "product-images":
                    int pid = (int?)body["product_id"] ?? 0;
                    Wymagaj("products", pid, 400);
                    byte[] bajty;
                    try { bajty = Convert.FromBase64String((string)body["content"] ?? ""); }
                    catch (FormatException) { throw new ShopError(400, "validation_error", "content: niepoprawne dane base64"); }
                    if (bajty.Length == 0)
                        throw new ShopError(400, "validation_error", "content: brak zawartości zdjęcia");
                    string unic = Guid.NewGuid().ToString("N");
                    pliki[unic] = bajty;
                    body.Remove("content");
                    body["unic_name"] = unic;
                    body["main"] = Zdjecia(pid).Any() ? 0 : 1;
                    body["order"] = Zdjecia(pid).Count() + 1;
                    if (body["name"] == null) body["name"] = unic + ".jpg";
                    break;
                case "categories":
                    int rodzic = (int?)body["parent_id"] ?? 0;
                    if (rodzic != 0) Wymagaj("categories", rodzic, 400);
                    body["parent_id"] = rodzic;
                    break;
                case "attributes":
                    Wymagaj("attribute-groups", (int?)body["attribute_group_id"] ?? 0, 400);
                    break;
                case "options":
                    Wymagaj("option-groups", (int?)body["group_id"] ?? 0, 400);
                    break;
                case "option-values":
                    Wymagaj("options", (int?)body["option_id"] ?? 0, 400);
                    break;
                case "order-products":
                    Wymagaj("orders", (int?)body["order_id"] ?? 0, 400);
                    break;
                case "user-addresses":
                    Wymagaj("users", (int?)body["user_id"] ?? 0, 400);
                    break;
                case "orders":
                    body["date"] = Teraz();
                    body["code"] = Guid.NewGuid().ToString("N").Substring(0, 10);
                    break;
                case "users":
                    body["login"] = body["email"];
                    body["date_add"] = Teraz();
                    if (body["newsletter"] == null) body["newsletter"] = 0;
                    break;
            }
            UzupelnijJezyki(body);
            body[idPole] = id;
            tabele[zasob][id] = body;
            nastepneId[zasob] = id + 1;
            if (stan != null)
            {
                stan = NowyStan(stan);
                stan["product_id"] = id;
                stan["extended"] = 0;
                stan["stock_id"] = nastepneId["product-stocks"]++;
                tabele["product-stocks"][(int)stan["stock_id"]] = stan;
            }
            return id;
        }

        public void Aktualizuj(string zasob, int id, JObject body)
        {
            Wymagaj(zasob, id);
            JObject rek = tabele[zasob][id];
            body.Remove(IdFields[zasob]);
            UsunNulle(body);
            if (zasob == "products")
            {
                if (body["stock"] is JObject stan)
                {
                    stan = TylkoPolaStanu(stan);
                    foreach (var pole in new[] { "stock_id", "product_id", "extended" }) stan.Remove(pole);
                    Scal(GlownyStan(id), stan);
                }
                body.Remove("stock");
                UstawPromocje(id, body);
                if (body["attributes"] != null) body["attributes"] = Atrybuty(body["attributes"]);
                if (body["category_id"] != null) Wymagaj("categories", (int)body["category_id"], 400);
                body["edit_date"] = Teraz();
            }
            else if (zasob == "product-stocks")
            {
                body = TylkoPolaStanu(body);
                body.Remove("product_id");
                body.Remove("extended");
            }
            else if (zasob == "categories" && body["parent_id"] != null && (int)body["parent_id"] != 0)
                Wymagaj("categories", (int)body["parent_id"], 400);
            UzupelnijJezyki(body);
            Scal(rek, body);
        }

        public void Usun(string zasob, int id)
        {
            Wymagaj(zasob, id);
            if (zasob == "categories" && tabele["categories"].Values.Any(k => (int)k["parent_id"] == id))
                throw new ShopError(400, "validation_error", "Kategoria ma podkategorie");
            if (zasob == "product-stocks" && (int)tabele[zasob][id]["extended"] == 0)
                throw new ShopError(400, "validation_error", "Nie można usunąć głównego stanu produktu");
            if (zasob == "products")
            {
                foreach (var s in tabele["product-stocks"].Values.Where(s => (int)s["product_id"] == id).ToList())
                    tabele["product-stocks"].Remove((int)s["stock_id"]);
                foreach (var z in Zdjecia(id).ToList())
                    Usun("product-images", (int)z["gfx_id"]);
                foreach (var o in tabele["specialoffers"].Values.Where(o => (int)o["product_id"] == id).ToList())
                    tabele["specialoffers"].Remove((int)o["promo_id"]);
            }
            if (zasob == "product-images")
            {
                var zdj = tabele[zasob][id];
                pliki.Remove((string)zdj["unic_name"]);
                tabele[zasob].Remove(id);
                // The next image of the product becomes its main one.
                var nastepne = Zdjecia((int)zdj["product_id"]).FirstOrDefault();
                if ((int)zdj["main"] == 1 && nastepne != null) nastepne["main"] = 1;
                return;
            }
            tabele[zasob].Remove(id);
        }
        #endregion

        #region Reguły
        void Wymagaj(string zasob, int id, int status = 404)
        {
            if (!tabele[zasob].ContainsKey(id))
                throw new ShopError(status, status == 404 ? "object_not_found" : "validation_error", "Brak obiektu " + zasob + " o id " + id);
        }

        /// <summary>
        /// Sets lang_id in each translation from the shop language of its locale key.
        /// </summary>
        void UzupelnijJezyki(JObject rek)
        {
            if (!(rek["translations"] is JObject tlumaczenia)) return;
            foreach (var t in tlumaczenia.Properties())
            {
                var jezyk = tabele["languages"].Values.FirstOrDefault(j => (string)j["locale"] == t.Name);
                if (jezyk == null)
                    throw new ShopError(400, "validation_error", "translations: nieznany język " + t.Name);
                if (t.Value is JObject tr) tr["lang_id"] = jezyk["lang_id"];
            }
        }

        /// <summary>
        /// A new stock: its known fields, with an empty code and EAN when none are given.
        /// </summary>
        JObject NowyStan(JObject stan)
        {
            stan = TylkoPolaStanu(stan);
            foreach (var pole in new[] { "code", "ean" })
                if (stan[pole] == null) stan[pole] = "";
            return stan;
        }

        /// <summary>
        /// Stock fields the shop knows; options come as {option_id: value_id} or as a list of
        /// {option_id, value_id} and are kept as {"option_id": "value_id"}, each value of its option.
        /// </summary>
        JObject TylkoPolaStanu(JObject stan)
        {
            var wynik = new JObject();
            foreach (var p in stan.Properties().Where(p => StockFields.Contains(p.Name) && p.Value.Type != JTokenType.Null))
                wynik[p.Name] = p.Value;
            if (wynik["options"] == null) return wynik;
            var pary = wynik["options"] is JArray lista
                ? lista.Select(o => o is JObject ob ? new KeyValuePair<string, JToken>(ob["option_id"]?.ToString(), ob["value_id"]) : default(KeyValuePair<string, JToken>))
                : (wynik["options"] as JObject)?.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value));
            var opcje = new JObject();
            foreach (var para in pary ?? Enumerable.Empty<KeyValuePair<string, JToken>>())
            {
                if (!int.TryParse(para.Key, out int opt) || para.Value == null || !int.TryParse(para.Value.ToString(), out int wart)
                    || !tabele["options"].ContainsKey(opt) || !tabele["option-values"].TryGetValue(wart, out var wartosc) || (int)wartosc["option_id"] != opt)
                    throw new ShopError(400, "validation_error", "options: niepoprawna opcja lub wartość opcji");
                opcje[opt.ToString()] = wart.ToString();
            }
            wynik["options"] = opcje;
            return wynik;
        }

        /// <summary>
        /// Product attributes are written as {attribute_id: value} (or grouped by attribute group)
        /// and kept flat; each attribute must exist.
        /// </summary>
        JObject Atrybuty(JToken atrybuty)
        {
            var wynik = new JObject();
            if (!(atrybuty is JObject ob)) return wynik;
            foreach (var p in ob.Properties())
            {
                var para = p.Value is JObject grupa ? grupa.Properties() : new[] { p };
                foreach (var a in para)
                {
                    if (!int.TryParse(a.Name, out int idAtr) || !tabele["attributes"].ContainsKey(idAtr))
                        throw new ShopError(400, "validation_error", "attributes: nieznany atrybut " + a.Name);
                    wynik[a.Name] = a.Value.ToString();
                }
            }
            return wynik;
        }

        /// <summary>
        /// A product's special_offer is kept as its specialoffers record.
        /// </summary>
        void UstawPromocje(int productId, JObject body)
        {
            if (!(body["special_offer"] is JObject oferta)) return;
            body.Remove("special_offer");
            oferta.Remove("promo_id");
            var istniejaca = tabele["specialoffers"].Values.FirstOrDefault(o => (int)o["product_id"] == productId);
            if (istniejaca != null) { Scal(istniejaca, oferta); return; }
            int id = nastepneId["specialoffers"]++;
            oferta["promo_id"] = id;
            oferta["product_id"] = productId;
            tabele["specialoffers"][id] = oferta;
        }

        /// <summary>
        /// Writes the given fields: translations and other objects field by field, the rest whole.
        /// </summary>
        static void Scal(JObject cel, JObject zrodlo)
        {
            foreach (var p in zrodlo.Properties())
            {
                if (p.Value.Type == JTokenType.Null) continue;
                if (p.Value is JObject ob && cel[p.Name] is JObject celOb && p.Name != "attributes" && p.Name != "options")
                    Scal(celOb, ob);
                else
                    cel[p.Name] = p.Value.DeepClone();
            }
        }

        static void UsunNulle(JObject ob)
        {
            foreach (var p in ob.Properties().Where(p => p.Value.Type == JTokenType.Null).ToList())
                p.Remove();
        }

        static string Teraz() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        #endregion

        #region Filtry
        /// <summary>
        /// filters is {"field": {"operator": "value"}} with =, >= or LIKE; fields may be dotted
        /// (stock.code, translations.pl_PL.name).
        /// </summary>
        static List<KeyValuePair<string, JObject>> PrzygotujFiltry(string filtry)
        {
            var wynik = new List<KeyValuePair<string, JObject>>();
            if (string.IsNullOrWhiteSpace(filtry)) return wynik;
            JObject ob;
            try { ob = (JObject)Parsuj(filtry); }
            catch (Exception) { throw new ShopError(400, "validation_error", "filters: niepoprawny JSON"); }
            foreach (var p in ob.Properties())
                wynik.Add(new KeyValuePair<string, JObject>(p.Name, (JObject)p.Value));
            return wynik;
        }

        static bool Spelnia(JObject rek, string pole, JObject warunek)
        {
            JToken wartosc = rek;
            foreach (var czesc in pole.Split('.'))
                wartosc = (wartosc as JObject)?[czesc];
            foreach (var w in warunek.Properties())
            {
                string oczekiwana = w.Value.ToString();
                string jest = wartosc == null || wartosc.Type == JTokenType.Null ? null : wartosc.ToString();
                bool liczby = decimal.TryParse(jest, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal a)
                    & decimal.TryParse(oczekiwana, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal b);
                int por = liczby ? a.CompareTo(b) : string.Compare(jest, oczekiwana, StringComparison.OrdinalIgnoreCase);
                bool ok;
                switch (w.Name.ToUpperInvariant())
                {
                    case "=": ok = jest != null && por == 0; break;
                    case ">=": ok = jest != null && por >= 0; break;
                    case "LIKE":
                        string wzor = "^" + Regex.Escape(oczekiwana).Replace("%", ".*").Replace("_", ".") + "$";
                        ok = jest != null && Regex.IsMatch(jest, wzor, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        break;
                    default: throw new ShopError(400, "validation_error", "filters: nieznany operator " + w.Name);
                }
                if (!ok) return false;
            }
            return true;
        }
        #endregion
    }
}
