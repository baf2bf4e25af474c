/*
 * Reads INF text through InfDriverPackageFile, which takes the DriverVer version and the hardware
 * ids listed in the model sections named on the Manufacturer line. Read writes the text to a
 * temporary file and deletes it right after the constructor returns, so all parsing happens in the
 * constructor.
 */
using System.IO;
using Alrano.Updater.Driver;
using Xunit;

namespace Alrano.Tests.AlranoUpdater
{
    public class DriverPackageTests
    {
        private static InfDriverPackageFile Read(string inf)
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, inf);
                return new InfDriverPackageFile(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void InfGivesDriverVersionAndTheHardwareIdsOfItsModelSections()
        {
            var package = Read(@"
[Version]
Signature = ""$Windows NT$"" ; comment
DriverVer = 10/25/2016,2.1.0.7

[Manufacturer]
%Mfg% = Alrano, NTx86, NTamd64

[Alrano.NTx86]
%Dev% = Usb_Install, USB\VID_107C&PID_001C&MI_01

[alrano.ntamd64]
%Dev% = Usb_Install, USB\VID_107C&PID_001C&MI_01
%Dev2% = Usb_Install, USB\VID_107C&PID_001D, USB\Class_FF

[Usb_Install]
Include = winusb.inf
");

            Assert.Equal("2.1.0.7", package.Version);
            // The ids show that the lowercase [alrano.ntamd64] section still matches and that the
            // id found in both sections is listed once. They also show that every id after the
            // install section name on a line is taken.
            Assert.Equal(new[] { @"USB\VID_107C&PID_001C&MI_01", @"USB\VID_107C&PID_001D", @"USB\Class_FF" }, package.HardwareIds);
        }

        [Fact]
        public void InfWithoutDriverVerOrModelsHasNeither()
        {
            var package = Read("[Version]\nSignature = \"$Windows NT$\"\n[Manufacturer]\n");

            // Without DriverVer or model sections, both values are null rather than empty.
            Assert.Null(package.Version);
            Assert.Null(package.HardwareIds);
        }
    }
}
