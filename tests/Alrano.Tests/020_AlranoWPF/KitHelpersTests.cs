/*
 * Checks the WPF kit's helpers: byte arrays written to a file and read back, hex text in both
 * directions, and enum descriptions converted to and from values.
 */
using System.IO;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Xunit;

namespace Alrano.Tests.AlranoWPF
{
    public class KitHelpersTests
    {
        [Fact]
        public void ConfigurationFileIsWrittenAndReadBack()
        {
            string path = Path.GetTempFileName();
            try
            {
                GlobalMethods.WriteDataToFile(path, new byte[] { 1, 2, 3 });
                // The second write replaces the first. The three-byte file becomes two bytes, with
                // no leftover 0x03.
                GlobalMethods.WriteDataToFile(path, new byte[] { 0x0A, 0xFF });

                Assert.Equal(new byte[] { 0x0A, 0xFF }, GlobalMethods.ReadDataFromFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void BitmapHexTextAndSirenIndexHexRoundTrip()
        {
            byte[] bytes = { 0x0A, 0xFF, 0x10 };

            // With true, the bytes come out as uppercase pairs separated by spaces.
            Assert.Equal("0A FF 10", bytes.ByteArrayToHexString(true));
            // Parsing accepts mixed case and needs no separators: "0aFF10" gives 0x0A, 0xFF, 0x10.
            Assert.Equal(bytes, GlobalMethods.HexStringToByteArray("0aFF10"));
        }

        [Theory]
        [InlineData(AlranoDialogWindowResult.Affirmative, "Yes")]
        [InlineData(AlranoDialogWindowResult.Negative, "No")]
        [InlineData(AlranoDialogWindowResult.OK_OPTION, "OK")]
        [InlineData(AlranoDialogWindowResult.DontSave, "Don't Save")]
        public void DialogButtonTextIsTheResultsDescription(AlranoDialogWindowResult result, string text)
        {
            Assert.Equal(text, result.GetDescription());
        }

        [Fact]
        public void ChosenDescriptionGivesBackTheEnumValue()
        {
            // A matching description returns the enum value. A text that matches no description
            // comes back as the same string, not as an exception or a default value.
            Assert.Equal(AlranoDialogWindowResult.DontSave, EnumHelper.GetEnumValue(typeof(AlranoDialogWindowResult), "Don't Save"));
            Assert.Equal("Maybe", EnumHelper.GetEnumValue(typeof(AlranoDialogWindowResult), "Maybe"));
        }
    }
}
