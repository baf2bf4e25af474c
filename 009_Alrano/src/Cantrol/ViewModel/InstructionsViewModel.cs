/*
 * Gathers the inputs that carry programmed instructions and prepares display text for each of
 * their states. It also prints the owner's summary document on request. Construction filters the
 * owner's inputs, then, for every state of every kept input, asks the controller configuration to
 * turn each instruction and its successors into a display helper. PrintCommand shows a print
 * dialog and reports success, or the thrown exception, on the owner's status bar.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO.Instructions;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{
    public class InstructionsViewModel : ViewModelBase
    {

        private readonly CantrolConfiguration _configuration;
        private bool _disposed;
        ProgramViewModel _owner;
        private ICommand _printCommand;


        #region InputViewModels

        /// <summary>
        /// Gets and sets the InputViewModels property
        /// </summary>
        public Collection<InputViewModel> InputViewModels { get; private set; }
        #endregion InputViewModels


        #region PrintCommand

        /// <summary>
        /// Gets the PrintCommand command.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    // Created on the first read and reused afterwards; the command parameter is
                    // ignored.
                    _printCommand = new RelayCommand(param => this.PrintCommandExecuted());
                }
                return _printCommand;
            }
        }
        #endregion PrintCommand


        public InstructionsViewModel(ProgramViewModel owner)
        {
            _owner = owner;
            _configuration = _owner.Configuration;
           
            InitializeInputViewModels();


        }

        /// <summary>
        /// Each state's helper list is replaced. Then one helper is requested per instruction,
        /// using a four-slot window that holds the instruction and the next three, with null in any
        /// slot past the end. Example: for instructions [A, B, C] the windows are [A, B, C, null],
        /// [B, C, null, null] and [C, null, null, null]. A null helper is not added, so the helper
        /// list can be shorter than the instruction list.
        /// </summary>
        private void CreateInstructionText(Collection<InputViewModel> inputViewModels)
        {
            foreach (var inputViewModel in inputViewModels)
            {
                foreach (var stateViewModel in inputViewModel.StateViewModels)
                {
                    stateViewModel.InstructionDisplayHelpers = new Collection<InstructionDisplayHelper>();
                    foreach (var instruction in stateViewModel.Instructions)
                    {
                        var instructionsToSerach = new Collection<InstructionBase> { instruction };
                        // IndexOf returns the first match, so an instruction that occurs more than
                        // once always gets the window of its first occurrence.
                        int index = stateViewModel.Instructions.IndexOf(instruction);
                        if (index + 1 < stateViewModel.Instructions.Count)
                        {
                            instructionsToSerach.Add(stateViewModel.Instructions[index + 1]);
                        }
                        else
                        {
                            instructionsToSerach.Add(null);
                        }

                        if (index + 2 < stateViewModel.Instructions.Count)
                        {
                            instructionsToSerach.Add(stateViewModel.Instructions[index + 2]);
                        }
                        else
                        {
                            instructionsToSerach.Add(null);
                        }

                        if (index + 3 < stateViewModel.Instructions.Count)
                        {
                            instructionsToSerach.Add(stateViewModel.Instructions[index + 3]);
                        }
                        else
                        {
                            instructionsToSerach.Add(null);
                        }

                        var instructionDisplayHelper = _configuration.Controller.GetInstructionDisplayHelper(instructionsToSerach);

                        if (instructionDisplayHelper != null)
                        {
                            stateViewModel.InstructionDisplayHelpers.Add(instructionDisplayHelper);

                        }


                    }
                }
            }
            
        }

        /// <summary>
        /// Keeps inputs that the controller does not treat as slide-switch buffers and that have at
        /// least one state with instructions. SelectMany pairs each input with each of its states,
        /// so an input with several such states appears more than once until Distinct collapses it.
        /// Example: states with 2, 0 and 1 instructions give two kept pairs but one input.
        /// </summary>
        private void InitializeInputViewModels()
        {
            InputViewModels = new Collection<InputViewModel>(_owner.InputViewModels
                     .Where(inputViewModel => !_configuration.Controller.IsSlideSwitchBuffer(inputViewModel.PhysicalId))
                     .SelectMany(inputViewModel => inputViewModel.StateViewModels, (inputViewModel, stateViewModel) => new { inputViewModel, stateViewModel })
                     .Where(e => e.stateViewModel.Instructions.Count > 0)
                     .Select(e => e.inputViewModel)
                     .Distinct()
                     .ToList());

            // Helpers are built only for kept inputs, but for all of their states. A state with no
            // instructions ends up with an empty list.
            CreateInstructionText(InputViewModels);
        }

        void PrintCommandExecuted()
        {
            // The document is fetched before the dialog opens, so it is built even when the user
            // cancels.
            var flowDocument = _owner.GetPrintableFlowDocument();
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                try
                {
                    // FlowDocument implements IDocumentPaginatorSource, which supplies the
                    // paginator that PrintDocument needs. The string argument is the print job's
                    // description.
                    var idocument = flowDocument as IDocumentPaginatorSource;
                    printDialog.PrintDocument(idocument.DocumentPaginator, "Cantrol WC Configuration Summary");
                    _owner.StatusBarViewModel.UpdateStatusBar(Strings.PrintSuccessful);
                }
                catch (System.Exception ex)
                {
                    // Exceptions thrown while printing go to the status bar instead of
                    // propagating. Exceptions from building the document or showing the dialog are
                    // outside this try block.
                    _owner.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
            base.Dispose(disposing);

        }
    }


}
