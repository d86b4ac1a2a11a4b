using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.InstallFramework;

namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// Offers the programs that the install manager stored as recommended uninstalls (value
    /// DetectedSystemPrograms of the application key) and runs the uninstall command of each one
    /// the user accepts.
    /// </summary>
    internal static class FrmProcessUninstall
    {
        internal static void ProcessUninstalls(Image inBackground)
        {
            string stored;
            using (var key = Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, false))
                stored = key?.GetValue("DetectedSystemPrograms") as string;
            if (string.IsNullOrEmpty(stored))
                return;
            foreach (var info in stored.Split(',').Where(s => s.Length > 0).Select(UninstallInfo.Deserialize))
            {
                if (string.IsNullOrEmpty(info?.UninstallString))
                    continue;
                if (MessageBox.Show(info.UninstallMessage ?? "Uninstall " + info.ProductName + "?", info.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    Process.Start(new ProcessStartInfo("cmd.exe", "/c " + info.UninstallString) { UseShellExecute = false })?.WaitForExit();
            }
        }
    }
}
