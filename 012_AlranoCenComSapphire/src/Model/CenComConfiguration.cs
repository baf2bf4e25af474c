/*
 * Builds and holds a CenCom controller and its control head, either fresh from a head identifier
 * and expansion flag or from a saved configuration byte array. Loading from bytes checks a version
 * field, parses the data into a configuration table, releases the previous controller and head,
 * takes the head style and expansion flag from the table's GUI section, and then reassembles
 * through the controller factory and assembler. Both assembly paths raise the static
 * SystemAssembledEvent when they finish. AssembleDefaultSystem keeps the current controller and
 * replaces only its lightbar settings, lightheads and device-related instructions with those from
 * another configuration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alrano.CanTables;
using Alrano.Controllers;
using Alrano.ControlHeads.Model;
using Alrano.IO.Enums;
using Alrano.Infrastructure;
using Alrano.Infrastructure.Controls;
using Alrano.WPF.Controls;
using Alrano.Core.Model;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CenCom.Sapphire.Model
{
    public class CenComConfiguration : IDisposable
    {
        #region Public Events

        /// <summary>
        /// Static, so every subscriber hears about assembly on any instance; the sender is the
        /// configuration and the event args are null.
        /// </summary>
        public static event EventHandler<EventArgs> SystemAssembledEvent;

        #endregion Public Events

        #region Private Members

        private bool disposed = false;

        #endregion

        public bool ExpansionOutputOption { get; internal set; }

        public CenComController Controller { get; set; }

        public CoreControlHead ControlHead { get; set; }

        public ControlHeadIdentifier ControlHeadIdentifier { get; set; }

        public CenComConfiguration(ControlHeadIdentifier controlHeadIdentifier, bool expansionOutputOption)
        {
            ControlHeadIdentifier = controlHeadIdentifier;
            ExpansionOutputOption = expansionOutputOption;
        }

        public void AssembleSystem()
        {
            ControlHead = new CoreControlHead(ControlHeadIdentifier);

            CoreControllerFactory controllerFactory = new CenComControllerFactory(ControlHeadIdentifier, this.ExpansionOutputOption);

            // The as-cast leaves Controller null if the assembler returns something other than a
            // CenComController.
            Controller = CoreControllerAssembler.AssembleCoreController(controllerFactory) as CenComController;

            if (SystemAssembledEvent != null) { SystemAssembledEvent(this, null); }
        }

        /// <summary>
        /// Rejects null or empty input before anything is touched, so the current system survives a
        /// bad call.
        /// </summary>
        public void AssembleSystem(byte[] value)
        {
            if (value == null || value.Length == 0) { throw new ArgumentException("File size can not be zero"); }

            // Throws after showing a dialog when the data is too new, again before the old system
            // is disposed.
            this.CheckIfFileWasCreatedInNewerVersionOfSoftware(value);

            ConfigurationTable<CenComGuiTable> configurationTable = new ConfigurationTable<CenComGuiTable>(value);

            // Dispose releases the previous controller and head only once the file has been
            // accepted and parsed, so a refused or unreadable file leaves them in place; the flag
            // is then cleared so this instance can be reused and disposed again.
            this.Dispose();
            this.disposed = false;

            CenComGuiTable guiTable = configurationTable.GuiTable;

            this.ControlHeadIdentifier = (ControlHeadIdentifier)guiTable.ControlHeadStyle;

            this.ExpansionOutputOption = false;

            // Only the exact value 0x01 enables expansion outputs; any other byte leaves the
            // option false.
            if (guiTable.Expansion == 0x01) { this.ExpansionOutputOption = true; }

            ControlHead = new CoreControlHead(ControlHeadIdentifier);

            CoreControllerFactory controllerFactory = new CenComControllerFactory(ControlHeadIdentifier, ExpansionOutputOption);

            Controller = CoreControllerAssembler.AssembleCoreController(controllerFactory, configurationTable) as CenComController;

            if (SystemAssembledEvent != null) { SystemAssembledEvent(this, null); }
        }

        /// <summary>
        /// Needs an existing Controller with a Lightbar, so one of the AssembleSystem overloads
        /// must have run first; the head identifier and expansion option stay as they are rather
        /// than being read from the file.
        /// </summary>
        public void AssembleDefaultSystem(byte[] value)
        {
            // Runs before DeviceId is overwritten below, so it removes instructions tied to the
            // old lightbar's id.
            Controller.RemoveDeviceRelatedInstructions(Controller.Lightbar.DeviceId);

            ConfigurationTable<CenComGuiTable> configurationTable = new ConfigurationTable<CenComGuiTable>(value);
            CenComGuiTable guiTable = configurationTable.GuiTable;

            CoreControllerFactory controllerFactory = new CenComControllerFactory(ControlHeadIdentifier, ExpansionOutputOption);
            CenComController importedController = CoreControllerAssembler.AssembleCoreController(controllerFactory, configurationTable) as CenComController;

            Controller.Lightbar.AutoHighLow = importedController.Lightbar.AutoHighLow;
            Controller.Lightbar.DeviceId = importedController.Lightbar.DeviceId;
            Controller.Lightbar.Length = importedController.Lightbar.Length;
            Controller.Lightbar.PortMappingTableKey = importedController.Lightbar.PortMappingTableKey;

            // Clear then AddRange swaps the whole set of lightheads for the imported ones instead
            // of merging them.
            Controller.Lightbar.Lightheads.Clear();
            Controller.Lightbar.Lightheads.AddRange(importedController.Lightbar.Lightheads);

            Controller.ImportDeviceRelatedInstructions(importedController);
        }

        private void CheckIfFileWasCreatedInNewerVersionOfSoftware(byte[] value)
        {
            if (value == null || value.Length == 0) { return; }

            // Reads a little-endian 16-bit offset from bytes 24 and 25; for example 0x10 at 24 and
            // 0x01 at 25 give 0x0110, which is 272.
            int guiSectionStartAddress = (value[25] << 8) + value[24];
            // Reads a second little-endian 16-bit value from the two bytes at that offset, here
            // bytes 272 and 273.
            int productVersionAddress = value[guiSectionStartAddress + 1] << 8 | value[guiSectionStartAddress];

            // A value above 209 refuses the file; 209 itself is still accepted.
            if (productVersionAddress > 209)
            {
                // Clearing the override cursor restores the normal pointer so a busy cursor does
                // not stay over the modal dialog.
                Mouse.OverrideCursor = null;
                ShowConfigurationCreatedInNewerVersionMessage();
                throw new Exception("Upate your software package.");
            }
        }

        private void ShowConfigurationCreatedInNewerVersionMessage()
        {
            AlranoDialogWindowViewModel viewModel = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView message = new AlranoDialogWindowView(viewModel, Application.Current.MainWindow);

            viewModel.DefaultButton = 1;
            viewModel.ButtonOneResult = AlranoDialogWindowResult.OK_OPTION;
            viewModel.WindowTitle = StatusBarData.ApplicationName;
            viewModel.WindowHeader = "";
            viewModel.WindowText = "The configuration you are trying to open/extract was created/saved in a newer version of software. Please update your software application to get the latest version and try again.";
            viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);

            // Blocks until the user closes the dialog, so the exception that follows is thrown
            // only afterwards.
            message.ShowDialog();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing until AssembleSystem resets it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Resetting the identifier means a later plain AssembleSystem() call builds
                    // with identifier 0 unless a new one is assigned first.
                    this.ControlHeadIdentifier = 0x00;

                    if (this.Controller != null)
                    {
                        this.Controller.Dispose();
                        this.Controller = null;
                    }

                    if (ControlHead != null)
                    {
                        ControlHead = null;
                    }
                }

                this.disposed = true;
            }
        }
    }
}
