/*
 * Builds and shows modal WinForms dialogs in code. One is a one-line text prompt that can mask its
 * input; the other is a message with a single OK button. The three public input helpers all go
 * through one shared builder and differ only in the masking flag. The info helper uses a second
 * builder. Each dialog is created fresh, blocks until the user closes it, and takes its width from
 * the prompt label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    public static class Controls
    {
        public static DialogResult PasswordInputBox(string title, string promptText, ref string value)
        {
            return ShowInputDialog(title, promptText, ref value, true);
        }

        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            return ShowInputDialog(title, promptText, ref value, false);
        }
        
        /// <summary>
        /// The DialogResult is cast to its enum value, so OK gives 1 and Cancel gives 2.
        /// </summary>
        public static int InputBoxReturnsInt(string title, string promptText, ref string value)
        {
            return (int)ShowInputDialog(title, promptText, ref value, false);
        }

        /// <summary>
        /// Returns the button the user chose; value supplies the starting text and receives the
        /// text box contents afterwards.
        /// </summary>
        private static DialogResult ShowInputDialog(string title, string promptText, ref string value, bool isPassword)
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            TextBox textBox;
            Button button;
            Button button2;
            Label label = new Label();
            textBox = new TextBox();
            button = new Button();
            button2 = new Button();
            form.Font = new Font("Tahoma", 8.25f);
            form.ShowInTaskbar = true;
            form.TopMost = true;
            form.Text = title;
            label.Text = promptText;
            if (isPassword)
            {
                textBox.PasswordChar = '*';
            }
            textBox.Text = value;
            button.Text = "OK";
            button2.Text = "Cancel";
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            label.SetBounds(9, 18, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            button.SetBounds(228, 72, 75, 23);
            button2.SetBounds(309, 72, 75, 23);
            // AutoSize is set after SetBounds, so the label grows to fit the prompt and its Right
            // edge drives the form width below.
            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, button, button2 });
            // Width is the larger of 300 and the label end plus 10. A prompt ending at 100 gives
            // 300, so the right-anchored text box shrinks and the buttons shift left by the 96
            // pixels lost from 396.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.TopMost = true;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = button;
            form.CancelButton = button2;
            DialogResult result = form.ShowDialog();

            // Written back whatever the result, so a cancelled dialog still passes the edited text
            // out through value.
            value = textBox.Text;
            return result;
        }

        private static void ShowInfoDialog(string title, string text)
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            Label label = new Label();
            Button button = new Button();
            form.Font = new Font("Tahoma", 8.25f);
            form.ShowInTaskbar = true;
            form.TopMost = true;
            form.Text = text;
            label.Text = title;
            button.Text = "OK";
            button.DialogResult = DialogResult.OK;
            label.SetBounds(9, 20, 372, 13);
            button.SetBounds(206, 72, 76, 23);
            label.AutoSize = true;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, button });
            // Uses the same width rule as the input dialog; the right-anchored OK button moves
            // with the narrowed form.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.TopMost = true;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = button;
            // The result is not returned; the call only blocks until the dialog closes.
            form.ShowDialog();
        }

        public static void InfoBox(string title, string text)
        {
            Controls.ShowInfoDialog(title, text);
        }
    }
}
