/*
 * Code-behind for a dialog window that binds to itself, hooks its load and source-initialized
 * handlers in the constructor and releases them through a standard dispose pattern. Dispose can
 * run from the Closed handler, and the disposed flag makes any later call do nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure.Controls;
using Alrano.Infrastructure.Controls.AlranoWindow;
using Forms=System.Windows.Forms;

namespace Alrano.CenCom.Sapphire
{
	/// <summary>
	/// Interaction logic for PrintSummary.xaml
	/// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"),
    SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "The printDialog field is used at runtime via WPF binding."),
    SuppressMessage("Microsoft.Globalization", "CA1303:Various", Justification = "Not going to built a WPF application to support multiple languages."),
    SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public partial class PrintSummary : IDisposable
	{
		#region Fields
		/// <summary>
		/// Set once Dispose(bool) has run, so repeated Dispose calls skip the cleanup.
		/// </summary>
		private bool disposed;
		#endregion

		#region Constructor
		public PrintSummary()
		{
			InitializeComponent();
			Loaded += PrintSummary_Loaded;
			SourceInitialized+=PrintSummary_SourceInitialized;
			// Bindings in the window's XAML resolve against this instance.
			DataContext = this;
		}
		#endregion

		#region Private Methods
		private void PrintSummary_Loaded(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Normal; // prevents triggers from firing which was causing a stack overflow
		}

		private void PrintSummary_SourceInitialized(object sender, EventArgs e)
		{
            // Runs once the native window handle exists, which is when WindowSizing receives the
            // window for dialog setup.
            WindowSizing.DialogWindowInitialized(this);
		}

		private void PrintSummary_Closed(object sender, EventArgs e)
		{
			// Ties disposal to the window closing.
			Dispose();
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if(!disposed)
			{
				if(disposing)
				{
					// FindName gives null when the applied template has no element of that name,
					// so windows without a DialogTitleBar still dispose.
					var dialogTitleBar = Template.FindName("DialogTitleBar", this) as DialogTitleBar;
					if(dialogTitleBar != null)
						dialogTitleBar.Dispose();
					Loaded -= PrintSummary_Loaded;
					SourceInitialized-=PrintSummary_SourceInitialized;
					String.Format(
						CultureInfo.InvariantCulture,
						"{0} ({1}) ({2}) Disposed",
						GetType().Name,
						ToString(),
						GetHashCode());
				}
				disposed = true;
			}
		}
		#endregion
	}
}
