/*
 * Talks to a remote licensing web service over HTTP and turns its answers into plain values.
 * PobierzLicencje and PobierzInfoWersji send a query string, read the whole response body, parse
 * it with LINQ to XML and use only the first Dane element. WyslijSugestie, WyslijAnkiete and
 * WyslijLog send data and either judge success from the reply text or ignore the reply.
 * FormatujNip and FormatujWWW normalise the tax number and shop address before they are sent, so
 * the same shop matches however the user typed it. Network and parse exceptions reach the caller
 * from every method except WyslijLog.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Net;

public static class ApiZenrilor
    {
    #region Pobierz licencję po NIP i WWW

    /// <summary>
    /// Always returns a Licencja, even when the service sends nothing usable. NIP and WWW always
    /// hold the formatted inputs. The other fields keep their defaults (null strings,
    /// DateTime.MinValue, false) unless the first Dane element carries every required value.
    /// </summary>
    public static Licencja PobierzLicencje(string nip, string www)
        {
        Licencja licencja = new Licencja();
        licencja.NIP = FormatujNip(nip);
        licencja.WWW = FormatujWWW(www);

        string dane = "";
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://api.license-service.example/wsEcomm.php?k=API_KEY_PLACEHOLDER&nip=" + licencja.NIP + "&www=" + licencja.WWW + "&e=excel&s=shoper");
        request.Method = "POST";

        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
            using (Stream stream = response.GetResponseStream())
                {
                using (StreamReader reader = new StreamReader(stream))
                    {
                    dane = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();

                    // Descendants finds Dane elements at any depth, and only the first match is
                    // used below. The query is lazy, so each Count and ElementAt call evaluates it
                    // again.
                    var list = from x in XDocument.Parse(dane).Descendants("Dane")
                               select new
                                   {
                                   Klucz = x.Element("Klucz"),
                                   DataDo = x.Element("DataDo"),
                                   Adres = x.Element("Adres"),
                                   Rodzaj = x.Element("Rodzaj"),
                                   Sklep = x.Element("Sklep"),
                                   Erp = x.Element("Erp"),
                                   Zablokowana = x.Element("Zablokowana"),
                                   ZablokowanaPowod = x.Element("ZablokowanaPowod")
                                   };

                    // Rodzaj and ZablokowanaPowod are not checked here, but every other field must
                    // be non-empty. If any of them is empty, the licence comes back with only NIP
                    // and WWW set.
                    if (list.Count() > 0 && list.ElementAt(0).Klucz.Value != null && list.ElementAt(0).Klucz.Value != "" && list.ElementAt(0).DataDo.Value != null && list.ElementAt(0).DataDo.Value != "" &&
                        list.ElementAt(0).Adres.Value != null && list.ElementAt(0).Adres.Value != "" && list.ElementAt(0).Sklep.Value != null && list.ElementAt(0).Sklep.Value != "" &&
                        list.ElementAt(0).Erp.Value != null && list.ElementAt(0).Erp.Value != "" && list.ElementAt(0).Zablokowana.Value != null && list.ElementAt(0).Zablokowana.Value != "")
                        {
                        licencja.Klucz = list.ElementAt(0).Klucz.Value;
                        // DateTime.Parse uses the current culture, so a date in a format that
                        // culture cannot read throws FormatException out of this method.
                        licencja.WaznaDo = DateTime.Parse(list.ElementAt(0).DataDo.Value);
                        // WWW is overwritten with the address the service holds, replacing the
                        // formatted input.
                        licencja.WWW = list.ElementAt(0).Adres.Value;
                        licencja.Sklep = list.ElementAt(0).Sklep.Value;
                        licencja.Erp = list.ElementAt(0).Erp.Value;
                        // Only the exact text "1" marks the licence as blocked; "0", "true" or any
                        // other text leaves it false.
                        licencja.Zablokowana = list.ElementAt(0).Zablokowana.Value == "1" ? true : false;

                        // Once the fields are filled, ZablokowanaPowod is always a non-null
                        // string: the service's reason for a blocked licence, otherwise empty.
                        if (licencja.Zablokowana == true)
                            {
                            if (list.ElementAt(0).ZablokowanaPowod.Value != "")
                                {
                                licencja.ZablokowanaPowod = list.ElementAt(0).ZablokowanaPowod.Value;

                                }
                            else
                                {
                                licencja.ZablokowanaPowod = "";
                                }
                            }
                        else
                            {
                            licencja.ZablokowanaPowod = "";
                            }
                        }
                    }
                }
            }
        
        return licencja;
        }

    /// <summary>
    /// Zwraca informacje o najnowszej stabilnej wersji aktualizacji
    /// </summary>
    /// <param name="erp">Nazwa magazynu</param>
    /// <param name="sklep">Nazwa sklepu</param>
    /// <returns>Indeks 0: Informacje o nowej wersji, indeks 1: Dodatkowa wiadomość do wersji</returns>
    public static string[] PobierzInfoWersji(string erp, string sklep)
        {
        // Both slots start as null. Slot 0 is filled only when the first Dane has a non-empty
        // Wersja, and slot 1 only when Wiadomosc is non-empty as well, so callers must check each
        // slot for null.
        string[] pobranieInfo = new string[2];
        string dane = "";
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://api.license-service.example/wsEcomm.php?w=1&e=" + erp + "&s=" + sklep);
        request.Method = "POST";

        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
            using (Stream stream = response.GetResponseStream())
                {
                using (StreamReader reader = new StreamReader(stream))
                    {
                    dane = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();

                    var list = from x in XDocument.Parse(dane).Descendants("Dane")
                               select new
                                   {
                                   Wersja = x.Element("Wersja"),
                                   Wiadomosc = x.Element("Wiadomosc")
                                   };

                    if (list.Count() > 0 && list.ElementAt(0).Wersja.Value != null && list.ElementAt(0).Wersja.Value != "")
                        {
                        pobranieInfo[0] = list.ElementAt(0).Wersja.Value; // Wersja
                        if (list.ElementAt(0).Wiadomosc.Value != null && list.ElementAt(0).Wiadomosc.Value != "")
                            {
                            pobranieInfo[1] = list.ElementAt(0).Wiadomosc.Value; // Wiadomość
                            // The service encodes line breaks as the two characters "|n", so "Fix
                            // A|nFix B" becomes two lines of text.
                            pobranieInfo[1] = pobranieInfo[1].Replace("|n", Environment.NewLine); // Przywróć nowe linie
                            }
                        }
                    }
                }
            }

        return pobranieInfo;
        }
    #endregion


    /// <summary>
    /// The optional arguments default to empty strings, which the formatters pass through
    /// unchanged. Success requires the body to be exactly "OK", so a reply of "OK" followed by a
    /// newline counts as failure.
    /// </summary>
    public static bool WyslijSugestie(string tresc, string wersja, string rodzaj, string erp, string sklep, string nip = "", string www = "", string email = "", string telefon = "", string kategoria = "")
        {
        // Every value is URL-encoded, so '&', '#', '+' and Polish letters reach the server as typed.
        string api = "z=1&msg=" + WebUtility.UrlEncode(tresc) + "&v=" + WebUtility.UrlEncode(wersja) + "&r=" + WebUtility.UrlEncode(rodzaj) + "&s=" + WebUtility.UrlEncode(sklep) + "&e=" + WebUtility.UrlEncode(erp) + "&n=" + WebUtility.UrlEncode(FormatujNip(nip)) + "&d=" + WebUtility.UrlEncode(FormatujWWW(www)) + "&em=" + WebUtility.UrlEncode(email) + "&tel=" + WebUtility.UrlEncode(telefon) + "&kat=" + WebUtility.UrlEncode(kategoria);

        string wynik = "";
        // Unlike the licence calls, this request sets no Method, so it uses the HttpWebRequest
        // default of GET.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://api.license-service.example/wsEcomm.php?" + api);
        HttpWebResponse ZapytanieWebInterface = (HttpWebResponse)request.GetResponse();
        using (Stream stream = ZapytanieWebInterface.GetResponseStream())
            {
            StreamReader reader = new StreamReader(stream);
            wynik = reader.ReadToEnd();
            }
        if (wynik == "OK")
            {
            return true;
            }
        else
            {
            return false;
            }
        }


    /// <summary>
    /// The success test here is looser than in WyslijSugestie: any body containing "OK" passes. A
    /// non-empty body without "OK" is thrown as the exception message, so false is returned only
    /// for an empty body.
    /// </summary>
    public static bool WyslijAnkiete(valdeVex.Ankiety.Ankieta ankieta)
        {

        // The returned text is appended unchanged after the fixed first pair, so the server
        // receives it in exactly the form it is returned.
        string dane = ankieta.Pobierz_DaneDlaAPI();

        string api = "ank=kna&" + dane + "";

        string wynik = "";
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://api.license-service.example/wsEcomm.php?" + api);
        HttpWebResponse ZapytanieWebInterface = (HttpWebResponse)request.GetResponse();
        using (Stream stream = ZapytanieWebInterface.GetResponseStream())
            {
            StreamReader reader = new StreamReader(stream);
            wynik = reader.ReadToEnd();
            }
        if (wynik.Contains("OK"))
            {
            return true;
            }
        else
            {
            if (wynik != null && wynik != "")
                { 
                throw new Exception(wynik);
                }
            return false;
            }
        }

    /// <summary>
    /// Declared async void, so callers cannot await it or observe its outcome. Every exception,
    /// including a failed request, is swallowed by the empty catch.
    /// </summary>
    public static async void WyslijLog(string nip, string www, string operacja, string tresc)
        {

        try
            {
            // The version comes from UstawieniaGlobalne.Wersja, while the r, s and e values are
            // the same for every log entry.
            string api = "l=1&d=" + www + "&n=" + nip + "&d=" + www + "&op=" + operacja + "&msg=" + tresc + "&v=" + UstawieniaGlobalne.Wersja + "&r=STD&s=shoper&e=gt";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://api.license-service.example/wsEcomm.php?" + api);
            // The response is disposed at once, which frees its connection for later requests.
            using (await request.GetResponseAsync()) { }
            }
        catch (Exception)
            {
            }
        }

    #region FORMATOWANIE DANYCH
    /// <summary>
    /// Removes spaces, dashes, quotes and colons, upper-cases the result, then drops every "PL".
    /// For example, "PL 123-456-32-18" becomes "1234563218". A null input becomes an empty string.
    /// </summary>
    private static string FormatujNip(string nip)
        {
        if (nip != null)
            {
            nip = nip.Replace(" ", "").Replace("-", "").Replace("\"", "").Replace(":", "").ToUpper().Replace("PL", "");
            }
        else
            {
            nip = "";
            }
        return nip;
        }

    private static string FormatujWWW(string www)
        {
        if (www != null)
            {
            www = www.Trim();
            www = www.ToLower().Replace(" ", "").Replace("https://", "").Replace("http://", "").Replace("www.", "");
            // Every "/api" anywhere in the address is removed, not only one at the end.
            www = www.Replace("/api", "").Replace("/api/", "");

            // Only one trailing slash is cut, so "example.com//" keeps one slash.
            if (www.EndsWith("/")) //jeżeli WWW sklepu jest wpisana z / na końcu
                {
                www = www.Substring(0, www.Length - 1);
                }
            }
        else
            {
            www = "";
            }
        return www;
        }
    #endregion



    }

/// <summary>
/// Informacje o licencji
/// </summary>
public class Licencja
    {

    public string NIP { get; set; }
    public string Klucz { get; set; }
    public DateTime WaznaDo { get; set; }
    public string WWW { get; set; }
    public string Rodzaj { get; set; }
    public string Sklep { get; set; }
    public string Erp { get; set; }
    public bool Zablokowana;
    public string ZablokowanaPowod { get; set; }
    }
