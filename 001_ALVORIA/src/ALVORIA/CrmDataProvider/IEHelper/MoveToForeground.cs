/*
 * Brings a window to the front through User32 calls and reports whether the last
 * SetForegroundWindow call succeeded. DoOnProcess first calls SetWindowPos, then tries
 * SetForegroundWindow and falls back to SwitchToThisWindow if that fails, and finally asks for the
 * foreground once more. A zero handle or any exception yields false.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ALVORIA.CrmDataProvider.IEHelper
{
    public static class MoveToForeground
    {
        [DllImport("User32.dll")]
        private static extern int FindWindow(String ClassName, String WindowName);

        [DllImport("User32.dll")]
        public static extern IntPtr SetWindowPos(
     IntPtr hWnd,           // Window handle
     int hWndInsertAfter,    // Placement-order handle
     int x,          // Horizontal position
     int Y,          // Vertical position
     int cx,         // Width
     int cy,         // Height
     int wFlags);        // Window positioning flags

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);

        [DllImport("User32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        public static bool DoOnProcess(IntPtr hWnd)
        {
            try
            {
                if (hWnd != IntPtr.Zero)
                {
                    // The SetWindowPos result is ignored; only the later SetForegroundWindow calls
                    // decide what is returned.
                    SetWindowPos(hWnd, 0, 0, 0, 0, 0, 0x0040 | 0x0010 | 0x0002 | 0x0001);

                    if (!SetForegroundWindow(hWnd.ToInt32()))
                        SwitchToThisWindow(hWnd, false);

                    // The first iexplore process's main window is taken only when it is hWnd, so
                    // the result is always that of the requested window.
                    Process[] pArr = Process.GetProcessesByName("iexplore");
                    if (pArr != null)
                    {
                        if (pArr.Length > 0 && pArr[0].MainWindowHandle == hWnd)
                        {
                            IntPtr pFoundWindow = pArr[0].MainWindowHandle;
                            return SetForegroundWindow(pFoundWindow.ToInt32());
                        }
                    }

                    // Reached when no iexplore process exists or the first one's main window
                    // differs from hWnd; the earlier outcomes are dropped and this call alone
                    // gives the result.
                    return SetForegroundWindow(hWnd.ToInt32());
                }

                // A zero handle makes no native call at all.
                return false;
            }
            catch (Exception)
            {
                // Any exception from the native calls or the process lookup becomes false instead
                // of propagating.
                return false;
            }
        }
    }
}
