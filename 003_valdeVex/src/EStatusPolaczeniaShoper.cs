/// <summary>
/// Connection state to the shop's API; a stock sync starts only when it is Polaczony.
/// </summary>
public enum EStatusPolaczeniaShoper
{
    Polaczony,
    Niepolaczony,
    BladPolaczenia,
}
