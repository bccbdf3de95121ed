/*
 * Keeps a list of named connection profiles as one XML file. Each Profil carries database, shop
 * API, ERP and licence fields, a name and a Glowny flag. The list is written by Manager.Zapisz and
 * read back by Manager.Wczytaj(typeof(Profile)); a new Profile starts with an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace valdeVex.UI_UserSettings
{
    /// <summary>
    /// One profile entry; Glowny is a flag on each entry, and nothing here limits it to a single
    /// entry in the list.
    /// </summary>
    public class Profil
    {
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
        public string ERP_Haslo { get; set; }
        public bool ERP_Uruchamiaj { get; set; }

        public string Licencja_NIP { get; set; }
        public string Licencja_Klucz { get; set; }

        public string Nazwa { get; set; }
        public bool Glowny { get; set; }
    }
    public class Profile : UI_Setting
    {
        /// <summary>
        /// Fixed path under the current user's roaming application data folder; as a private field
        /// with a get-only Path, it is not written to the XML.
        /// </summary>
        private readonly string _Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Zenrilor\shoper\importer_towarow\UI\Profile.xml";

        public override string Path => _Path;
        public List<Profil> ProfileLista { get; set; }
        public Profile()
        {
            // Starts empty so a fresh Profile, as Manager.Wczytaj builds when no file exists, has
            // a usable list rather than null.
            ProfileLista = new List<Profil>();
        }
    }
}
