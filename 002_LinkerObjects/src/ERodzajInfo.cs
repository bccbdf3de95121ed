/// <summary>
/// Nine named kinds of info, numbered from zero in declaration order.
/// </summary>
public enum ERodzajInfo
{
    Blad,
    Ostrzezenie,
    Sukces,
    Naglowek,
    Informacja,
    STATUS_OPERACJI,
    InformacjaPogrubioneCzerwone,
    Event,
    Wykonanie
}
