/*
 * Sets up an on-premise SharePoint connection whose authenticator is a SPRClaimsBasedAuthenticate
 * built from the user name, password, forms flag, ADFS server and home realm. Settings can be
 * loaded from a dictionary keyed by the names of the private enum's members. SaveInternal writes
 * those same key names back, so a saved dictionary can be fed to the dictionary constructor again.
 * FormatLoginName turns a user login into a SharePoint claim string. It uses the Windows claim
 * form when ADFS is empty and the ADFS claim form otherwise.
 */
using SharepointRESTAPI.Authentication.Claims;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SharepointRESTAPI
{
    public class SharepointOnPremise : SharepointBase
    {
        /// <summary>
        /// Each of the seven keys must be present and hold the matching type. A missing key throws
        /// KeyNotFoundException, and a wrong type or a null boolean throws on the cast.
        /// </summary>
        public SharepointOnPremise(Dictionary<string, object> inData) : base((Uri)inData[nameof(OnPremiseSettingKey.sharepointUri)])
        {
            this.UserName = (string)inData[nameof(OnPremiseSettingKey.userName)];
            this.Password = (string)inData[nameof(OnPremiseSettingKey.pwd)];
            this.ADFS = (string)inData[nameof(OnPremiseSettingKey.ADFS)];
            this.HomeRealm = (string)inData[nameof(OnPremiseSettingKey.HR)];
            this.SupressLogonDomainSuffix = (bool)inData[nameof(OnPremiseSettingKey.supressLogonDomainSuffix)];
            // The forms flag is not kept on this class. It lives only in the authenticator, and
            // SaveInternal reads it back from there.
            this._authenticator = new SPRClaimsBasedAuthenticate(this.InitialSharepointUri, this.UserName, this.Password, (bool)inData[nameof(OnPremiseSettingKey.formsAuth)], this.ADFS, this.HomeRealm);
        }

        /// <summary>
        /// This constructor leaves SupressLogonDomainSuffix at its default of true.
        /// </summary>
        public SharepointOnPremise(Uri inSharepointSite, string inUserName, string inPassword, bool inFormsAuth = false, string inADFSServer = null, string inHomeRealmDiscoveryServer = null) : base(inSharepointSite)
        {
            this.UserName = inUserName;
            this.Password = inPassword;
            this.ADFS = inADFSServer;
            this.HomeRealm = inHomeRealmDiscoveryServer;
            this._authenticator = new SPRClaimsBasedAuthenticate(inSharepointSite, inUserName, inPassword, inFormsAuth, inADFSServer, inHomeRealmDiscoveryServer);
        }

        private static string WindowsLoginFormat = "i:0#.w|{0}";
        /// <summary>
        /// The placeholder receives "user@domain", as built by FormatLoginClaims.
        /// </summary>
        private static string AdfsLoginFormat = "i:05.t|adfs|{0}";

        /// <summary>
        /// The cast to SPRClaimsBasedAuthenticate holds because both constructors assign that type.
        /// </summary>
        protected override object SaveInternal()
        {
            return new Dictionary<string, object>()
            {
                {OnPremiseSettingKey.userName.ToString(), this.UserName},
                {OnPremiseSettingKey.pwd.ToString(), this.Password},
                {OnPremiseSettingKey.sharepointUri.ToString(), this.InitialSharepointUri},
                {OnPremiseSettingKey.ADFS.ToString(), this.ADFS},
                {OnPremiseSettingKey.HR.ToString(), this.HomeRealm},
                {OnPremiseSettingKey.supressLogonDomainSuffix.ToString(), this.SupressLogonDomainSuffix},
                {
                    OnPremiseSettingKey.formsAuth.ToString(),
                    ((SPRClaimsBasedAuthenticate)this._authenticator).FormsEnabled
                },
            };
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string ADFS { get; set; }
        public string HomeRealm { get; set; }
        public bool SupressLogonDomainSuffix { get; set; } = true;

        public override string FormatLoginName(string inUserLogin)
        {
            return string.IsNullOrEmpty(this.ADFS) ? this.FormatLoginOnPrem(inUserLogin) : this.FormatLoginClaims(inUserLogin);
        }

        private string FormatLoginOnPrem(string inUserLogin)
        {
            if (string.IsNullOrEmpty(inUserLogin)) { return null; }
            string user = null;
            string domain = null;
            if (inUserLogin.Contains("\\"))
            {
                string[] parts = inUserLogin.Split('\\');
                domain = parts[0];
                user = parts[1];
            }
            else if (inUserLogin.Contains("@"))
            {
                string[] parts = inUserLogin.Split('@');
                domain = parts[1];
                user = parts[0];
            }

            if (this.SupressLogonDomainSuffix && domain != null)
            {
                int dotIndex = domain.IndexOf('.');
                // A dot at index 0 is not treated as a suffix break, so a domain such as ".corp"
                // stays unchanged.
                if (dotIndex > 0)
                {
                    domain = domain.Substring(0, dotIndex).Trim('.');
                }
            }
            return string.Format(SharepointOnPremise.WindowsLoginFormat, (domain + "\\" + user));
        }

        private string FormatLoginClaims(string inUserLogin)
        {
            if (string.IsNullOrEmpty(inUserLogin)) { return null; }
            if (inUserLogin.Contains("@"))
            {
                return string.Format(AdfsLoginFormat, inUserLogin);
            }
            else if (inUserLogin.Contains("\\"))
            {
                string[] parts = inUserLogin.Split('\\');
                return string.Format(AdfsLoginFormat, (parts[1] + "@" + parts[0]));
            }
            return null;
        }

        /// <summary>
        /// Only the member names matter here: they are the dictionary keys for both loading and
        /// saving. The numeric values are not read in this code.
        /// </summary>
        private enum OnPremiseSettingKey
        {
            userName = 0,
            pwd = 1,
            sharepointUri = 2,
            ADFS = 3,
            HR = 4,
            supressLogonDomainSuffix = 5,
            formsAuth = 6,
        }
    }
}
