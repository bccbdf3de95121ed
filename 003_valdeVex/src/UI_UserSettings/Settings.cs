/*
 * Saves and loads UI settings objects as XML files, each at the path its UI_Setting subclass
 * reports. Zapisz serializes by the object's runtime type. Wczytaj builds a default instance of
 * the requested type and replaces it with the file's contents when that file exists.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace valdeVex.UI_UserSettings
{
    public abstract class UI_Setting
    {
        public abstract string Path { get; }
    }
    public static class Manager
    {
        public static void Zapisz(UI_Setting setting)
        {
            XmlSerializer serializer = new XmlSerializer(setting.GetType());
            // The folder is created first because FileStream cannot create a file in a missing
            // folder; FileMode.Create overwrites an existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(setting.Path));

            using (FileStream filestream = new FileStream(setting.Path, FileMode.Create))
                serializer.Serialize(filestream, setting);
        }
        public static dynamic Wczytaj(Type typ)
        {
            dynamic setting = null;
            // Any type other than these five leaves setting null, so reading setting.Path below
            // throws.
            if (typ == typeof(Start)) setting = new Start();
            else if (typ == typeof(Towary)) setting = new Towary();
            else if (typ == typeof(Stany)) setting = new Stany();
            else if (typ == typeof(Zamowienia)) setting = new Zamowienia();
            else if (typ == typeof(Profile)) setting = new Profile();
            // With no file, the defaults stand; only Start then pulls values from the older
            // Properties.Settings store through WczytajStare.
            if (File.Exists(setting.Path))
            {
                XmlSerializer serializer = new XmlSerializer(setting.GetType());
                using (FileStream filestream = new FileStream(setting.Path, FileMode.Open))
                    setting = serializer.Deserialize(filestream);
            }
            else if(typ == typeof(Start)) setting.WczytajStare();

            // Returned as dynamic, so callers cast to the type they asked for.
            return setting;
        }
    }
}
