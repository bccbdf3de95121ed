/*
 * Stores a log message and its kind, stamped at creation time, which DataCzasStr formats as
 * year-month-day and 24-hour time.
 */
using System;

public class WiadomoscLoga
{
    public DateTime DataCzas
    {
        get { return _DataCzas; }
    }
    public string DataCzasStr
    {
        get { return _DataCzas.ToString("yyyy-MM-dd HH:mm:ss"); }
    }
    DateTime _DataCzas = DateTime.Now;
    public string Wiadomosc { get; private set; }
    public ERodzajInfo RodzajInfo { get; private set; }
    public WiadomoscLoga(string wiadomosc, ERodzajInfo rodzajInfo)
    {
        Wiadomosc = wiadomosc;
        RodzajInfo = rodzajInfo;
    }
}
