/*
 * Wraps another ICommand in a Freezable so it can be declared as a resource, bound, and handed to
 * controls as a command itself. CanExecute and Execute forward to the wrapped Command. A change of
 * Command moves the stored CanExecuteChanged delegate from the old command to the new one.
 */
namespace Alrano.Infrastructure {
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// This class allows delegating the commanding logic to methods passed as parameters,
    /// and enables a View to bind commands to objects that are not part of the element tree.
    /// </summary>
    public class CommandReference : Freezable, ICommand {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(CommandReference),
            new PropertyMetadata(OnCommandChanged));

        private EventHandler canExecuteChanged;

        public ICommand Command {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        public event EventHandler CanExecuteChanged {
            add { this.canExecuteChanged += value; }
            remove { this.canExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter) {
            // Returns false while no Command is set, so bound controls stay disabled.
            return this.Command != null && this.Command.CanExecute(parameter);
        }

        public void Execute(object parameter) {
            this.Command.Execute(parameter);
        }

        /// <summary>
        /// Detaches from the old command before attaching to the new one, so one change never
        /// leaves both commands raising to the stored handlers.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var commandReference = d as CommandReference;
            var oldValue = e.OldValue as ICommand;
            var newValue = e.NewValue as ICommand;

            if (oldValue != null) {
                oldValue.CanExecuteChanged -= commandReference.canExecuteChanged;
            }

            if (newValue != null) {
                newValue.CanExecuteChanged += commandReference.canExecuteChanged;
            }
        }

        protected override Freezable CreateInstanceCore() {
            return new CommandReference();
        }
    }
}
