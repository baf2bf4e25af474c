using System;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Alrano.Software.Activation;

namespace Alrano.CanCom.License
{
    /// <summary>
    /// Runs deactivation against the shared activation model. It is offered only while the software
    /// is registered.
    /// </summary>
    public class DeactivateSoftwareCommand : ICommand
    {
        #region Private Members

        /// <summary>
        /// Software activation object
        /// </summary>
        SoftwareActivationModel activation;

        #endregion

        #region Constuctors

        /// <summary>
        /// Constructor that stores information about the software activation model
        /// </summary>
        /// <param name="activation">Stores information about the software activation</param>
        public DeactivateSoftwareCommand(SoftwareActivationModel activation)
        {
            this.activation = activation;
        }

        #endregion

        #region Public Properties/Members

        /// <summary>
        /// Indicates whether or not the license can be deactivated
        /// </summary>
        /// <param name="parameter">Parameters passed in with the command.
        /// We don't use this information.</param>
        /// <returns>True if regestered, false if not.</returns>
        public bool CanExecute(object parameter)
        {
            // Verify that  we are registered
            return activation.IsRegistered;
        }

        /// <summary>
        /// Can execute changed event that is activated when a required 
        /// controller is changed in the activation module.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Because this hooks CommandManager.RequerySuggested, WPF rechecks CanExecute on its
            // own after input and focus changes, so IsRegistered needs no event of its own.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command when called. This function
        /// makes an external call to the automatic activation library.
        /// </summary>
        /// <param name="parameter">Parameters passed in with the command. 
        /// We don't use this information.</param>
        public void Execute(object parameter)
        {
            // The result text is shown only when the model reports it is no longer registered
            // afterwards. If deactivation leaves it registered, nothing is shown.
            var activationResult = activation.DeactivateSoftware();

            if (!activation.IsRegistered)
                System.Windows.Forms.MessageBox.Show(activationResult);
        }

        #endregion
    }
}
