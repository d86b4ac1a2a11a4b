using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Linq;
using System.Management;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider;
#if CSXRM
using CRMDataProviderLegacy;
#endif
namespace ALVORIA.CrmDataProvider.Licensing
{
    public sealed class LicenseValidation
    {
        [MethodName("GetLicenseType")]
        public static LicenseResult.eLicenseType GetLicenseType(LicenseRequiredInformation inInfoContainer, IDebugger inDebug = null)
        {

            #region debugging



            var myDebug = Debugger.DebuggingIsActive
                              ? ((inInfoContainer.IDebugDataExtensionBasePassthrough != null) ? inDebug ?? Debugger.PluginDebuggerNoSandbox(inInfoContainer.IDebugDataExtensionBasePassthrough).StartMemberDebugging() : inDebug ?? Debugger.UserDebugger.StartMemberDebugging())
                              : null;

            #endregion

            #region variables and parameters

            var vLicenseResult = LicenseResult.eLicenseType.perSite;


            #endregion

            #region main method

            var vLastInformationMessage = string.Empty;
            try
            {
                var vLicenseKeyContent = PerfectCoding.Crypt.Decryption.Decrypt(inInfoContainer.LicenseKey);
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("decrypt license");
                var vSplittedLicenseKey = vLicenseKeyContent.Split("|".ToCharArray());
                if (vSplittedLicenseKey.Length < 5)
                    throw new ArgumentException("Content of license key is not valid.");
                switch (vSplittedLicenseKey[5].ToLower())
                {
                    case "persite":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("persite");
                        vLicenseResult = LicenseResult.eLicenseType.perSite;
                        break;
                    case "persiteignorereadonly":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("persiteignorereadonly");
                        vLicenseResult = LicenseResult.eLicenseType.perSiteIgnoreReadOnly;
                        break;
                    case "perdevice":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("perdevice");
                        vLicenseResult = LicenseResult.eLicenseType.perDevice;
                        break;
                    case "peruser":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("peruser");
                        vLicenseResult = LicenseResult.eLicenseType.perUser;
                        break;
                }
                if (Debugger.DebuggingIsActive && myDebug != null)
                    vLastInformationMessage = "productResult:" + vLicenseResult.ToString();
                return vLicenseResult;
            }
            catch (Exception vError)
            {
                #region exception handling

                if (Debugger.DebuggingIsActive&&myDebug != null)
                {
                    myDebug.Error(vError);
                    for (var vInnerException = vError.InnerException; vInnerException != null; vInnerException = vInnerException.InnerException)
                        myDebug.InnerError(vInnerException);
                    myDebug.LastException = vError;
                }
                throw vError;

                #endregion
            }
            finally
            {
                #region stop debugging

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.StopMemberDebugging(vLastInformationMessage);

                #endregion
            }
            #endregion
        }


        public static Tuple<eProduct, string, string> GetLicenseProductDisplayName(string inLicenseKey, IDebugger inDebug = null)
        {

            #region debugging

            var myDebug = Debugger.DebuggingIsActive
                                  ? inDebug ?? Debugger.UserDebugger.StartMemberDebugging()
                                  : null;

            #endregion

            #region variables and parameters

            var vLicenseResult = new Tuple<eProduct, string, string>(eProduct.Undefined, null, null);


            #endregion

            #region main method

            var vLastInformationMessage = string.Empty;
            try
            {
                var vLicenseKeyContent = PerfectCoding.Crypt.Decryption.Decrypt(inLicenseKey);
                var vSplittedLicenseKey = vLicenseKeyContent.Split("|".ToCharArray());
                if (vSplittedLicenseKey.Length > 5)
                {
                    var vLicensenName = (eLicenseNames)Enum.Parse(typeof(eLicenseNames), vSplittedLicenseKey[0]);

                    if (SettingsEntity.ProductLicenseNames.Values.Contains(vLicensenName))
                    {
                        var vProduct = SettingsEntity.ProductLicenseNames.Where(x => x.Value == vLicensenName)
                            .FirstOrDefault().Key;

                        vLicenseResult = new Tuple<eProduct, string, string>(
                            vProduct,
                            SettingsEntity.GetProductDisplayNameFromProductEnum(vProduct), vSplittedLicenseKey[2]);
                    }
                    
                }


                if (Debugger.DebuggingIsActive && myDebug != null)
                    vLastInformationMessage = "productResult:" + vLicenseResult.ToString();

                return vLicenseResult;
            }
            catch (Exception vError)
            {
                #region exception handling

                if (Debugger.DebuggingIsActive && myDebug != null)
                {
                    myDebug.Error(vError);
                    for (var vInnerException = vError.InnerException; vInnerException != null; vInnerException = vInnerException.InnerException)
                        myDebug.InnerError(vInnerException);
                    myDebug.LastException = vError;
                }
                throw vError;

                #endregion
            }
            finally
            {
                #region stop debugging

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.StopMemberDebugging(vLastInformationMessage);

                #endregion
            }
            #endregion
        }

        public static LicenseResult CheckLicense(LicenseRequiredInformation inInfoContainer, bool useADIdentification, IDebugger debug)
        {
            if(debug != null)
                debug.Information("Start check license");
            if (Helper.InitParameters.IsCrmOffline)
            {
                if (debug != null)
                    debug.Information("offline mode");
                var r = new LicenseResult();
#pragma warning disable 618
                var lic = new LicenseRequiredInformation();
#pragma warning restore 618
                lic.RequiredLicensedBUFriendlyName = "offline";
                lic.LicenseKey = "offline";
                lic.ProductName = "offline";
                r.LicenseRequestInfo = lic;
                r.LicenseType = LicenseResult.eLicenseType.perSite;
                r.GrantedLicensedBUFriendlyName = lic.RequiredLicensedBUFriendlyName;
                r.LicenseKey = lic.LicenseKey;
                r.ProductName = lic.ProductName;
                r.LicenseState = LicenseResult.eLicenseStates.valid;
                return r;
            }
            else
            {
                if (debug != null)
                    debug.Information("online mode");
                return CheckLicenseAllUserPossible(inInfoContainer, useADIdentification, debug);
            }
            
        }

        [MethodName("CheckLicenseAllUserPossible")]
        #region check for perUserLicense
        private static LicenseResult CheckLicenseAllUserPossible(LicenseRequiredInformation inInfoContainer, bool useADIdentification, IDebugger inDebug)
        {
            #region debugging

            var myDebug = Debugger.DebuggingIsActive
                              ? ((inInfoContainer.IDebugDataExtensionBasePassthrough != null) ? inDebug ?? Debugger.PluginDebuggerNoSandbox(inInfoContainer.IDebugDataExtensionBasePassthrough).StartMemberDebugging() : inDebug ?? Debugger.UserDebugger.StartMemberDebugging())
                              : null;

            #endregion

            #region variables and parameters

            var vLicenseResult = new LicenseResult();


            #endregion

            #region main method

            try
            {
                vLicenseResult.LicenseMessage += inInfoContainer.JsonLicenseMessage;
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("LicenseCheck start");
                #region set default license result parameters

                vLicenseResult.LicenseRequestInfo = inInfoContainer;
                vLicenseResult.LicenseType = LicenseResult.eLicenseType.perSite;
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("license check objects set");
                if (inInfoContainer == null)
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("licenseInformations are null");
                vLicenseResult.GrantedLicensedBUFriendlyName = inInfoContainer.RequiredLicensedBUFriendlyName;
                vLicenseResult.LicenseKey = inInfoContainer.LicenseKey;
                vLicenseResult.ProductName = inInfoContainer.ProductName;
                if (inInfoContainer.CrmVersion == null)
                    vLicenseResult.LicenseMessage = "Cannot get CRM Version";
                else if (inInfoContainer.CrmVersion != null && inInfoContainer.CrmVersion.Major < 7)
                    vLicenseResult.LicenseMessage = "No supported Version of CRM (" + inInfoContainer.CrmVersion.ToString() + ") ! Minimal version of CRM must be 7 ! Please check if you want to use this Version of CRM!";
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("productVariants:" + inInfoContainer.RequiredPerSiteLicences + ":" + inInfoContainer.RequiredNumberOfReadOnlyLicences);
                #endregion

                #region no license check necessary

                if (string.IsNullOrEmpty(inInfoContainer.LicenseKey) || inInfoContainer.LicenseKey.ToLower() == "trial")
                {

                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("license key is null or empty");
                    vLicenseResult.GrantedLicensedBU = inInfoContainer.RequiredLicensedBU;
                    vLicenseResult.GrantedNumberOfReadOnlyLicences = inInfoContainer.RequiredNumberOfReadOnlyLicences;
                    vLicenseResult.GrantedPerDeviceLicences = inInfoContainer.RequiredPerDeviceLicences;
                    vLicenseResult.GrantedPerSiteLicences = inInfoContainer.RequiredPerSiteLicences;
                    vLicenseResult.GrantedPerUserLicences = inInfoContainer.RequiredPerUserLicences;
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.trial;

                    vLicenseResult.ApplicationDirectoryTS = inInfoContainer.ApplicationDirectoryTS.AddDays(14);

                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("add 14 days");
                    if (vLicenseResult.ApplicationDirectoryTS < DateTime.Now)
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("trial expired");

                    
                        if (vLicenseResult.LicenseRequestInfo.ProductName != eLicenseNames.FLX_BC_LMR.ToString())
                        {
                                vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                                vLicenseResult.TrialExpired = true;
                                vLicenseResult.LicenseMessage = "The 14 day trial has expired! The usage ist only permitted by applying a valid license key!";
                        }
                         
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive)
                            myDebug.Information("trial still active");
                        vLicenseResult.TrialExpired= false;
                        }

                    return vLicenseResult;
                }
                #endregion
                vLicenseResult.ApplicationDirectoryTS = inInfoContainer.ApplicationDirectoryTS;
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("start decrypt license key");
                #region check license
                string check = null;

                try
                {
                    check = PerfectCoding.Crypt.Decryption.Decrypt(inInfoContainer.LicenseKey);

                    try
                    {
                        if (PerfectCoding.Crypt.Decryption.LastInnerException != null && Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Error("Unable to decrypt license key", PerfectCoding.Crypt.Decryption.LastInnerException);
                    }
                    catch
                    {
                    }

                    var splittedCheck = check.Split("|".ToCharArray());
                    if (splittedCheck.Length < 7)
                    {
                        check = null;
                        throw new ArgumentException("Content of license key is not valid.");
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Error("Unable to get remote value", ex);
                }


                if (check == null)
                {

                    try {


                        check = PerfectCoding.Crypt.Decryption.DecryptLegacy(inInfoContainer.LicenseKey);

                        if (check != null)
                        {
                            vLicenseResult.LicenseMessage = "This is an old liecense key. Please request a new license key!";
                            vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                            return vLicenseResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Error("Unable to get remote value", ex);
                    }
                }



                if (check == null)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("string is null");
                    vLicenseResult.LicenseMessage = "License key is not valid! Please request a new license key!";
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;

                    try {

                        if(inInfoContainer.LicenseKey[0] != '#'
                           && Helper.InitParameters.HttpGetLocalRequestIsLinux()
                           )
                        {
                            if (Debugger.DebuggingIsActive && myDebug != null)
                                myDebug.Information("license string is null or empty and we detected linux by sql select");
                            vLicenseResult.LicenseMessage += " Please refer to online documentation for container license key requirements, that contains additionaly the md5 hashvalue of '#true'";
                        }
                    }
                    catch {


                    }

                    return vLicenseResult;
                }
                else
                {

                    if (string.IsNullOrEmpty(check))
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("string is empty (code 2734)");
                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                        return vLicenseResult;
                    }
                }
                #endregion

                #region parse license string
                var licenseStringContent = check.Split("|".ToCharArray());
                if (licenseStringContent.Length < 5)
                    throw new ArgumentException("Content of license key is not valid.");

                if (!inInfoContainer.SubscriptionNumber)
                {
                    if (licenseStringContent.Length > 7)
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("license key provider version " + licenseStringContent[7] + " .");
                        int IntVAlueOfCrmMajorVersion = -1;

                        Int32.TryParse(licenseStringContent[7], out IntVAlueOfCrmMajorVersion);

                        if (inInfoContainer.CrmVersion == null || inInfoContainer.CrmVersion.Major != IntVAlueOfCrmMajorVersion)
                        {
                            vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                            vLicenseResult.TrialExpired = true;
                            vLicenseResult.LicenseMessage = "No supported Version of CRM (" + (inInfoContainer.CrmVersion?.ToString() ?? "null") + ") ! The license key is generated for version " + IntVAlueOfCrmMajorVersion + " of CRM! Please check your usage of the license key!";
                            return vLicenseResult;
                        }
                    }
                    else
                    {
                        if (inInfoContainer.CrmVersion == null || inInfoContainer.CrmVersion.Major > 8)
                        {
                            if (Debugger.DebuggingIsActive && myDebug != null)
                                myDebug.Information("no crm version was available! a non supported crm was found!");
                            vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                            vLicenseResult.TrialExpired = true;
                            vLicenseResult.LicenseMessage = "No supported Version of CRM (" + (inInfoContainer.CrmVersion?.ToString() ?? "null") + ") ! Installed version of CRM must be max '8'! Please contact FenriTro to request a new license key!";
                            return vLicenseResult;
                        }
                    }
                }
                #endregion


                #region add license data
                vLicenseResult.GrantedLicensedBU = licenseStringContent[2];
                vLicenseResult.LicenseState = LicenseResult.eLicenseStates.undefined;
                switch (licenseStringContent[5].ToLower())
                {
                    case "persite":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("persite");
                        vLicenseResult.GrantedPerSiteLicences = int.Parse(licenseStringContent[1]);
                        vLicenseResult.LicenseType = LicenseResult.eLicenseType.perSite;
                        vLicenseResult.LicenseModellDescription = "per site";
                        vLicenseResult.GrantedLicences = vLicenseResult.GrantedPerSiteLicences;
                        vLicenseResult.RequiredLicences = inInfoContainer.RequiredPerSiteLicences;
                        vLicenseResult.GrantedNumberOfReadOnlyLicences = int.Parse(licenseStringContent[6]);
                        break;
                    case "persiteignorereadonly":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("persiteignorereadonly");
                        vLicenseResult.GrantedPerSiteLicences = int.Parse(licenseStringContent[1]);
                        vLicenseResult.LicenseType = LicenseResult.eLicenseType.perSiteIgnoreReadOnly;
                        vLicenseResult.LicenseModellDescription = "per site ignore read only";
                        vLicenseResult.GrantedLicences = vLicenseResult.GrantedPerSiteLicences;
                        vLicenseResult.RequiredLicences = inInfoContainer.RequiredPerSiteLicences;
                        break;
                    case "perdevice":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("perdevice");
                        vLicenseResult.GrantedPerDeviceLicences = int.Parse(licenseStringContent[1]);
                        vLicenseResult.LicenseType = LicenseResult.eLicenseType.perDevice;
                        vLicenseResult.LicenseModellDescription = "per device";
                        vLicenseResult.GrantedLicences = vLicenseResult.GrantedPerDeviceLicences;
                        vLicenseResult.RequiredLicences = inInfoContainer.RequiredPerDeviceLicences;
                        if (!inInfoContainer.AllowedDeviceList.Contains(inInfoContainer.UserDeviceName.ToLower()))
                        {
                            vLicenseResult.UserAccessType = LicenseResult.eUserAccessType.fullAccess;
                            vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessDenied;
                            if (string.IsNullOrEmpty(inInfoContainer.UserDeviceName))
                                vLicenseResult.LicenseMessage = "A device name is required for usage.";
                            else
                                vLicenseResult.LicenseMessage = "The device:" + inInfoContainer.UserDeviceName + " is not allowed to use function. Please contact the " + " supplier for details.";
                            vLicenseResult.LicenseState = LicenseResult.eLicenseStates.valid;
                            break;
                        }
                        vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessPossible;
                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.valid;
                        break;
                    case "peruser":
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("peruser");
                        vLicenseResult.LicenseRequestInfo.LicenseSource = LicenseRequiredInformation.eLicenseSource.CRM;
                        vLicenseResult.LicenseRequestInfo.RequiredNumberOfReadOnlyLicences = 0; 
                        vLicenseResult.GrantedPerUserLicences = int.Parse(licenseStringContent[1]);
                        vLicenseResult.LicenseType = LicenseResult.eLicenseType.perUser;
                        vLicenseResult.LicenseModellDescription = "per user";
                        vLicenseResult.GrantedLicences = vLicenseResult.GrantedPerUserLicences;
                        vLicenseResult.RequiredLicences = inInfoContainer.RequiredPerUserLicences;
                        vLicenseResult.GrantedNumberOfReadOnlyLicences = int.Parse(licenseStringContent[6]);
                        break;
                }
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("add license dates");
                if (licenseStringContent[3].IndexOf(".") > -1)
                {
                    var properMaintainanceExpirationDate = licenseStringContent[3].Substring(0, 10).Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
                    vLicenseResult.MaintainanceExpirationDate = new DateTime(int.Parse(properMaintainanceExpirationDate[2]), int.Parse(properMaintainanceExpirationDate[1]), int.Parse(properMaintainanceExpirationDate[0]));
                    
                }
                else if (licenseStringContent[3].IndexOf("-") > -1)
                {
                    var properMaintainanceExpirationDate = licenseStringContent[3].Substring(0, 10).Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
                    vLicenseResult.MaintainanceExpirationDate = new DateTime(int.Parse(properMaintainanceExpirationDate[0]), int.Parse(properMaintainanceExpirationDate[1]), int.Parse(properMaintainanceExpirationDate[2]));
                }
                else if (licenseStringContent[3].IndexOf("\\") > -1)
                {
                    var properMaintainanceExpirationDate = licenseStringContent[3].Substring(0, 10).Split(new string[] { "\\" }, System.StringSplitOptions.RemoveEmptyEntries);
                    vLicenseResult.MaintainanceExpirationDate = new DateTime(int.Parse(properMaintainanceExpirationDate[2]), int.Parse(properMaintainanceExpirationDate[0]), int.Parse(properMaintainanceExpirationDate[1]));
                }
                if (licenseStringContent[4].IndexOf(".") > -1)
                {
                    var properLicenseExpirationDate = licenseStringContent[4].Substring(0, 10).Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    vLicenseResult.LicenseExpirationDate = new DateTime(int.Parse(properLicenseExpirationDate[2]), int.Parse(properLicenseExpirationDate[1]), int.Parse(properLicenseExpirationDate[0]));
                }
                else if (licenseStringContent[4].IndexOf("-") > -1)
                {
                    var properLicenseExpirationDate = licenseStringContent[4].Substring(0, 10).Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                    vLicenseResult.LicenseExpirationDate = new DateTime(int.Parse(properLicenseExpirationDate[0]), int.Parse(properLicenseExpirationDate[1]), int.Parse(properLicenseExpirationDate[2]));
                }
                else if (licenseStringContent[4].IndexOf("\\") > -1)
                {
                    var properLicenseExpirationDate = licenseStringContent[4].Substring(0, 10).Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    vLicenseResult.LicenseExpirationDate = new DateTime(int.Parse(properLicenseExpirationDate[2]), int.Parse(properLicenseExpirationDate[0]), int.Parse(properLicenseExpirationDate[1]));
                }

                #endregion

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("check license expirations");
                #region check expiration
                vLicenseResult.MaintainanceExpired = isExpired(vLicenseResult.MaintainanceExpirationDate, inInfoContainer.ApplicationBuildTS);
                vLicenseResult.LicenseExpired = isExpired(vLicenseResult.LicenseExpirationDate);
                if (vLicenseResult.MaintainanceExpired || vLicenseResult.LicenseExpired)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("expired");
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                    vLicenseResult.LicenseMessage = "License expired! Please contact FenriTro online to request a new license key!";
                    return vLicenseResult;
                }
                #endregion

                #region check is offline
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("check online status");
                if (inInfoContainer.CrmIsOffline)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("is offline");
                    if (vLicenseResult.MaintainanceExpired == false && vLicenseResult.LicenseExpired == false)
                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.valid;
                    else
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("expired");
                    }
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("go out");
                    return vLicenseResult;
                }
                #endregion

                #region check bu
                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("check bu fit");

                var requiredLicensedBUGuid = Guid.NewGuid();
                var grantedLicensedBUGuig = Guid.NewGuid();
                if (!Guid.TryParse(vLicenseResult.GrantedLicensedBU, out grantedLicensedBUGuig))
                    grantedLicensedBUGuig = Guid.NewGuid();
                if (!Guid.TryParse(inInfoContainer.RequiredOrganizationID, out requiredLicensedBUGuid))
                    requiredLicensedBUGuid = Guid.NewGuid();
                if (vLicenseResult.GrantedLicensedBU != inInfoContainer.RequiredLicensedBU
                    && vLicenseResult.GrantedLicensedBU != inInfoContainer.RequiredOrganizationID
                    && grantedLicensedBUGuig != requiredLicensedBUGuid)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("no match");
                    vLicenseResult.LicenseMessage += System.Environment.NewLine +
                        "The license engine has detected that this license " +
                        "is not valid. The BU object find was " +
                        inInfoContainer.RequiredLicensedBU +
                        " but the license key contains data for " +
                        vLicenseResult.GrantedLicensedBU +
                        ". Please contact the supplier. Please provide the crm returned CCS customization file to the FenriTro (license engine abort error).";
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                }
                #endregion

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("check productkye");
                #region check product key
                if (vLicenseResult.ProductName != licenseStringContent[0])
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("The license key is not valid for the included product!");
                    vLicenseResult.ProductName = licenseStringContent[0];
                    vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license key is not valid for the included product!";
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                }
                #endregion

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("product license checks");
                #region product license checks
                #region checke license quantities for read only users and floating users
                if (vLicenseResult.GrantedNumberOfReadOnlyLicences < inInfoContainer.RequiredNumberOfReadOnlyLicences)
                {
                    var vTempPerSiteXDiff = -1;
                    var vRequiredFloatingLicenses = 0;

                    inInfoContainer.FloatingLicenses = 0;
                    if (!inInfoContainer.IsPerUserLicense.GetValueOrDefault())
                    {
                        #region calculate floating licences only if no peruser license
                        vTempPerSiteXDiff = vLicenseResult.GrantedPerSiteLicences - inInfoContainer.RequiredPerSiteLicences;
                        vRequiredFloatingLicenses = inInfoContainer.RequiredNumberOfReadOnlyLicences - vLicenseResult.GrantedNumberOfReadOnlyLicences;
                        #endregion
                    }
                    #region overcome license checks for environments, that include real read only user for website login
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("rro" + vRequiredFloatingLicenses + " xdiff" + vTempPerSiteXDiff);
                    if (inInfoContainer.LicenseSource == LicenseRequiredInformation.eLicenseSource.Azure
                        || (inInfoContainer.LicenseSource != LicenseRequiredInformation.eLicenseSource.Azure && vLicenseResult.GrantedNumberOfReadOnlyLicences > 0))
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("The license provides not enough read only or per site licences for the requested content.");
                        if (vRequiredFloatingLicenses <= vTempPerSiteXDiff)
                        {
                            inInfoContainer.FloatingLicenses = vRequiredFloatingLicenses;
                            if(myDebug!=null)
                                myDebug.Information("this installation requires " + inInfoContainer.FloatingLicenses + " floating licences");
                        }
                        else
                        {
                            if (inInfoContainer.LicenseSource == LicenseRequiredInformation.eLicenseSource.Azure)
                            {

                                vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license provides not enough read only licences for read only access.";
                            }
                            else
                            {
                                vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license provides not enough read only or per site licences for the requested content.";

                            }
                            vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                        }
                    }
                    #endregion
                }
                #endregion

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("devicelicenceCheck");
                #region device license check
                if (vLicenseResult.GrantedPerDeviceLicences < inInfoContainer.RequiredPerDeviceLicences)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("The license provides not enough device licences for the requested content.");
                    vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license provides not enough device licences for the requested content.";
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                }
                #endregion

                if (vLicenseResult.LicenseType == LicenseResult.eLicenseType.perSite || vLicenseResult.LicenseType == LicenseResult.eLicenseType.perSiteIgnoreReadOnly)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("X:" + vLicenseResult.GrantedPerSiteLicences + ":" + inInfoContainer.RequiredPerSiteLicences);
                    if (vLicenseResult.GrantedPerSiteLicences < inInfoContainer.RequiredPerSiteLicences)
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("The license provides not enough per site licences for the requested content.");
                        vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license provides not enough per site licences for the requested content.";
                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                    }
                }

                if (vLicenseResult.LicenseType == LicenseResult.eLicenseType.perUser)
                {

                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("xDate:" + vLicenseResult.GrantedPerUserLicences + ":" + inInfoContainer.RequiredPerUserLicences);
                    if (vLicenseResult.GrantedPerUserLicences < inInfoContainer.RequiredPerUserLicences)
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("The license provides not enough per user licences for the requested content.");
                        vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license provides not enough per user licences for the requested content.";
                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                    }

                    if (vLicenseResult.GrantedADBasedLicences < inInfoContainer.RequiredADBasedLicences)
                    {
                        if (Debugger.DebuggingIsActive && myDebug != null)
                            myDebug.Information("The license provides not enough per AD licences for the requested content.");
                        vLicenseResult.LicenseMessage += System.Environment.NewLine + "The license provides not enough per AD licences for the requested content.";
                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                    }
                }
                #region checks for individual per user license required by specific plugin steps
                if (vLicenseResult.LicenseType != LicenseResult.eLicenseType.perDevice)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("peruser check");
                    if (inInfoContainer.CurrentUserReadOnlyState)
                    {
                        if (vLicenseResult.LicenseType == LicenseResult.eLicenseType.perSite && vLicenseResult.GrantedNumberOfReadOnlyLicences == 0)
                        {
                            vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessDenied;
                            vLicenseResult.UserAccessType = LicenseResult.eUserAccessType.readOnly;
                            vLicenseResult.LicenseMessage = "No read only licences provided. Please contact the supplier to request more read only licences. If you have the correct license key, please check for correct license key name in FenriTro License engine.";
                        }
                        else
                        {
                            vLicenseResult.UserAccessType = LicenseResult.eUserAccessType.readOnly;
                            vLicenseResult.GrantedLicences = vLicenseResult.GrantedNumberOfReadOnlyLicences;
                            vLicenseResult.RequiredLicences = inInfoContainer.RequiredNumberOfReadOnlyLicences;
                            if (vLicenseResult.LicenseType == LicenseResult.eLicenseType.perUser)
                            {
                                if (vLicenseResult.GrantedNumberOfReadOnlyLicences < inInfoContainer.RequiredNumberOfPerUserReadOnlyLicences)
                                {
                                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                                    vLicenseResult.LicenseMessage = "The license provides not enough read only licences for the requested content. Contact supplier for license upgrade.";
                                    vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessDenied;
                                }
                                else
                                {
                                    vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessPossible;
                                }
                            }
                            else
                            {
                                if (vLicenseResult.GrantedNumberOfReadOnlyLicences < inInfoContainer.RequiredNumberOfReadOnlyLicences)
                                {
                                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                                    vLicenseResult.LicenseMessage = "The license provides not enough read only licences for the requested content. Contact supplier for license upgrade.";
                                    vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessDenied;
                                }
                                else
                                {
                                    vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessPossible;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!(vLicenseResult.LicenseType == LicenseResult.eLicenseType.perSite && vLicenseResult.GrantedNumberOfReadOnlyLicences == 0))
                        {
                            vLicenseResult.UserAccessType = LicenseResult.eUserAccessType.fullAccess;
                            vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessPossible;
                            if (vLicenseResult.LicenseType == LicenseResult.eLicenseType.perUser)
                            {
                                if (vLicenseResult.GrantedNumberOfReadOnlyLicences < inInfoContainer.RequiredNumberOfPerUserReadOnlyLicences)
                                {
                                    if (vLicenseResult.GrantedNumberOfReadOnlyLicences > 0)
                                    {
                                        vLicenseResult.GrantedLicences = vLicenseResult.GrantedNumberOfReadOnlyLicences;
                                        vLicenseResult.RequiredLicences = inInfoContainer.RequiredNumberOfPerUserReadOnlyLicences;
                                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                                        vLicenseResult.LicenseMessage = "The license provides not enough read only licences for the requested PerUser content with ro license.";
                                    }
                                }
                            }
                            else
                            {
                                if ((vLicenseResult.GrantedNumberOfReadOnlyLicences + inInfoContainer.FloatingLicenses) < inInfoContainer.RequiredNumberOfReadOnlyLicences)
                                {
                                    if (vLicenseResult.GrantedNumberOfReadOnlyLicences > 0)
                                    {
                                        vLicenseResult.GrantedLicences = vLicenseResult.GrantedNumberOfReadOnlyLicences;
                                        vLicenseResult.RequiredLicences = inInfoContainer.RequiredNumberOfReadOnlyLicences;
                                        vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;

                                        if (vLicenseResult.LicenseRequestInfo?.LicenseSource == LicenseRequiredInformation.eLicenseSource.Azure)
                                        {
                                            vLicenseResult.LicenseMessage = "The license provides not enough read only licences for the requested content with ro license.";
                                        }
                                        else
                                        {
                                            vLicenseResult.LicenseMessage = "Encountered an issue while evaluating system settings. Please contact support. E69B20C4-7DFF-44AE-95AD-38F308E9D609";

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                #region check per user
                if (vLicenseResult.LicenseType == LicenseResult.eLicenseType.perUser)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("check peruser");
                    if (useADIdentification)
                    {
                        vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessDenied;
                        vLicenseResult.UserAccessType = LicenseResult.eUserAccessType.fullAccess;

                        if (inInfoContainer.AllowedADBasedUsers.Contains(inInfoContainer.ADBasedUserIdentity.ToLower()))
                        {
                            vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessPossible;
                        }
                        else
                        {
                            vLicenseResult.LicenseMessage = "User was not licensed 1b87678d-1a91-4167-9d29-07cb3768fd72 " + inInfoContainer.ADBasedUserIdentity.ToLower() + ". Contact the rigts administrator!";
                        }

                    }

                    else
                    {
                        if (!inInfoContainer.CurrentUserHasPerUserAccess)
                        {
                            vLicenseResult.UserAccessState = LicenseResult.eUserAccessStatus.accessDenied;
                            vLicenseResult.LicenseMessage += System.Environment.NewLine + "User is not licensed for this part of the system";
                        }
                    }


#endregion
                }

                if (Debugger.DebuggingIsActive && myDebug != null)
                    myDebug.Information("set license state");
                #endregion
                if (vLicenseResult.LicenseState != LicenseResult.eLicenseStates.invalid && vLicenseResult.LicenseState != LicenseResult.eLicenseStates.unreadable)
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.valid;

                if (inInfoContainer.IsInvalid)
                {
                    vLicenseResult.LicenseState = LicenseResult.eLicenseStates.invalid;
                    vLicenseResult.LicenseMessage += System.Environment.NewLine + inInfoContainer.Message?.Trim(new char[] { ' ', '.' });
                }

                if (vLicenseResult.LicenseMessage.StartsWith(System.Environment.NewLine))
                    vLicenseResult.LicenseMessage = vLicenseResult.LicenseMessage.Substring(System.Environment.NewLine.Length);

                return vLicenseResult;
            }
            catch (Exception vError)
            {
                #region exception handling

                if (Debugger.DebuggingIsActive && myDebug != null)
                {
                    myDebug.Error(vError);
                    for (var vInnerException = vError.InnerException;
                        vInnerException != null;
                        vInnerException = vInnerException.InnerException)
                        myDebug.InnerError(vInnerException);
                    myDebug.LastException = vError;
                }
                if (Debugger.ThrowOnException)
                    throw vError;
                else
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("no exception");
                    return null;
                }

                #endregion
            }
            finally
            {
                #region stop debugging

                if (vLicenseResult != null)
                {
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("LicenseVAllidationResult:" + vLicenseResult.LicenseState);
                    if (Debugger.DebuggingIsActive && myDebug != null)
                        myDebug.Information("message:" + vLicenseResult.LicenseMessage);
                }

                if (Debugger.DebuggingIsActive && myDebug != null)
                {
                    myDebug.StopMemberDebugging();
                }

                #endregion
            }
            #endregion
        }

        #region private methods
        private static bool isExpired(DateTime inDateTimeToValidate, DateTime inRequiredCreateDate)
        {
            if (inDateTimeToValidate == DateTime.MinValue)
                return false;

            return inRequiredCreateDate > inDateTimeToValidate;
        }
        private static bool isExpired(DateTime inDateTimeToValidate)
        {
            if (inDateTimeToValidate == DateTime.MinValue)
                return false;

            return DateTime.Now > inDateTimeToValidate;
        }
        #endregion

    }

#endregion
}
