/*
 * Describes one control of a logon page for script-driven sign-in: its field id, the name of a
 * JavaScript function, that function's parameters and a delay after the call, 100 by default.
 * GetJSParameters builds the actual arguments. In each string parameter it replaces placeholders
 * with the field ids of the parent structure's PreStep, UserName, Password and Submit controls,
 * and with the ADFS user name and password from LogonPageStructure. Non-string parameters pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALVORIA.CrmDataProvider.IEHelper
{
    public class LogonPageControl
    {

        private string _fieldID;
        private string _jsFunction;
        private Object[] _jsParameters;
        private int _postInvokeDelay;
        private LogonPageStructure _Parent;


        /// <summary>
        /// FieldID and JSFunction start as empty strings rather than null, so the parent's Replace
        /// calls on them don't throw for unset controls.
        /// </summary>
        internal LogonPageControl(LogonPageStructure inParent)
        {
            _Parent = inParent;
            this.FieldID = string.Empty;
            this.JSFunction = string.Empty;
            this.PostInvokeDelay = 100;
        }

     

        public string FieldID
        {
            get
            {
                return _fieldID;
            }
            set
            {
                _fieldID = value;
            }
        }

        public string JSFunction
        {
            get
            {
                return _jsFunction;
            }
            set
            {
                _jsFunction = value;
            }
        }

        internal Object[] JSParameters
        {
            get
            {
                return _jsParameters;
            }
            set
            {
                _jsParameters = value;
            }
        }

        public int PostInvokeDelay
        {
            get
            {
                return _postInvokeDelay;
            }
            set
            {
                _postInvokeDelay = value;
            }
        }

        /// <summary>
        /// The empty check is needed because string.Replace throws on an empty old value. For
        /// example, "crm_user" with "crm_" and "x_" gives "x_user". A null inData would throw.
        /// </summary>
        private string Replace(string inData, string inCrmTag, string inNameTag)
        {
            if (!string.IsNullOrEmpty(inCrmTag))
            {
                return inData.Replace(inCrmTag, inNameTag);
            }
            return inData;
        }
        /// <summary>
        /// If JSParameters is null, the result is an empty array. The ADFS credentials are read
        /// again for each string parameter.
        /// </summary>
        public Object[] GetJSParameters(string sourceNameTags = "", string targetNameTags = "", bool skipPwd = false)
        {
            string s;
            List<object> return_value = new List<object>();
            if (this.JSParameters != null)
            {
                foreach(object o in this.JSParameters)
                {
                    if (o is string)
                    {
                        s = o.ToString();
                        s = s.Replace("@@CURRENT_ID", Replace(_Parent.PreStep.FieldID, sourceNameTags, targetNameTags));
                        s = s.Replace("@@USER", Replace(_Parent.UserName.FieldID, sourceNameTags, targetNameTags));
                        s = s.Replace("@@PWD", Replace(_Parent.Password.FieldID, sourceNameTags, targetNameTags));
                        s = s.Replace("@@SUBMIT", Replace(_Parent.Submit.FieldID, sourceNameTags, targetNameTags));
                        var adfsLogonName = LogonPageStructure.GetAdfsUsername();
                        if (adfsLogonName != null)
                        {
                            adfsLogonName = adfsLogonName.Replace(@"\", @"\\");
                        }
                        // If the name is null, string.Replace removes the placeholder instead of
                        // inserting text.
                        s = s.Replace("@@SHORT_USER", adfsLogonName);
                        var adfsPassword = LogonPageStructure.GetAdfsPassword();
                        if (adfsPassword != null)
                        {
                            adfsPassword = adfsPassword.Replace(@"\", @"\\");
                        }
                        // With skipPwd, @@PASS gets Base64 of the UTF-8 bytes of the already
                        // escaped password. In this branch a null password makes GetBytes throw,
                        // while the other branch just removes the placeholder.
                        if (skipPwd)
                        {
                            s = s.Replace("@@PASS", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(adfsPassword)));

                        } else
                        {
                            s = s.Replace("@@PASS", adfsPassword);
                        }
                        return_value.Add(s);
                    }   else
                    {
                        return_value.Add(o);
                    }
                }
            }
            return return_value.ToArray();
        }
    }
}
