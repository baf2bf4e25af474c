using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Alrano.Cantrol.Enums;
using Alrano.CanTables.Headers;
using Alrano.WPF.Controls;
using Alrano.Core.Model;
using Alrano.Core.ViewModel;
using Alrano.TransferManagers;
using Alrano.TransferManagers.Usb;

namespace Alrano.Cantrol.Model
{
    /// <summary>
    /// The AsynchronousCommunication class 
    /// provides methods and properties that support 
    /// multithreadedagile programming. This class provides 
    /// functionality for identifying Alrano devices and transferring data to and from Alrano devices.
    /// </summary>
    public class AsynchronousCommunication : IDisposable
    {
        #region Fields
        /// <summary>
        /// Indicates whether or not this instance has been disposed.
        /// This value defaults to FALSE.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// The ViewModelBase class that represents the status bar view.
        /// </summary>
        private readonly StatusBarViewModel _statusBarViewModel;
        /// <summary>
        /// The UsbManager object for sending and receiving information from a USB interface.
        /// </summary>
        private UsbManager _usbManager;
        /// <summary>
        /// The product ID that data is transferred to or from.
        /// </summary>
        private short _productId;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the product ID that is being transferred data to.
        /// </summary>
        public short ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        /// <summary>
        /// Gets or sets a Boolean value that represents if a message stating that the user can remove their
        /// USB cable is displayed.
        /// </summary>
        /// <remarks>
        /// If the flag hard copy is selected while the Usb cable is disconnected then the transfer process
        /// will remain in a non responsive state.  Prompting the user about removing the Usb cable workaround
        /// this issue.
        /// </remarks>
        public bool DisplayDisconnectUsbMessage { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value that represents if a transfer has finished or not.
        /// </summary>
        public bool TransferCompleted { get; protected internal set; }
        #endregion

        /// <summary>
        /// Holds an Object representing a lock to the Busy property.  Used for thread safety.
        /// </summary>
        private readonly object sync = new Object();

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the AsyncCommunication class.
        /// It is provided an instance of the Status Bar View Model which 
        /// Updates all instances of the Status Bar to the statusBarViewModel.StatusText
        /// </summary>
        public AsynchronousCommunication(StatusBarViewModel statusBarViewModel)
        {
            _statusBarViewModel = statusBarViewModel;

            // Each instance owns its UsbManager and disposes it in Dispose.
            _usbManager = new UsbManager();

            // These events are static, so every live instance's handlers run for every instance's
            // operations, and the static event keeps this instance reachable until Dispose removes
            // the handlers.
            PacketTransmitUpdate += AsynchronousCommunication_PacketTransmitUpdate;
            QueryCompleted += AsynchronousCommunication_QueryCompleted;
            ReadCompleted += AsynchronousCommunication_ReadCompleted;
            TransferProgressChanged += AsynchronousCommunication_TransferProgressChanged;
            TransmitCompleted += AsynchronousCommunication_TransmitCompleted;
        }
        #endregion

        #region Events

        #region PacketTransmitUpdate
        /// <summary>
        /// Handles the PacketTransmitUpdate event for AsynchronousCommunication instances.
        /// </summary>
        /// <param name="sender">
        /// The AsynchronousCommunication instance invoking the event.
        /// </param>
        /// <param name="e">
        /// Contains information about the event being activated.
        /// </param>
        private void AsynchronousCommunication_PacketTransmitUpdate(object sender, PacketTransmitEventArgs e)
        {
        }
        #endregion

        #region QueryCompleted
        /// <summary>
        /// Handles the QueryCompleted event for AsynchronousCommunication instances.
        /// </summary>
        /// <param name="sender">
        /// The AsynchronousCommunication instance invoking the event.
        /// </param>
        /// <param name="e">
        /// Contains information about the event being activated.
        /// </param>
        private void AsynchronousCommunication_QueryCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The progress bar is reset whether the query succeeded or failed.
            _statusBarViewModel.ProgressBarValue = 0.0;

            // The sender is null when the query threw a DeviceException, because bytes then keeps
            // its initial null.
            if (sender == null)
                return;

            // The sender is the response bytes, not this instance, because OnQueryCompleted raises
            // the event with the bytes as sender.
            ReadOnlyCollection<byte> bytes = (ReadOnlyCollection<byte>) sender;

            // A zero third byte is taken as a software version reply. The text after the first
            // three bytes is shown; ASCII maps one byte to one character, so Remove(0, 3) drops
            // exactly those three bytes.
            if (bytes[2] == 0)
                _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.SoftwareVersion +
                                                    System.Text.Encoding.ASCII.GetString(new System.Collections.Generic.List<byte>(bytes).ToArray()).Remove(0, 3));
            else
                _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.OperationComplete);
            // This makes WPF re-evaluate command CanExecute now that IsBusy is false.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region ReadCompleted
        /// <summary>
        /// Handles the ReadCompleted event for AsynchronousCommunication instances.
        /// </summary>
        /// <param name="sender">
        /// The AsynchronousCommunication instance invoking the event.
        /// </param>
        /// <param name="e">
        /// Contains data about the event.
        /// </param>
        private void AsynchronousCommunication_ReadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The sender is null after a failed read and empty for an unknown ReadOperation. Both
            // cases leave the status bar unchanged.
            ReadOnlyCollection<byte> bytes = (ReadOnlyCollection<byte>)sender;

            _statusBarViewModel.ProgressBarValue = 0.0;

            if (bytes == null || bytes.Count == 0)
                return;

            _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.OperationComplete);
            // This makes WPF re-evaluate command CanExecute now that IsBusy is false.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region TransmitCompleted
        /// <summary>
        /// Handles the TransmitCompleted event for AsynchronousCommunication instances.
        /// </summary>
        /// <param name="sender">
        /// The AsynchronousCommunication instance invoking the event.
        /// </param>
        /// <param name="e">
        /// Contains data about the event.
        /// </param>
        private void AsynchronousCommunication_TransmitCompleted(object sender, AsyncCompletedEventArgs e)
        {
            _statusBarViewModel.ProgressBarValue = 0.0;
            // This is set even when the transfer failed, because it marks that the operation
            // ended, not that it succeeded.
            TransferCompleted = true;

            // The sender is the boxed success flag from OnTransmitCompleted, not this instance.
            if ((bool)sender)
                _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.OperationComplete);

            // Only WriteConfiguration sets DisplayDisconnectUsbMessage, so the cursor override is
            // cleared only after configuration writes.
            if (DisplayDisconnectUsbMessage)
                System.Windows.Input.Mouse.OverrideCursor = null;

            // The dialog is shown only after a successful configuration write, once the cursor
            // override has been cleared.
            if ((bool)sender && DisplayDisconnectUsbMessage)
                ShowDisconnectUsbMessage();

            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region TransferProgressChanged
        /// <summary>
        /// Handles the TransferProgressChanged event for AsynchronousCommunication instances.
        /// </summary>
        /// <param name="sender">
        /// The AsynchronousCommunication instance invoking the event.
        /// </param>
        /// <param name="e">
        /// Contains information about the event being activated.
        /// </param>
        private void AsynchronousCommunication_TransferProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage is an int and is stored as a double for the progress bar.
            _statusBarViewModel.ProgressBarValue = e.ProgressPercentage;
        }
        #endregion
        #endregion
    
        #region Wrappered Device Events
        /// <summary>
        /// Updates information about the device transmit progress.
        /// </summary>
        public static event EventHandler<PacketTransmitEventArgs> PacketTransmitUpdate;
        /// <summary>
        /// Updates information about the device transfer status progress.
        /// </summary>
        public static event EventHandler<ProgressChangedEventArgs> TransferProgressChanged;
        #endregion

        #region Busy
        /// <summary>
        /// Gets a Boolean value indicating whether the class is busy with another event.
        /// </summary>
        public bool IsBusy { get; protected internal set; }
        #endregion

        #region ProgressAsyncOperation
        /// <summary>
        /// Gets or sets the AsyncOperation instance for this class.
        /// </summary>
        private AsyncOperation ProgressAsyncOperation { get; set;}
        #endregion
        
        #region USB_PacketTransmitEvent
        /// <summary>
        /// Called when the PacketTransmit event is activated by the UsbManager.  This routine
        /// handles the switch back to the main thread.
        /// </summary>
        /// <param name="sender">
        /// The object that activated the event.
        /// </param>
        /// <param name="e">
        /// The packet event arguments.
        /// </param>
        private void USB_PacketTransmitEvent(object sender, PacketTransmitEventArgs e)
        {
            // This runs on the worker thread. Post queues the raise onto the context captured when
            // the operation started, and e travels as the state object.
            ProgressAsyncOperation.Post(delegate(object state)
            {
                OnPacketTransmit((PacketTransmitEventArgs)state);
            }, e);
        }
        /// <summary>
        /// Called to send the event back up to the UI thread.
        /// </summary>
        /// <param name="e">
        /// The progress event arguments.
        /// </param>
        protected static void OnPacketTransmit(PacketTransmitEventArgs e)
        {
            // The static event is raised with a null sender because the static method has no
            // instance.
            if (PacketTransmitUpdate != null)
                PacketTransmitUpdate(null, e);
        }
        #endregion

        #region USB_TransferProgressChangedEvent
        /// <summary>
        /// Called when the Progress event is activated by the UsbManager.  This routine
        /// handles the switch back to the main thread.
        /// </summary>
        /// <param name="sender">
        /// The object that activated the event.
        /// </param>
        /// <param name="e">
        /// The progress event arguments.
        /// </param>
        private void USB_TransferProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            ProgressAsyncOperation.Post(delegate(object state)
            {
                OnTransferProgressChanged((ProgressChangedEventArgs)state);
            }, e);
        }
        /// <summary>
        /// Called to send the event back up to the UI thread.
        /// </summary>
        /// <param name="e">
        /// The progress event arguments.
        /// </param>
        protected static void OnTransferProgressChanged(ProgressChangedEventArgs e)
        {
            if (TransferProgressChanged != null)
                TransferProgressChanged(null, e);
        }
        #endregion

        #region Transmit Region
        #region Event
        /// <summary>
        /// Event raised when the asynchronous operation completes.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> TransmitCompleted;
        #region delegate TransferWorker
        /// <summary>
        /// Delegate that is defined for asynchronous write operations.
        /// </summary>
        protected delegate bool TransferWorker(WriteOperation writeOperation, byte[] data, bool performReset);
        #endregion  
        #endregion

        #region Method
        /// <summary>
        /// Transfers the data to the specified product id asynchronously.
        /// </summary>
        /// <param name="writeOperation">
        /// The flash write operation to perform.
        /// </param>
        /// <param name="data">
        /// The data to transfer.
        /// </param>
        /// <param name="performReset">
        /// A Boolean value that determines whether or not the system resets upon completion.
        /// </param>
        public void TransferAsync(WriteOperation writeOperation, byte[] data, bool performReset)
        {
            TransferWorker tw = Send;
            AsyncCallback cb = TransferCompletedCallback;

            // The lock makes the busy check and the setting of IsBusy one step, so two callers
            // cannot both start an operation. The completion callback takes the same lock to clear
            // IsBusy, so it cannot clear the flag before it is set here, even if the worker
            // finishes first.
            lock (sync)
            {
                if (IsBusy)
                    throw new InvalidOperationException(Cantrol.Properties.Strings.TransferInProgress);

                //Setup the ProgressChanged event for the USB interface.
                UsbManager.ProgressChangedEvent += USB_TransferProgressChangedEvent;
                // ProgressChangedEvent and PacketTransmitEvent are reached through the UsbManager
                // type, so they are static. They are attached only after the busy check, stay
                // attached only while an operation runs, and the completion callback removes them.
                UsbManager.PacketTransmitEvent += USB_PacketTransmitEvent;

                // CreateOperation captures the SynchronizationContext of the calling thread. Every
                // Post and PostOperationCompleted for this operation runs there, so this method
                // must be called from the UI thread for the handlers to touch WPF objects.
                AsyncOperation ao = AsyncOperationManager.CreateOperation(null);
                this.ProgressAsyncOperation = ao;

                //Begin the asynchronous write operation.
                _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.TransferringEllipsis);

                //Start the asynchronous operation.
                tw.BeginInvoke(writeOperation, data, performReset, cb, ao);

                // This is set inside the lock after BeginInvoke. The callback blocks on the same
                // lock, so it always sees true before clearing it.
                IsBusy = true;
            }
        }
        protected void TransferCompletedCallback(IAsyncResult result)
        {
            // This is the result when nothing was caught: no error, not cancelled, no user state.
            AsyncCompletedEventArgs result2 = new AsyncCompletedEventArgs(null, false, null);
            AsyncOperation ao = result != null ? (AsyncOperation)result.AsyncState : null;

            bool transmitSuccess = false;

            try
            {
                // EndInvoke needs the delegate that began the call, and it is recovered from the
                // remoting AsyncResult. Any exception thrown in Send is rethrown here and
                // caught below.
                TransferWorker tw = (TransferWorker)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate;
                transmitSuccess = tw.EndInvoke(result);

            }
            catch (DeviceException deviceException)
            {
                result2 = new AsyncCompletedEventArgs(deviceException, false, null);
                // This callback runs on a thread-pool thread, so this status update is made off
                // the UI thread, not through the posted completion.
                _statusBarViewModel.UpdateStatusBar(deviceException);
            }
            catch (Exception exception)
            {
                // Any other exception also becomes the completion error, so it does not leave this callback.
                result2 = new AsyncCompletedEventArgs(exception, false, null);
            }
            finally
            {
                // IsBusy is cleared before the completion is posted, so the TransmitCompleted
                // handlers may start a new operation straight away.
                lock (sync)
                {
                    IsBusy = false;
                }

                //Unassign the events.
                UsbManager.ProgressChangedEvent -= USB_TransferProgressChangedEvent;
                UsbManager.PacketTransmitEvent -= USB_PacketTransmitEvent;

                // PostOperationCompleted ends the AsyncOperation, and any later Post on it throws.
                // The USB events are detached above first, so no progress update reaches a
                // finished operation.
                if (ao != null)
                    ao.PostOperationCompleted(delegate(object e)
                    {
                        // transmitSuccess is captured by the closure and passed on as the event
                        // sender. It stays false when EndInvoke threw.
                        OnTransmitCompleted((AsyncCompletedEventArgs)e, transmitSuccess);
                    }, result2);
            }
        }
        protected static void OnTransmitCompleted(AsyncCompletedEventArgs e, bool transmissionSuccessful)
        {
            if (TransmitCompleted != null)
                TransmitCompleted(transmissionSuccessful, e);
        }
        #endregion
        #endregion

        #region Query Region
        #region Event
        /// <summary>
        /// Event raised when the asynchronous Query operation completes.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> QueryCompleted;
        #region delegate QueryWorker
        /// <summary>
        /// Delegate that is defined for asynchronous query operations.
        /// </summary>
        protected delegate ReadOnlyCollection<byte> QueryWorker(QueryOperation queryOperation);
        #endregion  
        #endregion

        #region Method
        /// <summary>
        /// Queries a control head device for the specified operation.
        /// </summary>
        /// <param name="queryOperation">
        /// The query operation to perform.
        /// </param>
        public void QueryAsync(QueryOperation queryOperation)
        {
            QueryWorker qw = Query;
            AsyncCallback cb = QueryCompletedCallback;

            // As in TransferAsync, the lock keeps the busy check and the setting of IsBusy
            // together.
            lock (sync)
            {
                if (IsBusy)
                    throw new InvalidOperationException(Cantrol.Properties.Strings.TransferInProgress);

                //Setup the ProgressChanged event for the USB interface.
                UsbManager.ProgressChangedEvent += USB_TransferProgressChangedEvent;
                // As in TransferAsync, these handlers stay attached on the static UsbManager events
                // until QueryCompletedCallback detaches them.
                UsbManager.PacketTransmitEvent += USB_PacketTransmitEvent;

                AsyncOperation ao = AsyncOperationManager.CreateOperation(null);
                this.ProgressAsyncOperation = ao;

                //Begin the asynchronous Query operation.
                _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.QueryingEllipsis);

                //Start the asynchronous operation.
                qw.BeginInvoke(queryOperation, cb, ao);

                IsBusy = true;
            }
        }
        protected void QueryCompletedCallback(IAsyncResult result)
        {
            AsyncCompletedEventArgs result2 = new AsyncCompletedEventArgs(null, false, null);
            AsyncOperation ao = result != null ? (AsyncOperation)result.AsyncState : null;

            ReadOnlyCollection<byte> bytes = null;

            try
            {
                // Exceptions from Query are rethrown by EndInvoke. On a DeviceException, bytes
                // stays null and handlers receive a null sender.
                QueryWorker qw = (QueryWorker)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate;
                bytes = qw.EndInvoke(result);
            }
            catch (DeviceException deviceException)
            {
                result2 = new AsyncCompletedEventArgs(deviceException, false, null);
                _statusBarViewModel.UpdateStatusBar(deviceException);
            }
            catch (Exception exception)
            {
                // Any other exception also becomes the completion error, so it does not leave this callback.
                result2 = new AsyncCompletedEventArgs(exception, false, null);
            }
            finally
            {
                // IsBusy is cleared before the completion is posted, so QueryCompleted handlers
                // can start another operation.
                lock (sync)
                {
                    IsBusy = false;
                }
                //Unassign the events.
                UsbManager.ProgressChangedEvent -= USB_TransferProgressChangedEvent;
                UsbManager.PacketTransmitEvent -= USB_PacketTransmitEvent;

                if (ao != null)
                    ao.PostOperationCompleted(delegate(object e)
                    {
                        OnQueryCompleted((AsyncCompletedEventArgs)e, bytes);
                    }, result2);
            }
        }
        protected static void OnQueryCompleted(AsyncCompletedEventArgs e, ReadOnlyCollection<byte> bytes)
        {
            if (QueryCompleted != null)
                QueryCompleted(bytes, e);
        }
        #endregion
        #endregion

        #region Read Region
        #region Event
        /// <summary>
        /// Event raised when the asynchronous Read operation completes.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> ReadCompleted;
        #region delegate ReadWorker
        /// <summary>
        /// Delegate that is defined for asynchronous read operations.
        /// </summary>
        protected delegate ReadOnlyCollection<byte> ReadWorker(ReadOperation readOperation);
        #endregion  
        #endregion

        #region Method
        /// <summary>
        /// Starts the ReadAsync approach to transferring the configuration file.
        /// </summary>
        public void ReadAsync(ReadOperation readOperation)
        {
            ReadWorker rw = Read;
            AsyncCallback cb = ReadCompletedCallback;

            // As in TransferAsync, the lock keeps the busy check and the setting of IsBusy
            // together. A busy instance reports ReadInProgress, even when a write or query is what
            // is running.
            lock (sync)
            {
                if (IsBusy)
                    throw new InvalidOperationException(Cantrol.Properties.Strings.ReadInProgress);

                //Setup the ProgressChanged event for the USB interface.
                UsbManager.ProgressChangedEvent += USB_TransferProgressChangedEvent;
                // As in TransferAsync, these handlers stay attached until ReadCompletedCallback
                // detaches them.
                UsbManager.PacketTransmitEvent += USB_PacketTransmitEvent;

                AsyncOperation ao = AsyncOperationManager.CreateOperation(null);
                this.ProgressAsyncOperation = ao;

                //Begin the asynchronous read operation.
                _statusBarViewModel.UpdateStatusBar(Cantrol.Properties.Strings.ReadingEllipsis);

                //Start the asynchronous operation.
                rw.BeginInvoke(readOperation, cb, ao);

                IsBusy = true;
            }
        }
        protected void ReadCompletedCallback(IAsyncResult result)
        {
            AsyncCompletedEventArgs result2 = new AsyncCompletedEventArgs(null, false, null);
            AsyncOperation ao = result != null ? (AsyncOperation)result.AsyncState : null;

            ReadOnlyCollection<byte> bytes = null;

            try
            {
                ReadWorker rw = (ReadWorker)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate;
                // The returned collection is wrapped again here. If EndInvoke throws, bytes stays
                // null.
                bytes = new ReadOnlyCollection<byte>(rw.EndInvoke(result));

            }
            catch (DeviceException deviceException)
            {
                result2 = new AsyncCompletedEventArgs(deviceException, false, null);
                _statusBarViewModel.UpdateStatusBar(deviceException);
            }
            catch (Exception exception)
            {
                // Any other exception also becomes the completion error, so it does not leave this callback.
                result2 = new AsyncCompletedEventArgs(exception, false, null);
            }
            finally
            {
                // IsBusy is cleared before the completion is posted, so ReadCompleted handlers can
                // start another operation.
                lock (sync)
                {
                    IsBusy = false;
                }

                //Unassign the events.
                UsbManager.ProgressChangedEvent -= USB_TransferProgressChangedEvent;
                UsbManager.PacketTransmitEvent -= USB_PacketTransmitEvent;

                if (ao != null)
                    ao.PostOperationCompleted(delegate(object e)
                    {
                        OnReadCompleted((AsyncCompletedEventArgs)e, bytes);
                    }, result2);
            }
        }
        protected static void OnReadCompleted(AsyncCompletedEventArgs e, ReadOnlyCollection<byte> bytes)
        {
            if (ReadCompleted != null)
                ReadCompleted(bytes, e);
        }
        #endregion
        #endregion

        #region Transmit Methods
        /// <summary>
        /// Sends data over the Usb connection.
        /// </summary>
        /// <param name="writeOperation">
        /// The flash write operation to perform.
        /// </param>
        /// <param name="data">
        /// The data to transfer.
        /// </param>
        /// <param name="performReset">
        /// Sets whether or not the system resets upon transfer completion.
        /// </param>
        /// <returns>
        /// True if the transfer finished successfully; otherwise, false.
        /// </returns>
        private bool Send(WriteOperation writeOperation, byte[] data, bool performReset)
        {
            switch (writeOperation)
            {
                case WriteOperation.ConfigurationFile:
                    return _usbManager.WriteConfigurationFile(ProductId, data, performReset);
                case WriteOperation.FlashPatternTable:
                    return _usbManager.WriteFlashPatternTable(ProductId, data, performReset);
            }

            // A WriteOperation not handled above counts as a failed transfer.
            return false;
        }
        /// <summary>
        /// Queries a control head device for the specified operation.
        /// </summary>
        /// <param name="queryOperation">
        /// The query operation to perform.
        /// </param>
        /// <returns>
        /// The results of the query operation.
        /// </returns>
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
            }

            // An unknown QueryOperation yields an empty collection, not null.
            return new ReadOnlyCollection<byte>(new byte[0]);
        }
        /// <summary>
        /// Reads data from a device using a Usb connection.
        /// </summary>
        /// <param name="readOperation">
        /// The flash read operation to perform.
        /// </param>
        /// <returns>
        /// The data read from the device.
        /// </returns>
        private ReadOnlyCollection<byte> Read(ReadOperation readOperation)
        {
            switch (readOperation)
            {
                case ReadOperation.ConfigurationFile:
                    return new ReadOnlyCollection<byte>(_usbManager.ReadConfigurationFile(ProductId));
                case ReadOperation.FlashPatternTable:
                    return new ReadOnlyCollection<byte>(_usbManager.ReadFlashPatternTable(ProductId));
            }

            // An unknown ReadOperation yields an empty collection, which the ReadCompleted handler
            // ignores.
            return new ReadOnlyCollection<byte>(new byte[0]);
        }

        /// <summary>
        /// Queries the configuration section information of a control head.
        /// </summary>
        public void QueryConfigurationInformation()
        {
            // The busy check in QueryAsync throws InvalidOperationException, which is shown on the
            // status bar instead of reaching the caller.
            try
            {
                QueryAsync(QueryOperation.ConfigurationInfo);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                _statusBarViewModel.UpdateStatusBar(invalidOperationException);
            }
        }

        /// <summary>
        /// Queries a USB module for its version number.
        /// </summary>
        /// <returns>
        /// The version number of the USB module.
        /// </returns>
        public string QueryDeviceVersion()
        {
            // Only the first detected device is used. With no device, an empty string is returned.
            System.Collections.Generic.List<UsbDevice> UsbDevicesList = new System.Collections.Generic.List<UsbDevice>(UsbManager.DetectAlranoHids());
            if (UsbDevicesList.Count > 0)
                return UsbDevicesList[0].VersionNumber.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// This event method queries the flash pattern table information.
        /// </summary>
        public void QueryFlashPatternInformation()
        {
            // A busy instance is reported on the status bar instead of throwing.
            try
            {
                QueryAsync(QueryOperation.FlashPatternTableInfo);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                _statusBarViewModel.UpdateStatusBar(invalidOperationException);
            }
        }

        /// <summary>
        /// This event method queries the pattern table information.
        /// </summary>
        internal FlashHeader QueryPatternTableInformation()
        {
            FlashHeader flashHeader = new FlashHeader();

            try
            {
                // This call is synchronous on the caller's thread and does not go through IsBusy.
                byte[] data = _usbManager.QueryFlashPatternTableInfo(ProductId);

                // Indexes 5 to 8 are read below, so shorter replies return the default header.
                if (data.Length < 9)
                    return flashHeader;

                // Both values are 16-bit little-endian. For example, data[5] = 0x34 and data[6] =
                // 0x12 give 0x1234, which is 4660.
                flashHeader.Checksum = data[5] + (data[6] << 8);
                flashHeader.Size = data[7] + (data[8] << 8);
            }
            catch (DeviceNotFoundException deviceNotFoundException)
            {
                // Only DeviceNotFoundException is reported here; any other exception reaches the
                // caller.
                _statusBarViewModel.UpdateStatusBar(deviceNotFoundException);
            }

            return flashHeader;
        }

        /// <summary>
        /// Queries a USB module for its product ID.
        /// </summary>
        /// <returns>
        /// The product ID.
        /// </returns>
        public string QueryProductId()
        {
            // Only the first detected device is used. With no device, an empty string is returned.
            System.Collections.Generic.List<UsbDevice> UsbDevicesList = new System.Collections.Generic.List<UsbDevice>(UsbManager.DetectAlranoHids());
            if (UsbDevicesList.Count > 0)
                return UsbDevicesList[0].ProductId.ToString();
            else
                return string.Empty;
        }
        /// <summary>
        /// This event method queries the software version.
        /// </summary>
        public void QuerySoftwareVersion()
        {
            // A busy instance is reported on the status bar instead of throwing.
            try
            {
                QueryAsync(QueryOperation.SoftwareVersion);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                _statusBarViewModel.UpdateStatusBar(invalidOperationException);
            }
        }

        /// <summary>
        /// Transfers the configuration from a control head back to the program.
        /// </summary>
        /// <param name="productId">
        /// The product ID to read data from.
        /// </param>
        public void ReadConfiguration(Byte productId)
        {
            // The byte widens to the short ProductId before the read starts, because Read uses
            // ProductId.
            this.ProductId = productId;
            ReadAsync(ReadOperation.ConfigurationFile);
        }

        /// <summary>
        /// Transfers the flash pattern table from a control head back to the program.
        /// </summary>
        /// <param name="productId">
        /// The product ID to read data from.
        /// </param>
        public void ReadFlashPatternTable(Byte productId)
        {
            this.ProductId = productId;
            ReadAsync(ReadOperation.FlashPatternTable);
        }

        /// <summary>
        /// Displays a message indicating that the USB cable can be unplugged from
        /// the controller if the flag hard copy was in use.
        /// </summary>
        private void ShowDisconnectUsbMessage()
        {
            AlranoDialogWindowViewModel m = new AlranoDialogWindowViewModel();
            // The main window owns the dialog. The dialog is created from the TransmitCompleted
            // handler, which runs on the context captured at the start of the transfer.
            AlranoDialogWindowView w = new AlranoDialogWindowView(m, System.Windows.Application.Current.MainWindow);
            // The default button is button one, which returns Ok.
            m.DefaultButton = 1;
            m.ButtonOneResult = AlranoDialogWindowResult.Ok;
            m.WindowTitle = ApplicationData.ApplicationName;
            m.WindowHeader = "Transfer Completed";
            m.WindowText = "Please disconnect your USB cable before continuing to ensure proper functionality of your system.";
            m.ImageSource = new Uri("pack://application:,,,/Images/usb.png", UriKind.Absolute);

            // ShowDialog blocks until the user closes the prompt, so InvalidateRequerySuggested in
            // the handler runs only after that.
            w.ShowDialog();
        }

        /// <summary>
        /// Selects and transfers data to a control head device only within the configuration
        /// area.  (Transfer method is asynchronous.)
        /// </summary>
        /// <param name="data">
        /// The data to transfer.
        /// </param>
        /// <param name="performReset">
        /// This flag sets whether or not the system will be reset at the end of the transfer.
        /// </param>
        /// <param name="productId">
        /// This routine will determine if a product ID is supplied.  If a product ID is supplied
        /// it will transfer the data to that product ID rather than the product ID that is stored
        /// in the current program.
        /// </param>
        public void WriteConfiguration(byte[] data, bool performReset, byte productId)
        {
            // This is reset before the transfer starts, so it reads false until the
            // TransmitCompleted handler sets it.
            TransferCompleted = false;
            // Configuration writes ask the user to unplug the cable after success; flash pattern
            // writes do not.
            DisplayDisconnectUsbMessage = true;

            // A product ID of zero keeps the stored ProductId as the target.
            ProductId = productId == 0 ? (byte)ProductId : productId;

            TransferAsync(WriteOperation.ConfigurationFile, data, performReset);
        }
        /// <summary>
        /// Transfers a flash pattern file to a control head device.  (Transfer
        /// method is asynchronous.)
        /// </summary>
        /// <param name="data">
        /// The data to be transferred.
        /// </param>
        /// <param name="performReset">
        /// A Boolean value that determines whether or not the system resets once the transfer has completed.
        /// </param>
        /// <param name="productId">
        /// The product ID to transfer data to.
        /// </param>
        public void WriteFlashPatternTable(byte[] data, bool performReset, byte productId)
        {
            TransferCompleted = false;
            // Flash pattern writes skip the disconnect prompt and the cursor reset in the
            // TransmitCompleted handler.
            DisplayDisconnectUsbMessage = false;

            // A product ID of zero keeps the stored ProductId as the target.
            ProductId = productId == 0 ? (byte)ProductId : productId;

            TransferAsync(WriteOperation.FlashPatternTable, data, performReset);
        }
        #endregion
        
        #region Destructors/Dispose
        /// <summary>
        /// When this instance of this object is about to be destroyed,
        /// ensures that its memory is freed up to prevent memory leaks.
        /// </summary>
        /// <remarks>
        /// This method is implementing IDisposable.
        /// Calls Dispose(true), which releases managed resources.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because all cleanup has already run.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// True to release managed resources; otherwise, false.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // A repeat call does nothing, so the static events are detached once and the
            // UsbManager is disposed once.
            if (!_disposed)
            {
                //If disposing equals TRUE, dispose managed resources and objects.
                if (disposing)
                {
                    //----------------------------------------
                    // PacketTransmitUpdate
                    PacketTransmitUpdate -= AsynchronousCommunication_PacketTransmitUpdate;
                    // QueryCompleted
                    QueryCompleted -= AsynchronousCommunication_QueryCompleted;
                    // ReadCompleted
                    ReadCompleted -= AsynchronousCommunication_ReadCompleted;
                    // TransferProgressChanged
                    TransferProgressChanged -= AsynchronousCommunication_TransferProgressChanged;
                    // TransmitCompleted
                    TransmitCompleted -= AsynchronousCommunication_TransmitCompleted;
                    //----------------------------------------

                    // If usbManager is initialized dispose of it.
                    if (_usbManager != null)
                        _usbManager.Dispose();
                }

                //Confirm the disposal of this object.
                _disposed = true;
            }
        }
        #endregion

    }
}
