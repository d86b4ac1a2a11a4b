using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Interfaces;

namespace ALVORIA.CrmDataProvider.DPController
{
    /// <summary>
    /// Holds what the data provider shares with its user interface: the active CRM interface,
    /// the credentials and certificate for web requests, and the debug log box. Message boxes are
    /// raised as an event, so the host decides how to show them.
    /// </summary>
    public class DPUIController
    {
        public class MessageBoxShowEventArgs : EventArgs
        {
            public MessageBoxShowEventArgs(string inText, string inCaption, MessageBoxButtons inButtons, MessageBoxIcon inIcon)
            {
                Text = inText;
                Caption = inCaption;
                Buttons = inButtons;
                Icon = inIcon;
            }

            public string Text { get; private set; }
            public string Caption { get; private set; }
            public MessageBoxButtons Buttons { get; private set; }
            public MessageBoxIcon Icon { get; private set; }
        }

        public static event EventHandler<MessageBoxShowEventArgs> MessageBoxShow;

        private static readonly DPUIController instance = new DPUIController();
        private TextBox logBox;

        public static DPUIController Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// True in the C360 branded build, which hides the IFD registration.
        /// </summary>
        public static bool IsC360Branded
        {
            get { return false; }
        }

        public ICrmCommunication ActiveInterface { get; set; }
        public ICredentials HttpCredentials { get; set; }
        public X509Certificate InstalledCertificate { get; set; }
        public bool DebugMode { get; set; }

        public static void RaiseMessageBoxShowEvent(MessageBoxShowEventArgs inArgs)
        {
            MessageBoxShow?.Invoke(Instance, inArgs);
        }

        public void SetLogBox(TextBox inLogBox)
        {
            logBox = inLogBox;
        }

        /// <summary>
        /// Appends the message to the log box while DebugMode is on.
        /// </summary>
        public void DebugMsg(string inMessage)
        {
            if (DebugMode && logBox != null)
                logBox.AppendText(inMessage + Environment.NewLine);
        }
    }
}
