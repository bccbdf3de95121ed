/*
 * Enumerations for product import. One sets whether existing products are only updated or new ones
 * are also added. The other sets which product field a source column maps to, and Pomin means the
 * column is skipped.
 */
namespace valdeVex
{
    public enum EProduktyRodzajOperacji
    {
        TylkoAktualizuj,
        AktualizujImportuj,
    }

    /// <summary>
    /// Pomin is the first member, so it is this type's default value 0, and any unset mapping means
    /// skipping the column.
    /// </summary>
    public enum EPoleSchematuProduktu
    {
        Pomin,
        Nazwa,
        Kod,
        EAN,
        BLOZ12,
        BLOZ7,
        Kod39,
        GTU,
        ISBN,
        KosztKGO,
        KodUProducenta,
        Producent,
        Aktywny,
        Waga,
        CenaWaluta,
        CenaPodstawowa,
        CenaHurtowa1,
        CenaHurtowa2,
        CenaZakupu,
        CenaWInnychSklepach,
        Vat,
        JednostkaMiary,
        Opakowanie,
        StanDostepnosci,
        CzasRealizacji,
        KategoriaGlowna,
        KategoriaPriorytet,
        KategoriaDodatkowa,
        ProduktPolecany,
        Tag,
        KrotkiOpis,
        Opis,
        Zdjecie,
        ZdjecieGlowne,
        Atrybut,
        Promocja,
        PromocjaCena,
        PromocjaOd,
        PromocjaDo,
        ProduktDnia,
        ProduktPowiazany,
        WariantDla,
        WariantCecha,
        Dlugosc,
        Szerokosc,
        Wysokosc,
        SEO_Title,
        SEO_Desc,
        SEO_Key,
        SEO_URL,
        Stan,
    };

}
