namespace QuameRel.Forms
{
    using System;
    using System.Windows.Forms;

    using ALVORIA.CrmDataProvider.PerfectCoding;

    /// <summary>
    ///     This class is handling all funktions witch are precessing messages.
    /// </summary>
    public static class MessageBox
    {
        #region Methods

        /// <summary>
        ///     This methode get the messagebox type by messageboxicons.
        /// </summary>
        /// <param name="messageBoxIcon">Source messagebox icons.</param>
        /// <returns>The messagebox type.</returns>
        private static frmMessageBox.MessageType GetMessageType(MessageBoxIcon messageBoxIcon)
        {
            // Any icon without a case below, including None, maps to MessageType.None.
            var result = frmMessageBox.MessageType.None;

            switch (messageBoxIcon)
            {
                // Hand shares its value with Error and Stop, so all three map to the error style.
                case MessageBoxIcon.Hand:
                    {
                        result = frmMessageBox.MessageType.Error;
                    }

                    break;

                case MessageBoxIcon.Question:
                    {
                        result = frmMessageBox.MessageType.Question;
                    }

                    break;

                // Exclamation shares its value with Warning, so both map to the warning style.
                case MessageBoxIcon.Exclamation:
                    {
                        result = frmMessageBox.MessageType.Warning;
                    }

                    break;

                // Asterisk shares its value with Information, so both map to the information
                // style.
                case MessageBoxIcon.Asterisk:
                    {
                        result = frmMessageBox.MessageType.Information;
                    }

                    break;

                default:
                    {
                        result = frmMessageBox.MessageType.None;
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        ///     This methode get the message for a messagebox and starting them.
        /// </summary>
        /// <param name="description">The description of the messagebox.</param>
        /// <returns>The dialog result of the messagebox.</returns>
        public static DialogResult Show(string description)
        {
            // The title comes from Helper.MsgBoxInformation whenever none is given.
            return Show(description, Helper.MsgBoxInformation);
        }

        /// <summary>
        ///     This methode get the message and the title of the message for a messagebox and starting them.
        /// </summary>
        /// <param name="description">The description of the messagebox.</param>
        /// <param name="title">The title of the messagebox.</param>
        /// <returns>The dialog result of the messagebox.</returns>
        public static DialogResult Show(string description, string title)
        {
            // Each shorter overload fills one default and forwards, ending in the full overload:
            // OK button, no icon, first button as default, centred on the parent.
            return Show(description, title, MessageBoxButtons.OK);
        }

        /// <summary>
        ///     This methode get the message and the title of the message for a messagebox and starting them.
        /// </summary>
        /// <param name="description">The description of the messagebox.</param>
        /// <param name="title">The title of the messagebox.</param>
        /// <param name="messageBoxButtons">The buttons of the messagebox.</param>
        /// <returns>The dialog result of the messagebox.</returns>
        public static DialogResult Show(string description, string title, MessageBoxButtons messageBoxButtons)
        {
            return Show(description, title, messageBoxButtons, MessageBoxIcon.None);
        }

        /// <summary>
        ///     This methode get the message and the title of the message for a messagebox and starting them.
        /// </summary>
        /// <param name="description">The description of the messagebox.</param>
        /// <param name="title">The title of the messagebox.</param>
        /// <param name="messageBoxButtons">The buttons of the messagebox.</param>
        /// <param name="messageBoxIcon">The icon of the messagebox.</param>
        /// <returns>The dialog result of the messagebox.</returns>
        public static DialogResult Show(string description, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
        {
            return Show(description, title, messageBoxButtons, messageBoxIcon, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        ///     This methode get the message and the title of the message for a messagebox and starting them.
        /// </summary>
        /// <param name="description">The description of the messagebox.</param>
        /// <param name="title">The title of the messagebox.</param>
        /// <param name="messageBoxButtons">The buttons of the messagebox.</param>
        /// <param name="messageBoxIcon">The icon of the messagebox.</param>
        /// <param name="messageBoxDefaultButton">The default button in the messagebox.</param>
        /// <returns>The dialog result of the messagebox.</returns>
        public static DialogResult Show(string description, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton messageBoxDefaultButton)
        {
            return Show(description, title, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton, FormStartPosition.CenterParent);
        }

        /// <summary>
        ///     This methode get the message and the title of the message for a messagebox and starting them.
        /// </summary>
        /// <param name="description">The description of the messagebox.</param>
        /// <param name="title">The title of the messagebox.</param>
        /// <param name="messageBoxButtons">The buttons of the messagebox.</param>
        /// <param name="messageBoxIcon">The icon of the messagebox.</param>
        /// <param name="messageBoxDefaultButton">The default button in the messagebox.</param>
        /// <param name="startPosition">The messagebox start position</param>
        /// <returns>The dialog result of the messagebox.</returns>
        [MethodName("Show")]
        public static DialogResult Show(string description, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton messageBoxDefaultButton, FormStartPosition startPosition)
        {
            // Member tracing exists only when debugging is active at entry; every later log call
            // checks both the flag and m, so a flag switched on mid-call never reaches a null
            // tracer.
            var m = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging("Show", null) : null;

            var information = "";

            var dialogResult = DialogResult.None;

            try
            {
                // Only the icon is translated; buttons, default button and start position go to
                // the custom dialog unchanged.
                var messageType = GetMessageType(messageBoxIcon);

                // The custom dialog takes the title before the description, the reverse of this
                // method's parameter order; swapping them here would show the text in the wrong
                // places.
                dialogResult = frmMessageBox.Show(title, description, messageType, null, null, messageBoxButtons, messageBoxDefaultButton, startPosition);

                if (Debugger.DebuggingIsActive && m != null)
                {
                    // The result text is built only while tracing, since it is used for nothing
                    // but the trace end.
                    information = $"finished with {dialogResult}";
                }

                return dialogResult;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Error(ex);

                    // Walks the whole InnerException chain so each nested cause is logged, not
                    // only the outermost wrapper.
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        m.InnerError(inner);
                    }

                    // The outermost exception is kept as the last exception, not the innermost
                    // cause.
                    m.LastException = ex;
                }

                // Nutzt den nativen .NET-MessageBox
                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Information("using WinForms.MessageBox");
                }

                if (Debugger.DebuggingIsActive && m != null)
                {
                    // Description, title, buttons and icon are logged so the failed call can be
                    // reproduced from the trace alone.
                    m.Information("description:" + description);
                }

                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Information("title:" + title);
                }

                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Information("messageBoxButtons:" + messageBoxButtons);
                }

                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Information("messageBoxIcon:" + messageBoxIcon);
                }

                // The fallback takes no start position, so startPosition is dropped here; an
                // exception thrown by this call is not caught again and propagates after the
                // finally block has run.
                return System.Windows.Forms.MessageBox.Show(description, title, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton);
            }
            finally
            {
                // Runs on both the normal and the fallback path; information stays empty when the
                // custom dialog failed, so the trace end shows no result text then.
                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.StopMemberDebugging(information);
                }
            }
        }

        #endregion
    }
}
