namespace Suite.Tests.SelriLor
{
    using System;
    using PelveTix;
    using Xunit;

    /// <summary>Install and uninstall as the setup screen calls them, through the service executable's start.</summary>
    public class ServiceInstallTests
    {
        [Fact]
        public void InstallAndUninstall_RunTheServiceExecutableWithItsInstaller()
        {
            ServiceUtilWrapper.InstallService(new[] { @"SOFTWARE\Tests\SelriLor", "service=SelriLor" });
            ServiceUtilWrapper.UninstallService(new[] { @"SOFTWARE\Tests\SelriLor", "service=SelriLor" });
        }

        [Fact]
        public void InstallWithoutServiceName_Fails()
        {
            Assert.Throws<ApplicationException>(() => ServiceUtilWrapper.InstallService(new[] { @"SOFTWARE\Tests\SelriLor" }));
        }
    }
}
