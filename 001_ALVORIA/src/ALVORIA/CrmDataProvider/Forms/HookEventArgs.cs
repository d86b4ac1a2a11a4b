/*
 * Event data holding a hook code together with its raw wParam and lParam values.
 */
using System;

namespace ALVORIA.CrmDataProvider.Forms
{
    public class HookEventArgs : EventArgs
    {
        public int HookCode;
        public IntPtr wParam;
        public IntPtr lParam;
    }
}
