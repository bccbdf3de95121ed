/*
 * Checks two pieces of import-screen logic with xUnit: that OczyscDlaDecimal turns price text with
 * a dot, a comma or a currency suffix into text that decimal.TryParse reads under the thread's
 * culture, and that a SchematRow raises PropertyChanged once per property, in the order the
 * properties are set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using valdeVex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's own logic behind the import screen that needs no WPF type.
    /// </summary>
    public class FunkcjeTesty
    {
        [Fact]
        public void OczyscDlaDecimal_ZlotyIKulturaFormatow()
        {
            // Both cultures are saved first and restored in finally, so the pl-PL setting cannot
            // leak into later tests that run on this thread, even when an assertion throws.
            Thread watek = Thread.CurrentThread;
            CultureInfo kultura = watek.CurrentCulture, kulturaUI = watek.CurrentUICulture;
            try
            {
                // Polish number formats with an English display language.
                watek.CurrentCulture = new CultureInfo("pl-PL");
                watek.CurrentUICulture = new CultureInfo("en-US");
                // pl-PL uses a comma as its decimal separator, so "12.50" parses to 12.50 only if
                // OczyscDlaDecimal adapts the dot to the current culture.
                Assert.True(decimal.TryParse(EltarelFunkcje.OczyscDlaDecimal("12.50"), out decimal cena));
                Assert.Equal(12.50M, cena);
                // The " zł" suffix must be removed and the comma kept, so that "7,99 zł" parses to
                // 7.99.
                Assert.True(decimal.TryParse(EltarelFunkcje.OczyscDlaDecimal("7,99 zł"), out cena));
                Assert.Equal(7.99M, cena);
            }
            finally
            {
                watek.CurrentCulture = kultura;
                watek.CurrentUICulture = kulturaUI;
            }
        }

        [Fact]
        public void SchematKolumn_PolaDoWyboruIPowiadomieniaWiersza()
        {
            Assert.Contains(PoleSchematuProduktu.ProduktPowiazany, PoleSchematuProduktu.Wszystkie());

            var wiersz = new SchematRow();
            var zmienione = new List<string>();
            // Each raised property name is recorded in order, so the assertion below also checks
            // that no extra or repeated notifications were raised.
            wiersz.PropertyChanged += (s, e) => zmienione.Add(e.PropertyName);
            wiersz.WybranePole = "Kod";
            wiersz.ListaPolTw = new List<string> { "Kod" };
            Assert.Equal(new[] { nameof(SchematRow.WybranePole), nameof(SchematRow.ListaPolTw) }, zmienione);
        }
    }
}
