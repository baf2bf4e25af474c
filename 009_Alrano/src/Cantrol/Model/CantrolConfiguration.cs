using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Alrano.CanTables;
using Alrano.Controllers;
using Alrano.ControlHeads.Model;
using Alrano.Core.Model;
using Alrano.IO.Enums;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Cantrol.Model
{
	public class CantrolConfiguration : IDisposable
	{
		#region Fields

		private bool disposed;

		private ArmIdentifier _armIdentifier;

		#endregion
		#region Properties

		public ArmIdentifier ArmIdentifier
		{
			get => _armIdentifier;
			// Keeps an assembled controller in step; before assembly only the field changes.
			internal set
			{
				_armIdentifier = value;
				if (Controller != null)
				{
					Controller.ArmIdentifier = value;
				}
			}
		}

		public CantrolController Controller { get; set; }

		public CoreControlHead ControlHead { get; set; }

		public ControlHeadIdentifier ControlHeadIdentifier { get; internal set; }

		public bool ExpansionOutputOption { get; internal set; }

		public ExtraInputsIdentifier ExtraInputsIdentifier { get; internal set; }

		public Collection<byte> InputAccessoryByteCollection { get; private set; }

		public byte ExternalSiren { get; internal set; }

		#endregion
		#region Events

		public static event EventHandler<EventArgs> SystemAssembledEvent;

		#endregion
		#region Constructors

		/// <summary>
		/// Basic constructor. The arm and control head are musts.
		/// The expansion output setting must be specified. If not, put false in there.
		/// The extra input IDentifier must be specified. If there are no extra inputs (product order option with all 48 outputs), then None must be put in here.
		/// </summary>
		public CantrolConfiguration(ArmIdentifier armIdentifier, ControlHeadIdentifier controlHeadIdentifier,
			bool expansionOutputOption, ExtraInputsIdentifier extraInputsIdentifier)
		{
			ArmIdentifier = armIdentifier;
			ControlHeadIdentifier = controlHeadIdentifier;
			ExpansionOutputOption = expansionOutputOption;
			ExtraInputsIdentifier = extraInputsIdentifier;
		}

		#endregion
		#region Initialization Methods

		public void AssembleSystem()
		{
			ControlHead = new CoreControlHead(ControlHeadIdentifier);
			// A new system starts without the external siren of a file opened earlier.
			ExternalSiren = 0;

			var coreControllerFactory = new CantrolControllerFactory(ArmIdentifier, ControlHeadIdentifier,
				ExpansionOutputOption, ExtraInputsIdentifier, ExternalSiren);
			// The cast gives null if the assembler returns another type.
			Controller = CoreControllerAssembler.AssembleCoreController(coreControllerFactory) as CantrolController;

			SystemAssembledEvent?.Invoke(this, null);
		}

		public void AssembleSystem(byte[] value)
		{
			// Runs before Dispose, so on refusal the previous controller and head stay in place.
			CheckIfFileWasCreatedInNewerVersionOfSoftware(value);

			// create a cantrol table
			var cantrolTable = new ConfigurationTable<CantrolGuiTable>(value);

			// if there is already a gui set up, clean it up, now that the file has been read.
			Dispose();
			// Dispose leaves the flag true; resetting it lets a later Dispose release the
			// controller built below.
			disposed = false;

			var guiTable = cantrolTable.GuiTable;
			// set the arm and control head from the gui table.
			ArmIdentifier = (ArmIdentifier) guiTable.ArmStyle;
			ControlHeadIdentifier = (ControlHeadIdentifier) guiTable.ControlHeadStyle;

			#region Cantrol Sorting

			// set the expansion output bool
			ExpansionOutputOption = false;
			// Only a value of exactly 1 counts as expansion, and it wins over any input accessory
			// bytes.
			if (guiTable.Expansion == 1)
			{
				ExpansionOutputOption = true;
				switch (ControlHeadIdentifier)
				{
					case ControlHeadIdentifier.CoreControlHed:
						ExtraInputsIdentifier = ExtraInputsIdentifier.OutputExtension;
						break;
					case ControlHeadIdentifier.TouchscreenOnlyWithEthernet:
						ExtraInputsIdentifier = ExtraInputsIdentifier.OutputExtensionWithEthernet;
						break;
					default:
						ExtraInputsIdentifier = ExtraInputsIdentifier.OutputExtensionWithoutExternalInputs;
						break;
				}
			}
			else if (guiTable?.InputAccessoryBytes?.Count > 0)
			{
				// A null or empty accessory collection falls through to the plain external-inputs
				// branch.
				switch (ControlHeadIdentifier)
				{
					case ControlHeadIdentifier.CoreControlHed:
						ExtraInputsIdentifier = ExtraInputsIdentifier.ExternalInputsAndAccessory;
						break;
					case ControlHeadIdentifier.TouchscreenOnlyWithEthernet:
						ExtraInputsIdentifier = ExtraInputsIdentifier.ExternalInputsAndAccessoryWithEthernet;
						break;
					default:
						ExtraInputsIdentifier = ExtraInputsIdentifier.ExternalInputsAndAccessoryWithoutExternalInputs;
						break;
				}
			}
			else
			{
				switch (ControlHeadIdentifier)
				{
					case ControlHeadIdentifier.CoreControlHed:
						ExtraInputsIdentifier = ExtraInputsIdentifier.ExternalInputs;
						break;
					case ControlHeadIdentifier.TouchscreenOnlyWithEthernet:
						ExtraInputsIdentifier = ExtraInputsIdentifier.ExternalInputsWithEthernet;
						break;
					default:
						ExtraInputsIdentifier = ExtraInputsIdentifier.None;
						break;
				}
			}

			#endregion

			// ExternalSiren is 48 when 48 is listed and the default 0 otherwise, and that value is
			// passed to the factory.
			ExternalSiren = 0;
			if (cantrolTable.ModuleTable.Contains(48))
			{
				ExternalSiren = 48;
			}

			ControlHead = new CoreControlHead(ControlHeadIdentifier);

			var coreControllerFactory = new CantrolControllerFactory(ArmIdentifier, ControlHeadIdentifier,
				ExpansionOutputOption, ExtraInputsIdentifier, ExternalSiren);
			Controller =
				CoreControllerAssembler.AssembleCoreController(coreControllerFactory, cantrolTable) as CantrolController;

			// Only this overload fills the collection; the parameterless one leaves it as it was.
			InputAccessoryByteCollection = cantrolTable.GuiTable.InputAccessoryBytes;

			// Raised after Controller is assigned so handlers see the new one. The event is
			// static, so it fires for every instance.
			SystemAssembledEvent?.Invoke(this, null);
		}

		/// <summary>
		/// Needs an assembled Controller. Old instructions are removed first, while
		/// Lightbar.DeviceId still holds the old id.
		/// </summary>
		public void AssembleDefaultSystem(byte[] value)
		{
			// here is the instructions that were part of the lightbar before we replace the lightbar in this controller with a new one.
			Controller.RemoveDeviceRelatedInstructions(Controller.Lightbar.DeviceId);

			// We're going to use the cantrol table.
			var configurationTable = new ConfigurationTable<CantrolGuiTable>(value);

			// creating a new cantrol controller. We just have to replace the lightbar and redo some of the configurations.
			var tempProduct = CoreControllerAssembler.AssembleCoreController(
				new CantrolControllerFactory(ArmIdentifier, ControlHeadIdentifier, ExpansionOutputOption,
					ExtraInputsIdentifier, ExternalSiren), configurationTable) as CantrolController;

			// quick and dirty. We'll take the new lightbar stuff as is and put that into our current Gui controller.
			Controller.Lightbar.AutoHighLow = tempProduct.Lightbar.AutoHighLow;
			// Overwriting the id must come after the removal above, or the old lightbar's
			// instructions would be missed.
			Controller.Lightbar.DeviceId = tempProduct.Lightbar.DeviceId;
			Controller.Lightbar.Length = tempProduct.Lightbar.Length;
			Controller.Lightbar.PortMappingTableKey = tempProduct.Lightbar.PortMappingTableKey;

			// empty the current lightheads
			Controller.Lightbar.Lightheads.Clear();

			// add in the new lightheads
			Controller.Lightbar.Lightheads.AddRange(tempProduct.Lightbar.Lightheads);

			// now add all of the instructions and events from the new controller.
			Controller.ImportDeviceRelatedInstructions(tempProduct);
		}

		#endregion
		#region Input Processing

		private void CheckIfFileWasCreatedInNewerVersionOfSoftware(byte[] value)
		{
			// Reads bytes 24-25 as a little-endian offset, then the little-endian word stored at
			// that offset. For example, bytes 0x10 and 0x01 give 0x0110 = 272, so bytes 272-273
			// are compared with 61446.
			var currentFileVersion = (value[25] << 8) + value[24];
			var tableSize = (value[currentFileVersion + 1] << 8) + value[currentFileVersion + 0];
			// Anything above 61446 is refused. The array must hold at least 26 bytes, and the
			// offset plus one must also be in range.
			if (61446 < tableSize)
			{
				// Clears any cursor override so the modal warning shows a normal cursor. The
				// exception afterwards stops assembly before the table is parsed.
				Mouse.OverrideCursor = null;
				ShowConfigurationCreatedInNewerVersionMessage();
				throw new Exception("Upate your software package.");
			}
		}
		private void ShowConfigurationCreatedInNewerVersionMessage()
		{
			var viewModel = new AlranoDialogWindowViewModel();
			var dialog = new AlranoDialogWindowView(viewModel, Application.Current.MainWindow);
			viewModel.DefaultButton = 1;
			viewModel.ButtonOneResult = AlranoDialogWindowResult.OK;
			viewModel.WindowTitle = ApplicationData.ApplicationName;
			viewModel.WindowHeader = "";
			viewModel.WindowText =
				"The configuration you are trying to open/extract was created/saved in a newer version of software. " +
				"Please update your software application to get the latest version and try again.";
			viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);

			dialog.ShowDialog();
		}
		#endregion
		#region IDisposable

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Marks the configuration as torn down until the next assembly.
					ControlHeadIdentifier = ControlHeadIdentifier.UnAssembled;

					if (Controller != null)
					{
						Controller.Dispose();
						Controller = null;
					}

					if (ControlHead != null)
					{
						ControlHead = null;
					}
				}

				disposed = true;
			}
		}
	}
	#endregion
}
