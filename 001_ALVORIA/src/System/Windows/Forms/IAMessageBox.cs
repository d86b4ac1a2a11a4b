/*
 * Routes message box requests through InstallManager.RunSilent. While it is false, each Show
 * overload forwards to MessageBox.Show and returns the button the user chose. While it is true,
 * nothing is displayed and DialogResult.None comes back at once. The flag is read on each call, so
 * changing it affects only later prompts. Callers that branch on the result must allow for None; a
 * YesNo prompt in silent mode yields neither Yes nor No, so a test for Yes falls to its else
 * branch.
 */
namespace System.Windows.Forms
{
    #region Using Directives

    using ALVORIA.CrmDataProvider.InstallFramework;

    #endregion Using Directives

    /// <summary>
    /// All members are static, so Show is called on the class directly and no instance is needed.
    /// </summary>
    public class IAMessageBox
    {
        #region Public Methods

        /// <summary>
        /// MessageBox.Show(text) shows an OK button with an empty caption, so a visible call
        /// returns OK while a silent call returns None.
        /// </summary>
        public static DialogResult Show(string text)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text);
            else
                return DialogResult.None;
        }

        /// <summary>
        /// The owner is forwarded, so the dialog is modal to that window.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(owner, text);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(string text, string caption)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(owner, text, caption);
            else
                return DialogResult.None;
        }

        /// <summary>
        /// With buttons set to YesNo, a visible call returns Yes or No, and silent mode returns
        /// None, which matches neither.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons);
            else
                return DialogResult.None;
        }

        /// <summary>
        /// From this overload on, only text, caption and buttons reach MessageBox, and icon and
        /// default button where a default button is given; the owner, options and help arguments,
        /// and an icon without a default button, are not passed on.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // The call made here is identical to the one in the three-argument overload, so the
            // result depends only on text, caption, buttons and RunSilent.
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons);
            else
                return DialogResult.None;
        }

        /// <summary>
        /// Icon and default button both reach MessageBox here; for example, Button2 on a YesNo box
        /// preselects No.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        /// <summary>
        /// From here through the helpFilePath and navigator overloads, the same five-argument call
        /// is made. Two calls that differ only in options, help file or navigator therefore show
        /// the same box and return the same result.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, bool displayHelpButton)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath, HelpNavigator navigator)
        {
            if (!InstallManager.RunSilent)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }

        /// <summary>
        /// Only this overload and the owner-only ones keep the owner window; options, help navigator
        /// and param are not passed on.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, HelpNavigator navigator, object param)
        {
            // RunSilent is checked first here too, so silent mode returns None without using the
            // owner window, while a visible call is modal to that owner.
            if (!InstallManager.RunSilent)
                return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
            else
                return DialogResult.None;
        }
        #endregion Public Methods
    }
}
