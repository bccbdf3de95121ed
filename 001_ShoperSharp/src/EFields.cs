/*
 * Declares EFields with eight members, from Brak (0) to MetaOpis (7).
 */
namespace ShoperSharp
{
    public enum EFields
    {
        Brak,
        KodProduktu,
        Nazwa,
        KodEAN,
        OpisKrotki,
        Opis,
        MetaTytul,
        MetaOpis
    }
}
