/*
 * Offers a shutdown-time choice as a list of fixed labels and maps the selected label to and from
 * the HoldTime of the configuration's input at index 50. The constructor reads the current
 * HoldTime into the selection without writing it back. Each later selection change writes the
 * matching HoldTime before notifying the view.
 */
using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Headers;
using Alrano.Cantrol.Model;
using Alrano.Core.ViewModel;

namespace Alrano.Cantrol.ViewModel {
    public class SystemSettingsViewModel : ViewModelBase {

        #region Fields

        private readonly CantrolConfiguration _configuration;
        private Boolean _disposed;
        private ProgramViewModel _owner;

        #region Shutdown Time
        private const String shutdownTime0 = "Instant";
        private const String shutdownTime1 = "1 minute";
        private const String shutdownTime5 = "5 minutes";
        private const String shutdownTime10 = "10 minutes";
        private const String shutdownTime20 = "20 minutes";
        private const String shutdownTime30 = "30 minutes";
        private const String shutdownTime60 = "1 hour";
        private const String shutdownTime120 = "2 hours";
        private const String shutdownTime180 = "3 hours";
        private const String shutdownTime240 = "4 hours";

        /// <summary>
        /// Stays null when the stored HoldTime matches no entry, so no label appears selected.
        /// </summary>
        private String _selectedShutdownTime;
        /// <summary>
        /// Builds a new collection in fixed ascending order on each read. The constants are also
        /// the switch keys below, so changing a label's text changes both what is shown and the
        /// mapping.
        /// </summary>
        public Collection<string> AvailableShutdownTimes {
            get {
                return new Collection<string> { shutdownTime0, shutdownTime1, shutdownTime5, shutdownTime10, shutdownTime20, shutdownTime30,
            shutdownTime60, shutdownTime120, shutdownTime180, shutdownTime240};
            }
        }

        public String SelectedShutdownTime {
            get { return _selectedShutdownTime; }
            set {
                // Null is ignored, so clearing the selection in the view never changes the stored
                // HoldTime.
                if ( value == null ) {
                    return;
                }
                if ( value == _selectedShutdownTime ) {
                    return;
                }
                UpdateSelectedShutdownTime( value );
                _selectedShutdownTime = value;
                OnPropertyChanged( "SelectedShutdownTime" );
            }
        }

        /// <summary>
        /// Matches the exact HoldTime: 500 selects "5 minutes", while a value such as 250 matches
        /// no case and leaves the selection unset. Sets the field directly, so nothing is written
        /// back and no notification is raised during construction.
        /// </summary>
        void GetShutdownTime() {

            switch( _configuration.Controller.Inputs[50].HoldTime ) {
                case 1:
                    _selectedShutdownTime = shutdownTime0;
                    break;
                case 100:
                    _selectedShutdownTime = shutdownTime1;
                    break;
                case 500:
                    _selectedShutdownTime = shutdownTime5;
                    break;
                case 1000:
                    _selectedShutdownTime = shutdownTime10;
                    break;
                case 2000:
                    _selectedShutdownTime = shutdownTime20;
                    break;
                case 3000:
                    _selectedShutdownTime = shutdownTime30;
                    break;
                case 6000:
                    _selectedShutdownTime = shutdownTime60;
                    break;
                case 12000:
                    _selectedShutdownTime = shutdownTime120;
                    break;
                case 18000:
                    _selectedShutdownTime = shutdownTime180;
                    break;
                case 24000:
                    _selectedShutdownTime = shutdownTime240;
                    break;
            }
        }

        /// <summary>
        /// Inverse of GetShutdownTime, pairing for example "1 hour" with 6000. A label outside the
        /// list matches no case and leaves HoldTime unchanged, though the setter still stores and
        /// announces it.
        /// </summary>
        void UpdateSelectedShutdownTime( String value ) {
            switch( value ) {
                case shutdownTime0:
                    _configuration.Controller.Inputs[50].HoldTime = 1;
                    break;
                case shutdownTime1:
                    _configuration.Controller.Inputs[50].HoldTime = 100;
                    break;
                case shutdownTime5:
                    _configuration.Controller.Inputs[50].HoldTime = 500;
                    break;
                case shutdownTime10:
                    _configuration.Controller.Inputs[50].HoldTime = 1000;
                    break;
                case shutdownTime20:
                    _configuration.Controller.Inputs[50].HoldTime = 2000;
                    break;
                case shutdownTime30:
                    _configuration.Controller.Inputs[50].HoldTime = 3000;
                    break;
                case shutdownTime60:
                    _configuration.Controller.Inputs[50].HoldTime = 6000;
                    break;
                case shutdownTime120:
                    _configuration.Controller.Inputs[50].HoldTime = 12000;
                    break;
                case shutdownTime180:
                    _configuration.Controller.Inputs[50].HoldTime = 18000;
                    break;
                case shutdownTime240:
                    _configuration.Controller.Inputs[50].HoldTime = 24000;
                    break;
            }
        }

        #endregion Shutdown Time

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The owner's configuration must already hold the input at index 50, because
        /// GetShutdownTime reads it immediately.
        /// </summary>
        public SystemSettingsViewModel( ProgramViewModel owner ) {
            _owner = owner;
            _configuration = _owner.Configuration;

            GetShutdownTime();
        }

        #endregion Constructors

        #region IDisposable

        /// <summary>
        /// Only records disposal; this class attaches no handlers, so nothing needs releasing.
        /// </summary>
        protected override void Dispose( Boolean disposing ) {
            if ( !_disposed ) {
                _disposed = true;
            }
            base.Dispose( disposing );
        }

        #endregion IDisposable
    }
}
