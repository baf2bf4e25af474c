/*
 * Prepares the instructions page. It takes the owner's inputs that have at least one state with
 * instructions. For every state of those inputs, it asks the controller for a display helper for
 * each instruction together with the three that follow it. All of this runs once in the
 * constructor, so later changes to the inputs are not reflected. PrintCommand prints the owner's
 * printable flow document through the standard print dialog and reports success or the exception
 * on the status bar.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Namespaces

    using Model;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Infrastructure;
    using Alrano.IO.Instructions;
    using Alrano.LightbarDesigner.Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;
    using SysControl = System.Windows.Controls;

    #endregion Namespaces

    /// <summary>
    /// Manages instruction details.
    /// </summary>
    public class InstructionsViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Captured from the owner once in the constructor; its controller turns each window of
        /// instructions into a display helper.
        /// </summary>
        private readonly CenComConfiguration _configuration;

        private bool _disposed;
        private ICommand _printCommand;
        private ProgramViewModel _owner;

        #endregion Fields

        #region Properties

        public Collection<InputViewModel> InputViewModels
        {
            get;
            private set;
        }

        /// <summary>
        /// Prints the instructions page
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(param => PrintCommandExecuted());
                }
                return _printCommand;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InstructionsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="ProgramViewModel"/> owner.</param>
        public InstructionsViewModel(ProgramViewModel owner)
        {
            // The owner must be non-null and have its input view models already built, since the
            // inputs are filtered and the helpers generated here, once.
            _owner = owner;
            _configuration = _owner.Configuration;
            InitializeInputViewModels();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Iterates over the collection given as a param.
        /// Within each input, also iterates over the state view models.
        /// Builds a display helper for each instruction from the instruction and up to three instructions that follow it.
        /// </summary>
        /// <param name="inputViewModels">The collection of input view models to parse the instructions of.</param>
        private void CreateInstructionText(Collection<InputViewModel> inputViewModels)
        {
            foreach (InputViewModel inputViewModel in inputViewModels)
            {
                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    // Every state of each given input gets a fresh helper collection, including
                    // states without instructions, which end up with an empty one.
                    stateViewModel.InstructionDisplayHelpers = new Collection<InstructionDisplayHelper>();
                    foreach (InstructionBase instruction in stateViewModel.Instructions)
                    {
                        Collection<InstructionBase> instructions = new Collection<InstructionBase> { instruction };
                        // IndexOf returns the first match, so an instruction object that appears
                        // twice in a state uses the window of its first position both times.
                        var questionableIndex = stateViewModel.Instructions.IndexOf(instruction);
                        // The window always has four entries, padded with null past the end.
                        // Example: for instructions A, B, C the windows are A B C null, B C null
                        // null and C null null null.
                        if (questionableIndex + 1 < stateViewModel.Instructions.Count)
                        {
                            instructions.Add(stateViewModel.Instructions[questionableIndex + 1]);
                        }
                        else
                        {
                            instructions.Add(null);
                        }
                        if (questionableIndex + 2 < stateViewModel.Instructions.Count)
                        {
                            instructions.Add(stateViewModel.Instructions[questionableIndex + 2]);
                        }
                        else
                        {
                            instructions.Add(null);
                        }
                        if (questionableIndex + 3 < stateViewModel.Instructions.Count)
                        {
                            instructions.Add(stateViewModel.Instructions[questionableIndex + 3]);
                        }
                        else
                        {
                            instructions.Add(null);
                        }
                        var instructionDisplayHelper = _configuration.Controller.GetInstructionDisplayHelper(instructions);
                        // The controller may return null for a window; those are skipped, so a
                        // state can end up with fewer helpers than instructions.
                        if (instructionDisplayHelper != null)
                        {
                            stateViewModel.InstructionDisplayHelpers.Add(instructionDisplayHelper);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Initializes the <see cref="InputViewModels"/> so that they only contain states with instructions.
        /// </summary>
        private void InitializeInputViewModels()
        {
            // Keeps an input whole when any of its states has at least one instruction, so states
            // without instructions stay in that input's StateViewModels. Distinct removes the
            // repeats produced by an input with several such states.
            this.InputViewModels = new Collection<InputViewModel>
                (
                    _owner.InputViewModels.SelectMany(inputViewModel => (inputViewModel.StateViewModels), (inputViewModel, stateViewModel) => new { inputViewModel, stateViewModel })
                        .Where(e => e.stateViewModel.Instructions.Count > 0)
                        .Select(e => e.inputViewModel)
                        .Distinct()
                        .ToList());
            this.CreateInstructionText(this.InputViewModels);
        }

        /// <summary>
        /// Prints the configuration summary.
        /// </summary>
        private void PrintCommandExecuted()
        {
            // The document is built before the dialog is shown, so it is built even when the user
            // cancels.
            FlowDocument doc = _owner.GetPrintableFlowDocument();
            PrintDialog printDialog = new PrintDialog();

            // ShowDialog returns a nullable bool, so only an explicit confirmation prints; cancel
            // or null does nothing.
            if (printDialog.ShowDialog() == true)
            {
                try
                {
                    IDocumentPaginatorSource idocument = doc as IDocumentPaginatorSource;
                    printDialog.PrintDocument(idocument.DocumentPaginator, String.Format("Cantrol WC Configuration Summary"));
                    _owner.StatusBarViewModel.UpdateStatusBar(Strings.PrintSuccessful);
                }
                catch (Exception ex)
                {
                    // Any printing failure is reported on the status bar instead of propagating
                    // out of the command.
                    _owner.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }
        }

        #endregion Methods

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // There is nothing of its own to release, so disposal only sets the flag before
            // passing on to the base class.
            if (!_disposed)
            {
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable Members
    }
}
