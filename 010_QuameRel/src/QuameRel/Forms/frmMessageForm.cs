namespace QuameRel.Forms
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The dialog behind frmMessageBox: the type's image, the description, an optional detail text
    /// and an optional extra control above the buttons.
    /// </summary>
    public class frmMessageForm : Form
    {
        private readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel();

        public Control AdditionalControl { get; private set; }

        public frmMessageForm(string title, string description, frmMessageBox.MessageType type, string detail, Control additionalControl, MessageBoxButtons msgButtons, MessageBoxDefaultButton msgDefault)
        {
            this.Text = title;
            this.Icon = Helper.ApplicationIcon;
            this.ShowIcon = this.Icon != null;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(460, 150);
            this.AdditionalControl = additionalControl;

            var image = frmMessageBox.GetImage(type);
            if (image != null)
            {
                this.Controls.Add(new PictureBox { Image = image, Location = new Point(12, 12), Size = new Size(48, 48) });
            }

            var descriptionLabel = new Label { Text = description, Location = new Point(72, 12), Size = new Size(376, 60) };
            this.Controls.Add(descriptionLabel);
            int top = 80;

            if (!string.IsNullOrEmpty(detail))
            {
                var detailBox = new TextBox { Text = detail, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, top), Size = new Size(436, 100) };
                this.Controls.Add(detailBox);
                top += 108;
            }

            if (additionalControl != null)
            {
                additionalControl.Location = new Point(12, top);
                this.Controls.Add(additionalControl);
                top += additionalControl.Height + 8;
            }

            this.buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            this.buttonPanel.Location = new Point(12, top);
            this.buttonPanel.Size = new Size(436, 32);
            this.Controls.Add(this.buttonPanel);
            this.ClientSize = new Size(460, top + 44);

            var buttons = AddButtons(msgButtons);
            int defaultIndex = msgDefault == MessageBoxDefaultButton.Button3 ? 2 : msgDefault == MessageBoxDefaultButton.Button2 ? 1 : 0;
            if (defaultIndex >= buttons.Length)
            {
                defaultIndex = 0;
            }
            this.AcceptButton = buttons[defaultIndex];
            this.ActiveControl = buttons[defaultIndex];
        }

        private Button[] AddButtons(MessageBoxButtons msgButtons)
        {
            DialogResult[] results;
            switch (msgButtons)
            {
                case MessageBoxButtons.OKCancel:
                    results = new[] { DialogResult.OK, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.YesNo:
                    results = new[] { DialogResult.Yes, DialogResult.No };
                    break;
                case MessageBoxButtons.RetryCancel:
                    results = new[] { DialogResult.Retry, DialogResult.Cancel };
                    break;
                default:
                    results = new[] { DialogResult.OK };
                    break;
            }

            var buttons = new Button[results.Length];
            // The panel lays out right to left, so the buttons are added last first.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                buttons[i] = new Button { Text = results[i].ToString(), DialogResult = results[i] };
                this.buttonPanel.Controls.Add(buttons[i]);
            }

            // A dialog with a Cancel button closes with Cancel on Escape, as the standard message box does.
            foreach (var button in buttons)
            {
                if (button.DialogResult == DialogResult.Cancel || results.Length == 1)
                {
                    this.CancelButton = button;
                }
            }
            return buttons;
        }
    }
}
