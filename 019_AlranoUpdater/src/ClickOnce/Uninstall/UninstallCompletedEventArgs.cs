/*
 * Carries the outcome of an uninstall: one Success flag, set in the constructor and read by
 * StateManuallyUninstall.
 */
using System;
using System.Management;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;


namespace Alrano.Updater.ClickOnce.Uninstall
{
	public class UninstallCompletedEventArgs : EventArgs
	{

        public UninstallCompletedEventArgs(bool success)
        {
            Success = success;
        }
        public bool Success { get; private set; }

    }

}
