/*
 * Sets up a dialog window that binds to itself, restores its normal state when loaded and hands
 * sizing setup to WindowSizing once its native window exists. On close or on an explicit call,
 * Dispose releases the title bar found in the window's template and unhooks the load and source
 * handlers.
 */
namespace Alrano.CenCom.Sapphire
{
	using System;

	using System.Windows;
	using Alrano.Infrastructure;
	using Alrano.Infrastructure.Controls.AlranoWindow;
    using System.Globalization;
    using Alrano.WPF.Controls.AlranoWindow;

	public partial class PrintSummary : Window, IDisposable
	{
		#region Members

		private bool disposed;

		#endregion Members

		#region Construction

		public PrintSummary()
		{
			InitializeComponent();
			Loaded += PrintSummary_Loaded;
			SourceInitialized += PrintSummary_SourceInitialized;
			// Pointing DataContext at the window itself lets bindings in the window's XAML resolve
			// against its own members.
			DataContext = this;
		}

		void PrintSummary_Loaded(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Normal;
		}

		void PrintSummary_SourceInitialized(object sender, EventArgs e)
		{
			// SourceInitialized is raised after the window's native handle has been created.
			WindowSizing.DialogWindowInitialized(this);
		}

		void PrintSummary_Closed(object sender, EventArgs e)
		{
			Dispose();
		}

		#endregion Construction

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes every Dispose call after the first do nothing, so closing and an
			// explicit call cannot dispose twice.
			if (!disposed)
			{
				if (disposing)
				{
					// Looks up the title bar by name in the control template applied to this
					// window.
					DialogTitleBar dialogTitleBar = (DialogTitleBar)Template.FindName("DialogTitleBar", this);

					// Dispose DialogTitleBar
					if (dialogTitleBar != null) dialogTitleBar.Dispose();

					Loaded -= PrintSummary_Loaded;
					SourceInitialized -= PrintSummary_SourceInitialized;

					// NOTE: Leave in the debug Trace call. 
					// It is useful for testing that objects are getting cleaned up.
					System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1}) ({2}) Disposed", GetType().Name, this.ToString(), GetHashCode()));
				}

				disposed = true;
			}
		}

		#endregion IDisposable Members
	}
}
