#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Alrano.CanTables.Headers;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.ViewModel;
using Alrano.Infrastructure.Controls;
using Alrano.TransferManagers;
using Alrano.TransferManagers.Usb;
using Alrano.Core.ViewModel;
using Alrano.WPF.Controls;
using Alrano.Core.Model;

#endregion

namespace Alrano.CenCom.Sapphire.Model
{
	/// <summary>
	/// AsyncOperation is used instead of BackGroundWorker because BackGroundWorker will not perform the File I/O in a background
	/// thread. File I/O in the UI Thread will cause the Busy indicator to not display correctly in a VM. Also, file dialogs
	/// will crash if called from a background thread. AsyncOperation has been selected as the best fit as it will allow the
	/// methods to be executed in the background thus relinquishing the UI thread (and back via AsyncOperation.Post()), allowing.
	/// 
	/// The BusyIndicator to function as expected. Implementation based on instruction from
	/// SO: http://stackoverflow.com/questions/19222096/comparing-backgroundworker-to-asynicoperation-and-asynccompletedeventhandler.
	/// </summary>
	public class AsynchronousCommunication : IDisposable
	{
		#region Fields

		private bool _disposed;

		private readonly StatusBarViewModel _statusBarViewModel;

		private UsbManager _usbManager;

		private Int16 _productId;

		#endregion

		#region Constructors

		/// <summary>
		/// Sets up transfer via USB.
		/// </summary>
		/// <param name="statusBarViewModel"></param>
		public AsynchronousCommunication(StatusBarViewModel statusBarViewModel)
		{
			_statusBarViewModel = statusBarViewModel;
			_usbManager = new UsbManager();

			// These events are static, so every live instance receives every completion. Dispose
			// removes these handlers again; an instance that is never disposed keeps reacting.
			PacketTransmitUpdate += AsynchronousCommunication_PacketTransmitUpdate;
			QueryCompleted += AsynchronousCommunication_QueryCompleted;
			ReadCompleted += AsynchronousCommunication_ReadCompleted;
			TransferProgressChanged += AsynchronousCommunication_TransferProgressChanged;
			TransmitCompleted += AsynchronousCommunication_TransmitCompleted;
		}

		#endregion

		#region EventHandler

		private void AsynchronousCommunication_PacketTransmitUpdate(object sender, PacketTransmitEventArgs e)
		{
		}

		private void AsynchronousCommunication_QueryCompleted(object sender, AsyncCompletedEventArgs e)
		{
			_statusBarViewModel.ProgressBarValue = 0;

			// Check if sender is null.
			if (sender == null)
			{
				return;
			}

			// The query result arrives as the event sender, not in the event args. Byte 2 selects
			// the reply kind: zero is treated as a version reply.
			var result = (ReadOnlyCollection<byte>)sender;

			// Check if query for configuration version and display version on status bar.
			if (result[2] == 0)
			{
				// The first three bytes are skipped as a prefix and the rest is read as ASCII
				// text. For a 10-byte reply, the status bar shows 7 characters after the label.
				_statusBarViewModel.UpdateStatusBar(Properties.Strings.SoftwareVersion + Encoding.ASCII.GetString(result.ToList().ToArray()).Remove(0, 3));
			}
			else
			{
				_statusBarViewModel.UpdateStatusBar(Properties.Strings.OperationComplete);
			}

			CommandManager.InvalidateRequerySuggested();
		}

		private void AsynchronousCommunication_ReadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			ReadOnlyCollection<byte> bytes = (ReadOnlyCollection<byte>)sender;

			_statusBarViewModel.ProgressBarValue = 0;

			// If there is no data returned, then exit method.
			if (null == bytes || 0 == bytes.Count)
			{
				return;
			}

			_statusBarViewModel.UpdateStatusBar(Properties.Strings.OperationComplete);

			CommandManager.InvalidateRequerySuggested();
		}

		private void AsynchronousCommunication_TransmitCompleted(object sender, AsyncCompletedEventArgs e)
		{
			_statusBarViewModel.ProgressBarValue = 0;

			TransferCompleted = true;

            // The sender carries the Boolean result from Send, boxed by OnTransmitCompleted. A
            // DeviceException leaves it false, so no completion text is shown.
            if ((bool)sender)
            {
                _statusBarViewModel.UpdateStatusBar(Properties.Strings.OperationComplete);
            }

			// The cursor is reset only for configuration writes, because only WriteConfiguration
			// sets DisplayDisconnectUsbMessage to true.
			if (DisplayDisconnectUsbMessage)
			{
				Mouse.OverrideCursor = null;
			}

			// The unplug prompt appears only when a configuration write returned true. This
			// handler runs on the UI thread through PostOperationCompleted, so the modal dialog
			// can open here.
			if ((bool)sender && DisplayDisconnectUsbMessage)
			{
				ShowDisconnectUsbMessage();
			}

			CommandManager.InvalidateRequerySuggested();
		}

		private void AsynchronousCommunication_TransferProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			_statusBarViewModel.ProgressBarValue = e.ProgressPercentage;
		}

		#endregion

		#region Properties

		public Int16 ProductId
		{
			get
			{
				return _productId;
			}

			set
			{
				_productId = value;
			}
		}

		public Boolean DisplayDisconnectUsbMessage { get; set; }

		public Boolean TransferCompleted { get; protected internal set; }

		#endregion

		#region Public Methods

		#region Transfer

		/// <summary>
		/// This lock guards IsBusy so that a check and its set cannot interleave between the UI
		/// thread and the completion callbacks.
		/// </summary>
		private readonly Object sync = new Object();

		public static event EventHandler<PacketTransmitEventArgs> PacketTransmitUpdate;

		public static event EventHandler<ProgressChangedEventArgs> TransferProgressChanged;

		public Boolean IsBusy { get; protected internal set; }

		private AsyncOperation ProgressAsyncOperation { get; set; }

		protected static void OnPacketTransmit(PacketTransmitEventArgs e)
		{
			if (PacketTransmitUpdate != null)
			{
				PacketTransmitUpdate(null, e);
			}
		}

		protected static void OnTransferProgressChanged(ProgressChangedEventArgs e)
		{
			if (TransferProgressChanged != null)
			{
				TransferProgressChanged(null, e);
			}
		}

		/// <summary>
		/// UsbManager raises this on the worker thread. Posting through the AsyncOperation moves it
		/// to the thread that started the operation.
		/// </summary>
		private void USB_PacketTransmitEvent(object sender, PacketTransmitEventArgs e)
		{
			// Invoke the event in the right thread
			ProgressAsyncOperation.Post((o) =>
			{
				OnPacketTransmit((PacketTransmitEventArgs)o);
			}, e);
		}

		private void USB_TransferProgressChangedEvent(object sender, ProgressChangedEventArgs e)
		{
			// Invoke the event in the right thread
			ProgressAsyncOperation.Post((o) =>
			{
				OnTransferProgressChanged((ProgressChangedEventArgs)o);
			}, e);
		}

		#endregion

		#region Transmit

		public static event EventHandler<AsyncCompletedEventArgs> TransmitCompleted;

		/// <summary>
		/// Asynchronously writes data to a supported device.
		/// </summary>
		public void TransferAsync(WriteOperation writeOperation, byte[] data, Boolean performReset)
		{
			var worker = new TransferWorker(Send);
			var completedCallback = new AsyncCallback(TransferCompletedCallback);

			lock (sync)
			{
				if (IsBusy)
				{
					throw new InvalidOperationException(Properties.Strings.TransferInProgress);
				}

				//Start Headers to listen for the packet transmit and progress events
				UsbManager.ProgressChangedEvent += USB_TransferProgressChangedEvent;
				UsbManager.PacketTransmitEvent += USB_PacketTransmitEvent;

				//Create a new AsyncOperation that will allow this instance to send a messages to a different thread
				ProgressAsyncOperation = AsyncOperationManager.CreateOperation(null);

				_statusBarViewModel.UpdateStatusBar(Properties.Strings.TransferringEllipsis);

				//Do the transfer in another thread
				worker.BeginInvoke(writeOperation, data, performReset, completedCallback, ProgressAsyncOperation);

				// IsBusy is set after BeginInvoke but inside the lock. A completion callback that
				// finishes early blocks on the same lock until this assignment has run.
				IsBusy = true;
			}
		}

		/// <summary>
		/// This runs on a thread-pool thread when Send finishes. Only DeviceException is caught;
		/// any other exception from EndInvoke still runs the finally block and then propagates.
		/// </summary>
		protected void TransferCompletedCallback(IAsyncResult result)
		{
			var e = new AsyncCompletedEventArgs(null, false, null);

			var asyncOp = result == null ? null : (AsyncOperation)result.AsyncState;

			Boolean transmitSuccess = false;

			try
			{
				var worker = (TransferWorker)((AsyncResult)result).AsyncDelegate;
				// EndInvoke rethrows any exception raised inside Send on this thread.
				transmitSuccess = worker.EndInvoke(result);
			}
			catch (DeviceException exception)
			{
				e = new AsyncCompletedEventArgs(exception, false, null);
				_statusBarViewModel.UpdateStatusBar(exception);
			}
			catch (Exception otherException)
			{
				// Any other exception also becomes the completion error, so it does not leave this callback.
				e = new AsyncCompletedEventArgs(otherException, false, null);
			}
			finally
			{
				// IsBusy is cleared before the completion is posted, so a handler on the UI thread
				// may start the next transfer.
				lock (sync)
				{
					IsBusy = false;
				}

				//Unsubscribe from event so other transmits works when called again
				UsbManager.ProgressChangedEvent -= USB_TransferProgressChangedEvent;
				UsbManager.PacketTransmitEvent -= USB_PacketTransmitEvent;

				//Send the completed event to the foreground thread using AsyncOperation
				//PostOperationCompleted is used instead of Post because this worker will no longer be needed.

				// Pass results as well as e into OnTransmitCompleted() in order to get better transmit success/failure messages.
				asyncOp.PostOperationCompleted(ee => OnTransmitCompleted((AsyncCompletedEventArgs)ee, transmitSuccess), e);
			}
		}

		//Called when the background thread has done transmit
		protected static void OnTransmitCompleted(AsyncCompletedEventArgs e, Boolean transmissionSuccessful)
		{
			if (TransmitCompleted != null)
			{
				TransmitCompleted(transmissionSuccessful, e);
			}
		}

		#endregion

		#region Query

		public static event EventHandler<AsyncCompletedEventArgs> QueryCompleted;

		/// <summary>
		/// Asynchronously gets the Configuration Information, Flash Pattern Table Information or Software Version from a supported device.
		/// </summary>
		public void QueryAsync(QueryOperation queryOperation)
		{
			var worker = new QueryWorker(Query);
			var completedCallback = new AsyncCallback(QueryCompletedCallback);

			lock (sync)
			{
				if (IsBusy)
				{
					throw new InvalidOperationException(Properties.Strings.TransferInProgress);
				}

				//Start Headers to listen for the packet transmit and progress events.
				UsbManager.ProgressChangedEvent += USB_TransferProgressChangedEvent;
				UsbManager.PacketTransmitEvent += USB_PacketTransmitEvent;

				//Create a new AsyncOperation that will allow this instance to send a message to a different thread.
				ProgressAsyncOperation = AsyncOperationManager.CreateOperation(null);

				_statusBarViewModel.UpdateStatusBar(Properties.Strings.QueryingEllipsis);

				//Query in another thread.
				worker.BeginInvoke(queryOperation, completedCallback, ProgressAsyncOperation);

				IsBusy = true;
			}
		}

		/// <summary>
		/// This follows the same pattern as TransferCompletedCallback, except that bytes stays null
		/// when the query fails.
		/// </summary>
		protected void QueryCompletedCallback(IAsyncResult result)
		{
			var e = new AsyncCompletedEventArgs(null, false, null);

			var asyncOp = result == null ? null : (AsyncOperation)result.AsyncState;

			ReadOnlyCollection<byte> bytes = null;
			try
			{
				var worker = (QueryWorker)((AsyncResult)result).AsyncDelegate;
				bytes = worker.EndInvoke(result);
			}
			catch (DeviceException exception)
			{
				e = new AsyncCompletedEventArgs(exception, false, null);
				_statusBarViewModel.UpdateStatusBar(exception);
			}
			catch (Exception otherException)
			{
				// Any other exception also becomes the completion error, so it does not leave this callback.
				e = new AsyncCompletedEventArgs(otherException, false, null);
			}
			finally
			{
				lock (sync)
				{
					IsBusy = false;
				}

				//Unsubscribe from event so other queries works when called again.
				UsbManager.ProgressChangedEvent -= USB_TransferProgressChangedEvent;
				UsbManager.PacketTransmitEvent -= USB_PacketTransmitEvent;

				//Send the completed event to the foreground thread using AsyncOperation.
				//PostOperationCompleted is used instead of Post because this worker will no longer be needed.
				asyncOp.PostOperationCompleted(ee => OnQueryCompleted((AsyncCompletedEventArgs)ee, bytes), e);
			}
		}

		protected static void OnQueryCompleted(AsyncCompletedEventArgs e, ReadOnlyCollection<byte> bytes)
		{
			if (QueryCompleted != null)
			{
				QueryCompleted(bytes, e);
			}
		}

		#endregion

		#region Read

		public static event EventHandler<AsyncCompletedEventArgs> ReadCompleted;

		/// <summary>
		/// Asynchronously reads data from a supported device.
		/// </summary>
		public void ReadAsync(ReadOperation readOperation)
		{
			var worker = new ReadWorker(Read);
			var completedCallback = new AsyncCallback(ReadCompletedCallback);

			lock (sync)
			{
				if (IsBusy)
				{
					throw new InvalidOperationException(Properties.Strings.ReadInProgress);
				}

				//Start Headers to listen for the packet transmit and progress events.
				UsbManager.ProgressChangedEvent += USB_TransferProgressChangedEvent;
				UsbManager.PacketTransmitEvent += USB_PacketTransmitEvent;

				//Create a new AsyncOperation that will allow this instance to send a message to a different thread.
				ProgressAsyncOperation = AsyncOperationManager.CreateOperation(null);

				_statusBarViewModel.UpdateStatusBar(Properties.Strings.ReadingEllipsis);

				//Read in another thread.
				worker.BeginInvoke(readOperation, completedCallback, ProgressAsyncOperation);

				IsBusy = true;
			}
		}

		protected void ReadCompletedCallback(IAsyncResult result)
		{
			var e = new AsyncCompletedEventArgs(null, false, null);

			var asyncOp = result == null ? null : (AsyncOperation)result.AsyncState;

			ReadOnlyCollection<byte> bytes = null;
			try
			{
				var worker = (ReadWorker)((AsyncResult)result).AsyncDelegate;
				// This wraps the collection returned by the worker a second time. Read already
				// returns a ReadOnlyCollection, which satisfies the IList constructor parameter.
				bytes = new ReadOnlyCollection<byte>(worker.EndInvoke(result));
			}
			catch (DeviceException exception)
			{
				e = new AsyncCompletedEventArgs(exception, false, null);
				_statusBarViewModel.UpdateStatusBar(exception);
			}
			catch (Exception otherException)
			{
				// Any other exception also becomes the completion error, so it does not leave this callback.
				e = new AsyncCompletedEventArgs(otherException, false, null);
			}
			finally
			{
				lock (sync)
				{
					IsBusy = false;
				}

				//Unsubscribe from event so other reads works when called again.
				UsbManager.ProgressChangedEvent -= USB_TransferProgressChangedEvent;
				UsbManager.PacketTransmitEvent -= USB_PacketTransmitEvent;

				//Send the completed event to the foreground thread using AsyncOperation.
				//PostOperationCompleted is used instead of Post because this worker will no longer be needed.
				asyncOp.PostOperationCompleted(ee => OnReadCompleted((AsyncCompletedEventArgs)ee, bytes), e);
			}
		}

		protected static void OnReadCompleted(AsyncCompletedEventArgs e, ReadOnlyCollection<byte> bytes)
		{
			if (ReadCompleted != null)
			{
				ReadCompleted(bytes, e);
			}
		}

		#endregion

		#region Query
		/// <summary>
		/// Determines what type of query operation to perform
		/// </summary>
		/// <param name="queryOperation">The type of query to perform</param>
		/// <returns>An array of bytes containing the results of the query</returns>
		private ReadOnlyCollection<byte> Query(QueryOperation queryOperation)
		{
			switch (queryOperation)
			{
				case QueryOperation.ConfigurationInfo:
					return new ReadOnlyCollection<byte>(_usbManager.QueryConfigurationInfo(ProductId));
				case QueryOperation.FlashPatternTableInfo:
					return new ReadOnlyCollection<byte>(_usbManager.QueryFlashPatternTableInfo(ProductId));
				case QueryOperation.SoftwareVersion:
					return new ReadOnlyCollection<byte>(_usbManager.QuerySoftwareVersion(ProductId));
                default:
                    // An unknown operation returns an empty collection instead of throwing.
                    // Indexing it at position 2 in the query handler would then throw.
                    return new ReadOnlyCollection<byte>(new byte[] { });
            }
		}



		#endregion

		/// <summary>
		/// Determines what type of read operation to perform
		/// </summary>
		/// <param name="readOperation">The type of read to perform</param>
		/// <returns>An array of bytes containing the results of the read</returns>
		private ReadOnlyCollection<byte> Read(ReadOperation readOperation)
		{
			switch (readOperation)
			{
				case ReadOperation.ConfigurationFile:
					return new ReadOnlyCollection<byte>(_usbManager.ReadConfigurationFile(ProductId));
				case ReadOperation.FlashPatternTable:
					return new ReadOnlyCollection<byte>(_usbManager.ReadFlashPatternTable(ProductId));
                default:
                    // An unknown read returns an empty collection, and ReadCompleted then exits
                    // early without updating the status bar.
                    return new ReadOnlyCollection<byte>(new byte[] { });
            }
		}

		/// <summary>
		/// Attempts to query for the configuration file header information (FS/FP etc...)
		/// </summary>
		public void QueryConfigurationInformation()
		{
			try
			{
				QueryAsync(QueryOperation.ConfigurationInfo);
			}
			catch (InvalidOperationException exception)
			{
				_statusBarViewModel.UpdateStatusBar(exception);
			}
		}

		/// <summary>
		/// Attempts to query for the flash pattern table header information (Mode/Pattern/Size/Checksum)
		/// </summary>
		public void QueryFlashPatternInformation()
		{
			try
			{
				QueryAsync(QueryOperation.FlashPatternTableInfo);
			}
			catch (InvalidOperationException exception)
			{
				_statusBarViewModel.UpdateStatusBar(exception);
			}
		}

		/// <summary>
		/// Attempts to query for the actively loaded flash pattern table
		/// </summary>
		/// <returns>Returns the flash pattern table header info</returns>
		internal FlashHeader QueryPatternTableInformation()
		{
			// This call is synchronous and runs on the caller's thread. It does not go through
			// IsBusy or the progress events.
			FlashHeader header = new FlashHeader();

			try
			{
				byte[] headerResponse = _usbManager.QueryFlashPatternTableInfo(ProductId);

				// At least 9 bytes are needed because indexes 5 to 8 are read. A shorter reply
				// returns a default header.
				if (headerResponse.Length < 9)
				{
					return header;
				}

				// Both fields are little-endian 16-bit values. For example, bytes 0x34 and 0x12
				// give 0x1234, which is 4660.
				header.Checksum = headerResponse[5] + (headerResponse[6] << 8);
				header.Size = headerResponse[7] + (headerResponse[8] << 8);
			}
			catch (DeviceNotFoundException exception)
			{
				_statusBarViewModel.UpdateStatusBar(exception);
			}

			return header;
		}

		/// <summary>
		/// Attempts to query the product id of the connected device.
		/// </summary>
		public String QueryProductId()
		{
			// Only the first detected device is used. An empty string means that no device was
			// found.
			var devices = new List<UsbDevice>(UsbManager.DetectAlranoHids());

			if (devices.Count > 0)
			{
				return devices[0].ProductId.ToString();
			}

			return String.Empty;
		}

		/// <summary>
		/// Attempts to query for the software version
		/// </summary>
		public void QuerySoftwareVersion()
		{
			try
			{
				QueryAsync(QueryOperation.SoftwareVersion);
			}
			catch (InvalidOperationException exception)
			{
				_statusBarViewModel.UpdateStatusBar(exception);
			}
		}

		/// <summary>
		/// Attempts to read the actively loaded Configuration file
		/// </summary>
		public void ReadConfiguration()
		{
			// Unlike the query wrappers, an InvalidOperationException thrown while busy is not
			// caught here and reaches the caller.
			ReadAsync(ReadOperation.ConfigurationFile);
		}

		/// <summary>
		/// Attempts to read the actively loaded Flash Pattern table
		/// </summary>
		public void ReadFlashPatternTable()
		{
			ReadAsync(ReadOperation.FlashPatternTable);
		}

		private void ShowDisconnectUsbMessage()
		{
			var viewModel = new AlranoDialogWindowViewModel();
			var view = new AlranoDialogWindowView(viewModel, Application.Current.MainWindow);
			viewModel.DefaultButton = 1;
			viewModel.ButtonOneResult = AlranoDialogWindowResult.Ok;
			viewModel.WindowTitle = StatusBarData.ApplicationName;
			viewModel.WindowHeader = "Transfer Completed";
			viewModel.WindowText = "Please disconnect your USB cable before continuing to ensure proper functionality of your system.";
			viewModel.ImageSource = new Uri("pack://application:,,,/Images/usb.png", UriKind.Absolute);
			view.ShowDialog();
		}

		/// <summary>
		/// Writes either a configuration file or a product data file to the program.
		/// 
		/// It is important to note that both types of writes have an optional perform reset parameter.
		/// This parameter should only be set to true if the write is only going to involve the configuration file or product data file.
		/// If a product sync is going to be performed, set perform reset to false. This will allow the applicatoin firmware to
		/// update both targets before resetting the devices.
		/// </summary>
		/// <param name="data">The raw data to be written</param>
		/// <param name="performReset">An option indicating whether the program should reset after performing the write operation</param>
		public void WriteConfiguration(byte[] data, Boolean performReset)
		{
			// TransferCompleted is reset here and set again by the TransmitCompleted handler
			// whether the write succeeded or failed.
			TransferCompleted = false;
			// This flag is read later by the TransmitCompleted handler on the UI thread, so it
			// must be set before the transfer starts.
			DisplayDisconnectUsbMessage = true;
			TransferAsync(WriteOperation.ConfigurationFile, data, performReset);
		}

		/// <summary>
		/// Writes either a configuration file or a product data file to the program.
		/// 
		/// It is important to note that both types of writes have an optional perform reset parameter.
		/// This parameter should only be set to true if the write is only going to involve the configuration file or product data file.
		/// If a product sync is going to be performed, set perform reset to false. This will allow the applicatoin firmware to
		/// update both targets before resetting the devices.
		/// </summary>
		/// <param name="data">The raw data to be written</param>
		/// <param name="performReset">An option indicating whether the program should reset after performing the write operation</param>
		public void WriteFlashPatternTable(byte[] data, Boolean performReset)
		{
			TransferCompleted = false;
			// Flash pattern writes skip the unplug prompt and the cursor reset.
			DisplayDisconnectUsbMessage = false;
			TransferAsync(WriteOperation.FlashPatternTable, data, performReset);
		}

		#region IDisposable

		/// <summary>
		/// Public dispose method to free managed and unmanaged resources. Calls the protected Dispose method with disposing set 
		/// to true.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		protected virtual void Dispose(Boolean disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// Unhook the static events so that when instances of this class are reinstantiated 
					// we don't accidentally register the same event handler multiple times
					PacketTransmitUpdate -= AsynchronousCommunication_PacketTransmitUpdate;
					QueryCompleted -= AsynchronousCommunication_QueryCompleted;
					ReadCompleted -= AsynchronousCommunication_ReadCompleted;
					TransferProgressChanged -= AsynchronousCommunication_TransferProgressChanged;
					TransmitCompleted -= AsynchronousCommunication_TransmitCompleted;

					// The managed UsbManager is released only on the disposing path.
					if (_usbManager != null)
					{
						_usbManager.Dispose();
					}
				}
			}

			// The instance is marked disposed even on the finalizer path, so a later Dispose call
			// does nothing.
			_disposed = true;
		}

		#endregion

		#endregion

		#region Private Methods

		#region Transmit

		protected delegate Boolean TransferWorker(WriteOperation writeOperation, byte[] data, Boolean performReset);

		#endregion

		#region Query

		protected delegate ReadOnlyCollection<byte> QueryWorker(QueryOperation queryOperation);

		#endregion

		#region Read

		protected delegate ReadOnlyCollection<byte> ReadWorker(ReadOperation readOperation);

		#endregion

		/// <summary>
		/// Used to send data to device based on the operation parameter.
		/// </summary>
		/// <param name="writeOperation"></param>
		/// <param name="data"></param>
		/// <param name="performReset"></param>
		/// <returns></returns>
		private Boolean Send(WriteOperation writeOperation, Byte[] data, Boolean performReset)
		{
			switch (writeOperation)
			{
				case WriteOperation.ConfigurationFile:
					return _usbManager.WriteConfigurationFile(ProductId, data, performReset);
				case WriteOperation.FlashPatternTable:
					return _usbManager.WriteFlashPatternTable(ProductId, data, performReset);
				// An unknown operation reports failure, which suppresses the completion message
				// and the unplug prompt.
				default:
					return false;
			}
		}

		#endregion
	}
}
