using System;
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.IEHelper;
using ALVORIA.CrmDataProvider.MetaData;

namespace ALVORIA.CrmDataProvider.Interfaces
{
    /// <summary>
    /// Wraps organization service calls, fetch queries, metadata retrieval and an error state
    /// behind one contract.
    /// </summary>
    public interface ICrmCommunication
    {
        ALVORIA.CrmDataProvider.WebService.ALVORIAWhoAmIResponse GetCurrentCrmUser();
        /// <summary>
        /// Only this overload takes a handler; it gets two objects and an encoding and returns a
        /// string.
        /// </summary>
        string Fetch(string inFetchXmlStatement, Func<Object, Object, System.Text.Encoding, string> ExternalFileHandler, bool inResolveEntityImages = false, Guid? inImpersonateAsUser = null);
        string Fetch(string inFetchXmlStatement, bool inResolveEntityImages = false, Guid? inImpersonateAsUser = null);
        string FetchAll(string inFetchXmlStatement);
        /// <summary>
        /// A call like Fetch(xml, someGuid) binds here, because a Guid cannot fill the bool
        /// parameter of the overload above. To impersonate through that overload, pass
        /// inImpersonateAsUser by name or give the bool first.
        /// </summary>
        string Fetch(string inQueryXml, Guid transactionCurrencyID);
        string FetchImageAware(string inFetchXmlStatement, Guid? inImpersonateAsUser = null);
        Microsoft.Xrm.Sdk.Metadata.EntityMetadata RetrieveEntityMetadata(string inEntityName, Microsoft.Xrm.Sdk.Metadata.EntityFilters flags);
        Microsoft.Xrm.Sdk.Metadata.EntityMetadata[] RetrieveMetadata(Microsoft.Xrm.Sdk.Metadata.EntityFilters flags);
        string GetTimestamp();
        bool DoNotUseCrmImpersonator
        {
            get;
            set;
        }
        /// <summary>
        /// writer is typed as object, so the compiler does not check what kind of writer is passed.
        /// </summary>
        bool SerializeMetadata(object writer, Microsoft.Xrm.Sdk.Metadata.EntityMetadata md);
        InitParameters GetInitializationParameters();
        Microsoft.Xrm.Sdk.OrganizationResponse Execute(Microsoft.Xrm.Sdk.OrganizationRequest Request);
        /// <summary>
        /// The result is typed as the general OrganizationResponse, so callers cast it to read
        /// per-request results.
        /// </summary>
        Microsoft.Xrm.Sdk.OrganizationResponse ExecuteMultipleRequest(Microsoft.Xrm.Sdk.Messages.ExecuteMultipleRequest request);
        Microsoft.Xrm.Sdk.Entity Retrieve(string entityName, Guid entityID, Microsoft.Xrm.Sdk.Query.ColumnSet columns);
        Microsoft.Xrm.Sdk.EntityCollection RetrieveMultiple(Microsoft.Xrm.Sdk.Query.QueryBase inBase);
        void Delete(string entityName, Guid id);
        Guid Create(Microsoft.Xrm.Sdk.Entity entity);
        void Update(Microsoft.Xrm.Sdk.Entity entity);
        /// <summary>
        /// Same as Update, but takes the id of the system user to act as.
        /// </summary>
        void UpdateAs(Microsoft.Xrm.Sdk.Entity entity, Guid inSystemUserToImpersonate);
        /// <summary>
        /// IsError, GetError and SetError work on state held by the instance; SetError takes no
        /// argument, so it cannot carry a message.
        /// </summary>
        bool IsError();
        string GetError();
        void SetError();
        /// <summary>
        /// Returns discovery-service details for the organizations found with the given parameters.
        /// </summary>
        List<Microsoft.Xrm.Sdk.Discovery.OrganizationDetail> CrmOrganisations(InitParameters initParams);
        /// <summary>
        /// Gives direct access to the organization service for calls this interface does not wrap.
        /// </summary>
        Microsoft.Xrm.Sdk.IOrganizationService GetBaseProvider();
        void DisposeProvider();
        void SetMetaDataAdditions(string loadAdditionalEntities);
        /// <summary>
        /// Associate and Disassociate share one signature; relatedEntities lists the records linked
        /// to or unlinked from entityId through relationship.
        /// </summary>
        void Associate(string entityName, Guid entityId, Microsoft.Xrm.Sdk.Relationship relationship, Microsoft.Xrm.Sdk.EntityReferenceCollection relatedEntities);
        void Disassociate(string entityName, Guid entityId, Microsoft.Xrm.Sdk.Relationship relationship, Microsoft.Xrm.Sdk.EntityReferenceCollection relatedEntities);
        ManagedConnection ParentConnection { get; set; }
    }

    /// <summary>
    /// Inherits IAuthenticatedBrowserProviderADFSExtended, so implementers must also supply all of
    /// its members.
    /// </summary>
    public interface IInitParameters : IAuthenticatedBrowserProviderADFSExtended
    {
        bool Server2ServerSharepointEnabled
        {
            get;
            set;
        }

        string Server2ServerSharepointConnection
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only here; the only setters are on the server-to-server settings,
        /// SkipCrmOrganisationsMethod and ActiveProfile.
        /// </summary>
        string AccessibleCrmServerName
        {
            get;
        }

        string AccessibleCrmServerNameWithOrganisation
        {
            get;
        }

        string OrganisationName
        {
            get;
        }

        Definitions.eCrmConnectionType CrmConnectionType
        {
            get;
        }

        bool SkipCrmOrganisationsMethod
        {
            get;
            set;
        }

        bool ConnectionSuccess
        {
            get;
        }

        /// <summary>
        /// No setter here, even though Server2ServerConnection has one.
        /// </summary>
        bool Server2ServerEnabled
        {
            get;
        }

        string UserName
        {
            get;
        }

        string UserDomain
        {
            get;
        }


        string Server2ServerConnection
        {
            get;
            set;
        }
        string ActiveProfile
        {
            get;
            set;
        }

        bool WebServiceIntegratedSecurity
        {
            get;
        }

        string UserPassword
        {
            get;
        }

        /// <summary>
        /// The profile to write is passed as an argument.
        /// </summary>
        void WriteToRegistry(string activeProfile);

        /// <summary>
        /// Returns the interface type, not the concrete class.
        /// </summary>
        IInitParameters Clone();
    }

    public interface IRESTable
    {
        string RestExpression { get; }
    }

    /// <summary>
    /// Provides further information about the installation process to interested parties
    /// </summary>
    public interface IInstallStatusHandler
    {
        ///<summary>
        /// Called by the current installer, when a product logo was requested
        /// </summary>
        System.Drawing.Image OnRequestProductLogo();

        ///<summary>
        /// Called by the current installer, when a logo is required for additional configuration logos
        /// </summary>
        List<System.Windows.Forms.MenuItem> OnRequestAdditionalConfigurations();

        /// <summary>
        /// Dinamics 365 Connector
        /// 
        /// HasDynamics365Configuration setting
        /// </summary>
        bool HasConfiguration
        {
            get;
        }

        /// <summary>
        /// Occurs when CRM configuration wizard is launched and user completes the wizard without errors
        /// 
        /// Useful so that you can update install status if needed post CRM configuration
        /// or to update other settings in CRM such as force CRM updater rerun state so CRM updates occur
        /// </summary>
        /// <param name="inOrganisationName">Organization for which the installation is running; empty for first launch</param>
        void OnLaunchConfigurationEvent(string inOrganisationName);

        /// <summary>
        /// Dinamics 365 Connector
        /// 
        /// Function called in case of launch of extra configurations (enum additionalConfigurations)
        /// </summary>
        /// <param name="option">Name of menu entry</param>
        /// <param name="inOrganisationName">Organization for which the installation is running; empty for first launch</param>
        void OnLaunchMultipleConfigurationEvent(System.Windows.Forms.MenuItem option, String inOrganisationName);

        /// <summary>
        /// Occurs when CRM install is launched via install wizard
        /// </summary>
        /// <param name="inOrganizationName">Organization Name selected</param>
        void OnLaunchInstallationEvent(String inOrganizationName);

        /// <summary>
        /// Occurs when CRM uninstall is launched via uninstall wizard
        /// </summary>
        void OnLaunchUnInstallationEvent();

        /// <summary>
        /// Returns the path to the license manager of the current install
        /// </summary>
        string OnRetrieveLicenseManagerLaunchPathEvent();

        /// <summary>
        /// Occurs when CRM reinstallation is launched via install wizard
        /// </summary>
        /// <param name="inOrganizationName">Organization Name selected</param>
        void OnLaunchReInstallationEvent(String inOrganizationName);
        
        /// <summary>
        /// These two answer yes or no, so the handler, not the installer, decides these
        /// organisation list options.
        /// </summary>
        bool OnLimitOrganisationList();

        bool OnAllowQuickOrganisationList();
    }
}
