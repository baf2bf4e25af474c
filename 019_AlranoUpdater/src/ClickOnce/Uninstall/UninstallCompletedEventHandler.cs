/*
 * Signature for handlers of an uninstall-completed event, receiving UninstallCompletedEventArgs.
 */
namespace Alrano.Updater.ClickOnce.Uninstall
{
    public delegate void UninstallCompletedEventHandler(object sender, UninstallCompletedEventArgs e);
}
