/*
 * Holds the main window's startup settings: database, shop and ERP connection fields, licence
 * values, and window position and size. The constructor fills in defaults. Manager.Wczytaj keeps
 * those defaults when the file is missing and calls WczytajStare to copy values from
 * Properties.Settings. Otherwise it replaces the object with one deserialized from the file.
 */
using System;
using System.IO;

namespace valdeVex.UI_UserSettings
{
    public class Start : UI_Setting
    {
        private readonly string _Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Zenrilor\shoper\importer_towarow\UI\Start.xml";

        public override string Path => _Path;

        /// <summary>
        /// XmlSerializer also runs this constructor before applying values read from the file, so
        /// any property absent from the XML keeps these defaults.
        /// </summary>
        public Start()
        {
            MSSQL_Adres = "localhost\\INSERTGT";
            MSSQL_Autentykacja = false;
            MSSQL_User = "sa";
            MSSQL_Password = "";

            SHOP_WWW = "http://adres-mojego-sklepu.com";
            SHOP_ApiUser = "np. admin";
            ERP_Podmiot = "";
            ERP_Operator = "";
            ERP_DostosowanoDoWersji = "";

            Licencja_NIP = "demo";
            Licencja_Klucz = "demo";
        }

        public string MSSQL_Adres { get; set; }
        public bool MSSQL_Autentykacja { get; set; }
        public string MSSQL_User { get; set; }
        public string MSSQL_Password { get; set; }
        public bool MSSQL_SkonfigurowanoPolaczenie { get; set; }
        public string SHOP_WWW { get; set; }
        public string SHOP_ApiUser { get; set; }
        public string SHOP_ApiKey { get; set; }
        public bool SHOP_SkonfigurowanoPolaczenie { get; set; }
        public string ERP_Podmiot { get; set; }
        public string ERP_Operator { get; set; }
        /// <summary>
        /// Not set in the constructor, so it starts as false.
        /// </summary>
        public bool ERP_Dostosowano { get; set; }
        public string ERP_DostosowanoDoWersji { get; set; }

        public string Licencja_NIP { get; set; }
        public string Licencja_Klucz { get; set; }

        /// <summary>
        /// The window values stay 0 unless they are read from the file or copied by WczytajStare.
        /// </summary>
        public double Window_posY { get; set; }
        public double Window_posX { get; set; }
        public double Window_width { get; set; }
        public double Window_height { get; set; }
        public bool Window_StateMaxim { get; set; }

        /// <summary>
        /// Copies shop, licence and window values from Properties.Settings; the database and ERP
        /// fields keep their constructor defaults.
        /// </summary>
        public void WczytajStare()
        {
            SHOP_WWW = valdeVex.Properties.Settings.Default.ShopUrl;
            SHOP_ApiUser = valdeVex.Properties.Settings.Default.ApiUser;
            SHOP_ApiKey = valdeVex.Properties.Settings.Default.ApiKey;
            SHOP_SkonfigurowanoPolaczenie = valdeVex.Properties.Settings.Default.SkonfigurowanoPolaczenieSklep;

            Licencja_NIP = valdeVex.Properties.Settings.Default.Licencja_NIP;
            Licencja_Klucz = valdeVex.Properties.Settings.Default.Licencja_Klucz;

            Window_posY = valdeVex.Properties.Settings.Default.window_posY;
            Window_posX = valdeVex.Properties.Settings.Default.window_posX;
            Window_width = valdeVex.Properties.Settings.Default.window_width;
            Window_height = valdeVex.Properties.Settings.Default.window_height;
            // Any stored state other than the exact text "normal", including an empty one, counts
            // as maximized.
            Window_StateMaxim = valdeVex.Properties.Settings.Default.window_state != "normal";
        }
    }
}
