/*
 * Finds the constraints tied to one input state for each constrained setting, and cleans up the
 * controller. Six deferred LINQ queries scan the constraint children of a front or rear TA flash
 * pattern, or of a boolean setting. Each yields a Helper pairing that owner with every constraint
 * whose selected input has the given physical ID and whose selected state has the given ordinal
 * index. Dispose detaches the controller's event handlers and disposes every state of every input
 * in every input host. OnPropertyChanged raises PropertyChanged for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Lightbar;
using Alrano.CanCom.Output;
using Alrano.CanCom.State;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.Protocols.Usb;
using Alrano.Utilities;
using Alrano.Utilities.Interfaces;
using WpfMessageBox = System.Windows.MessageBox;

namespace Alrano.CanCom.AmplifierIOModule {
	/// <summary>
	/// Responsible for communication to and from the USB Module.
	/// </summary>
	public partial class CoreController : IDisposable, INotifyPropertyChanged {
		/// <summary>
		/// Both fields are static, so one value is shared by every CoreController instance; they
		/// start at 0 and false.
		/// </summary>
		private static int _lightbarLength = 0;
		private static bool _autoHighLow = false;

		#region Delete Constraints
		/// <summary>
		/// Returns pairs rather than removing anything, so the caller can take each Constraint off
		/// its Constrained owner. Example: physicalId 3 and stateIndexToRemove 1 match a constraint
		/// on input 3, state 1. They do not match one on state 2 or one with no state selected. The
		/// null checks come before the member reads, so constraints with unset selections are
		/// skipped.
		/// </summary>
		private IEnumerable<Helper> GetFrontLightbarTAFlashPatternConstraintsToDelete(byte physicalId, TAFlashPattern frontLightbarTAFlashPattern, int stateIndexToRemove) {
			// The query is deferred: Children is read each time the result is enumerated, not when
			// this method returns.
			return from constraint in frontLightbarTAFlashPattern.Constraint.Children
				   where frontLightbarTAFlashPattern.Constraint.Children.Count() > 0
							&& (constraint as CoreConstraint).SelectedInput != null
							&& (constraint as CoreConstraint).SelectedState != null
							&& (constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId
							&& (constraint as CoreConstraint).SelectedState.OrdinalIndex == stateIndexToRemove
				   select new Helper { Constrained = frontLightbarTAFlashPattern, Constraint = constraint };
		}

		/// <summary>
		/// Same match rule as the front query, applied to the rear flash pattern.
		/// </summary>
		private IEnumerable<Helper> GetRearLightbarTAFLashPatternConstraintsToDelete(byte physicalId, TAFlashPattern rearLightbarTAFlashPattern, int stateIndexToRemove) {
			return from constraint in rearLightbarTAFlashPattern.Constraint.Children
				   where rearLightbarTAFlashPattern.Constraint.Children.Count() > 0
						&& (constraint as CoreConstraint).SelectedInput != null
						&& (constraint as CoreConstraint).SelectedState != null
						&& (constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId
						&& (constraint as CoreConstraint).SelectedState.OrdinalIndex == stateIndexToRemove
				   select new Helper { Constrained = rearLightbarTAFlashPattern, Constraint = constraint };
		}

		/// <summary>
		/// Same match rule for the backlight intensity flag; the indicator, cruise light and
		/// activity tone queries below follow it too.
		/// </summary>
		private IEnumerable<Helper> GetBacklightIntensityConstraintsToDelete(byte physicalId, ConstrainedPrimitiveType<bool> enableControlHeadBacklightIntensity, int stateIndexToRemove) {
			return from constraint in enableControlHeadBacklightIntensity.Constraint.Children
				   where enableControlHeadBacklightIntensity.Constraint.Children.Count() > 0
							&& (constraint as CoreConstraint).SelectedInput != null
							&& (constraint as CoreConstraint).SelectedState != null
							&& (constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId
							&& (constraint as CoreConstraint).SelectedState.OrdinalIndex == stateIndexToRemove
				   select new Helper { Constrained = enableControlHeadBacklightIntensity, Constraint = constraint };
		}

		private IEnumerable<Helper> GetIndicatorIntensityConstraintsToDelete(byte physicalId, ConstrainedPrimitiveType<bool> enableControlHeadIndicatorIntensity, int stateIndexToRemove) {
			return from constraint in enableControlHeadIndicatorIntensity.Constraint.Children
				   where enableControlHeadIndicatorIntensity.Constraint.Children.Count() > 0
							&& (constraint as CoreConstraint).SelectedInput != null
							&& (constraint as CoreConstraint).SelectedState != null
							&& (constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId
							&& (constraint as CoreConstraint).SelectedState.OrdinalIndex == stateIndexToRemove
				   select new Helper { Constrained = enableControlHeadIndicatorIntensity, Constraint = constraint };
		}

		private IEnumerable<Helper> GetCruiseLightIntensityConstratinsToDelete(byte physicalId, ConstrainedPrimitiveType<bool> enableCruiseLightIntensity, int stateIndexToRemove) {
			return from constraint in enableCruiseLightIntensity.Constraint.Children
				   where enableCruiseLightIntensity.Constraint.Children.Count() > 0
							&& (constraint as CoreConstraint).SelectedInput != null
							&& (constraint as CoreConstraint).SelectedState != null
							&& (constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId
							&& (constraint as CoreConstraint).SelectedState.OrdinalIndex == stateIndexToRemove
				   select new Helper { Constrained = enableCruiseLightIntensity, Constraint = constraint };
		}

		private IEnumerable<Helper> GetActivityToneConstraintsToDelete(byte physicalId, ConstrainedPrimitiveType<bool> enableActivityTone, int stateIndexToRemove) {
			return from constraint in enableActivityTone.Constraint.Children 
				   where enableActivityTone.Constraint.Children.Count() > 0
							&& (constraint as CoreConstraint).SelectedInput != null
							&& (constraint as CoreConstraint).SelectedState != null
							&& (constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId
							&& (constraint as CoreConstraint).SelectedState.OrdinalIndex == stateIndexToRemove
				   select new Helper { Constrained = enableActivityTone, Constraint = constraint };
		}
		#endregion Delete Constraints

		#region IDisposable Members
		/// <summary>
		/// Implements the Dispose() method to cleanup unmanaged resources.
		/// </summary>
		public void Dispose() {
			// Dispose(true) runs the managed cleanup, and SuppressFinalize tells the runtime that
			// no finalizer call is needed for this object.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases object references.
		/// </summary>
		/// <param name="disposing">Indicates if the dispose method is disposing.</param>
		protected virtual void Dispose(Boolean disposing) {
			if (disposing) {
				// Detaching each handler stops the publishers from calling this controller and
				// from keeping it reachable after disposal.
				CoreControlHead.NewControllerEvent -= CoreControlHead_NewControllerEvent;
				LightbarPage.LightbarRemovedEvent -= LightbarPage_LightbarRemovedEvent;
				LightbarPage.LightbarAddedEvent -= LightbarPage_LightbarAddedEvent;
				TellarelUsbCommunication.PacketEvent -= Send_PacketEvent;
				// Walks the nested host, input and state collections and disposes only the states;
				// inputs and hosts are not disposed here.
				foreach (InputHost inputHost in InputHosts) {
					foreach (CoreInput input in inputHost.Inputs) {
						foreach (CoreState state in input.States) {
							state.Dispose();
						}
					}
				}
			}
		}
		#endregion IDisposable Members

		#region INotifyPropertyChanged Members
		/// <summary>
		/// Occurs when the value of a property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Invokes the PropertChanged event.
		/// </summary>
		/// <param name="propName">The name of the property changing.</param>
		private void OnPropertyChanged(string propName) {
			// The delegate is null when nothing has subscribed, so the check avoids invoking a
			// null event.
			if (this.PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
		#endregion INotifyPropertyChanged Members

		#region Protected Members
		protected delegate void BuildAndSendWorker();
		#endregion Protected Members

		#region Static Methods
		private static Byte GetPhysicalId(CoreInput input) {
            return input.PhysicalId;
        }

		private static Byte CharToByte(Char character) {
			return (byte)character;
		}
		#endregion Static Methods
	}
}
