/*
 * Shows a modal warning dialog telling the user that all options for the rear inner edge accessory
 * must be chosen before going on.
 */
using Alrano.Core.Model;
using Alrano.WPF.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alrano.Cantrol.StaticHelper
{
	public static class ChooseHardwareStaticHelper
	{
		#region METHODS
		public static void ShowUserIncompleteConfigurationMessage()
		{
			AlranoDialogWindowViewModel vm = new AlranoDialogWindowViewModel();
			AlranoDialogWindowView view = new AlranoDialogWindowView(vm);
			// The single OK button is also the default, and the view model is filled in after the
			// view is built, before ShowDialog blocks until the dialog closes.
			vm.DefaultButton = AlranoDialogWindowButton.One;
			vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
			vm.ButtonOneResult = AlranoDialogWindowResult.OK;
			vm.WindowTitle = ApplicationData.ApplicationName;
			vm.WindowHeader = "Incomplete Configuration";
			vm.WindowText = "All Options must be selected for Rear Inner Edge accessory to continue.";
			view.ShowDialog();
		}
		#endregion METHODS
	}
}
