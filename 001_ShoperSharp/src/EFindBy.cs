/*
 * Declares EFindBy with three members; KodProduktu is the default value, zero.
 */
namespace ShoperSharp
{
    public enum EFindBy
    {
        KodProduktu,
        KodEAN,
        Nazwa
    }
}
