/*
 * Declares four enums for customer, gender, product and document kinds, each valued from zero in
 * declaration order.
 */
namespace LinkerObjects
{
    public enum CustomerType
    {
        Company,
        Human,
    }

    public enum Gender
    {
        Male,
        Famale,
        Intersex
    }

    public enum ProductType
    {
        Commodity,
        Service,
        Set,
        Package,
    }

    public enum EDocTypes
    {
        Individual,
        TaxInvoice,
    }
}
