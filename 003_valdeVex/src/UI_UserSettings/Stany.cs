namespace valdeVex.UI_UserSettings
{
    /// <summary>
    /// Empty classes with parameterless constructors, created by type in Manager.Wczytaj.
    /// </summary>
    class Stany
    {
        public Stany()
        {
        }
    }

    class Zamowienia
    {
        public Zamowienia()
        {
        }
    }
}
