using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// Window calls of the login dialog: bring it to the front over another program, keep it on top.
    /// </summary>
    internal static class WinAPIExternals
    {
        internal static string WindowsDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Brings the window to the front even while another program has the focus: the input of
        /// the foreground thread is attached for as long as the window is set to the foreground.
        /// </summary>
        public static void ForceForegroundWindow(IntPtr hWnd)
        {
            uint foregroundThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint ownThread = GetCurrentThreadId();
            if (foregroundThread == ownThread)
            {
                SetForegroundWindow(hWnd);
                return;
            }
            AttachThreadInput(foregroundThread, ownThread, true);
            SetForegroundWindow(hWnd);
            AttachThreadInput(foregroundThread, ownThread, false);
        }

        /// <summary>Keeps the form above all windows that are not topmost.</summary>
        public static void MakeTopMost(Form inForm)
        {
            SetWindowPos(inForm.Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW);
        }
    }
}
