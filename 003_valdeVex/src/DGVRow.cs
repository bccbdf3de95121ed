/*
 * Holds one grid row: its index, a column label, the chosen schema field and the list of fields
 * offered.
 */
using LinkerObjects;
using System;
using System.Collections.Generic;

namespace valdeVex
{
    public class DGVRow
    {
        public int Index { get; set; }
        public string ColExcel  { get; set; }
        public PoleSchematuProduktu WybranePole  { get; set; }
        public List<PoleSchematuProduktu> ListaPol  { get; set; }
    }
}
