/*
 * Event data holding a window's handle, title and class name, and whether the window is a dialog.
 */
using System;

namespace ALVORIA.CrmDataProvider.Forms
{
    public class CbtEventArgs : EventArgs
    {
        public IntPtr Handle;
        public string Title;
        public string ClassName;
        public bool IsDialogWindow;
    }
}
