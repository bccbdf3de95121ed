using System;

namespace LinkerObjects
{
    /// <summary>
    /// Magazyn dostepny w systemie do wyboru, uzywany do przeszukania stanu materialnego podczas synchronizacji i importow
    /// </summary>
    public class LinkerWarehouse
    {
        /// <summary>
        /// Indeks obiektu magazynu takiego jak w Linker, WMsID
        /// </summary>
        public string Index { get; set; }
        public string Name { get; set; }
        public bool Checked { get; set; }
        public LinkerWarehouse(string Index, string Name, bool Checked)
        {
            this.Index = Index;
            this.Name = Name;
            this.Checked = Checked;
        }
    }
}
