using System;
using System.Windows;

namespace Alrano.CanCom.Splash
{
    /// <summary>
    /// Holds one static splash window shared by the whole application.
    /// </summary>
    public static class Splasher
    {
        private static Window mSplash;
        private static bool mNotFirstTime;

        public static Window Splash
        {
            get { return mSplash; }
            set { mSplash = value; }
        }

        public static bool NotFirstTime { get => mNotFirstTime; set => mNotFirstTime = value; }

        /// <summary>
        /// Shows the splash screen, but only the first time this method is called.
        /// </summary>
        public static void ShowSplash()
        {
            // The flag is set even when Splash is null, so a window assigned after the first call
            // is never shown by this method.
            if (!NotFirstTime)
            {
                if (mSplash != null)
                {
                    mSplash.Show();
                }
            }
            NotFirstTime = true;
        }

        /// <summary>
        /// Closes the splash screen and disposes it when it is disposable.
        /// </summary>
        public static void CloseSplash()
        {
            // Splash still refers to the closed window afterwards.
            if (mSplash != null)
            {
                mSplash.Close();
		        if (mSplash is IDisposable)
                {
                    (mSplash as IDisposable).Dispose();
                }
            }
        } 
    }
}
