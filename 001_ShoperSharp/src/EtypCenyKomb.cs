namespace ShoperSharp
{
    /// <summary>
    /// How a combination's price_type changes the product price; underlying values follow
    /// declaration order (Kwota = 0, Pomniejsz = 3).
    /// </summary>
    public enum EtypCenyKomb
    {
        Kwota,
        Nadpisz,
        Powieksz,
        Pomniejsz
    }
}
