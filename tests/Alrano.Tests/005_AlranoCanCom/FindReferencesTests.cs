using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Alrano.CanCom.AmplifierIOModule;
using Alrano.CanCom.Input;
using Xunit;

namespace Alrano.Tests.AlranoCanCom
{
    /// <summary>
    /// Find All References on a state's boolean setting searches by the name the state gives it.
    /// (The constructor subscribes to the lightbar page, which needs PresentationFramework, so the
    /// controller is made without it; the search reads only Inputs.)
    /// </summary>
    public class FindReferencesTests
    {
        [Fact]
        public void StateSettingReferencesListTheStatesThatEnableIt()
        {
            var controller = (CoreController)FormatterServices.GetUninitializedObject(typeof(CoreController));
            var input = new CoreInput(3);
            controller.Inputs = new ObservableCollection<CoreInput> { input };
            input.States[1].EnableActivityTone.Property = true;
            input.States[0].EnableControlHeadBacklightIntensity.Property = true;

            Assert.Same(input.States[1], controller.FindAllReferences(input.States[0].EnableActivityTone).Single().States.Single());
            Assert.Same(input.States[0], controller.FindAllReferences(input.States[1].EnableControlHeadBacklightIntensity).Single().States.Single());
        }
    }
}
