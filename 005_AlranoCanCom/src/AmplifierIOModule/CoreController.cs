/*
 * Runs a build-and-send job on a thread-pool thread and hands its progress and completion back to
 * the thread that started it, alongside the controller's bindable configuration state.
 * BuildAndSendAsync, under the sync lock, refuses a second start, subscribes to USB packet
 * progress, creates an AsyncOperation kept in ProgressAsyncOperation and begins the BuildAndSend
 * delegate. The packet and build-message handlers post through that operation, so subscribers of
 * the static progress events run on the starting thread's synchronization context. When the worker
 * ends, the completion callback clears the busy flag, unsubscribes from packet progress and posts
 * the completion event carrying any worker exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Deployment.Application;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Windows.Threading;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Lightbar;
using Alrano.CanCom.Output;
using Alrano.CanCom.Properties;
using Alrano.Protocols.Usb;
using Alrano.Utilities;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Interfaces;
using Alrano.Utilities.USB;

namespace Alrano.CanCom.AmplifierIOModule
{
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Guards BuildAndSendIsBusy. The flag is set inside the same lock just after BeginInvoke,
        /// so a worker that finishes instantly blocks in its callback until the flag is set and
        /// cannot clear it first.
        /// </summary>
        protected readonly object sync = new object();

        /// <summary>
        ///     This event is fired when a new hardware is found.
        /// </summary>
        public static event EventHandler NewArmEvent;

        public static event EventHandler UpdateLightbarNonEditablePropertyEvent;

        /// <summary>
        ///     Occurs when a [lightbar added from file open event].
        /// </summary>
        public static event EventHandler<LightbarEventArgs> LightbarAddedFromFileOpenEvent;

        /// <summary>
        ///     Event raised to allow a control to intercept and return the control head device ID.
        /// </summary>
        public static event EventHandler<ControlHeadEventArgs> QueryControlHeadIdentifierEvent;

        /// <summary>
        ///     This event is fired when a Refresh of the Priorities is made.
        /// </summary>
        public static event EventHandler<EventArgs> RefreshPrioritiesEvent;

        /// <summary>
        ///     This event is fired when a new device id is received from a control head.
        /// </summary>
        public static event EventHandler<ControlHeadEventArgs> ControlHeadDeviceIdEvent;

        /// <summary>
        ///     This event is fired when new input packet are received from a control head.
        /// </summary>
        internal static event EventHandler<ControlHeadEventArgs> ControlHeadInputsEvent;

        public static event EventHandler<ActivationKeyEventArgs> ActivationKeyEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Math.Pow returns the double 32768.0, which the cast turns into 32768.
        /// </summary>
        private uint MAX_SIZE = (uint) Math.Pow(2, 15);
        private ArmIdentifier _armIdentifier;
        private string _configVersion;
        private string _configActivationKey;
        private CustomerInfo _customerInfo;
        private bool _displayWarningMessages;
        private bool _hasTaPort;

        internal const int VendorId = 0x107C;

        internal const int MAX_NUMBER_OF_INPUTS = 55;

        public const int DefaultInputIndex = 0;

        #endregion

        #region Constructors (1)

        /// <summary>
        /// The constructor attaches instance handlers to static events, and those events keep a
        /// reference to this instance for as long as the handlers stay attached.
        /// </summary>
        public CoreController()
        {
            // ModuleTable is static, so each new controller replaces the list that every instance
            // shares.
            ModuleTable = new List<byte>();
            CoreControlHead.NewControllerEvent += CoreControlHead_NewControllerEvent;

            InputHosts = new ObservableCollection<InputHost>();
            // The handler is attached while the collection is still empty, so it sees every later
            // addition.
            InputHosts.CollectionChanged += InputHosts_CollectionChanged;

            // ByteOrder and ProductId are static, so constructing any controller resets them for
            // all instances.
            ByteOrder = ByteOrder.LittleEndian;

            ProductId = 16;

            LightbarPage.LightbarRemovedEvent += LightbarPage_LightbarRemovedEvent;
            LightbarPage.LightbarAddedEvent += LightbarPage_LightbarAddedEvent;
            // Assigning through the property rather than the field means the setter's
            // OnPropertyChanged call runs here as it does on later assignments.
            CustomerInfo = new CustomerInfo();
        }

        #endregion

        #region Properties (23)

        public ArmIdentifier ArmIdentifier
        {
            get { return _armIdentifier; }
            set
            {
                _armIdentifier = value;
                OnPropertyChanged("ArmIdentifier");
            }
        }

        public static ByteOrder ByteOrder { get; protected set; }

        public string ConfigurationVersion
        {
            get { return _configVersion; }
            set
            {
                _configVersion = value;
                OnPropertyChanged("ConfigurationVersion");
            }
        }

        public string ConfigurationActivationKey
        {
            get { return _configActivationKey; }
            set
            {
                _configActivationKey = value;
                OnPropertyChanged("ConfigurationActivationKey");
            }
        }

        public static CoreInput CopyInput { get; set; }

        public int CurrentChecksum { get; set; }

        public CustomerInfo CustomerInfo
        {
            get { return _customerInfo; }
            set
            {
                _customerInfo = value;
                OnPropertyChanged("CustomerInfo");
            }
        }

        public static Collection<byte> DefaultFile { get; private set; }

        /// <summary>
        /// The setter copies the value into the application settings but does not call
        /// OnPropertyChanged. The getter reads only the field, so it returns false until the
        /// property is first set, whatever the stored setting holds.
        /// </summary>
        public bool DisplayWarningMessages
        {
            get { return _displayWarningMessages; }
            set
            {
                _displayWarningMessages = value;
                Settings.Default.ShowCopyPasteDialog = value;
            }
        }

        public bool HasTaPort
        {
            get { return _hasTaPort; }
            set
            {
                _hasTaPort = value;
                OnPropertyChanged("HasTaPort");
            }
        }

        protected internal Collection<ITableHeader> Headers { get; private set; }

        public ObservableCollection<InputHost> InputHosts { get; private set; }

        public ObservableCollection<CoreInput> Inputs { get; set; }

        public byte LowPowerDutyCycle { get; set; }

        private static List<byte> ModuleTable { get; set; }


        public ObservableCollection<OutputHost> OutputHosts { get; private set; }

        public static short ProductId { get; private set; }

        public int TemporaryChecksum { get; set; }

        #endregion

        #region Events (5)

        // Occurs when the process is completed, successfully, or terminated due to an error during execution.
        public static event EventHandler<AsyncCompletedEventArgs> BuildAndSendCompleted;

        // Occurs when the data are being sent to the device is updated.
        public static event EventHandler<PacketProgressChangedEventArgs> SendProgressChanged;

        public static event EventHandler<MessagedProgressChangedEventArgs> BuildProgressChanged;

        /// <summary>
        /// In this code it is written only under sync, but callers read it without the lock.
        /// </summary>
        public bool BuildAndSendIsBusy { get; protected internal set; }

        /// <summary>
        ///     Gets the asynchronous operation.
        /// </summary>
        /// <value>
        ///     The asynchronous operation.
        /// </value>
        protected AsyncOperation ProgressAsyncOperation { get; set; }

        #endregion

        #region Methods (42)

        /// <summary>
        /// Throws InvalidOperationException while a previous run is still busy.
        /// CreateOperation(null) captures the current SynchronizationContext, so on a UI thread
        /// every later post returns to that thread; without a context the default one runs posts on
        /// pool threads.
        /// </summary>
        public void BuildAndSendAsync()
        {
            var workerDelegate = new BuildAndSendWorker(BuildAndSend);
            var completedCallback = new AsyncCallback(BuildAndSendCompletedCallback);
            AsyncOperation progressAsyncOperation;

            lock (sync)
            {
                if (BuildAndSendIsBusy)
                {
                    throw new InvalidOperationException(Resources.SendARunningErrorMessage);
                }
                // Subscribes before the worker starts so that no packet progress raised early in
                // the send is missed.
                TellarelUsbCommunication.PacketEvent += Send_PacketEvent;
                progressAsyncOperation = AsyncOperationManager.CreateOperation(null);
                ProgressAsyncOperation = progressAsyncOperation;
                // The AsyncOperation travels as the async state, and that is how the completion
                // callback gets it back.
                workerDelegate.BeginInvoke(completedCallback, progressAsyncOperation);
                BuildAndSendIsBusy = true;
            }
        }

        // This method is invoked from a thread pool thread.
        protected void BuildAndSendCompletedCallback(IAsyncResult result)
        {
            // Defaults to success with no error and no cancellation; it is replaced only when an
            // exception is caught.
            var completedArgs = new AsyncCompletedEventArgs(null, false, null);
            var asyncOp = (AsyncOperation) result.AsyncState;

            try
            {
                // The delegate that started the call is recovered from the AsyncResult. EndInvoke
                // both completes the call and rethrows any exception the worker threw.
                var worker = (BuildAndSendWorker) ((AsyncResult) result).AsyncDelegate;
                worker.EndInvoke(result);
            }
            catch (Exception e)
            {
                // Worker exceptions are reported to subscribers through the Error property of the
                // completion event rather than being thrown on the pool thread.
                completedArgs = new AsyncCompletedEventArgs(e, false, null);
            }
            finally
            {
                // Being in the finally block, the flag is cleared even when the worker failed, so
                // a later BuildAndSendAsync call is not refused.
                lock (sync)
                {
                    BuildAndSendIsBusy = false;
                }
                // Unsubscribing comes before completion is posted because Send_PacketEvent posts
                // through the same operation, which no longer accepts posts once completed.
                TellarelUsbCommunication.PacketEvent -= Send_PacketEvent;
                // PostOperationCompleted ends the AsyncOperation and raises the completion event
                // on the captured context, with a null Error when the worker succeeded.
                asyncOp.PostOperationCompleted(e => OnBuildAndSendCompleted((AsyncCompletedEventArgs) e), completedArgs);
            }
        }

        protected void OnBuildAndSendCompleted(AsyncCompletedEventArgs e)
        {
            // The event is static, so it is raised with a null sender; with no subscribers the
            // call does nothing.
            if (BuildAndSendCompleted != null)
            {
                BuildAndSendCompleted(null, e);
            }
        }

        private void Send_PacketEvent(object sender, ProgressChangedEventArgs e)
        {
            // Keeps the USB layer's percentage and user state unchanged and adds the transfer
            // message and Send mode for the progress display.
            var progress = new PacketProgressChangedEventArgs(e.ProgressPercentage, e.UserState)
            {
                Message = Resources.transferringElipse,
                Mode = PacketMode.Send
            };

            // Post runs OnSendProgressChanged asynchronously on the context captured when the run
            // began, not on the thread that raised the packet event.
            ProgressAsyncOperation.Post(o => OnSendProgressChanged((PacketProgressChangedEventArgs) o), progress);
        }

        private void Build_MessageEvent(object sender, MessagedProgressChangedEventArgs e)
        {
            // The build arguments are forwarded as they are, with only the thread changed through
            // the captured context.
            ProgressAsyncOperation.Post(o => OnBuildProgressChanged((MessagedProgressChangedEventArgs) o), e);
        }

        protected void OnSendProgressChanged(PacketProgressChangedEventArgs e)
        {
            if (SendProgressChanged != null)
            {
                SendProgressChanged(null, e);
            }
        }

        protected void OnBuildProgressChanged(MessagedProgressChangedEventArgs e)
        {
            if (BuildProgressChanged != null)
            {
                BuildProgressChanged(null, e);
            }
        }

        /// <summary>
        /// Gives a subscriber the chance to fill the control head identifier into e; with no
        /// subscriber, e comes back unchanged.
        /// </summary>
        private static void OnShouldGetControlHeadInformation(ControlHeadEventArgs e)
        {
            if (QueryControlHeadIdentifierEvent != null)
            {
                QueryControlHeadIdentifierEvent(null, e);
            }
        }

        #endregion
    }
}
