using System;
using System.Windows.Input;
using Alrano.Software.Activation;

namespace Alrano.CanCom.License
{
    /// <summary>
    /// Runs activation against the shared activation model. It is offered only while the software
    /// is not registered.
    /// </summary>
    public class ActivateSoftwareCommand : ICommand
    {
        #region Private Members

        /// <summary>
        /// Software activation object
        /// </summary>
        SoftwareActivationModel activation;

        #endregion

        #region Constuctors

        public ActivateSoftwareCommand(SoftwareActivationModel activation)
        {
            this.activation = activation;
        }

        #endregion

        #region Public Properties/Members

        /// <summary>
        /// Indicates whether or not the license can be activated
        /// </summary>
        /// <returns>True if not registered, false if registered.</returns>
        public bool CanExecute(object parameter)
        {
            return !activation.IsRegistered;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command: the activation model calls the license service.
        /// </summary>
        public void Execute(object parameter)
        {
            // The result text is shown only when the model reports it is registered afterwards;
            // a refusal is shown by the model itself.
            var activationResult = activation.ActivateSoftware();

            if (activation.IsRegistered)
                System.Windows.Forms.MessageBox.Show(activationResult);
        }

        #endregion
    }
}
