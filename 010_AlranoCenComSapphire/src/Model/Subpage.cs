/*
 * Describes one entry of a sub-navigation list. Its page, display name, abbreviation and brush are
 * fixed at construction, while Visibility can change later and notifies bindings through
 * ViewModelBase.
 */
using System.Windows;
using System.Windows.Media;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.ViewModel;

namespace Alrano.CenCom.Sapphire.Model
{
    public class Subpage : ViewModelBase
    {
        private Visibility _visibility;

        public string Abbreviation { get; private set; }
        
        public Brush Color { get; private set; }
        
        public string Name { get; private set; }

        public SubNavigationPage Page { get; private set; }

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                // Only a real change raises the notification.
                if(value==_visibility)
                {
                    return;
                }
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
            // The Accessories page starts collapsed, and every other page starts visible.
            Visibility = page == SubNavigationPage.Accessories ? Visibility.Collapsed : Visibility.Visible;
        }

        public override string ToString()
        {
            // Falls back to the runtime type name when Name is null or empty.
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            return GetType().ToString();
        }
    }
}
