/*
 * A value type that carries a size, a window handle, a callback message, an edge, a rectangle and
 * a flag, and that compares by value. Only Size and hWnd have setters. The other four values are
 * exposed through getters over private fields. Equality and the hash code use the same subset of
 * fields, so they agree.
 */
using System;
using System.Windows;
using Brushes = System.Windows.Media.Brushes;

namespace Alrano.Infrastructure.Controls.AlranoWindow
{
    internal struct AppBarData
    {
        internal int Size { get; set; }
        internal IntPtr hWnd { get; set; }
        private int _callbackMessage;
        internal int CallbackMessage
        {
            get { return _callbackMessage; }
        }
        private int _edge;
        internal int Edge
        {
            get { return _edge; }
        }
        private Rect _rectangle;
        internal Rect Rectangle
        {
            get { return _rectangle; }
        }
        private bool _parameter;
        internal bool Parameter
        {
            get { return _parameter; }
        }

        #region Equality Members

        /// <summary>
        /// Combines only fields that Equals also compares, so equal values always hash alike; for
        /// example Size 3, CallbackMessage 5 and Edge 1 give 3 ^ 5 ^ 1 = 7.
        /// </summary>
        public override int GetHashCode()
        {
            return Size ^ CallbackMessage ^ Edge;
        }

        /// <summary>
        /// Compares size, handle, callback message, edge and flag one by one; Rectangle is not part
        /// of the comparison, so two values differing only there count as equal.
        /// </summary>
        public bool Equals(AppBarData other)
        {
            return
                (Size == other.Size) &&
                (hWnd == other.hWnd) &&
                (CallbackMessage == other.CallbackMessage) &&
                (Edge == other.Edge) &&
                (Parameter == other.Parameter);
        }

        public override bool Equals(object obj)
        {
            // Any argument that is not an AppBarData, null included, is simply unequal rather than
            // an error.
            if (!(obj is AppBarData))
            {
                return false;
            }
            return Equals((AppBarData)obj);
        }

        /// <summary>
        /// Both operators defer to Equals, so they can never disagree with it.
        /// </summary>
        public static bool operator ==(AppBarData point1, AppBarData point2)
        {
            return point1.Equals(point2);
        }

        public static bool operator !=(AppBarData point1, AppBarData point2)
        {
            return !point1.Equals(point2);
        }
        #endregion
    }
}
