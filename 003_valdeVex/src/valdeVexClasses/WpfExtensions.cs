/*
 * Lets WPF code hand a window to Windows Forms APIs that expect an IWin32Window owner. It does
 * this by wrapping the native handle of the HwndSource that hosts a visual.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Forms;

namespace valdeVex.valdeVexClasses
{
    public static class WpfExtensions
    {
        /// <summary>
        /// The visual must be hosted in an HwndSource, that is, shown in a window; otherwise source
        /// is null.
        /// </summary>
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            System.Windows.Forms.IWin32Window win = new OldWindow(source.Handle);
            return win;
        }

        /// <summary>
        /// A minimal wrapper that only stores the handle. The interface property is implemented
        /// explicitly, so it can be reached only through IWin32Window.
        /// </summary>
        private class OldWindow :System.Windows.Forms.IWin32Window
        {
            private readonly IntPtr _handle;

            public OldWindow(IntPtr handle)
            {
                _handle = handle;
            }

            #region IWin32Window Members

            IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get { return _handle; }
            }

            #endregion
        }
    }


}
