/*
 * Holds no values of its own beyond the fixed Towary.xml path that Manager uses.
 */
using System;
using System.IO;

namespace valdeVex.UI_UserSettings
{
    public class Towary : UI_Setting
    {
        private readonly string _Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Zenrilor\shoper\importer_towarow\UI\Towary.xml";

        public override string Path => _Path;
    }
}
