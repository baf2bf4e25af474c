using System.Runtime.Serialization;
using Alrano.Software.Activation;
using Xunit;

namespace Alrano.Tests.CanComProgram
{
    public class LicenceTests
    {
        [Fact]
        public void UnregisteredWithoutAKey()
        {
            // The constructor reads the CPU id through WMI, which Mono lacks; the check itself
            // reads the stored key, still the default one.
            var activation = (SoftwareActivationModel)FormatterServices.GetUninitializedObject(typeof(SoftwareActivationModel));

            Assert.False(activation.IsRegistered);
        }
    }
}
