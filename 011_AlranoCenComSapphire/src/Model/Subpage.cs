/*
 * Describes one entry of a sub-navigation bar. The page value, display name, abbreviation and
 * brush are fixed at construction. Visibility is the only mutable part, and it raises change
 * notifications so bound views can hide or show the entry.
 */
using System.Windows.Media;
using System.Windows;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.ViewModel;
using Alrano.Core.ViewModel;
namespace Alrano.CenCom.Sapphire.Model
{
    public class Subpage : ViewModelBase
    {
        public string Abbreviation { get; private set; }
        public Brush Color { get; private set; }
        public string Name { get; private set; }
        public SubNavigationPage Page { get; private set; }
        private Visibility _visibility;
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                // Assigning the current value again returns early, so PropertyChanged is not
                // raised a second time.
                if (value == _visibility) return;
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }
        public Subpage(SubNavigationPage page, string name, string abbreviation, Brush color)
        {
            Abbreviation = abbreviation;
            Color = color;
            Name = name;
            Page = page;
            // Set through the property setter, so every new entry starts visible.
            Visibility = Visibility.Visible;
        }
        public override string ToString()
        {
            // A null or empty name falls back to the full type name, so the entry still shows some
            // text.
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return GetType().ToString();
        }
    }
}
