/*
 * Holds process-wide settings as static fields: shop connection details, licence credentials,
 * connection status, shared brushes and flags. Other code reads and writes these fields directly.
 * CzyWaznaLicencja checks the stored licence against the licensing service and is meaningful only
 * after LicencjaNIP, LicencjaKlucz and ShopBaseUrl are set.
 */
using valdeVex;
using ShoperSharp;
using System;
using System.Windows.Media;

public static class UstawieniaGlobalne
    {
    // Wersja programu
    public const string Wersja = "1.1.1";

    #region Ustawienia poŁączenia sklepu

    public static bool Demo = true;

    public static string ShopBaseUrl = "";
    public static string ShopApiUser = "";
    public static string ShopApiPass = "";

    public static string LicencjaNIP = "";
    public static string LicencjaKlucz = "";
    public static string LicencjaAdresWWW = "";

    public static EStatusPolaczeniaShoper StatusPolaczeniaShoper = EStatusPolaczeniaShoper.Niepolaczony;

    #endregion

    #region Stałe kolory aplikacji


    public static Brush KolorBledu = new SolidColorBrush(Color.FromArgb(0xff, 0xD3, 0x05, 0x05));

    public static Brush KolorOstrzezenia = new SolidColorBrush(Color.FromArgb(0xff, 0xF1, 0x93, 0x09));

    public static Brush KolorSukces = new SolidColorBrush(Color.FromArgb(0xff, 0x08, 0x8b, 0x20));


    #endregion


    // Blokada zmian w bazie
    public static bool ZablokujBaze = false;

    // Wrapper do komunikacji z API Shopera
    public static ShoperHelper ShoperHelper = null;

    // Globalny tryb debugowania aplikacji, tylko dla testów i developerów
    public static bool DEBUG_MOGDE = false;

    /// <summary>
    /// Sprawdza czy podane NIP i klucz licencji użytkownika istnieją, czy są ważne i czy licencja nie jest zablokowana
    /// </summary>
    /// <returns>True jeżeli licencja jest ważna.</returns>
    public static bool CzyWaznaLicencja()
        {
        try
            {
            // The shop base URL, not LicencjaAdresWWW, is sent as the address.
            var licencja = ApiZenrilor.PobierzLicencje(LicencjaNIP, ShopBaseUrl);

            // The key from the service must be non-empty and equal the stored key, the expiry must
            // not be earlier than the current local time, and the licence must not be blocked; a
            // key valid only until yesterday gives false.
            if (licencja.Klucz != null && licencja.Klucz != "" && licencja.Klucz == LicencjaKlucz && licencja.WaznaDo >= DateTime.Now && licencja.Zablokowana == false)
                {
                return true;
                }
            }
        catch(Exception)
            {
            // Any failure, such as a network error, bad XML or an unparsable date, counts as an
            // invalid licence.
            return false;
            }

        return false;

        }
    }
