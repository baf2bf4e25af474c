/*
 * Handler signatures for update events. Availability progress uses the standard
 * ProgressChangedEventArgs, while the availability check result, update progress and update
 * completion each have their own argument type.
 */
using System.ComponentModel;

namespace Alrano.Updater
{
    public delegate void UpdateAvailabilityProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
    public delegate void UpdateAvailableCheckCompletedEventHandler(object sender, UpdateAvailableCheckCompletedEventArgs e);
    public delegate void UpdateProgressChangedEventHandler(object sender, UpdateProgressChangedEventArgs e);
    public delegate void UpdateCompletedEventHandler(object sender, UpdateCompletedEventArgs e);
}
