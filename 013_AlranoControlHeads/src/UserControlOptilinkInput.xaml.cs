/*
 * A radio button that, on right-click, runs its bound Command with the clicked button's
 * CommandParameter and then checks itself.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace Alrano.ControlHeads
{
    public partial class UserControlOptilinkInput : RadioButton
    {
        public UserControlOptilinkInput()
        {
            this.InitializeComponent();
        }

        private void UserControl_MouseRightButtonDown(System.Object sender, MouseButtonEventArgs e)
        {
            this.Command.Execute(((System.Windows.Controls.Primitives.ButtonBase)(e.Source)).CommandParameter);

            // Checking comes after Execute, so the command still sees the earlier checked state.
            this.IsChecked = true;
        }

    }

}
