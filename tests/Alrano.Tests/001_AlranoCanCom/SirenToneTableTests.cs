/*
 * Checks the siren tone table that SirenToneCollection builds from the chosen tones. In either
 * byte order, the header must carry a signature word, the table size, a CRC, counts and the offset
 * of the index block. A rebuild with fewer tones must zero the index entries left from an earlier
 * build. ChooseTones writes the static chosen list, so each test sets it before it builds.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanCom.Siren;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.Enums;
using Xunit;

namespace Alrano.Tests.InputOutput
{
    public class SirenToneTableTests
    {
        // The tones page fills this list as the user picks tones; its setter is internal.
        private static void ChooseTones(params string[] names)
        {
            // Each name must match exactly one default sequence, or Single throws.
            var chosen = new ObservableCollection<SirenSequence>(
                names.Select(n => SirenToneCollection.DefaultSirenSequences.Single(s => s.Name == n)));
            typeof(SirenToneCollection).GetProperty("YourMasterTonesList").SetValue(null, chosen);
        }

        [Theory]
        [InlineData(ByteOrder.BigEndian, new byte[] { 0x00, 0x01, 0x00, 0x03 })]
        [InlineData(ByteOrder.LittleEndian, new byte[] { 0x01, 0x00, 0x03, 0x00 })]
        public void TableHeaderCarriesSizeCountsIndexBlockAndCrc(ByteOrder order, byte[] indexes)
        {
            ChooseTones("Wail", "Hi-Lo");

            var table = SirenToneCollection.CreateSirenTableForBuildBytes(order).ToArray();

            bool msb = order == ByteOrder.BigEndian;
            // Reads the 16-bit word at the given offset in the table's byte order; for example,
            // big-endian bytes 0x80, 0x01 give 0x8001.
            int Word(int at) => msb ? (table[at] << 8) | table[at + 1] : (table[at + 1] << 8) | table[at];
            Assert.Equal(0x8001, Word(0));
            Assert.Equal(table.Length, Word(4));
            Assert.Equal(1, table[12]);   // Hi-Lo's constant tone
            Assert.Equal(2, table[13]);   // two sequences
            int indexBlock = Word(14);
            // The index block holds one 16-bit entry per chosen sequence, in the order chosen: 1
            // for Wail and 3 for Hi-Lo.
            Assert.Equal(indexes, table.Skip(indexBlock).Take(4).ToArray());
            // The index block is the last 30 bytes of the table.
            Assert.Equal(table.Length, indexBlock + 30);
            // The CRC at offset 2 covers everything from offset 6 on: the bytes after the
            // signature, the CRC itself and the size.
            Assert.Equal(CumulativeCrc16.CalculateCrc(table.Skip(6)), Word(2));
        }

        [Fact]
        public void RebuildWithFewerTonesLeavesNoStaleIndex()
        {
            ChooseTones("Wail", "Yelp", "Piercer");
            // This build fills three index entries, and the rebuild below must not keep any of
            // them.
            SirenToneCollection.CreateSirenTableForBuildBytes(ByteOrder.BigEndian);
            ChooseTones("Yelp");

            var table = SirenToneCollection.CreateSirenTableForBuildBytes(ByteOrder.BigEndian).ToArray();

            Assert.Equal(new byte[] { 0x00, 0x02 }, table.Skip(table.Length - 30).Take(2).ToArray());
            // The 28 bytes after Yelp's single entry must all be zero.
            Assert.All(table.Skip(table.Length - 28), b => Assert.Equal(0, b));
        }
    }
}
