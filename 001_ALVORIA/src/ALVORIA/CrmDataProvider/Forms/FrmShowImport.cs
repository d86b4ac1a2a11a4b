using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Crm5.Solutions;

namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>Shows the import log of a solution whose import failed.</summary>
    internal sealed class FrmShowImport : Form
    {
        internal static DialogResult ShowDialog(MsCrmExportedSolution inSolution)
        {
            using (var form = new FrmShowImport { Text = "Import details " + inSolution?.ImportedFromPath, Width = 800, Height = 600 })
            {
                form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = inSolution?.ImportDetails?.Data });
                return form.ShowDialog();
            }
        }
    }
}
