using System;

namespace valdeVex.UI_UserSettings
{
    /// <summary>
    /// Settings without values of their own, created by type in Manager.Wczytaj; like Towary, each
    /// has its own file path.
    /// </summary>
    public class Stany : UI_Setting
    {
        private readonly string _Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Zenrilor\shoper\importer_towarow\UI\Stany.xml";

        public override string Path => _Path;

        public Stany()
        {
        }
    }

    public class Zamowienia : UI_Setting
    {
        private readonly string _Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Zenrilor\shoper\importer_towarow\UI\Zamowienia.xml";

        public override string Path => _Path;

        public Zamowienia()
        {
        }
    }
}
