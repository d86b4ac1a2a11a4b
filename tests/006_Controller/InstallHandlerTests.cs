using System;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Xunit;

namespace Suite.Tests.Controller
{
    public class InstallHandlerTests
    {
        [Fact]
        public void Install_event_of_the_handler_runs_the_framework_with_the_telephony_installer()
        {
            var handler = new global::InstallStatus();
            DefaultInstallContainer asked = null;
            InstallManager.PostProcessControlInfoInstall stop = container => { asked = container; throw new OperationCanceledException(); };
            InstallManager.Instance.OnPrepareInstallInfoContainer += stop;
            try
            {
                handler.OnLaunchInstallationEvent("org");
            }
            finally
            {
                InstallManager.Instance.OnPrepareInstallInfoContainer -= stop;
            }

            Assert.NotNull(asked);
            Assert.Equal(eProduct.CTI4CRM, asked.InstallProduct);
            // the type whose settings record the install window looks for when it lists the organization
            Assert.Equal(eProductType.server, asked.InstallProductType);
            Assert.Equal(DPRegistryController.ApplicationInstallationPath, asked.InstallLocation);
        }
    }
}
