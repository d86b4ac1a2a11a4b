/*
 * Install-framework callbacks for this tool. The constructor enables on-demand metadata loading,
 * and the product logo comes from resources, with null on any failure. Launch events open the
 * configuration dialog, or run the install or uninstall routine against the installation path from
 * the registry controller, or build the license manager path. Reinstall runs exactly the same code
 * as install.
 */
using ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses;
using alvoria = ALVORIA;
using cdp = ALVORIA.CrmDataProvider;
using System.Drawing;



/// <summary>
/// this class handles the install status call backs
/// </summary>
public sealed class InstallStatus : DefaultInstallStatus
{
    public InstallStatus()
        : base()
    {
        cdp.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = true;
    }



    public override System.Drawing.Image OnRequestProductLogo()
    {
        try
        {
            // Any lookup failure falls through to the null return below, so the framework receives
            // no logo rather than an exception.
            return ResourceLookup.GetImage("iconShareWithMe");
        }
        catch { }
        return null;
    }


    public override void OnLaunchConfigurationEvent(string moduleName)
    {
        ConfigurationForm config = new ConfigurationForm(new string[] { "CommandLineArguments", moduleName });
        // ShowDialog blocks this callback until the configuration form is closed.
        config.ShowDialog();
    }

    public override void OnLaunchInstallationEvent(string moduleNameToInstall)
    {
        TISInst.Install installation = new TISInst.Install();
        installation.StartInstall(cdp.DPController.DPRegistryController.ApplicationInstallationPath);
    }

    public override void OnLaunchUnInstallationEvent()
    {
        TISUNInst.Uninstall uninstaller = new TISUNInst.Uninstall();
        // The start notification is raised before StartUninstall runs against the installation
        // path.
        uninstaller.OnApplicationUninstallStart();
        uninstaller.StartUninstall(cdp.DPController.DPRegistryController.ApplicationInstallationPath);
    }

    public override void OnLaunchReInstallationEvent(string moduleNameToReInstall)
    {
        TISInst.Install installation = new TISInst.Install();
        // Identical to OnLaunchInstallationEvent: a fresh Install object runs a full install.
        installation.StartInstall(cdp.DPController.DPRegistryController.ApplicationInstallationPath);
    }

    public override string OnRetrieveLicenseManagerLaunchPathEvent()
    {
        // Resolves to the Tools subfolder of the install path, for example <install
        // path>\Tools\ALVORIALicenseManager.exe. Whether the file exists is not checked.
        return System.IO.Path.Combine(cdp.DPController.DPRegistryController.ApplicationInstallationPath, "Tools", "ALVORIALicenseManager.exe");
    }
}
