/*
 * Declares the EERP enumeration with three members: nexo (0), gt (1) and trawers (2).
 */
namespace ShoperSharp
{
    public enum EERP
    {
        nexo,
        gt,
        trawers
    }
}
