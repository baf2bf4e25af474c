using System;
using System.Windows;
using System.Windows.Interop;

namespace Alrano.Infrastructure
{
	public static class CenterOnCorrectScreen
	{
		#region Properties

		///<summary>
		///Gets or sets the CurrentWindow property.  Current window must be set before calling CenterOnWindow.
		///</summary>	
		public static Window CurrentWindow { get; set; }

		#endregion

		#region Public Methods

		///<summary>
		///This method places a window over the screen that holds the current window
		///</summary>
		public static void CenterOnWindow( Window windowPopup )
		{
			if ( windowPopup == null )
			{
                throw new ArgumentNullException(Properties.Resources.windowPopup, Properties.Resources.nullParameter);
			}

            // CurrentWindow must be set before this call. Its handle picks the screen, and
            // Screen.FromHandle returns the screen holding most of that window.
            System.Windows.Forms.Screen activeScreen = System.Windows.Forms.Screen.FromHandle( new WindowInteropHelper( CurrentWindow ).Handle );

            // Left and Top are honoured only with a manual startup location.
            windowPopup.WindowStartupLocation = WindowStartupLocation.Manual;

            // Position comes from the working area, while size comes from the full screen bounds.
            windowPopup.Left = activeScreen.WorkingArea.X;
            windowPopup.Top = activeScreen.WorkingArea.Y;
            windowPopup.Width = activeScreen.Bounds.Width;
            windowPopup.Height = activeScreen.Bounds.Height;
		}

		#endregion
	}
}
