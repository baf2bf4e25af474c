/*
 * Defines the module's routed UI commands as static properties, all created together in the static
 * constructor before any of them is first read. Each command gets a localized display text from
 * the Resources class, a command name, this class as owner, and one keyboard gesture. WPF acts on
 * a command's gesture only where a CommandBinding for that command is in the focus route. The
 * private constructor means the class is never instantiated and is used only through these static
 * properties.
 */
using System.Windows.Input;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.AmplifierIOModule
{
    public sealed class AmplifierIOModuleCommands
    {
        public static RoutedUICommand TransferCommand { get; set; }
        public static RoutedUICommand ExtractCommand { get; set; }
        /// <summary>
        /// Declared as RoutedCommand although it is assigned a RoutedUICommand, so reading its Text
        /// requires a cast.
        /// </summary>
        public static RoutedCommand RestoreDefaultCommand { get; set; }
        public static RoutedUICommand CopyInputCommand { get; set; }
        public static RoutedUICommand FindInputReferencesCommand { get; set; }
        public static RoutedUICommand FindElementReferencesCommand { get; set; }
        public static RoutedUICommand PasteInputCommand { get; set; }

        static AmplifierIOModuleCommands()
        {
            InputGestureCollection copyInputCollection = new InputGestureCollection { new KeyGesture(Key.C, ModifierKeys.Control) };
            CopyInputCommand = new RoutedUICommand(Resources.copyInput, "CopyInput", typeof(AmplifierIOModuleCommands), copyInputCollection);

            InputGestureCollection extractCollection = new InputGestureCollection { new KeyGesture(Key.E, ModifierKeys.Control | ModifierKeys.Shift) };
            ExtractCommand = new RoutedUICommand(Resources.extract, "Extract", typeof(AmplifierIOModuleCommands), extractCollection);

            InputGestureCollection findInputCollection = new InputGestureCollection { new KeyGesture(Key.F, ModifierKeys.Control) };
            FindInputReferencesCommand = new RoutedUICommand(Resources.findInputReferences, "FindInputReferences", typeof(AmplifierIOModuleCommands), findInputCollection);

            // KeyGesture compares modifiers exactly, so this Ctrl+Shift+F and the Ctrl+F above
            // trigger different commands.
            InputGestureCollection findParametersCollection = new InputGestureCollection { new KeyGesture(Key.F, ModifierKeys.Control | ModifierKeys.Shift) };
            FindElementReferencesCommand = new RoutedUICommand(Resources.findElementReferences, "FindElementReferences", typeof(AmplifierIOModuleCommands), findParametersCollection);

            InputGestureCollection pasteInputCollection = new InputGestureCollection { new KeyGesture(Key.V, ModifierKeys.Control) };
            PasteInputCommand = new RoutedUICommand(Resources.pasteInput, "PasteInput", typeof(AmplifierIOModuleCommands), pasteInputCollection);

            InputGestureCollection restoreDefaultCollection = new InputGestureCollection { new KeyGesture(Key.R, ModifierKeys.Control | ModifierKeys.Shift) };
            RestoreDefaultCommand = new RoutedUICommand(Resources.restoreDefault, "RestoreDefault", typeof(AmplifierIOModuleCommands), restoreDefaultCollection);

            InputGestureCollection transferCollection = new InputGestureCollection { new KeyGesture(Key.T, ModifierKeys.Control | ModifierKeys.Shift) };
            TransferCommand = new RoutedUICommand(Resources.transfer, "Transfer", typeof(AmplifierIOModuleCommands), transferCollection);
        }

        private AmplifierIOModuleCommands() { }
    }
}
