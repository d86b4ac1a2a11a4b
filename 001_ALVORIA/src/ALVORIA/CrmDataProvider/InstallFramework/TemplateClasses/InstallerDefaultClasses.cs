using System.Collections.Generic;
using System.Web;
using Microsoft.Xrm.Sdk;
using System;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using xml = CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using System.ServiceModel;
using Microsoft.Xrm.Sdk.Discovery;
using System.Drawing;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses
{
    /// <summary>
    /// Defines an Abstract Backup Derivation Class
    /// Implements both Backup and Organizational Browser capabilities
    /// </summary>
    public abstract class DefaultBackup : IBackupHandler, IOrganizationBrowser
    {
        /// <summary>
        /// Provides an empty Backup Container
        /// </summary>
        /// <returns></returns>
        public abstract DefaultBackupContainer OnApplicationBackupStart();

        /// <summary>
        /// Continue with custom Backup Option Request (Template:false)
        /// </summary>
        /// <returns>Template:false</returns>
        public bool OnContinueCustomBackupActionRequest()
        {
            // The default answer declines the custom backup action.
            return false;
        }

        /// <summary>
        /// Provide empty stub for Backup Fini Processing
        /// </summary>
        public void OnBackupFinished()
        {
        }

        #region Interface Implementation for IOrganizationBrowser

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        /// <param name="inOrganization"></param>
        /// <param name="manageConnection"></param>
        public void OnOrganizationFoundForDeletion(OrganizationDetail inOrganization, ManagedConnection manageConnection)
        {
        }

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        /// <param name="inOrganization"></param>
        /// <param name="inSettingsEntity"></param>
        public void OnOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity)
        {
        }

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        /// <param name="inOrganization"></param>
        /// <param name="inSVI"></param>
        public void OnSolutionVersionInfo(OrganizationDetail inOrganization, SolutionVersionInfo inSVI)
        {
        }

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        /// <param name="inOrganization"></param>
        /// <returns></returns>
        public bool OnContinueOrganizationCreateSettingsRequest(OrganizationDetail inOrganization)
        {
            // The default answer does not create settings for the organization.
            return false;
        }

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        /// <param name="inOrganization"></param>
        /// <param name="inSettingsEntity"></param>
        public void OnOrganizationSettingsCreated(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity)
        {
        }

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        /// <param name="inOrganization"></param>
        /// <returns></returns>
        bool IOrganizationBrowser.OnContinueVerifySolutionsForOrganisation(OrganizationDetail inOrganization)
        {
            // This is implemented explicitly, so it is reachable only through an
            // IOrganizationBrowser reference. The default answer skips solution verification.
            return false;
        }

        /// <summary>
        /// Provides empty default stub, do nothing
        /// </summary>
        public void NoOrganizationsFound()
        {
        }
        #endregion
    }

    /// <summary>
    /// Diese Klasse implementiert die Minimal Anforderungen darauf an, wie angezeigt werden soll,
    /// ob eine Installation/Deinstallation/Reinstallation gestartet wird.
    /// Derivierte Klassen müssen zu mindestens das Logo und die Möglichkeit Installationseinträge für das
    /// Makten der Installationsinformationen händisch verlegen.
    /// Standardmäßig wird jede Organisation unabhängig von ihrer Version aufgelistet.
    /// Wird die Liste einer Organisation beschränkt, so erhält diese Klasse im entsprechenden
    /// OrganisationInfoContainer alle Solution Verzeichnisse mit in den Container, die gefunden wurden.
    /// Derivierte Klassen sind selbst für das Verwalten der dahinterliegenden Container verantwortlich
    /// </summary>
    public abstract class DefaultInstallStatus : IInstallStatusHandler
    {
        #region "Publics"
        /// <summary>
        /// Protected stub for the created form.
        /// </summary>
        protected Form createdForm;
        #endregion

        /// <summary>
        /// Muß das Logo des Produktes zurückliefern.
        /// </summary>
        /// <returns></returns>
        public abstract Image OnRequestProductLogo();

        /// <summary>
        /// Muß das Launchen einer Configuration (Settings) auslösen.
        /// </summary>
        /// <param name="inOrganisationName"></param>
        public abstract void OnLaunchConfigurationEvent(string inOrganisationName);

        /// <summary>
        /// Muß das Launchen einer Installation auslösen
        /// </summary>
        /// <param name="inOrganizationName"></param>
        public abstract void OnLaunchInstallationEvent(string inOrganizationName);

        /// <summary>
        /// Muß das Launchen einer DeInstallation auslösen
        /// </summary>
        public abstract void OnLaunchUnInstallationEvent();

        /// <summary>
        /// Muß das Launchen einer ReInstallation auslösen
        /// </summary>
        /// <param name="inOrganizationName"></param>
        public abstract void OnLaunchReInstallationEvent(string inOrganizationName);

        /// <summary>
        /// Muß das Launchen des Lizenzmanagers auslösen
        /// </summary>
        /// <returns></returns>
        public abstract string OnRetrieveLicenseManagerLaunchPathEvent();

        /// <summary>
        /// Creates a new Form for Installation.
        /// You have to pass this class to the first parameter
        /// and identify the product fo the form
        /// </summary>
        /// <param name="inProduct">Product, for which the form should be opened</param>
        /// <returns>The form is opened as a dialog modus</returns>
        public virtual Form CreateInstallStatusWindow(eProduct inProduct)
        {
            // Forwards with the configuration button shown.
            return CreateInstallStatusWindow(inProduct, false);
        }

        /// <summary>
        /// Creates a new Form for Installation.
        /// You have to pass this class to the first parameter
        /// and identify the product fo the form and if the config button
        /// should be active.
        /// </summary>
        /// <param name="inProduct">Product, for which the form should be opened</param>
        /// <param name="hideConfigButton">If true hides the Configuration Button else shows the Configuration Button</param>
        /// <returns>The form is opened as a dialog modus</returns>
        public virtual Form CreateInstallStatusWindow(eProduct inProduct, bool hideConfigButton)
        {
            // Forwards to the three-argument overload with debugging activated.
            return CreateInstallStatusWindow(inProduct, hideConfigButton, true);
        }

        /// <summary>
        /// Create Window Method
        /// </summary>
        /// <param name="inProduct">Product, for which the form should be opened</param>
        /// <param name="hideConfigButton">If true hides the Configuration Button else shows the Configuration Button</param>
        /// <param name="activateDebugging">Option to activate Debugging Mode automatically</param>
        /// <returns>The form is opened as a dialog modus</returns>
        public virtual Form CreateInstallStatusWindow(eProduct inProduct, bool hideConfigButton, bool activateDebugging)
        {
            // The IFD button is always shown from this overload, because the last argument is
            // false. The form is stored in createdForm so derived classes can reach it.
            createdForm = new ALVORIA.CrmDataProvider.Forms.InstallStatus(this, inProduct, hideConfigButton, activateDebugging, false);
            // The caller receives the same instance that is stored in createdForm, which is
            // replaced on every call.
            return createdForm;
        }

        /// <summary>
        /// Creates a new Form for Installation.
        /// You have to pass this class to the first parameter
        /// and identify the product fo the form and if the config button
        /// should be active.
        /// </summary>
        /// <param name="inProduct">Product, for which the form should be opened</param>
        /// <param name="hideConfigButton">If true hides the Configuration Button else shows the Configuration Button</param>
        /// <param name="activateDebugging">Option to activate Debugging Mode automatically</param>
        /// <param name="hideIFDButton">Option to hide the IFD Button for future use</param>
        /// <returns>The form is opened as a dialog modus</returns>
        public virtual Form CreateInstallStatusWindow(eProduct inProduct, bool hideConfigButton, bool hideIFDButton, bool activateDebugging)
        {
            // The parameter order here differs from the form constructor: hideIFDButton comes
            // before activateDebugging in this signature and is passed last to the form.
            createdForm = new ALVORIA.CrmDataProvider.Forms.InstallStatus(this, inProduct, hideConfigButton, activateDebugging, hideIFDButton);
            return createdForm;
        }

        /// <summary>
        /// Empty Stub, nothing to do upon configuration call if multiple menu items
        /// are launching into the dropdown
        /// </summary>
        /// <param name="inOrganisationName"></param>
        /// <param name="option"></param>
        public virtual void OnLaunchMultipleConfigurationEvent(MenuItem option, string inOrganisationName)
        {
        }

        /// <summary>
        /// Standard answer set default that meens - limit the organisation list
        /// </summary>
        /// <returns>True</returns>
        public virtual bool OnLimitOrganisationList()
        {
            // The default answer limits the organization list.
            return true;
        }

        /// <summary>
        /// Flag for Configuration present (Standard = true, config shown, if button clicked)
        /// </summary>
        public virtual bool HasConfiguration => true;

        /// <summary>
        /// Method with Stub, retrieving additional Configurations with Default Null Result
        /// </summary>
        /// <returns></returns>
        public virtual List<MenuItem> OnRequestAdditionalConfigurations()
        {
            // Null means no additional configuration menu items.
            return null;
        }

        /// <summary>
        /// Are we allowed to launch the quick organisation list
        /// </summary>
        /// <returns></returns>
        public virtual bool OnAllowQuickOrganisationList()
        {
            // The default answer allows the quick organization list.
            return true;
        }
    }

    /// <summary>
    /// Dieser Install Handler implementiert eine minimal Aufstellung der organisatorischen
    /// Gegebenheiten, die es braucht, um die Installation für das entsprechende Produkt auszuführen.
    /// Die Liste der benötigten Overrides der neuen Klasse ist dabei:
    /// Pflicht: StartInstallation
    /// Optional: Alles andere, kann auch sehr einfach bestehen bleiben.
    /// 
    /// Generell, siehe referenzierte Methoden für evtl. Pflichtanweisungen!
    /// </summary>
    public abstract class DefaultInstaller : IInstallHandler
    {
        /// <summary>
        /// Programm Start - hier hast Du die Möglichkeit, anzeigen zu lassen, 
        /// daß etwas passiert, damit Titan sich solange beschäftigen kann,
        /// bis Du scripts, Forms, Assembly eingelesen hast.
        /// </summary>
        /// <returns>Ein Container, der eine Reihe Eigenschaften haben muß</returns>
        public abstract DefaultInstallContainer StartInstallation();

        /// <summary>
        /// Diese Methode wird ausgeführt, direkt bevor das Registry File ausgelesen wird.
        /// </summary>
        /// <param name="registryRootLocation">containes the path to the registry file</param>
        public virtual void BeforeRetrieveInitParameters(string registryRootLocation)
        { }

        /// <summary>
        /// After the retrieval of the registry (init parameters)
        /// Template method with stub
        /// </summary>
        /// <param name="inActualSelection"></param>
        public virtual void AfterRetrieveInitParameters(InitParameters inActualSelection)
        {
        }

        /// <summary>
        /// Bevor die Silent Installation durchgeführt wird, wird diese Methode aufgerufen und bietet
        /// die Möglichkeit, anhand von entsprechenden Parametern aus der installiert Msi Datenbank
        /// die Straße zum Schlachthof entsprechend auszuwählen. Ab hier soll aber jedenfalls eine
        /// normale Installation durchgeführt werden können, diese Methode muß immer zurückliefern
        /// über den Parameter, welcher Registryfile nach der Installation verwendet werden soll.
        /// </summary>
        /// <param name="overrideSilentRegistryLocation"></param>
        public virtual void ProvideSilentInstallRegistryFile(out string overrideSilentRegistryLocation)
        {
            // Null means no override, so the regular registry file location is kept.
            overrideSilentRegistryLocation = null;
        }

        /// <summary>
        /// Before the Silent installation is made, this method allows for
        /// overriding the registry file to be used. This method will be called
        /// before the init params are retrieved, so the customer
        /// can provide his own. The library tries this first, might
        /// look in temp folder for init.reg, fails if it does not exist,
        /// and than prompts for the correct init.reg path
        /// </summary>
        /// <param name="silentRegistryLocation">path to the current registry file used to install the product</param>
        /// <param name="overrideSilentRegistryLocation">Overrides the previous Registry file location for further installation, something you want to do after automatic upgrade</param>
        public virtual void BeforeUseSilentRegistryFile(string silentRegistryLocation, out string overrideSilentRegistryLocation)
        {
            // Null means no override, so silentRegistryLocation stays in use.
            overrideSilentRegistryLocation = null;
        }

        /// <summary>
        /// Hier wird das durch die Optionen erzeugte InitParameter Objekt zurückgeliefert.
        /// </summary>
        /// <param name="createdParams">das erzeuge Initparameter Objekt</param>
        public virtual void AfterUseSilentRegistryFile(InitParameters createdParams)
        {
        }

        /// <summary>
        /// Laut Titan Interfaceanforderung, die Entscheidung über das Fortfahren bei der Prüfung der 
        /// Credentials des Benutzers.
        /// </summary>
        /// <returns></returns>
        public virtual bool OnContinueCheckUserRights()
        {
            // The default answer continues with the user rights check.
            return true;
        }

        /// <summary>
        /// Laut Titan Interface Anforderung, die Möglichkeit selbst zu bestimmen, welche Privilegien
        /// auf dem System vorhanden sein sollen. Falls null wird keine Adition Prüfung durchgeführt
        /// </summary>
        /// <param name="additionalRight"></param>
        public virtual void ProvideAdditionalPrivilegeChecks(out Dictionary<Guid, bool> additionalRight)
        {
            // Null means no additional privilege checks are run.
            additionalRight = null;
        }

        /// <summary>
        /// Laut Titan Interface Anforderung, zu entscheiden, wie zu verfahren ist, falls die zusätzlichen
        /// Privilegien Check nicht bestanden wurden
        /// </summary>
        /// <param name="failedPrivilges"></param>
        /// <returns></returns>
        public virtual bool OnContinueAdditionalPrivilegeCheckFailed(Dictionary<Guid, bool> failedPrivilges)
        {
            // The default answer stops when an additional privilege check fails.
            return false;
        }

        /// <summary>
        /// Please, return application port or 0, if you allow the windows system service to select it
        /// </summary>
        /// <returns></returns>
        public virtual int OnIISSiteRequestApplicationPort()
        {
            // The default asks the user for the port through a dialog. Overriding this method
            // avoids the dialog during silent installs.
            return ALVORIA.CrmDataProvider.Forms.FrmRequestPort.RequestWebPagePort();
        }

        /// <summary>
        /// Fires this task if the privileges were as required
        /// </summary>
        public virtual void AdditionalPrivilegeCheckPassed()
        {
        }

        /// <summary>
        /// Bevor die Solution Verarbeitung durchgeführt wird, kann die MsCrmExportedSolution übersteuert werden.
        /// Im Grunde ist diese Möglichkeit zur Übersteuerung in diversen Gründen machbar, wobei Details aus der await 
        /// Installation noch immer verfügbar sein sollten, da die InitParameters dieselben Einstellungen enthalten, 
        /// anhand derer er installiert werden.
        /// </summary>
        /// <param name="target"></param>
        public virtual void BeforeSolutionProcessing(out MsCrmExportedSolution target)
        {
            // Null means the solution is not overridden before processing.
            target = null;
        }

        /// <summary>
        /// Wird bei fehlgeschlagener Solution Verarbeitung ausgeführt, liefert einen false zurück,
        /// so wird das Programm geschlossen, sonst wird trotzdem weiter gemacht...
        /// </summary>
        /// <param name="errorOccured">importJobContainer mit Informationen über die Fehlerinformationen des Solution Imports</param>
        /// <param name="target"></param>
        /// <returns></returns>
        public virtual bool OnSolutionProcessingFailed(MsCrmExportedSolution target, xml.ImportJob errorOccured)
        {
            // The default answer, false, closes the program after a failed solution import.
            return false;
        }

        /// <summary>
        /// Callback on Installation start single site and method for 
        /// omitting the site installation (returns false)
        /// </summary>
        /// <param name="currentSite"></param>
        /// <returns></returns>
        public virtual bool OnContinueIISSiteInstallation(IISSiteCreationContainer currentSite)
        {
            // The default answer installs every site.
            return true;
        }

        /// <summary>
        /// Callback on Installation failure, this method should allow to provide a new filled
        /// IISSiteCreationContainer in the 'continue' case, or simply opt out of the retry.
        /// </summary>
        /// <param name="currentSite"></param>
        /// <param name="errorOccured"></param>
        /// <returns></returns>
        public virtual bool OnContinueRetryIISSiteInstallation(out IISSiteCreationContainer currentSite, Exception errorOccured)
        {
            // A null site together with false declines the retry, so no replacement container is
            // needed.
            currentSite = null;
            return false;
        }

        /// <summary>
        /// GGf handhaben, was bei einem Fail einer Webseiteninstallation ausgeführt werden soll 
        /// (Standard: false)
        /// </summary>
        /// <param name="currentSite"></param>
        /// <returns></returns>
        public virtual bool OnContinueIISSiteInstallationFailed(IISSiteCreationContainer currentSite)
        {
            // The default answer does not continue after a site installation failure.
            return false;
        }

        /// <summary>
        /// Wird aufgerufen, wenn alle IIS Site Einstellungen gemacht worden sind
        /// </summary>
        public virtual void OnIISSetupFinished()
        {
        }

        /// <summary>
        /// Nachdem die Settings Entity gefunden/erzeugt wurde, und ggf. in festgelegter Form vorliegt,
        /// kannst Du mit Settings inSettings noch eigene Aktionen tätigen.
        /// </summary>
        /// <param name="inSettings"></param>
        public virtual void OnSettingsEntityCreated(SettingsEntity inSettings)
        {
        }

        /// <summary>
        /// Hier in diesem Event kannst Du noch eingreifen, falls die Settings Entity nicht erzeugt werden konnte
        /// </summary>
        public virtual void OnSettingsEntityCreateFailed()
        {
        }

        /// <summary>
        /// Diese Methode wird vor dem Launch der Config für die weitere Optimierung aufgerufen
        /// </summary>
        public virtual void BeforeLaunchConfig()
        {
        }

        /// <summary>
        /// Wird keine Config gefunden, so wird dieses Event an den Implementierer geschickt. Dieser kann dann
        /// ggf. das Pfad überschreiben und Launch erneut auslösen, sonst returnt er halt gleich kommentarlos.
        /// </summary>
        /// <param name="configLauncheLocation">original Configlocation which was not found</param>
        /// <param name="overrideConfigLauncherLocation">Override if you want to search elsewhere</param>
        public virtual void OnConfigurationNotFound(string configLauncheLocation, out string overrideConfigLauncherLocation)
        {
            overrideConfigLauncherLocation = null;
        }

        /// <summary>
        /// Dieses Event wird behandelt, wenn der Configlauncher nicht gestartet werden konnte
        /// </summary>
        /// <param name="configLocation"></param>
        public virtual void OnLaunchConfigFailed(string configLocation)
        {
        }

        /// <summary>
        /// Diese Methode wird nach dem Launch der Config für die weitere Optimierung aufgerufen
        /// </summary>
        public virtual void AfterLaunchConfig()
        {
        }

        /// <summary>
        /// Ist die Methode erfolgreich, so wird der Install Prozess mit Change Sitemap fortfahren
        /// Ist sie nicht mehr erfolgreich, so wird das Installationsprogramm beendet!
        /// </summary>
        /// <returns></returns>
        public virtual bool OnContinueRetrieveSitemap()
        {
            // The default answer continues to the site map change.
            return true;
        }

        /// <summary>
        /// Change ist noch nicht gemacht worden, passiert im Anschluß und kann noch Änderungen einspielen
        /// </summary>
        /// <param name="inSiteMap"></param>
        public virtual void OnChangeSiteMap(ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap.SiteMap inSiteMap)
        {
        }

        /// <summary>
        /// Kann der Request auf die Sitemap geändert werden nicht gemacht werden oder gibt es 
        /// einen Fehler auf den WebService Aufruf, dann wird dieser Callback ausgeführt und
        /// der Benutzer legt fest, ob weitergemacht werden will oder nicht.
        /// wird true zurückgeliefert, wird das Installationsprogramm beendet!
        /// </summary>
        /// <param name="errorOccured"></param>
        /// <returns></returns>
        public virtual bool OnContinueChangeSiteMapFailedRequest(xml.ImportJob errorOccured)
        {
            // Shows a blocking message box. In an unattended run this waits until someone
            // dismisses it.
            System.Windows.Forms.MessageBox.Show("Failed to change the site map! You may have to call Titan ALVORIA Support to resolve this issue or perform a manual Solution Import on the Installation CD.");
            // Per the summary above, returning true ends the installer after the message is
            // dismissed.
            return true;
        }

        /// <summary>
        /// Initialisierung TaskScheduler Interface hat nicht funktioniert
        /// </summary>
        public virtual void OnStartTaskSchedulerFailed()
        {
        }

        /// <summary>
        /// Retrieves the version infos which are used by the ReInstall Process
        /// </summary>
        /// <param name="inSVI"></param>
        public virtual void OnSolutionVersionInfo(SolutionVersionInfo inSVI)
        {
        }

        /// <summary>
        /// Behandlung, wenn das Anlegen eines Einplanungssatzes fehlgeschlagen ist
        /// (Standardverhalten ist Fehlermeldung) so bleibt der Events und die Exception
        /// im Container erhalten, damit diese an der caller Methode lokalisiert werden können.
        /// </summary>
        /// <param name="inTaskInfo"></param>
        /// <param name="ex"></param>
        public virtual void OnScheduledTaskCreationFailed(ScheduledTaskInfoContainer inTaskInfo, Exception ex)
        {
            // inTaskInfo and ex are dereferenced directly, so both must be non-null when this is
            // called.
            string statement = "Das Einplanung des Tasks " + inTaskInfo.TaskName + " ist fehlgeschlagen mit einer Exception-Message:" + Environment.NewLine + ex.Message;
            // The dialog only informs the user. Its result is not used to change the flow.
            DialogResult loFehlerResult = System.Windows.Forms.MessageBox.Show(statement, "Fehler beim Einplanen des Tasks", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Behandlung, wenn das Anlegen eines Einplanungssatzes erfolgreich war.
        /// (Standardverhalten ist nichts tun/ignoranz)
        /// </summary>
        /// <param name="inTaskInfo"></param>
        public virtual void OnScheduledTaskCreationSuccess(ScheduledTaskInfoContainer inTaskInfo)
        {
        }

        /// <summary>
        /// Saves a generic string
        /// </summary>
        /// <param name="inString"></param>
        /// <returns></returns>
        public string SaveString(string inString)
        {
            // Delegates to the same helper as SaveStringStatic, so both return the same result for
            // the same input.
            return Base64EncodeDecode.Base64Encode(inString);
        }

        /// <summary>
        /// Saves a generic string
        /// </summary>
        /// <param name="inString"></param>
        /// <returns></returns>
        public static string SaveStringStatic(string inString)
        {
            // A static variant for callers that have no DefaultInstaller instance.
            return Base64EncodeDecode.Base64Encode(inString);
        }
    }
}
