/*
 * Wraps a 32-bit window handle in an IWin32Window, so a native window can be used where Windows
 * Forms expects one; hashing returns the handle value.
 */
using System;
using System.Windows.Forms;

namespace Baseline
{
    public class ApplicationWindow : IWin32Window
    {
        private IntPtr hWnd = IntPtr.Zero;

        public ApplicationWindow(Int32 hWnd)
        {
            this.hWnd = new IntPtr(hWnd);
        }

        public override Int32 GetHashCode()
        {
            return hWnd.ToInt32();
        }

        public IntPtr Handle
        {
            get { return hWnd; }
        }
    }
}
