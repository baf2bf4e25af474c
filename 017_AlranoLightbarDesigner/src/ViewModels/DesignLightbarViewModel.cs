using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alrano.Core.ViewModel;
using Alrano.IO.Output;
using Alrano.LightbarDesigner.Properties;

namespace Alrano.LightbarDesigner.ViewModels
{
    /// <summary>
    /// Offers the lightbar templates; choosing one loads it into the given lightbar.
    /// </summary>
    public class DesignLightbarViewModel : ViewModelBase
    {
        private readonly Lightbar _lightbar;

        /// <summary>
        /// Set once a template has been loaded into the lightbar.
        /// </summary>
        public bool lightbarChosen;

        public DesignLightbarViewModel(Lightbar lightbar)
        {
            _lightbar = lightbar;
            LightbarNames = new ReadOnlyCollection<string>(Resources.ResourceManager
                .GetResourceSet(CultureInfo.InvariantCulture, true, true)
                .Cast<DictionaryEntry>()
                .Select(entry => (string)entry.Key)
                .OrderBy(name => name)
                .ToList());
        }

        public ReadOnlyCollection<string> LightbarNames { get; private set; }

        public string SelectedLightbarName { get; set; }

        /// <summary>
        /// Loads the selected template into the lightbar; without a selection nothing is chosen.
        /// </summary>
        public void ChooseLightbar()
        {
            if (SelectedLightbarName == null)
            {
                return;
            }

            var xmlDocument = new XmlDocument { XmlResolver = null };
            using (var stream = new MemoryStream((byte[])Resources.ResourceManager.GetObject(SelectedLightbarName, Resources.Culture)))
            {
                xmlDocument.Load(stream);
            }

            _lightbar.LoadLightbar(xmlDocument);
            lightbarChosen = true;
        }
    }
}
