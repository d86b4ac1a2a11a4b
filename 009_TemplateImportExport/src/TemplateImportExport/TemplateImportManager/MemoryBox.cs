/*
 * Asks the user whether to overwrite, skip or create under a new name, and can remember that
 * choice for later calls on the same instance. When lastResult holds a "ToAll" value,
 * ShowMemoryDialog returns the matching single answer without showing the form. Otherwise it shows
 * the modal form, and a button handler writes result and closes the form by setting DialogResult.
 * The rename box and the "For all" checkbox switch each other off, so a typed name is never
 * remembered for later calls.
 */
namespace TemplateImportExport.TemplateImportManager
{
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using System.Windows.Forms;

    public partial class MemoryBox : Form
    {
        /// <summary>
        /// Kept across calls on the same instance, and set only by the button handlers. A ToAll
        /// value here makes every later ShowMemoryDialog call skip the form.
        /// </summary>
        public MemoryBoxResult lastResult = MemoryBoxResult.Cancel;
        /// <summary>
        /// Answer for the current call; it stays Cancel if the form closes without a button press.
        /// </summary>
        private MemoryBoxResult result = MemoryBoxResult.Cancel;

        public MemoryBox()
        {
            this.InitializeComponent();
        }

        public string LabelText
        {
            get
            {
                return this.richTextBox1.Text;
            }
            set
            {
                this.richTextBox1.Text = value;
            }
        }

        /// <summary>
        /// Must be set before the form loads, because MemoryBox_Load reads it to show the rename
        /// label and box.
        /// </summary>
        public bool enableRenameField { get; set; }

        public MemoryBoxResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        /// <summary>
        /// Sets the caption and message, then uses the parameterless overload.
        /// </summary>
        public MemoryBoxResult ShowMemoryDialog(string label, string title)
        {
            this.Text = title;
            this.LabelText = label;
            return this.ShowMemoryDialog();
        }

        public MemoryBoxResult ShowMemoryDialog()
        {
            // Reset so that closing the window without a button gives Cancel, not the previous
            // call's answer.
            this.result = MemoryBoxResult.Cancel;

            // A remembered choice maps to its single counterpart, for example NoToAll to No, with
            // no user interaction.
            if (this.lastResult == MemoryBoxResult.NoToAll)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("memoryboxresult.no");
                }
                this.result = MemoryBoxResult.No;
            }
            else
            if (this.lastResult == MemoryBoxResult.YesToAll)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("memoryboxresult.yes");
                }
                this.result = MemoryBoxResult.Yes;
            }
            else
            if (this.lastResult == MemoryBoxResult.CreateNewToAll)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("memoryboxresult.createnew");
                }
                this.result = MemoryBoxResult.CreateNew;
            }
            else
            {
                if (Debugger.DebuggingIsActive)
                {
                    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("show memorydialog");
                }
                // Blocks until a handler sets DialogResult; by then the handler has already
                // written result.
                this.ShowDialog();
            }
            return this.result;
        }

        /// <summary>
        /// Set only when the rename field is enabled and holds non-blank text; otherwise it keeps
        /// its previous value.
        /// </summary>
        public string newFilename { get; set; }

        private void btYes_Click(object sender, System.EventArgs e)
        {
            this.result = MemoryBoxResult.Yes;
            // With "For all" checked, the choice is stored in lastResult, so later calls answer
            // Yes without asking.
            if (this.checkBox_All.Checked)
            {
                this.lastResult = MemoryBoxResult.YesToAll;
            }
            this.DialogResult = DialogResult.Yes;
        }

        private void btYesToAll_Click(object sender, System.EventArgs e)
        {
            this.result = MemoryBoxResult.Yes;
            this.lastResult = MemoryBoxResult.YesToAll;
            this.DialogResult = DialogResult.Yes;
        }

        private void btNo_Click(object sender, System.EventArgs e)
        {
            this.result = MemoryBoxResult.No;
            if (this.checkBox_All.Checked)
            {
                this.lastResult = MemoryBoxResult.NoToAll;
            }
            this.DialogResult = DialogResult.No;
        }

        private void btNoToAll_Click(object sender, System.EventArgs e)
        {
            this.result = MemoryBoxResult.No;
            this.lastResult = MemoryBoxResult.NoToAll;
            this.DialogResult = DialogResult.No;
        }

        private void btCancel_Click(object sender, System.EventArgs e)
        {

        }

        private void btNewWithSameName_Click(object sender, System.EventArgs e)
        {
            this.result = MemoryBoxResult.CreateNew;

            if (this.checkBox_All.Checked)
            {
                this.lastResult = MemoryBoxResult.CreateNewToAll;
            }
            // Setting DialogResult does not stop this handler, so the name below is still captured
            // before the form closes.
            this.DialogResult = DialogResult.OK;

            // Text that is only whitespace is ignored, leaving newFilename unchanged.
            if (this.enableRenameField && !string.IsNullOrWhiteSpace(this.tb_renameTemplateField.Text))
            {
                this.newFilename = this.tb_renameTemplateField.Text;
            }
        }

        private void btNewWithSameNameAll_Click(object sender, System.EventArgs e)
        {
            this.result = MemoryBoxResult.CreateNew;
            this.lastResult = MemoryBoxResult.CreateNewToAll;
        }

        private void MemoryBox_Load(object sender, System.EventArgs e)
        {
            // The designer hides both controls by default.
            if (this.enableRenameField)
            {
                this.lbl_renameTemplateFieldDescription.Visible = true;
                this.tb_renameTemplateField.Visible = true;
            }
        }

        private void tb_renameTemplateField_TextChanged(object sender, System.EventArgs e)
        {
            // Typing a name unchecks and disables "For all", so a new name is never paired with
            // CreateNewToAll.
            if (this.tb_renameTemplateField.TextLength > 0)
            {
                this.checkBox_All.Enabled = false;
                this.checkBox_All.Checked = false;
                return;
            }

            this.checkBox_All.Enabled = true;
        }

        private void checkBox_All_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checking "For all" clears and disables the rename box. Clear raises TextChanged with
            // empty text, which keeps the checkbox enabled.
            if (this.checkBox_All.Checked)
            {
                this.tb_renameTemplateField.Enabled = false;
                this.tb_renameTemplateField.Clear();
                return;
            }

            this.tb_renameTemplateField.Enabled = true;
        }

    }
}
