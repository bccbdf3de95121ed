/*
 * Turns spreadsheet or CSV product lists into LinkerProduct objects. An Excel sheet or CSV file is
 * first loaded into a DataTable. PobierzLinkerProducts then walks its rows and, for each
 * configured column, passes the cell text to WczytajDoPreTw, which parses it into one product
 * field. The aggregation methods then collect the distinct attributes, manufacturers and units
 * across the products. State shared across these calls sits in static members: the Worker for
 * cancellation and error logging, the progress callback, the attribute list and the list of
 * downloaded temporary images, which UsunZdjeciaTemp deletes once the import is done.
 */
using System;
using System.IO;
using System.Data;
using OfficeOpenXml;
using GenericParsing;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LinkerObjects;
using System.Windows;
using System.Net;

namespace valdeVex
{
    /// <summary>
    /// Static import helper whose members share their state across calls, so two imports running at
    /// the same time would use the same Worker, callback and temporary image list.
    /// </summary>
    public static class FileReader
    {
        /// <summary>
        /// Progress signature: idx is the 1-based number of the item just finished, suma the total
        /// item count and opisOperacji a text shown to the user, e.g. (3, 10, "Pobieranie
        /// atrybutów").
        /// </summary>
        public delegate void PostepPracZOpisem(int idx, int suma, string opisOperacji = null);
        /// <summary>
        /// PobierzLinkerProducts and PobierzWszystkieAtrybuty invoke this directly, so a handler
        /// must be attached before calling them; PobierzWszystkieNazwyJM invokes it only when one
        /// is set.
        /// </summary>
        public static PostepPracZOpisem OnPostepPracZOpisem;//delegat 
        /// <summary>
        /// When set, PobierzLinkerProducts checks it for cancellation and sends per-cell errors to
        /// it through ReportProgress with percentage -1. PobierzWszystkieAtrybuty and
        /// PobierzWszystkieNazwyJM read it without a null check, so it must be assigned before
        /// calling those two.
        /// </summary>
        public static BackgroundWorker Worker { get; set; }

        #region Excel

        /// <summary>
        /// Pobiera zawartość z arkusza excela
        /// </summary>
        /// <param name="oSheet">Arkusz</param>
        public static DataTable WorksheetToDataTable(ExcelWorksheet oSheet)
        {
            // EPPlus cell indexes are 1-based, so the last used row and column numbers are also
            // the row and column counts of the used range.
            int totalRows = oSheet.Dimension.End.Row;
            int totalCols = oSheet.Dimension.End.Column;
            // Suffix counter shared by all header cells of the sheet, not restarted per name:
            // headers A, A, A, B, B become A, A_2, A_3, B, B_4.
            int nk = 1; //pojedyncze powtarzające się wystąpienie trzeba dodawać 1,2,3... na końcu
            // The table is named after the sheet, and every value is stored as a string, so
            // callers get text even for numeric or date cells.
            DataTable dt = new DataTable(oSheet.Name);
            DataRow dr = null;
            for (int i = 1; i <= totalRows; i++)
            {
                // Each sheet row after the header adds one empty DataRow first, and the inner loop
                // fills its cells by 0-based column index j - 1.
                if (i > 1) dr = dt.Rows.Add();
                for (int j = 1; j <= totalCols; j++)
                {
                    // Row 1 only defines columns. Every sheet column adds exactly one DataTable
                    // column, including blank headers, so the column count matches totalCols and
                    // dr[j - 1] is always in range for later rows.
                    if (i == 1) //pierwszy wiersz nie jest wartoscia tylko nazwa kolumny
                    {
                        if (oSheet.Cells[i, j].Value != null)
                        {
                            // Header text is taken through ToString, so a numeric header such as
                            // 2024 becomes the column name "2024".
                            string temp = oSheet.Cells[i, j].Value.ToString(); //zrób kopię na wypadek gdyby nazwa kolumny się powtarzała
                            // Loops until the name is unique. Trace with nk = 1 and a second
                            // "Cena": the Replace of "_1" leaves "Cena", nk becomes 2 and "Cena_2"
                            // is tried. If "Cena_2" is also taken, "_2" is stripped and "Cena_3"
                            // is tried.
                            while (dt.Columns.Contains(temp))
                            {
                                // Strips the suffix added on the previous pass, so suffixes do not
                                // pile up as in "Cena_2_3". Replace removes "_" plus the current
                                // counter wherever it occurs in the text.
                                temp = temp.Replace("_" + nk.ToString(), "");
                                temp = temp + "_" + (++nk).ToString();
                            }
                            dt.Columns.Add(temp);
                        }
                        else
                        {
                            // An empty column name is replaced by DataTable with a generated
                            // default name, so blank header cells still give distinct columns.
                            dt.Columns.Add("");
                        }
                    }
                    else
                    {
                        if (oSheet.Cells[i, j].Value != null)
                        {
                            // Cell values are stored as their ToString text, using the current
                            // culture for numbers and dates.
                            dr[j - 1] = oSheet.Cells[i, j].Value.ToString();
                        }
                        else
                        {
                            // Empty cells become an empty string rather than DBNull, which
                            // RowIsEmpy relies on.
                            dr[j - 1] = "";
                        }
                    }
                }
                // The break runs after the row is filled, so at most the header plus 120000 data
                // rows (sheet rows 1 to 120001) are read. Larger sheets are cut off without
                // notice.
                if (i > 120000)
                {
                    break;
                }
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// Returns true when every cell's text is empty. DBNull values also give "" through
        /// ToString, so a table from either loader counts a row of nulls or blanks as empty.
        /// Whitespace-only cells count as filled.
        /// </summary>
        static bool RowIsEmpy(DataRow row)
        {
            var items = row.ItemArray;
            for (int i = 0, count = items.Count(); i < count; i++)
            {
                // Stops at the first non-empty cell, so a row with data in column 0 is decided
                // after one comparison.
                if (row[i].ToString() != "")
                {
                    return false;
                }
            }
            return true;
        }

        #region Opis kolumn
        /// <summary>
        /// Filled by PobierzWszystkieAtrybuty with the union of all description features found in
        /// the imported products and their combinations. The list is replaced on every call.
        /// </summary>
        public static List<ProductFeatureForDescription> ListaWszystkichAtrybutow = new List<ProductFeatureForDescription>();
        #endregion

        #region Pliki CSV
        /// <summary>
        /// Zwraca DataTable (jedyny sposób na manipulacje w locie)
        /// </summary>
        /// <param name="path">Sciezka do pliku zrodlowego</param>
        /// <param name="column"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static DataTable GetDataTableFromCsv(string path, char column, char text, string kodowanie = "utf-8", bool firstRowHeader = true)
        {
            string sciezkaDoKatalogu = Path.GetDirectoryName(path);
            string nazwaPliku = Path.GetFileName(path);
            // The adapter is disposed when the using block ends, but GetDataTable has already
            // built a complete DataTable, so the returned table does not depend on the parser
            // afterwards.
            using (GenericParserAdapter parser = new GenericParserAdapter(path))
            {
                parser.MaxBufferSize = 98000;
                parser.MaxRows = 0;
                // The encoding is looked up by name, e.g. "utf-8" or "windows-1250". An unknown
                // name makes Encoding.GetEncoding throw before any parsing starts.
                Encoding encoding = Encoding.GetEncoding(kodowanie);
                // Resets the source with the chosen encoding, so the file is read with kodowanie
                // rather than the encoding the constructor would pick.
                parser.SetDataSource(path, encoding);
                parser.ColumnDelimiter = column;
                parser.TextQualifier = text;
                // With firstRowHeader set to false, the first line is read as data and the parser
                // generates column names.
                parser.FirstRowHasHeader = firstRowHeader;
                return parser.GetDataTable();
            }
        }

        #endregion

        #region Pobranie danych z datatable
        /// <summary>
        /// Paths of every image downloaded to the temp folder by WczytajDoPreTw. They are kept
        /// until UsunZdjeciaTemp deletes the files and clears the list.
        /// </summary>
        public static List<string> zdjeciaLocalPath = new List<string>();
        /// <summary>
        /// Builds one LinkerProduct per table row, reading only the columns listed in kolumny (by
        /// col.Index) into the field each one maps to. Columns are applied in list order, so a
        /// later column mapped to a single-value field such as Nazwa overwrites an earlier one,
        /// while list fields such as EAN accumulate.
        /// </summary>
        public static List<LinkerProduct> PobierzLinkerProducts(DataTable dTable, List<DGVRow> kolumny)
        {
            List<LinkerProduct> listaTw = new List<LinkerProduct>();
            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                // Cancellation is checked once per row. When it is requested, the products built
                // so far are returned.
                if (Worker != null)
                {
                    if (Worker.CancellationPending)
                    {
                        break;
                    }
                }
                DataRow row = dTable.Rows[i];
                LinkerProduct linkTw = new LinkerProduct();
                // Every product starts with PricesNetto set to false, so the prices read from the
                // file are marked as gross.
                linkTw.ProductData.PricesNetto = false;
                foreach (DGVRow col in kolumny)
                {
                    try
                    {
                        // For an all-empty row, no field is set, but the default product is still
                        // added to the result below. This keeps the list index equal to the row
                        // index.
                        if (!RowIsEmpy(row))
                        {
                            // Reads by column position. If col.Index is outside the table, the
                            // indexer throws, and the catch below logs it as an error for this
                            // cell.
                            string wartoscPobrana = row[col.Index].ToString();
                            WczytajDoPreTw(linkTw, col.WybranePole, wartoscPobrana);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Worker != null)
                        {
                            Worker.ReportProgress(-1, new WiadomoscLoga("Wiersz " + (i + 1) + " - Błąd podczas ustawiania pola " + col.WybranePole.NazwaWyswietlana + ": " + ex.Message, ERodzajInfo.Blad));
                        }
                    }
                }
                // The product is added even if some of its columns failed, so the returned count
                // equals the number of rows processed.
                listaTw.Add(linkTw);
                // Reports progress once per row, e.g. (5, 200, "Odczyt danych z pliku (5/200)").
                OnPostepPracZOpisem(i + 1, dTable.Rows.Count, "Odczyt danych z pliku (" + (i + 1) + "/" + dTable.Rows.Count + ")");
            }
            return listaTw;
        }

        /// <summary>
        /// Parses one cell's text into the product field selected by wybranePole. Blank input
        /// leaves most fields untouched, but the plain text fields (ISBN, Kod39, Nazwa, Opis and
        /// others assigned without a whitespace check) are set to "" by a blank cell. Invalid
        /// numbers, dates, attribute strings and images throw an Exception with a Polish message,
        /// which the caller logs per cell.
        /// </summary>
        private static void WczytajDoPreTw(LinkerProduct linkTw, PoleSchematuProduktu wybranePole, string wartoscPobrana)
        {
            if (wybranePole == PoleSchematuProduktu.Aktywny)
            {
                // PobierzBoolowskie yields a nullable bool. An unrecognised text returns null and
                // leaves Active at its current value instead of throwing.
                var value = EltarelFunkcje.PobierzBoolowskie(wartoscPobrana);
                if (value != null)
                {
                    linkTw.ProductData.Active = (bool)value;
                }
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.Atrybut)
            {
                // Attributes accumulate. Several columns mapped to Atrybut each add one feature to
                // FeaturesForDescription.
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // The text must hold exactly one colon: "Materiał:Złoto" gives the feature
                    // "Materiał" with the value "Złoto", while "Czas:12:30" splits into three
                    // parts and goes to the exception below.
                    string[] attr = wartoscPobrana.Split(':');
                    if (attr.Length == 2)
                    {
                        // Duplicate check ignores case and surrounding spaces, so "kolor:Czerwony"
                        // is skipped if "Kolor : czerwony" is already present. The stored text
                        // keeps the casing of the first occurrence.
                        if (linkTw.ProductData.FeaturesForDescription.FirstOrDefault(x => x.Feature.ToLower().Trim() == attr[0].ToLower().Trim() && x.Value.ToLower().Trim() == attr[1].ToLower().Trim()) == null)
                        {
                            linkTw.ProductData.FeaturesForDescription.Add(new ProductFeatureForDescription(attr[0].Trim(), attr[1].Trim(), 1, 1));
                        }
                    }
                    else
                    {
                        throw new Exception("Nie rozpoznano poprawnie atrybutu z ciągu znaków \"" + wartoscPobrana + "\". Należy podać wartość wg schematu [Nazwa]:[Wartość], czyli np. Materiał:Złoto, Skład:Bawełna");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.BLOZ12)
            {
                // BLOZ12, BLOZ7 and KosztKGO are stored exactly as read, untrimmed and even when
                // blank.
                linkTw.ProductData.BLOZ12 = wartoscPobrana;
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.BLOZ7)
            {
                linkTw.ProductData.BLOZ7 = wartoscPobrana;
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.CenaHurtowa1)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // The cleaned text is parsed with decimal.TryParse under the current culture.
                    // This parse-or-throw pattern repeats for every numeric field below, and each
                    // one writes a different property.
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.PriceSell2 = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.CenaHurtowa2)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.PriceSell3 = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.CenaPodstawowa)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.PriceSell = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.CenaWaluta)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Currency codes are normalised to upper case, so " pln" becomes "PLN".
                    linkTw.ProductData.PriceCurrency = wartoscPobrana.Trim().ToUpper();
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.CenaWInnychSklepach)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.PriceInAnotherShops = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.CenaZakupu)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.PriceBuy = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.CzasRealizacji)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    linkTw.ProductData.DeliveryTimeName = wartoscPobrana.Trim();
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Dlugosc)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.Depth = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.EAN)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Each EAN column adds one barcode, so a product can collect several codes.
                    // Unlike categories and related products, there is no duplicate check here.
                    linkTw.ProductData.BarCodes.Add(wartoscPobrana.Trim());
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.GTU)
            {
                // The GTU text is passed through SzukaczGTU_Shoper, and only a non-blank result is
                // stored. Otherwise the field keeps its previous value and nothing is reported.
                string gtu = EltarelFunkcje.SzukaczGTU_Shoper(wartoscPobrana);
                if (!string.IsNullOrWhiteSpace(gtu))
                {
                    linkTw.ProductData.GTU = gtu;
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.ISBN)
            {
                // No blank check for ISBN: an empty cell sets ISBN to "".
                linkTw.ProductData.ISBN = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.JednostkaMiary)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    linkTw.ProductData.Unity = wartoscPobrana.Trim();
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.KategoriaGlowna)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    linkTw.ProductData.ShopMainCategoryNameForTree = wartoscPobrana.Trim();
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.KategoriaPriorytet)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        // The cast to int drops the fraction toward zero: a parsed 2.7 gives
                        // priority 2, and -1.5 gives -1.
                        linkTw.ProductData.CategoryPriority = (int)value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.KategoriaDodatkowa)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Additional categories are added only once each, comparing case-insensitively
                    // after trimming. The first spelling seen is kept.
                    if (!linkTw.ProductData.ShopAdditionalCategoriesNameForTree.Any(x => x.ToLower().Trim() == wartoscPobrana.ToLower().Trim()))
                    {
                        linkTw.ProductData.ShopAdditionalCategoriesNameForTree.Add(wartoscPobrana.Trim());
                    }
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Kod)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    linkTw.ProductData.Reference = wartoscPobrana.Trim();
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Kod39)
            {
                linkTw.ProductData.Code39 = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.KodUProducenta)
            {
                linkTw.ProductData.ManufacturerReference = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.KosztKGO)
            {
                linkTw.ProductData.KGOPrice = wartoscPobrana;
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.KrotkiOpis)
            {
                linkTw.ProductData.DescriptionShort = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.Nazwa)
            {
                // The name is always assigned, so a blank name cell clears any name set by an
                // earlier column mapped to Nazwa.
                linkTw.ProductData.Name = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.Opakowanie)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.PackageQuantity = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Opis)
            {
                linkTw.ProductData.DescriptionHTML = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.Producent)
            {
                linkTw.ProductData.ManufacturerName = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.ProduktDnia)
            {
                var value = EltarelFunkcje.PobierzBoolowskie(wartoscPobrana);
                if (value != null)
                {
                    linkTw.ProductData.ShopProductOfDay = (bool)value;
                }
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.ProduktPolecany)
            {
                var value = EltarelFunkcje.PobierzBoolowskie(wartoscPobrana);
                if (value != null)
                {
                    linkTw.ProductData.ShopProductRecommended = (bool)value;
                }
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.Promocja)
            {
                var value = EltarelFunkcje.PobierzBoolowskie(wartoscPobrana);
                if (value != null)
                {
                    linkTw.ProductData.ShopOnSale = (bool)value;
                }
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.PromocjaCena)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        // All three promotion fields (PromocjaCena, PromocjaOd, PromocjaDo) write
                        // into SpecificPrices[0], created by whichever of them comes first. Price
                        // and dates from different columns therefore end up in one promotion
                        // entry, in any column order.
                        if (linkTw.ProductData.SpecificPrices.Count == 0)
                        {
                            linkTw.ProductData.SpecificPrices.Add(new LinkerProductSpecificPrice());
                        }
                        linkTw.ProductData.SpecificPrices[0].PriceSell = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.PromocjaOd)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Dates are parsed with DateTime.TryParse under the current culture, so the
                    // accepted day and month order depends on the machine's regional settings.
                    if (DateTime.TryParse(wartoscPobrana.Trim(), out DateTime value))
                    {
                        if (linkTw.ProductData.SpecificPrices.Count == 0)
                        {
                            linkTw.ProductData.SpecificPrices.Add(new LinkerProductSpecificPrice());
                        }
                        linkTw.ProductData.SpecificPrices[0].DateFrom = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest poprawną datą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.PromocjaDo)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (DateTime.TryParse(wartoscPobrana.Trim(), out DateTime value))
                    {
                        if (linkTw.ProductData.SpecificPrices.Count == 0)
                        {
                            linkTw.ProductData.SpecificPrices.Add(new LinkerProductSpecificPrice());
                        }
                        linkTw.ProductData.SpecificPrices[0].DateTo = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest poprawną datą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.ProduktPowiazany)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Related product codes are deduplicated case-insensitively on trimmed text,
                    // like additional categories.
                    if (!linkTw.ProductData.ShopRelatedProductsCodes.Any(x => x.ToLower().Trim() == wartoscPobrana.ToLower().Trim()))
                    {
                        linkTw.ProductData.ShopRelatedProductsCodes.Add(wartoscPobrana.Trim());
                    }
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.SEO_Desc)
            {
                linkTw.ProductData.MetaDescription = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.SEO_Key)
            {
                linkTw.ProductData.MetaKeywords = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.SEO_Title)
            {
                linkTw.ProductData.MetaTitle = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.SEO_URL)
            {
                linkTw.ProductData.ShopWWW = wartoscPobrana.Trim();
                return;
            }
            else if (wybranePole == PoleSchematuProduktu.StanDostepnosci)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Availability name is stored untrimmed when it is not blank.
                    linkTw.ProductData.AvailabityName = wartoscPobrana;
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Szerokosc)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.Width = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Vat)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        // Rates below 1 are treated as fractions: 0.23 becomes 23 and 0.08 becomes
                        // 8, while 23 stays 23. Zero stays 0 after the multiplication.
                        if (value < 1)
                        {
                            value = value * 100;
                        }
                        linkTw.ProductData.TaxRate = value;
                        return;
                    }
                    else
                    {
                        // Text that is not a number does not throw for VAT. It is kept as the
                        // rate's name in TaxRateName, and TaxRate is left unchanged.
                        linkTw.ProductData.TaxRateName = wartoscPobrana.Trim();
                        return;
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Waga)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.Weight = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.WariantDla)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // The variant parent reference is stored trimmed in PW1.
                    linkTw.ProductData.PW1 = wartoscPobrana.Trim();
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.WariantCecha)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Same "Name:Value" rule as Atrybut, e.g. "Rozmiar:XL", but the feature goes
                    // into FeaturesForOrder instead of FeaturesForDescription.
                    string[] attr = wartoscPobrana.Split(':');
                    if (attr.Length == 2)
                    {
                        if (linkTw.ProductData.FeaturesForOrder.FirstOrDefault(x => x.Feature.ToLower().Trim() == attr[0].ToLower().Trim() && x.Value.ToLower().Trim() == attr[1].ToLower().Trim()) == null)
                        {
                            linkTw.ProductData.FeaturesForOrder.Add(new ProductFeatureForOrder(attr[0].Trim(), attr[1].Trim(), 1, 1));
                        }
                    }
                    else
                    {
                        throw new Exception("Nie rozpoznano poprawnie wariantu cechy. Należy podać wartość wg schematu [Nazwa]:[Wartość], czyli np. Rozmiar:XL, Kolor:Zielony");
                    }
                    return;
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Wysokosc)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.Height = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Stan)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (decimal.TryParse(valdeVex.EltarelFunkcje.OczyscDlaDecimal(wartoscPobrana), out decimal value))
                    {
                        linkTw.ProductData.Stock = value;
                        return;
                    }
                    else
                    {
                        throw new Exception("Wartość \"" + wartoscPobrana + "\" nie jest liczbą");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.Zdjecie)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    if (wartoscPobrana.ToLower().Contains("http://") || wartoscPobrana.ToLower().Contains("https://"))
                    {
                        try
                        {
                            using (WebClient myWebClient = new WebClient())
                            {
                                // The file name is a new GUID in the temp folder. An extension is
                                // added only when the URL ends with .jpg, .jpeg, .png or .bmp, so
                                // a URL with a query string after the extension gives a file
                                // without an extension.
                                string imgPath = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString();
                                if (wartoscPobrana.ToLower().EndsWith(".jpg"))
                                {
                                    imgPath += ".jpg";
                                }
                                if (wartoscPobrana.ToLower().EndsWith(".jpeg"))
                                {
                                    imgPath += ".jpeg";
                                }
                                if (wartoscPobrana.ToLower().EndsWith(".png"))
                                {
                                    imgPath += ".png";
                                }
                                if (wartoscPobrana.ToLower().EndsWith(".bmp"))
                                {
                                    imgPath += ".bmp";
                                }
                                // DownloadFile throws on network or HTTP errors before the path is
                                // recorded, so only files that were actually written end up in
                                // zdjeciaLocalPath.
                                myWebClient.DownloadFile(wartoscPobrana, imgPath);
                                // Recording the path here lets UsunZdjeciaTemp delete the file
                                // later, even though its bytes are also held in memory.
                                zdjeciaLocalPath.Add(imgPath);
                                byte[] bajty = System.IO.File.ReadAllBytes(imgPath);
                                if (bajty != null)
                                {
                                    // Zero-byte files are skipped silently. Each non-empty image
                                    // is appended to Images, so several image columns give several
                                    // images.
                                    if (bajty.Length != 0)
                                    {
                                        linkTw.ProductData.Images.Add(bajty);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Błąd pobierania zdjęcia: " + ex.Message);
                        }
                    }
                    else if (wartoscPobrana.ToLower().Contains(".jpg") || wartoscPobrana.ToLower().Contains(".png") || wartoscPobrana.ToLower().Contains(".jpeg") || wartoscPobrana.ToLower().Contains(".bmp"))
                    {
                        // Local paths are accepted when the text merely contains one of the four
                        // extensions anywhere, e.g. "C:\\foto.png.bak" passes the format test. The
                        // file must still exist, or the not-found exception below is thrown.
                        if (System.IO.File.Exists(wartoscPobrana))
                        {
                            try
                            {
                                byte[] bajty = System.IO.File.ReadAllBytes(wartoscPobrana);
                                if (bajty != null)
                                {
                                    if (bajty.Length != 0)
                                    {
                                        linkTw.ProductData.Images.Add(bajty);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Błąd dodawania zdjęcia: " + ex.Message);
                            }
                        }
                        else
                        {
                            // Raised when the text looks like a local image path but File.Exists
                            // is false, including when access to the path is denied.
                            throw new Exception("Błąd pobierania zdjęcia: Nie znaleziono takiego pliku");
                        }
                    }
                    else
                    {
                        // Text that is neither a URL nor contains a known image extension is
                        // rejected here.
                        throw new Exception("Błąd pobierania zdjęcia: Nierozpoznany format pliku");
                    }
                }
            }
            else if (wybranePole == PoleSchematuProduktu.ZdjecieGlowne)
            {
                if (!string.IsNullOrWhiteSpace(wartoscPobrana))
                {
                    // Main image follows the same URL, extension and local file rules as Zdjecie,
                    // but it assigns DefaultImage instead of appending to Images.
                    if (wartoscPobrana.ToLower().Contains("http://") || wartoscPobrana.ToLower().Contains("https://"))
                    {
                        try
                        {
                            using (WebClient myWebClient = new WebClient())
                            {
                                string imgPath = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString();
                                if (wartoscPobrana.ToLower().EndsWith(".jpg"))
                                {
                                    imgPath += ".jpg";
                                }
                                if (wartoscPobrana.ToLower().EndsWith(".jpeg"))
                                {
                                    imgPath += ".jpeg";
                                }
                                if (wartoscPobrana.ToLower().EndsWith(".png"))
                                {
                                    imgPath += ".png";
                                }
                                if (wartoscPobrana.ToLower().EndsWith(".bmp"))
                                {
                                    imgPath += ".bmp";
                                }
                                myWebClient.DownloadFile(wartoscPobrana, imgPath);
                                zdjeciaLocalPath.Add(imgPath);
                                byte[] bajty = System.IO.File.ReadAllBytes(imgPath);
                                if (bajty != null)
                                {
                                    if (bajty.Length != 0)
                                    {
                                        // Assigning rather than appending means the last
                                        // ZdjecieGlowne column that loads a non-empty image wins.
                                        linkTw.ProductData.DefaultImage = bajty;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Błąd pobierania zdjęcia głównego: " + ex.Message);
                        }
                    }
                    else if (wartoscPobrana.ToLower().Contains(".jpg") || wartoscPobrana.ToLower().Contains(".png") || wartoscPobrana.ToLower().Contains(".jpeg") || wartoscPobrana.ToLower().Contains(".bmp"))
                    {
                        if (System.IO.File.Exists(wartoscPobrana))
                        {
                            try
                            {
                                byte[] bajty = System.IO.File.ReadAllBytes(wartoscPobrana);
                                if (bajty != null)
                                {
                                    if (bajty.Length != 0)
                                    {
                                        // A local main image likewise replaces any DefaultImage
                                        // set earlier for this product.
                                        linkTw.ProductData.DefaultImage = bajty;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Błąd dodawania zdjęcia głównego: " + ex.Message);
                            }
                        }
                        else
                        {
                            throw new Exception("Błąd pobierania zdjęcia głównego: Nie znaleziono takiego pliku");
                        }
                    }
                    else
                    {
                        throw new Exception("Błąd pobierania zdjęcia głównego: Nierozpoznany format pliku");
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds ListaWszystkichAtrybutow from the product features and the features of every
        /// combination. If cancelled, the list holds only the products processed so far.
        /// </summary>
        public static void PobierzWszystkieAtrybuty(List<LinkerProduct> produktyPlik)
        {
            // Replacing the list instead of clearing it means callers that still hold the old list
            // object keep its old contents.
            ListaWszystkichAtrybutow = null;
            ListaWszystkichAtrybutow = new List<ProductFeatureForDescription>();
            for (int k = 0; k < produktyPlik.Count; k++)
            {
                if (Worker.CancellationPending)
                {
                    break;
                }
                // Union keeps the first occurrence and drops items that
                // ProductFeatureForDescription's equality treats as equal. Each step builds a new
                // list, so the work grows with the number of features already collected.
                ListaWszystkichAtrybutow = ListaWszystkichAtrybutow.Union(produktyPlik[k].ProductData.FeaturesForDescription).ToList();
                for (int l = 0; l < produktyPlik[k].Combinations.Count; l++)
                {
                    ListaWszystkichAtrybutow = ListaWszystkichAtrybutow.Union(produktyPlik[k].Combinations[l].ProductData.FeaturesForDescription).ToList();
                }
                // Progress is reported per product, after its combinations have been merged.
                OnPostepPracZOpisem(k + 1, produktyPlik.Count, "Pobieranie atrybutów");
            }
        }

        /// <summary>
        /// Returns the distinct non-blank manufacturer names. Distinct uses case-sensitive string
        /// equality, so "Abc" and "ABC" both appear.
        /// </summary>
        public static List<string> PobierzWszystkichProducentow(List<LinkerProduct> produktyPlik)
        {
            return produktyPlik.Where(x => !string.IsNullOrWhiteSpace(x.ProductData.ManufacturerName)).Select(x => x.ProductData.ManufacturerName).Distinct().ToList();
        }
        /// <summary>
        /// Collects unit names from products and their combinations without repeats, comparing
        /// case-insensitively and keeping the first spelling seen: "kg" followed later by "KG"
        /// gives only "kg".
        /// </summary>
        public static List<string> PobierzWszystkieNazwyJM(List<LinkerProduct> listaTw)
        {
            List<string> listaJM = new List<string>();
            LinkerProduct linkTw = null;
            LinkerProductCombination linkComb = null;
            for (int i = 0; i < listaTw.Count; i++)
            {
                if (Worker.CancellationPending)
                {
                    break;
                }
                #region W produkcie
                linkTw = listaTw[i];
                if (!string.IsNullOrWhiteSpace(linkTw.ProductData.Unity))
                {
                    // The lambda reads linkTw at the moment FirstOrDefault runs, which is before
                    // linkTw moves to the next product, so each check uses the current product.
                    if (listaJM.Where(p => p.ToLower() == linkTw.ProductData.Unity.ToLower()).FirstOrDefault() == null)
                    {
                        if (listaTw[i].ProductData.Unity != "")
                        {
                            listaJM.Add(listaTw[i].ProductData.Unity);
                        }
                    }
                }
                // Combination units are collected whether or not the product has its own.
                for (int j = 0; j < listaTw[i].Combinations.Count; j++)
                {
                    linkComb = listaTw[i].Combinations[j];
                    if (!string.IsNullOrWhiteSpace(linkComb.ProductData.Unity) && listaJM.Where(p => p.ToLower() == linkComb.ProductData.Unity.ToLower()).FirstOrDefault() == null)
                    {
                        if (listaTw[i].Combinations[j].ProductData.Unity != "")
                        {
                            listaJM.Add(listaTw[i].Combinations[j].ProductData.Unity);
                        }
                    }
                }
                // Unlike the other progress calls, this one is null-conditional, so the method
                // also runs without a handler attached.
                OnPostepPracZOpisem?.Invoke(i + 1, listaTw.Count, "Pobieranie jednostek miar");
                #endregion
            }
            return listaJM;
        }

        /// <summary>
        /// Deletes every downloaded temporary image recorded in zdjeciaLocalPath. It should run
        /// after the products are built, because the image bytes are already in memory by then.
        /// </summary>
        public static void UsunZdjeciaTemp()
        {
            try
            {
                foreach (var zdj in zdjeciaLocalPath)
                {
                    // Each delete has its own try, so one locked or missing file does not stop the
                    // others from being removed.
                    try
                    {
                        File.Delete(zdj);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            // The list is emptied even for files that could not be deleted, so those paths are no
            // longer tracked.
            zdjeciaLocalPath = new List<string>();
        }
        #endregion
    }
}
