using System.Linq;
using System.Resources;
using System.Text;
using System.Xml;
using Alrano.Cantrol.Model;
using Alrano.IO.Enums;
using Alrano.IO.Output;
using Xunit;

namespace Alrano.Tests.AlranoIO
{
    /// <summary>
    /// Lightheads hold WPF colours: these load with the test-only PresentationCore stand-in.
    /// </summary>
    public class InnerEdgeTests
    {
        [Fact]
        public void AccessoryFromItsDefinitionKeepsItsLayoutInTheConfigurationFile()
        {
            // Cantrol's accessory page reads the definition (AccessoriesViewModel); the controller reads the
            // accessory back from the file's bytes (new InnerEdge(bytes)).
            var definition = (byte[])new ResourceManager("Alrano.Cantrol.Properties.Resources", typeof(PriorityItem).Assembly).GetObject("RTX_DUO_10_Sedan_Lower");
            var xml = new XmlDocument { XmlResolver = null };
            xml.LoadXml(Encoding.ASCII.GetString(definition));
            var accessory = new InnerEdge(xml) { AccessoryId = AccessoryId.RTX_DUO_10_Sedan_Lower };

            Assert.Equal(Enumerable.Range(0, 20).Select(i => (byte)i), accessory.GetBitmapIndexCollection(BarLocation.Rear));
            Assert.Empty(accessory.GetBitmapIndexCollection(BarLocation.Front));
            Assert.Equal(LightheadColors.Blue, accessory.Lightheads.Single(light => light.BitmapIndex == 18).Color);

            var reread = new InnerEdge(accessory.Bytes());

            Assert.Equal(accessory.Bytes(), reread.Bytes());
            Assert.Equal(AccessoryId.RTX_DUO_10_Sedan_Lower, reread.AccessoryId);
            Assert.Equal(accessory.GetBitmapIndexCollection(BarLocation.Rear), reread.GetBitmapIndexCollection(BarLocation.Rear));
        }
    }
}
