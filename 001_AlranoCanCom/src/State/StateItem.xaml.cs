/*
 * Defines a toggle button whose look comes from its paired XAML, which the constructor loads by
 * calling InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Alrano.CanCom.State
{
    public partial class StateItem : ToggleButton
    {
        public StateItem()
        {
            InitializeComponent();
        }
    }
}
