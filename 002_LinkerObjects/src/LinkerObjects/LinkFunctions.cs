/*
 * Gathers static helpers: a byte-array equality test, an integer percent, a remaining-time text,
 * and two text lookups backed by in-memory lists. The currency lookup scans the public static list
 * Waluty, which is built when the type initialises and rebuilt if it has been emptied, and returns
 * the code of the first entry found in the input. The country lookup maps an exact,
 * case-insensitive key to the name stored in the private list SlownikKrajow. When no key matches,
 * it returns the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LinkerObjects
{
    public static class LinkFunctions
    {
        /// <summary>
        /// Returns false when either array is null or the lengths differ, so two nulls are not
        /// equal, while two empty arrays are. The fixed statement pins both arrays so the raw
        /// pointers stay valid while they are read.
        /// </summary>
        public unsafe static bool UnsafeCompare(byte[] a1, byte[] a2)
        {
            if (a1 == null || a2 == null || a1.Length != a2.Length)
                return false;
            fixed (byte* p1 = a1, p2 = a2)
            {
                byte* x1 = p1, x2 = p2;
                int l = a1.Length;
                // Whole 8-byte blocks are compared first, leaving at most 7 bytes, and the low
                // bits of the length pick the 4-, 2- and 1-byte tail reads. For length 15 that is
                // one long, one int, one short and one byte read, covering 8+4+2+1 bytes.
                for (int i = 0; i < l / 8; i++, x1 += 8, x2 += 8)
                    if (*((long*)x1) != *((long*)x2)) return false;
                if ((l & 4) != 0) { if (*((int*)x1) != *((int*)x2)) return false; x1 += 4; x2 += 4; }
                if ((l & 2) != 0) { if (*((short*)x1) != *((short*)x2)) return false; x1 += 2; x2 += 2; }
                if ((l & 1) != 0) if (*((byte*)x1) != *((byte*)x2)) return false;
                return true;
            }
        }

        /// <summary>
        /// Divides in decimal and truncates toward zero on the cast, so 1 of 3 gives 33 and 2 of 3
        /// gives 66. i is not clamped, so 5 of 4 gives 125, and any sum of zero or below returns
        /// 100.
        /// </summary>
        public static int CalcPercent(int i, int sum)
        {
            if (sum > 0)
                return (int)(((decimal)i) / sum * 100);
            else
                return 100;
        }

        /// <summary>
        /// Zakłada, że słowo z tolower/toupper wystąpi w nazwie
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string PobierzSymbolWaluty(string input)
        {
            // Rebuilds the list when it has been emptied.
            if (Waluty.Count == 0)
                Waluty = PobierzWaluty();

            // Uppercases the input and takes the first entry whose code or uppercased name it
            // contains, so list order breaks ties: text holding both EUR and USD returns USD.
            // Because this is a substring test, a code inside a longer word also matches. A null
            // input throws.
            LinkerCurrency w = Waluty.Where(c => input.ToUpper().Contains(c.Code) || input.ToUpper().Contains(c.Name.ToUpper())).FirstOrDefault();
            if (w != null)
                return w.Code;
            else
                return null;
        }

        /// <summary>
        /// Public, writable list shared by every caller of PobierzSymbolWaluty. PobierzWaluty
        /// builds a new list on each call, so editing Waluty does not change what a later rebuild
        /// produces.
        /// </summary>
        public static List<LinkerCurrency> Waluty = PobierzWaluty();
        public static List<LinkerCurrency> PobierzWaluty()
        {
            return new List<LinkerCurrency>()
            {
                new LinkerCurrency("USD", "Dolar amerykański"),
                new LinkerCurrency("AUD", "Dolar australijski"),
                new LinkerCurrency("CAD", "Dolar kanadyjski"),
                new LinkerCurrency("EUR", "Euro"),
                new LinkerCurrency("HUF", "Forint węgierski"),
                new LinkerCurrency("CHF", "Frank szwajcarski"),
                new LinkerCurrency("GBP", "Funt angielski"),
                new LinkerCurrency("JPY", "Jen japoński"),
                new LinkerCurrency("CZK", "Korona czeska"),
                new LinkerCurrency("DKK", "Korona duńska"),
                new LinkerCurrency("EEK", "Korona estońska"),
                new LinkerCurrency("NOK", "Korona norweska"),
                new LinkerCurrency("SEK", "Korona szwedzka"),
                new LinkerCurrency("PLN", "Złoty polski")
            };
        }

        /// <summary>
        /// Pobiera przetłumaczone nazwy krajów
        /// </summary>
        /// <returns></returns>
        private static List<KrajElement> SlownikKrajow = PobierzSlownikKrajow();
        /// <summary>
        /// Keys are lowercase German and English names and two-letter codes. The key uk appears
        /// twice with the same name, and the lookup keeps the first.
        /// </summary>
        private static List<KrajElement> PobierzSlownikKrajow()
        {
            return new List<KrajElement>()
            {
                // Nazwy niemieckie
                new KrajElement("deutschland", "niemcy"),
                new KrajElement("spanien", "hiszpania"),
                new KrajElement("frankreich", "francja"),
                new KrajElement("holland", "holandia"),
                new KrajElement("niederlande", "holandia"),
                new KrajElement("polen", "polska"),
                new KrajElement("portugal", "portugalia"),
                new KrajElement("rumanien", "rumunia"),
                new KrajElement("rumänien", "rumunia"),
                new KrajElement("schweden", "szwecja"),
                new KrajElement("ungarn", "węgry"),
                new KrajElement("großbritannien", "wielka brytania"),
                new KrajElement("grossbritannien", "wielka brytania"),
                new KrajElement("italien", "włochy"),
                new KrajElement("finnland", "finlandia"),
                new KrajElement("dänemark", "dania"),
                new KrajElement("belgien", "belgia"),
                new KrajElement("bulgarien", "bułgaria"),
                new KrajElement("zypern", "cypr"),
                new KrajElement("griechenland", "grecja"),
                new KrajElement("irland", "irlandia"),

                // Nazwy angielskie
                new KrajElement("germany", "niemcy"),
                new KrajElement("spain", "hiszpania"),
                new KrajElement("france", "francja"),
                new KrajElement("netherlands", "holandia"),
                new KrajElement("poland", "polska"),
                new KrajElement("romania", "rumunia"),
                new KrajElement("sweden", "szwecja"),
                new KrajElement("hungary", "węgry"),
                new KrajElement("great britain", "wielka brytania"),
                new KrajElement("uk", "wielka brytania"),
                new KrajElement("england", "wielka brytania"),
                new KrajElement("italy", "włochy"),
                new KrajElement("finland", "finlandia"),
                new KrajElement("denmark", "dania"),
                new KrajElement("belgium", "belgia"),
                new KrajElement("bulgaria", "bułgaria"),
                new KrajElement("cyprus", "cypr"),
                new KrajElement("greece", "grecja"),
                new KrajElement("ireland", "irlandia"),

                // Kody krajów
                new KrajElement("de", "niemcy"),
                new KrajElement("es", "hiszpania"),
                new KrajElement("fr", "francja"),
                new KrajElement("nl", "holandia"),
                new KrajElement("pl", "polska"),
                new KrajElement("ro", "rumunia"),
                new KrajElement("se", "szwecja"),
                new KrajElement("hu", "węgry"),
                new KrajElement("en", "wielka brytania"),
                new KrajElement("uk", "wielka brytania"),
                new KrajElement("us", "USA"),
                new KrajElement("it", "włochy"),
                new KrajElement("fi", "finlandia"),
                new KrajElement("dk", "dania"),
                new KrajElement("be", "belgia"),
                new KrajElement("bg", "bułgaria"),
                new KrajElement("cy", "cypr"),
                new KrajElement("gr", "grecja"),
                new KrajElement("ie", "irlandia"),
                new KrajElement("cz", "czechy"),
                new KrajElement("sk", "słowacja"),
                new KrajElement("si", "słowenia")
            };
        }

        public static string PrzelumaczKraj(string input)
        {
            try
            {
                // Lowercases both sides and requires exact equality, so Polen and POLEN both match
                // polen, but longer text containing the key does not.
                KrajElement p = SlownikKrajow.Where(x => x.Klucz.ToLower() == input.ToLower()).FirstOrDefault();
                if (p != null)
                    return p.NazwaPl;
                else
                    return input;
            }
            catch (Exception)
            {
                // A null input throws inside the lambda and ends up here, so a null input returns
                // null.
                return input;
            }
        }

        public static string EstymowanyCzas(DateTime start, int idx, int sum)
        {
            // Stays zero when the guard fails, for example when start is in the future or idx is
            // above sum, and the text is then 0d 00g 00m 00s.
            decimal diff = 0;
            try
            {
                if (DateTime.Now >= start && sum > 0 && idx <= sum)
                {
                    double passedSecconds = DateTime.Now.Subtract(start).TotalSeconds;
                    // Zero elapsed seconds, or idx equal to 0 and so a zero rate, causes a decimal
                    // division by zero, which is caught and becomes "---".
                    decimal percentsPerSec = (((decimal)idx) / sum * 100) / (decimal)passedSecconds;
                    // The remaining percent is divided by the rate in percent per second. For
                    // example, 50 of 100 done in 10s gives a rate of 5 and 50% remaining, so 10
                    // seconds.
                    diff = (100 - ((decimal)idx) / sum * 100) / percentsPerSec;
                }
                // A very large estimate can overflow here or in the decimal arithmetic above.
                // Either exception is caught and gives ---. For 3725 seconds the text is 0d 01g
                // 02m 05s.
                TimeSpan t = TimeSpan.FromSeconds((double)diff);
                return string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", t.Days, t.Hours, t.Minutes, t.Seconds);
            }
            catch (Exception)
            {
                return "---";
            }
        }

    }

    /// <summary>
    /// Lookup entry for PrzelumaczKraj: Klucz is matched ignoring case, and NazwaPl is returned.
    /// </summary>
    class KrajElement
    {
        public KrajElement() { }
        public KrajElement(string klucz, string nazwaPl)
        {
            Klucz = klucz;
            NazwaPl = nazwaPl;
        }

        public string Klucz { get; set; }
        public string NazwaPl { get; set; }
    }
}
