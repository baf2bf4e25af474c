/*
 * Event handler signature taking a sender and TemplateRequestedEventArgs.
 */
using System.Windows.Controls;

namespace Wpf.ObneTia.Controls {
	public delegate void TemplateRequestedEventHandler(object sender, TemplateRequestedEventArgs e);
}
