/*
 * Unit tests for the static helpers in LinkFunctions. Each one is called directly on fixed inputs:
 * byte-array comparison, currency and country lookup, percentages and the remaining-time estimate.
 */
using LinkerObjects;
using System;
using Xunit;

namespace Tests
{
    public class LinkFunctionsTests
    {
        [Fact]
        public void UnsafeCompare_ChecksEveryTailByte()
        {
            // 15 bytes: one long, then the 4-, 2- and 1-byte tails.
            byte[] a = new byte[15];
            byte[] b = new byte[15];
            Assert.True(LinkFunctions.UnsafeCompare(a, b));
            // Indexes 7, 11, 13 and 14 are the last bytes of the long, 4-byte, 2-byte and 1-byte
            // pieces, so each stage of the comparison must catch a difference.
            foreach (int i in new[] { 7, 11, 13, 14 })
            {
                b = new byte[15];
                b[i] = 1;
                Assert.False(LinkFunctions.UnsafeCompare(a, b));
            }
            // Arrays of unequal length compare false, and so do two nulls.
            Assert.False(LinkFunctions.UnsafeCompare(a, new byte[14]));
            Assert.False(LinkFunctions.UnsafeCompare(null, null));
        }

        [Fact]
        public void WalutyIKraje_RozpoznajeKodNazweIKraj()
        {
            Assert.Equal("USD", LinkFunctions.PobierzSymbolWaluty("dolar amerykański"));
            Assert.Equal("PLN", LinkFunctions.PobierzSymbolWaluty("pln"));
            Assert.Null(LinkFunctions.PobierzSymbolWaluty("bitcoin"));
            Assert.Equal("niemcy", LinkFunctions.PrzelumaczKraj("Deutschland"));
            Assert.Equal("Narnia", LinkFunctions.PrzelumaczKraj("Narnia"));
            // 2 of 3 gives 66, with the fraction dropped, and a zero total counts as 100 percent.
            Assert.Equal(66, LinkFunctions.CalcPercent(2, 3));
            Assert.Equal(100, LinkFunctions.CalcPercent(5, 0));
        }

        [Fact]
        public void EstymowanyCzas_PozostalyCzasWedlugTempa()
        {
            // Half of the items done in 100 s leaves 100 s more.
            Assert.Equal("0d 00g 01m 40s", LinkFunctions.EstymowanyCzas(DateTime.Now.AddSeconds(-100), 50, 100));
        }
    }
}
