using System;
using System.IO;
using System.Reflection;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests.Licensing
{
    /// <summary>
    /// ManagedConnection.CheckLicense -> LicenseHelperDotNet -> LicenseValidation over the
    /// in-memory CRM. No key is made: an empty key is the trial counted from the install folder's
    /// date (the folder named in the product's machine key), and any key given is refused.
    /// </summary>
    public class LicenseCheckTests
    {
        private static LicenseResult Check(LicensingOrg org, string key)
        {
            org.Connection.ResetLicense();
            return org.Connection.CheckLicense(eProduct.RecordManager, Assembly.GetExecutingAssembly(), key);
        }

        [Fact]
        public void FreshInstallRunsTheTrial()
        {
            using (var org = new LicensingOrg())
            {
                string folder = Path.Combine(org.Root, "install");
                Directory.CreateDirectory(folder);
                // The setup writes the installation folder into the product's machine key; its
                // value name is a hidden string, so the run uses the stand-in's placeholder for it.
                using (var key = Registry.LocalMachine.CreateSubKey(DPRegistryController.ApplicationRegistryRoot))
                    key.SetValue(dx.ars(-1282483708), folder);
                try
                {
                    var result = Check(org, null);
                    Assert.Equal(LicenseResult.eLicenseStates.trial, result.LicenseState);
                    Assert.False(result.TrialExpired);
                    Assert.Equal(Directory.GetCreationTime(folder).AddDays(14), result.ApplicationDirectoryTS);
                }
                finally
                {
                    using (var key = Registry.LocalMachine.CreateSubKey(DPRegistryController.ApplicationRegistryRoot))
                        key.DeleteValue(dx.ars(-1282483708), false);
                }
            }
        }

        [Fact]
        public void TrialWithoutInstallDateHasExpired()
        {
            using (var org = new LicensingOrg())
            {
                var result = Check(org, "trial");
                Assert.Equal(LicenseResult.eLicenseStates.invalid, result.LicenseState);
                Assert.True(result.TrialExpired);
                Assert.StartsWith("The 14 day trial has expired!", result.LicenseMessage);
            }
        }

        [Fact]
        public void MalformedKeyIsRefused()
        {
            using (var org = new LicensingOrg())
            {
                var result = Check(org, "not-a-licence-key");
                Assert.Equal(LicenseResult.eLicenseStates.invalid, result.LicenseState);
                Assert.StartsWith("License key is not valid!", result.LicenseMessage);
            }
        }
    }
}
