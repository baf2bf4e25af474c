/*
 * Drives the CAN module screen by joining a CanModuleController, which holds vehicles and selected
 * signals, with a UsbController that talks to the device. A DispatcherTimer polls the connection.
 * Extract reads a device configuration, selects the vehicle with the matching UUID and applies its
 * input signals. Transfer builds a configuration from the current selection and writes it.
 * SyncStatus compares the local configuration's checksum with the device's.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Alrano.WPF;

using Alrano.CanModule.Controllers;
using Alrano.CanModule.Factories;
using Alrano.CanModule.Localization;
using Alrano.CanModule.Models;
using Alrano.CanModule.Statics;

using Alrano.Core;
using Alrano.Core.Model;
using Alrano.Core.ViewModel;

using Alrano.IO.Enums;
using Alrano.IO.Interfaces;

using Alrano.Utilities;

using Alrano.CanModule.Properties;

namespace Alrano.CanModule.ViewModels
{
	public class CanModuleViewModel : ViewModelBase
	{
		#region Events

		/// <summary>
		/// Raised after UpdateCanModule applies a configuration, after one signal view model
		/// changes, and after all inputs are reset.
		/// </summary>
		public event EventHandler                           UpdatedCanModuleConfig;

		#endregion Events



		#region Properties

		/// <summary>
		/// Set while Extract or Transfer runs; both CanExecute checks return false while it is set.
		/// </summary>
		private						bool 					isBusy;
		/// <summary>
		/// Cached connection state that the poll handler refreshes; IsDisconnected and SyncStatus
		/// read it instead of querying the device.
		/// </summary>
		private						bool					isCanModuleConnected;
		private						bool					disposed;

		private						StatusBarViewModel		statusBar;

		private						UsbController			usbController;
		private						DispatcherTimer			usbStatus;

		public Collection<CanSignal> AvailableCanSignalCollection {
			get {
				// The Collection constructor wraps the vehicle's own CanSignals list rather than
				// copying it, and needs that list to be non-null.
				return CanModuleController.SelectedVehicle != null
					? new Collection<CanSignal>(CanModuleController.SelectedVehicle?.CanSignals)
					: new Collection<CanSignal>();
			}
		}

		public Collection<Vehicle> AvailableVehicleCollection {
			get { return CanModuleController?.AvailableVehicles ?? new Collection<Vehicle>(); }
		}

		public CanModuleController CanModuleController { get; private set; }

		public string FirmwareVersion {
			get {
				// Queries the device on every read, and a null reply yields an empty string.
				byte[] response = usbController?.GetFirmwareVersion();
				
				return response != null
					? ViewStrings.CanFirmware + Encoding.ASCII.GetString(response)
					: string.Empty;
			}
		}

		public Vehicle CurrentVehicle {
			get { return CanModuleController?.SelectedVehicle; }
			set {
				// A null value is ignored, so this setter cannot clear the selection.
				if (value == null || CanModuleController == null)
					return;

				CanModuleController.SelectedVehicle = value;

				OnPropertyChangedAll();
			}
		}

		public Visibility IsDisconnected {
			get { return isCanModuleConnected ? Visibility.Collapsed : Visibility.Visible; }
		}

		public bool IsVehicleSelected {
			get { return CurrentVehicle != null; }
		}

		public Visibility SyncStatus {
			// Visible when connected and no vehicle is selected, no configuration can be built, no
			// checksum comes back, or the checksums differ. Collapsed when disconnected or when
			// they match. Each read builds a configuration and queries the device.
			get {
				if (!isCanModuleConnected)
					return Visibility.Collapsed;

				if (!IsVehicleSelected)
					return Visibility.Visible;

				var modelConfig = CanModuleConfigFactory.Build(CanModuleController.SelectedCanSignals, CanModuleController.SelectedVehicle);

				if (modelConfig == null)
					return Visibility.Visible;

				var deviceChecksum = usbController?.GetConfigChecksum(modelConfig.HeaderTable.Size);

				if (deviceChecksum == null)
					return Visibility.Visible;

				// Reads the first two device bytes as a UInt16 and compares them with
				// HeaderTable.Checksum from the local build.
				if (modelConfig.HeaderTable.Checksum != BitConverter.ToUInt16(deviceChecksum, 0))
					return Visibility.Visible;

				return Visibility.Collapsed;
			}
		}

		public Collection<CanSignalViewModel> VehicleCanSignalCollection {
			get { return CanModuleController?.VehicleCanSignalCollection ?? new Collection<CanSignalViewModel>(); }
		}

		private						string					_CANportTitle 	= null;
		public string CANportTitle {
			get	{
				// Built once and then cached. Without an ApplicationName resource the placeholder
				// gets null, which string.Format renders as empty, leaving two spaces before BOX.
				if (_CANportTitle == null)	{
					if (Application.Current.Resources.Contains("ApplicationName"))
						_CANportTitle = Application.Current.Resources["ApplicationName"] as string;

					_CANportTitle = string.Format("TRANSFER/EXTRACT SETTINGS TO/FROM {0} BOX", _CANportTitle?.ToUpperInvariant()); }

				return _CANportTitle; }
		}

		/// <summary>
		/// Handlers are attached only to the signal view models that are already in the
		/// controller's collection at this point.
		/// </summary>
		public CanModuleViewModel(StatusBarViewModel statusBarViewModel)
		{
			if (null == statusBarViewModel)
				throw new ArgumentNullException("statusBarViewModel");

			statusBar = statusBarViewModel;

			CanModuleController = new CanModuleController();
			CanModuleController.ResetAllInputs += ResetAllCanSignalsHander;

			usbController = new UsbController();
			usbController.CommunicationError += UsbStatusErrorHandler;

			// Seeds the cached state, so the first timer tick raises notifications only if the
			// connection has changed since.
			isCanModuleConnected = usbController.IsConnected;

			if (VehicleCanSignalCollection != null)
			{
				foreach (var canSignal in VehicleCanSignalCollection)
					canSignal.PropertyChanged += CanSignalChangedHandler;
			}

			// Create the USB status timer and start it:
			usbStatus = new DispatcherTimer(new TimeSpan(0, 0, Convert.ToInt32(CanModuleSettings.UsbPolling)),
										DispatcherPriority.ApplicationIdle,
										UsbStatusHandler, Dispatcher.CurrentDispatcher);

			// Ticks every UsbPolling seconds at ApplicationIdle priority on the constructing
			// thread's dispatcher, so UsbStatusHandler runs on that thread.
			usbStatus.Start();
		}

		/// <summary>
		/// If no vehicle UUID matches, SelectedVehicle is set to null and the method returns
		/// without notifying bindings or raising UpdatedCanModuleConfig.
		/// </summary>
		public void UpdateCanModule(CanModuleConfig config)
		{
			if (null == config)
				throw new ArgumentNullException("config");

			//
			// Step 1: Select the vehicle.
			//
			CanModuleController.SelectedVehicle = CanModuleController
				?.AvailableVehicles
				?.FirstOrDefault(i => config.SoftwareGuiTable.VehicleUuid == i?.Uuid);

			//
			// Check Point 1: If we don't find the vehicle, return, or exit the method.
			//
			if (CanModuleController.SelectedVehicle == null)
				return;

			//
			// Step 2: Updates all available canSignals for the selected vehicle.
			//
			SelectedInputFactory.UpdateCanSignalCollection(config.SoftwareGuiTable.InputSignals, CanModuleController.SelectedVehicle, CanModuleController.VehicleCanSignalCollection);

			//
			// Step 3: Saves the CanSignals.
			//
			CanModuleController.CanSignalCollectionUpdated(CanModuleSettings.InputIds);

			//
			// Step 4: Tell the Gui to redraw itself. (For databinding)
			//
			OnPropertyChangedAll();

			//
			// Step 5: Tell all who are listening this object changed.
			//
			UpdatedCanModuleConfig?.Invoke(this, EventArgs.Empty);
		}

		#endregion Properties



		#region Commands

		public ICommand ExtractCommand {
			get {
				return _extractCommand ?? (_extractCommand = new RelayCommand(param => ExtractCommandExecuted(), param => ExtractCommandCanExecute()));
			}
		}
		private ICommand _extractCommand = null;

		private bool ExtractCommandCanExecute()
		{
			if (null == usbController)
				return false;

			return usbController.IsConnected && !isBusy;
		}

		private void ExtractCommandExecuted()
		{
			isBusy = true;

			// Runs synchronously. A null result leaves the selection unchanged and posts no status
			// message.
			var config = usbController?.ExtractConfig();

			if (config != null)
			{
				UpdateCanModule(config);

				UpdateStatusBar(UserMessages.ExtractSuccess);
			}

			isBusy = false;
		}


		public ICommand TransferCommand {
			get {
				return _transferCommand ?? (_transferCommand = new RelayCommand(param => TransferCommandExecuted(), param => TransferCommandCanExecute()));
			}
		}
		private ICommand _transferCommand = null;

		private bool TransferCommandCanExecute()
		{
			if (CanModuleController == null || usbController == null)
				return false;

			// Requires a selected vehicle as well as a connected device and no command already
			// running.
			return CanModuleController.SelectedVehicle != null
				? usbController.IsConnected && !isBusy
				: false;
		}

		private void TransferCommandExecuted()
		{
			isBusy = true;

			// Built from the current selection. SyncStatus is renotified only on success, so the
			// indicator recomputes the checksum comparison.
			var config = CanModuleConfigFactory.Build(CanModuleController.SelectedCanSignals, CanModuleController.SelectedVehicle);

			if (usbController != null && usbController.TransferConfig(config) == true)
			{
				UpdateStatusBar(UserMessages.TransferSuccess);

				OnPropertyChanged("SyncStatus");
			}

			isBusy = false;
		}

		#endregion Commands



		#region Methods

		private void UpdateStatusBar(string msg)
		{
			statusBar?.UpdateStatusBar(msg);
		}

		private void OnPropertyChangedAll()
		{
			OnPropertyChanged("CurrentVehicle");
			OnPropertyChanged("IsVehicleSelected");
			OnPropertyChanged("AvailableCanSignalCollection");
			OnPropertyChanged("VehicleCanSignalCollection");
		}

		/// <summary>
		/// Acts only when the sender is a CanSignalViewModel with an InputId; only that input is
		/// refreshed, then listeners and SyncStatus are notified.
		/// </summary>
		private void CanSignalChangedHandler(object s, EventArgs e)
		{
			var inputId = (s as CanSignalViewModel)?.InputId;

			if (inputId == null)
				return;

			CanModuleController?.CanSignalCollectionUpdated(new[] { inputId.Value });

			UpdatedCanModuleConfig?.Invoke(this, EventArgs.Empty);

			OnPropertyChanged("SyncStatus");
		}

		private void ResetAllCanSignalsHander(object s, EventArgs e)
		{
			// Refreshes all eight ids in CanModuleSettings.InputIds, unlike the single-id refresh
			// in CanSignalChangedHandler.
			CanModuleController?.CanSignalCollectionUpdated(CanModuleSettings.InputIds);

			UpdatedCanModuleConfig?.Invoke(this, EventArgs.Empty);

			OnPropertyChanged("SyncStatus");
		}

		private void UsbStatusErrorHandler(object s, StatusTextEventArgs e)
		{
			if (e == null)
				return;

			UpdateStatusBar(e.Message);
		}

		private void UsbStatusHandler(object s, EventArgs e)
		{
			var isConnected = usbController?.IsConnected == true;

			// Returning early on no change means notifications and the command requery happen only
			// when the connection flips.
			if (isCanModuleConnected == isConnected)
				return;

			isCanModuleConnected = isConnected;

			// Makes WPF query CanExecute again, so Extract and Transfer enable or disable along
			// with the connection.
			CommandManager.InvalidateRequerySuggested();

			OnPropertyChanged("IsDisconnected");
			OnPropertyChanged("FirmwareVersion");
			OnPropertyChanged("SyncStatus");
		}

		/// <summary>
		/// The disposed flag turns repeat calls into no-ops here, but base.Dispose still runs each
		/// time. The timer stops first, then handlers are removed from the signal view models and
		/// both controllers before the references are dropped.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					usbStatus.Stop();

					if (VehicleCanSignalCollection != null)
					{
						foreach (CanSignalViewModel canSignal in VehicleCanSignalCollection)
						{
							if (canSignal != null)
								canSignal.PropertyChanged -= CanSignalChangedHandler;
						}
					}

					if (usbController != null)
					{
						usbController.CommunicationError -= UsbStatusErrorHandler;

						((IDisposable)usbController)?.Dispose();
						usbController = null;
					}

					if (CanModuleController != null)
					{
						CanModuleController.InputNamesChanged -= CanSignalChangedHandler;
						CanModuleController.ResetAllInputs -= ResetAllCanSignalsHander;

						CanModuleController = null;
					}

					usbStatus = null;
					statusBar = null;
				}

				disposed = true;
			}

			base.Dispose(disposing);
		}

		#endregion Methods
	}
}
