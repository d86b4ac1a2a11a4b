using System;
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Helper;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.IEHelper
{
    /// <summary>
    /// A logon page the browser fills in by itself: the address it is known by, and its controls
    /// (pre-step, user name, password, submit). Registering a connection adds the sign-in page of
    /// its ADFS server (UAGADFSUrl, /adfs/ls/) with that connection's IFD credentials.
    /// </summary>
    public class LogonPageStructure
    {
        private static readonly List<LogonPageStructure> structures = new List<LogonPageStructure>();
        private static InitParameters registered;

        public static event EventHandler LogonFinished;

        public LogonPageStructure(string inUrl)
        {
            Url = inUrl;
            PreStep = new LogonPageControl(this);
            UserName = new LogonPageControl(this);
            Password = new LogonPageControl(this);
            Submit = new LogonPageControl(this);
        }

        public string Url { get; private set; }
        public LogonPageControl PreStep { get; private set; }
        public LogonPageControl UserName { get; private set; }
        public LogonPageControl Password { get; private set; }
        public LogonPageControl Submit { get; private set; }

        public static void Register(InitParameters inParams)
        {
            registered = inParams;
            if (inParams == null || string.IsNullOrWhiteSpace(inParams.UAGADFSUrl))
                return;
            var adfs = new LogonPageStructure("https://" + inParams.UAGADFSUrl + "/adfs/ls/");
            adfs.UserName.FieldID = "userNameInput";
            adfs.Password.FieldID = "passwordInput";
            adfs.Submit.FieldID = "submitButton";
            lock (structures)
            {
                structures.RemoveAll(s => string.Equals(s.Url, adfs.Url, StringComparison.OrdinalIgnoreCase));
                structures.Add(adfs);
            }
        }

        /// <summary>The registered logon page the address belongs to, null for any other page.</summary>
        public static LogonPageStructure GetLogonTypeForUrl(string inUrl)
        {
            lock (structures)
                return structures.Find(s => inUrl != null && inUrl.StartsWith(s.Url, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetAdfsUsername()
        {
            return registered == null ? null : registered.IFDUserName ?? registered.UserName;
        }

        public static string GetAdfsPassword()
        {
            return registered == null ? null : registered.IFDPassWord ?? registered.UserPassword;
        }

        /// <summary>
        /// Fills the page's user name and password fields with the registered credentials (the
        /// given values stand for them), runs each control's script or clicks it, and announces the
        /// end of the logon.
        /// </summary>
        public void ProcessJS(HtmlDocument inDocument, string inUserName, string inPassword)
        {
            foreach (LogonPageControl control in new[] { PreStep, UserName, Password, Submit })
            {
                HtmlElement field = string.IsNullOrEmpty(control.FieldID) ? null : inDocument.GetElementById(control.FieldID);
                if (!string.IsNullOrEmpty(control.JSFunction))
                    inDocument.InvokeScript(control.JSFunction, control.GetJSParameters());
                else if (field != null && control == UserName)
                    field.SetAttribute("value", GetAdfsUsername() ?? inUserName);
                else if (field != null && control == Password)
                    field.SetAttribute("value", GetAdfsPassword() ?? inPassword);
                else if (field != null)
                    field.InvokeMember("click");
                System.Threading.Thread.Sleep(control.PostInvokeDelay);
            }
            LogonFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
