/*
 * Wraps a CoreState for binding. Index and Name pass through to the state with change
 * notification, and a PlayActivityTone flag is kept in step with the state's activity-tone
 * instruction.
 */
using System;
using System.Collections.ObjectModel;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;

namespace Alrano.Cantrol.ViewModel {
    public class StateViewModel : ViewModelBase {
        #region Fields

        private bool _playActivityTone;
        private readonly CoreState _state;

        #endregion

        #region Properties

        public Int32 Index {
            get { return _state.Index; }
            set {
                if ( value == _state.Index ) {
                    return;
                }
                _state.Index = value;
                OnPropertyChanged( "Index" );
            }
        }

        public Collection<InstructionDisplayHelper> InstructionDisplayHelpers { get; set; }

        public Collection<InstructionBase> Instructions {
            get { return _state.Instructions; }
        }

        public String Name {
            get { return _state.Name; }
            set {
                if ( value == _state.Name ) {
                    return;
                }
                _state.Name = value;
                OnPropertyChanged( "Name" );
            }
        }

        public Boolean PlayActivityTone {
            get { return _playActivityTone; }
            set {
                if ( value == _playActivityTone ) {
                    return;
                }
                // The instruction is added or removed before the flag changes, so if the state
                // call throws, the flag and its notification are left as they were. The device id
                // 66 is fixed here.
                UpdateActivityToneInstructions( value, 66 );
                _playActivityTone = value;
                OnPropertyChanged( "PlayActivityTone" );
            }
        }

        public CoreState State {
            get { return _state; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the initial flag from the state instead of assuming false, so a state that already
        /// carries the instruction shows the tone as enabled.
        /// </summary>
        public StateViewModel( CoreState state ) {
            _state = state;
            _playActivityTone = _state.HasActivityToneInstruction();
        }

        #endregion

        #region Methods

        public override string ToString() {
            // Falls back to the type name when Name is null or empty.
            if ( !String.IsNullOrEmpty( Name ) ) {
                return Name;
            }
            return GetType().ToString();
        }

        /// <summary>
        /// Index 0 gets the OFF label; any other index gets the Press text followed by the number,
        /// so 3 yields Press plus "3". Both setters raise notification only when the value changes.
        /// </summary>
        public void UpdateNameAndIndex( Int32 index ) {
            Index = index;
            Name = ( index == 0 ? Strings.OFF : Strings.Press + index );
        }

        public void UpdateTADisplay( TADirection direction ) {
            if ( _state == null ) {
                return;
            }
            _state.UpdateTADisplay( direction );
        }

        private void UpdateActivityToneInstructions( bool playActivityTone, byte deviceId ) {
            if ( playActivityTone == true ) {
                _state.AddActivityToneInstruction( 4000, deviceId );
            }
            else {
                _state.RemoveActivityToneInstruction();
            }
        }

        #endregion
    }
}
