using Alrano.LightbarDesigner.ViewModels;
using Xunit;

namespace Alrano.Tests.AlranoLightbarDesigner
{
    /// <summary>
    /// The designer offers the lightbar templates of its resources. Loading one needs Lightbar,
    /// whose lightheads hold WPF colours: that part does not load under Mono.
    /// </summary>
    public class DesignLightbarTests
    {
        [Fact]
        public void TheDesignerListsEveryTemplate()
        {
            var names = new DesignLightbarViewModel(null).LightbarNames;

            Assert.Equal(44, names.Count);
            Assert.Contains("Legacy54TADriversSideCable", names);
        }
    }
}
