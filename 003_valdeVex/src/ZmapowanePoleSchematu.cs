/*
 * Pairs a column number with the PoleSchematuProduktu chosen for that column.
 */
namespace valdeVex
{
    public class ZmapowanePoleSchematu
    {
        public int NrKolumny { get; set; }
        public PoleSchematuProduktu WybranePole { get; set; }
    }
}
