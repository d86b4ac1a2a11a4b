/*
 * Wraps a modal message dialog, frmMessageForm, behind static Show overloads that each fill in one
 * more default (no type, empty detail, no extra control, an OK button, the first button as
 * default, centered on the parent) until the eight-argument Show builds, shows and disposes the
 * form and returns its DialogResult. ShowError and the Exception overloads turn an exception's
 * message, inner exceptions and stack trace into the detail text. One overload uses a per-user
 * registry value to skip the dialog and stores a checkbox's state after it closes. GetImage maps a
 * MessageType to a 48x48 resource image.
 */
using Resources = QuameRel.Properties.Resources;

using Microsoft.Win32;

using System;

using System.Windows.Forms;



namespace QuameRel.Forms {
    public static class frmMessageBox {
        public static DialogResult Show(string title, string description) {
            return frmMessageBox.Show(title, description, frmMessageBox.MessageType.None);
        }

        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type) {
            return frmMessageBox.Show(title, description, type, "");
        }

        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type, string detail) {
            return frmMessageBox.Show(title, description, type, detail, null);
        }

        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type, string detail, Control additionalControl) {
            return frmMessageBox.Show(title, description, type, detail, additionalControl, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type, string detail, Control additionalControl, MessageBoxButtons msgButtons) {
            return frmMessageBox.Show(title, description, type, detail, additionalControl, msgButtons, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type, string detail, Control additionalControl, MessageBoxButtons msgButtons, MessageBoxDefaultButton msgDefault) {
            return frmMessageBox.Show(title, description, type, detail, additionalControl, msgButtons, msgDefault, FormStartPosition.CenterParent);
        }

        public static DialogResult ShowError(string title, string description, Exception exeptionDetail) {
            return frmMessageBox.ShowError(title, description, exeptionDetail, true);
        }

        /// <summary>
        /// If exeptionDetail is null, detail stays null and only the title and description are
        /// shown. If the exception was never thrown, its StackTrace is empty and the placeholder is
        /// appended instead; for example, message "Failed" gives "Failed", a newline, then "No
        /// Stack Trace".
        /// </summary>
        public static DialogResult ShowError(string title, string description, Exception exeptionDetail, bool showStackTrace) {
            string detail = null;
            string stackTrace = "No Stack Trace";
            if (exeptionDetail != null) {
                detail = exeptionDetail.Message;
                if (showStackTrace) {
                    if (!string.IsNullOrEmpty(exeptionDetail.StackTrace))
                        stackTrace = exeptionDetail.StackTrace;
                    detail = detail + Environment.NewLine + stackTrace;
                }
            }
            return frmMessageBox.Show(title, description, frmMessageBox.MessageType.Error, detail, null, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1, FormStartPosition.CenterParent);
        }

        /// <summary>
        /// The form is disposed when the using block ends, so its DialogResult must be read inside
        /// the block, after ShowDialog returns.
        /// </summary>
        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type, string detail, Control additionalControl, MessageBoxButtons msgButtons, MessageBoxDefaultButton msgDefault, FormStartPosition startPosition) {
            using (frmMessageForm frmMessageForm = new frmMessageForm(title, description, type, detail, additionalControl, msgButtons, msgDefault)) {
                frmMessageForm.StartPosition = startPosition;
                frmMessageForm.ShowDialog();
                return frmMessageForm.DialogResult;
            }
        }

        public static DialogResult Show(Exception exc) {
            return frmMessageBox.Show(exc, null);
        }

        public static DialogResult Show(Exception exc, string extendedtitle) {
            return frmMessageBox.Show(exc, extendedtitle, true, true);
        }

        /// <summary>
        /// exc must not be null, because its InnerException, StackTrace and Message are read
        /// without a check. The title always starts with Helper.MsgBoxError, and " - " plus
        /// extendedtitle is added only when that text is non-empty.
        /// </summary>
        public static DialogResult Show(Exception exc, string extendedtitle, bool ShowInnerEx, bool ShowStack) {
            string title = Helper.MsgBoxError;
            string stackTrace = "No Stack Trace";
            string detail = null;
            if (!string.IsNullOrEmpty(extendedtitle))
                title = title + " - " + extendedtitle;
            if (ShowInnerEx) {
                // Walks from the first inner exception down to the innermost, one line per level,
                // with newlines only between entries. For example, A wrapping B wrapping C gives
                // "Inner Exception: B", a newline, then "Inner Exception: C"; A's own message goes
                // in the description.
                for (Exception e = exc.InnerException; e != null; e = e.InnerException) {
                    if (!string.IsNullOrEmpty(detail))
                        detail += Environment.NewLine;
                    detail = detail + "Inner Exception: " + e.Message;
                }
            }
            if (ShowStack) {
                if (!string.IsNullOrEmpty(exc.StackTrace))
                    stackTrace = exc.StackTrace;
                // When no inner exception lines were added, detail is null here, so the result
                // starts with a newline before the stack trace.
                detail = detail + Environment.NewLine + stackTrace;
            }
            // The seven-argument overload is used, so the start position falls back to
            // CenterParent.
            return frmMessageBox.Show(title, exc.Message, frmMessageBox.MessageType.Error, detail, null, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Opens or creates strKey under HKEY_CURRENT_USER. If strValue converts to true, dr is
        /// returned and no dialog appears. If the stored value cannot be converted to a boolean, it
        /// is overwritten with true and dr is returned, so the dialog is suppressed from then on.
        /// </summary>
        public static DialogResult Show(string title, string description, frmMessageBox.MessageType type, string detail, Control additionalControl, MessageBoxButtons msgButtons, string strKey, string strValue, DialogResult dr) {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(strKey);
            try {
                if (Convert.ToBoolean(registryKey.GetValue(strValue, false)))
                    return dr;
            } catch {
                registryKey.SetValue(strValue, true);
                return dr;
            }
            using (frmMessageForm frmMessageForm = new frmMessageForm(title, description, type, detail, additionalControl, msgButtons, MessageBoxDefaultButton.Button1)) {
                frmMessageForm.StartPosition = FormStartPosition.CenterParent;
                frmMessageForm.ShowDialog();
                // additionalControl must be a CheckBox, or this cast throws. Its Checked state is
                // written back to the registry, so ticking it suppresses the dialog next time.
                CheckBox checkBox = (CheckBox)frmMessageForm.AdditionalControl;
                registryKey.SetValue(strValue, checkBox.Checked);
                return frmMessageForm.DialogResult;
            }
        }

        /// <summary>
        /// Returns null for MessageType.None, since no case matches it, so the caller gets no
        /// image.
        /// </summary>
        public static System.Drawing.Image GetImage(frmMessageBox.MessageType type) {
            System.Drawing.Image image = null;
            switch (type) {
                case frmMessageBox.MessageType.Error:
                    image = (System.Drawing.Image)Resources.ResourceManager.GetObject("Icon_PlainSeries_DeleteCross_Normal_48x48");
                    break;
                case frmMessageBox.MessageType.Information:
                    image = (System.Drawing.Image)Resources.ResourceManager.GetObject("Icon_PlainSeries_InfoButton_Normal_48x48");
                    break;
                case frmMessageBox.MessageType.Warning:
                    image = (System.Drawing.Image)Resources.ResourceManager.GetObject("Icon_PlainSeries_WarningTriangle_Normal_48x48");
                    break;
                case frmMessageBox.MessageType.Prohibition:
                    image = (System.Drawing.Image)Resources.ResourceManager.GetObject("Icon_PlainSeries_ProhibitionSign_Normal_48x48");
                    break;
                case frmMessageBox.MessageType.Question:
                    image = (System.Drawing.Image)Resources.ResourceManager.GetObject("Icon_PlainSeries_Questionmark_Button_Normal_48x48");
                    break;
            }
            return image;
        }

        /// <summary>
        /// None is the type used by the two-argument Show.
        /// </summary>
        public enum MessageType {
            Error,
            Warning,
            Information,
            Prohibition,
            Question,
            None,
        }
    }
}
