/*
 * Static text and collection helpers used elsewhere in the program. They turn user- or
 * shop-supplied strings into normalized URLs, identifier-safe names, booleans, decimal-ready
 * numbers and GTU codes, and they also build percentages and log labels. The helpers share no
 * state. Only the decimal cleanup depends on the environment, through the current thread culture.
 */
using LinkerObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace valdeVex
{
    public static class EltarelFunkcje
    {


        /// <summary>
        /// Lazily yields the first element seen for each key and skips later ones, keeping the
        /// source order; the set of seen keys is rebuilt on each enumeration.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }



        public static string SformatujUrlDlaApi(string inputUrl)
        {
            string output = inputUrl.Replace(" ", "");
            output = output.Trim();

            if (output.Length > 0)
            {
                if (output.ToLower().StartsWith("http://") == false && output.ToLower().StartsWith("https://") == false)
                {
                    output = "http://" + output;
                }

                
                if (output.EndsWith("/"))
                    output = output.Substring(0, output.Length - 1);
                

                if (output.Substring(output.Length - 4, 4).ToLower() != "/api")
            {
                output = output + "/api";
            }
            }
            
           
            return output;
        }

        public static string SformatujUrlDlaNazwyBazy(string inputUrl)
        {
            string output = inputUrl;
            if (output.EndsWith("/"))
                output = output.Substring(0, output.Length - 1);
            output = output.Replace(" ", "")
                .Replace("https://", "").Replace("http://","")
                .Replace("www.", "")
                .Replace("/api/", "")
                .Replace("/api/", "")
                .Replace("/", "_")
                .Replace("\\", "_")
                .Replace(",", "_")
                .Replace(".", "_")
                .Replace("-", "_");

            return output;
        }

        /// <summary>
        /// Clamps the result to 0..100 and truncates toward zero; for example, 1 of 3 gives 33. The
        /// division runs only when 0 &lt;= i &lt; suma, so suma is always positive there, and suma
        /// 0 yields 100 or 0 without dividing.
        /// </summary>
        public static int LiczProcent( int i, int suma)
        {
            if (i >= suma)
                return 100;
            else if (i < 0)
                return 0;
            return (int)(decimal.Divide(i,suma) * 100);
        }

        /// <summary>
        /// Returns null for null or blank input. Otherwise it lower-cases the input and removes all
        /// spaces, so " T A K " becomes "tak" and gives true. Any unrecognized value throws instead
        /// of defaulting.
        /// </summary>
        public static bool? PobierzBoolowskie(string input)
        {
            if(!String.IsNullOrWhiteSpace(input))
            {
                string inputPrzeczyszczony = input.Trim().Replace(" ","").ToLower();
                if (inputPrzeczyszczony == "1" || inputPrzeczyszczony == "t" || inputPrzeczyszczony == "true"
                 || inputPrzeczyszczony == "tak" || inputPrzeczyszczony == "y" || inputPrzeczyszczony == "yes")
                    return true;
                else if (inputPrzeczyszczony == "0" || inputPrzeczyszczony == "n" || inputPrzeczyszczony == "no"
                    || inputPrzeczyszczony == "nie" || inputPrzeczyszczony == "false")
                    return false;
                else
                    throw new Exception("Nierozpoznana wartość \"" + input + "\". Dostępne, to: 1/0/TAK/NIE/TRUE/FALSE/Y/N");
            }
            return null;
        }

        /// <summary>
        /// Zamienia ewentualne kropki na przecinki, w zależności od separatora dziesiętnego kultury ustawionej w Windowsie
        /// </summary>
        public static string OczyscDlaDecimal(string wartoscPobrana)
        {
           
            if (string.IsNullOrWhiteSpace(wartoscPobrana) == false)
            {
                // Uses CurrentCulture, as decimal.TryParse does. Under a culture with a comma
                // separator, "12.50 PLN" becomes "12,50". The text is upper-cased before the
                // currency suffixes are removed. Null or blank input is returned unchanged.
                string separator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                return wartoscPobrana.Replace(".", separator)
                    .Trim()
                    .Replace(" ", "")
                    .ToUpper()
                    .Replace("PLN", "")
                    .Replace("USD", "")
                    .Replace("EUR", "")
                    .Replace("ZŁ", "")
                    .Replace("%", "");
            }
            else
                return wartoscPobrana;
        }

        /// <summary>
        /// Zwraca wartość GTU z Shopera
        /// </summary>
        public static string SzukaczGTU_Shoper (string wartosc)
        {
            // Folds Polish letters after lower-casing, so "Oleje opałowe" matches "oleje opalowe".
            // The tests run in order and the first match wins; the bare digit pairs are tested
            // with Contains, so "gtu_06 - urządzenia" returns GTU_06. Explicit "not required"
            // phrases return "none", while empty or unmatched input returns null.
            if(!String.IsNullOrEmpty(wartosc))
            {
                wartosc = wartosc.ToLower().Trim()
                    .Replace("ą", "a")
                    .Replace("ć", "c")
                    .Replace("ę", "e")
                    .Replace("ś", "s")
                    .Replace("ń", "n")
                    .Replace("ó", "o")
                    .Replace("ż", "z")
                    .Replace("ź", "z")
                    .Replace("ł", "l");
                if (wartosc == "1" || wartosc.Contains("01") || wartosc.Contains("gtu_01") || wartosc.Contains("napoje alkoholowe"))
                    return "GTU_01";
                else if (wartosc == "2" || wartosc.Contains("02") || wartosc.Contains("gtu_02") || wartosc.Contains("paliwa"))
                    return "GTU_02";
                else if (wartosc == "3" || wartosc.Contains("03") || wartosc.Contains("gtu_03") || wartosc.Contains("oleje opalowe") || wartosc.Contains("olejeopal"))
                    return "GTU_03";
                else if (wartosc == "4" || wartosc.Contains("04") || wartosc.Contains("gtu_04") || wartosc.Contains("wyroby tytoniowe") || wartosc.Contains("tyton"))
                    return "GTU_04";
                else if (wartosc == "5" || wartosc.Contains("05") || wartosc.Contains("gtu_05") || wartosc.Contains("odpady") || wartosc.Contains("odpady"))
                    return "GTU_05";
                else if (wartosc == "6" || wartosc.Contains("06") || wartosc.Contains("gtu_06") || wartosc.Contains("urzadzenia elektroniczne") || wartosc.Contains("urzelektr"))
                    return "GTU_06";
                else if (wartosc == "7" || wartosc.Contains("07") || wartosc.Contains("gtu_07") || wartosc.Contains("pojazy oraz czesci samochodowe") || wartosc.Contains("pojazdy"))
                    return "GTU_07";
                else if (wartosc == "8" || wartosc.Contains("08") || wartosc.Contains("gtu_08") || wartosc.Contains("metale szlachetne oraz nieszlachetne") || wartosc.Contains("metszla"))
                    return "GTU_08";
                else if (wartosc == "9" || wartosc.Contains("09") || wartosc.Contains("gtu_09") || wartosc.Contains("leki i wyroby medyczne") || wartosc.Contains("leki"))
                    return "GTU_09";
                else if (wartosc == "10" || wartosc.Contains("10") || wartosc.Contains("gtu_10") || wartosc.Contains("budynki, budowlne i grunty") || wartosc.Contains("budynki"))
                    return "GTU_10";
                else if (wartosc == "11" || wartosc.Contains("11") || wartosc.Contains("gtu_11") || wartosc.Contains("uslugi przenoszenia uprawnien do emisji gazow cieplarnianych") || wartosc.Contains("uslprzenouprgaz"))
                    return "GTU_11";
                else if (wartosc == "12" || wartosc.Contains("12") || wartosc.Contains("gtu_12") || wartosc.Contains("uslugi niematerialne") || wartosc.Contains("uslniemat"))
                    return "GTU_12";
                else if (wartosc == "13" || wartosc.Contains("13") || wartosc.Contains("gtu_13") || wartosc.Contains("uslugi transportowe i magazynowe") || wartosc.Contains("usltransimag"))
                    return "GTU_13";
                else if (wartosc == "0" || wartosc.Contains("nie wymaga") || wartosc.Contains("none") || wartosc.Contains("nie oznaczaj") || wartosc.Contains("brak"))
                    return "none";
                else return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Zwraca opis produktu do logu
        /// </summary>
        public static string NazwaProduktuDlaLog(LinkerProductBase linkTw)
        {
            // Builds "[Reference] Name" and appends the first barcode in parentheses only when it
            // is not blank. For example, "A12", "Mug" and "590123" give "[A12] Mug (590123)". A
            // null BarCodes list leaves the barcode out.
            string idProduktu = linkTw.Reference;
            string nazwa = linkTw.Name;
            string ean = linkTw.BarCodes?.FirstOrDefault();
            string log = "[" + idProduktu + "] " + nazwa;
            if (String.IsNullOrWhiteSpace(ean) == false) log += " (" + ean + ")";
            return log;
        }

    }
}
