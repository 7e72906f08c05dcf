using System;
using System.Windows.Forms;

namespace Baseline
{
    /// <summary>
    /// Wraps an application window handle so it can be used as a dialog owner.
    /// </summary>
    public class ApplicationWindow : IWin32Window
    {
        private IntPtr hWnd = IntPtr.Zero;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hWnd">The window handle.</param>
        public ApplicationWindow(int hWnd)
        {
            // ArcObjects supplies hWnd as a 32-bit int, which is widened to an IntPtr for
            // IWin32Window.
            this.hWnd = new IntPtr(hWnd);
        }

        /// <summary>
        /// Returns the window handle as hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // The cast to int can overflow for handles above the 32-bit range on a 64-bit process.
            return (int)hWnd;
        }

        /// <summary>
        /// The window handle.
        /// </summary>
        public IntPtr Handle
        {
            get { return hWnd; }
        }
    }
}
