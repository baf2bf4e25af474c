/*
 * Holds an observable list of CoreInput items with a host type, and raises PropertyChanged named
 * "InputHost" whenever that list's contents change, so listeners bound to the host can refresh.
 * ToString returns the host type's name.
 */
namespace Alrano.CanCom.Input
{
#region USING DIRECTIVES

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using Alrano.CanCom.Input.Enums;

#endregion

    public class InputHost : INotifyPropertyChanged
    {
        #region CONSTRUCTORS

        public InputHost()
        {
            Inputs = new ObservableCollection<CoreInput>();
        }

        /// <summary>
        /// The caller's collection is kept as is, not copied, and its CollectionChanged is hooked
        /// here, so edits made through either reference raise the notification.
        /// </summary>
        public InputHost(ObservableCollection<CoreInput> inputs)
        {
            Inputs = inputs;
            Inputs.CollectionChanged += Inputs_CollectionChanged;
        }

        #endregion

        #region PROPERTIES

        public ObservableCollection<CoreInput> Inputs { get; private set; }
        public Image Image { get; private set; }
        public InputHostType HostType { get; set; }

        #endregion

        private void Inputs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("InputHost");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(HostType.ToString()))
                return HostType.ToString();
            return base.ToString();
        }
    }
}
