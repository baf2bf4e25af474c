/*
 * Handler signature for hardware-change notifications, carrying HardwareChangedEventArgs.
 */
namespace Alrano.Updater.Driver
{
    public delegate void PnpHardwareChangedHandler(object sender, HardwareChangedEventArgs e);
}
