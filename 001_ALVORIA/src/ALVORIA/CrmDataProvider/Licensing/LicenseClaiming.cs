/*
 * Claims a per-user license by setting a boolean field to true on the current CRM user's
 * systemuser record. The field's schema name is derived from the connection's product display name
 * and is recorded in the license request info, and also in the settings entity when one is
 * supplied. The field is written only if the user holds the Write privilege on systemuser. Any
 * exception ends in the error state.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk.Messages;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Licensing
{
    public class LicenseClaiming
    {
        public enum eClaimUserState
        {
            notset,
            success,
            insufficientprivilege,
            error,
        }

        /// <summary>
        /// Returns success, insufficientprivilege or error.
        /// </summary>
        public static eClaimUserState ClaimPerUserLicense(ManagedConnection inCrmConnection, LicenseResult inLicResult, SettingsEntity settingsEntity = null)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging();
            try
            {
                Guid licensedUserId = inCrmConnection.CrmCommunicator.GetCurrentCrmUser().UserId;
                var privilegeId = PrivilegeManagement.GetPrivilegeId("systemuser", PrivilegeType.Write, inCrmConnection);
                // This is set on every call, whatever the settings already hold. For example, a
                // display name of "Alvoria" gives "new_alvoria".
                inLicResult.LicenseRequestInfo.PerUserLicenseFieldSchemaName = "new_" + inCrmConnection.ProductDisplayName.ToLower();

                if (settingsEntity != null)
                {
                    // The name is stored only when the setting is empty, so an existing stored
                    // name is left unchanged and is not read back here.
                    if (String.IsNullOrEmpty(settingsEntity.GetValue("PerUserLicenseFieldSchemaName", string.Empty)))
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Setting CRM setting with PerUserLicenseFieldSchemaName: " + inLicResult.LicenseRequestInfo.PerUserLicenseFieldSchemaName);

                        settingsEntity.SetValue("PerUserLicenseFieldSchemaName", inLicResult.LicenseRequestInfo.PerUserLicenseFieldSchemaName);
                    }
                }

                // Without the privilege, no record is retrieved or updated.
                if (PrivilegeManagement.UserHasPrivilege(false, privilegeId, licensedUserId, inCrmConnection))
                {
                    // Only the license field is requested, so the entity passed to Update carries
                    // little beyond that field.
                    Entity licensedUser = inCrmConnection.CrmCommunicator.Retrieve("systemuser",
                        ManagedConnection.Instance.CrmCommunicator.GetCurrentCrmUser().UserId,
                        new ColumnSet(new[]
                        {
                            inLicResult.LicenseRequestInfo.PerUserLicenseFieldSchemaName
                        }));

                    licensedUser.UpsertAttribute(inLicResult.LicenseRequestInfo.PerUserLicenseFieldSchemaName, true);
                    inCrmConnection.CrmCommunicator.Update(licensedUser);

                    return eClaimUserState.success;
                }
                else
                    return eClaimUserState.insufficientprivilege;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Error("Error occurred while licensing user.", ex);
            }
            return eClaimUserState.error;
        }
    }
}
