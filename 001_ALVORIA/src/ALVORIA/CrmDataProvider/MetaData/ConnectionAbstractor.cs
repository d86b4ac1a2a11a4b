/*
 * Routes CRM requests through one of two back ends: a ManagedConnection's CrmCommunicator, or a
 * plain IOrganizationService. Each request method checks crmConnectionObject first. When both are
 * set, the managed connection wins, and the service is used only when no managed connection
 * exists. Besides plain Execute, Retrieve and RetrieveMultiple pass-throughs, it answers a few
 * lookups built from chains of requests: who-am-i, the organization's maximum upload size and the
 * business unit's zoom iteration threshold. The threshold's business unit record is cached after
 * its first successful lookup.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider.Interfaces;
using Entity = Microsoft.Xrm.Sdk.Entity;


namespace ALVORIA.CrmDataProvider.MetaData
{
    ///
    /// This class wraps either a managed connection or an organization service
    /// so that the rest of the code can send its requests through a single object.
    /// For a managed connection the who-am-i information is built from the
    /// communicator's current user.
    ///
    public class ConnectionAbstractor
    {
        #region ConnectionAbstractor components

        /// <summary>
        /// Set only by the first constructor. When non-null, it takes precedence over
        /// crmConnectionService in every request method.
        /// </summary>
        protected ManagedConnection crmConnectionObject;
        protected IOrganizationService crmConnectionService;
        /// <summary>
        /// Generated once per instance, so two abstractors over the same connection still carry
        /// distinct IDs.
        /// </summary>
        public readonly Guid InstanceID = Guid.NewGuid();
        #endregion
        #region Constructors
        /// <summary>
        /// Product is copied from the managed connection. The organization service stays null until
        /// SetOrganizationService is called.
        /// </summary>
        public ConnectionAbstractor(ManagedConnection inMC)
        {
            this.crmConnectionObject = inMC;
            this.Product = inMC.Product;
        }

        /// <summary>
        /// Used when there is no ManagedConnection, so the caller supplies the product because
        /// there is nothing to read it from.
        /// </summary>
        public ConnectionAbstractor(IOrganizationService inService, eProduct inProduct)
        {
            this.crmConnectionService = inService;
            this.Product = inProduct;
        }
        #endregion

        /// <summary>
        /// Checks the managed connection first, so an instance holding both back ends reports
        /// Titan.
        /// </summary>
        public override string ToString()
        {
            string retVal = "An unknown connection: ";
            if (this.crmConnectionObject != null)
                retVal += "Titan";
            else if (this.crmConnectionService != null)
                retVal += "Devkit";
            else
                retVal += "Empty";
            return retVal;
        }
        #region Properties
        public ManagedConnection ManagedConnection
        {
            get { return this.crmConnectionObject; }
        }

        public IOrganizationService OrganizationService
        {
            get { return this.crmConnectionService; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces the held service. Request methods prefer the managed connection, so the new
        /// service only takes effect on instances built without one. It also changes which service
        /// ReleaseConnection will leave alone.
        /// </summary>
        internal void SetOrganizationService(IOrganizationService service)
        {
            this.crmConnectionService = (IOrganizationService)service;
        }

        internal OrganizationResponse Execute(OrganizationRequest request)
        {
            if (this.crmConnectionObject != null)
                return this.crmConnectionObject.CrmCommunicator.Execute(request);
            else
                return this.crmConnectionService.Execute(request);
        }

        /// <summary>
        /// Only the managed-connection path sends the batch. Without a managed connection the call
        /// throws NotSupportedException instead of falling back to the service.
        /// </summary>
        internal OrganizationResponse ExecuteMultiple(ExecuteMultipleRequest request)
        {
            if (this.crmConnectionObject != null)
                return this.crmConnectionObject.CrmCommunicator.ExecuteMultipleRequest(request);
            else
                throw new NotSupportedException("Titan does not currently support ExecuteMultipleRequest");
        }

        /// <summary>
        /// Lets go of an organization service that was handed out for a single request.
        /// </summary>
        internal void ReleaseConnection(IOrganizationService inService)
        {
            // The held service belongs to the whole instance and is left open. Any other service
            // is disposed if it implements IDisposable, and a null argument does nothing because
            // of the null-conditional call.
            if (inService != this.crmConnectionService)
                (inService as IDisposable)?.Dispose();
        }

        /// <summary>
        /// The largest attachment, in bytes, that the organization accepts.
        /// </summary>
        internal int GetMaxAttachmentSize()
        {
            // Makes two round trips: who-am-i supplies the organization ID, then only the
            // maxuploadfilesize column of that organization record is fetched. The unboxing cast
            // throws if the column is absent or not an int, and there is no fallback value.
            WhoAmIResponse whoAmI = (WhoAmIResponse)this.Execute(new WhoAmIRequest());
            Entity organization = this.Retrieve("organization", whoAmI.OrganizationId, new ColumnSet("maxuploadfilesize"));
            return (int)organization["maxuploadfilesize"];
        }

        internal ALVORIAWhoAmIResponse WhoAmI()
        {
            if (this.crmConnectionObject != null)
            {
                // The managed path supplies only the user ID. Organization and business unit come
                // back as Guid.Empty, so callers cannot use them on a managed connection.
                Guid organizationID = Guid.Empty;
                Guid businessUnitID = Guid.Empty;
                return new ALVORIAWhoAmIResponse(organizationID, businessUnitID, this.crmConnectionObject.CrmCommunicator.GetCurrentCrmUser().UserId);
            }
            else
                return new ALVORIAWhoAmIResponse((WhoAmIResponse)this.crmConnectionService.Execute(new WhoAmIRequest()));
        }

        internal EntityCollection RetrieveMultiple(Microsoft.Xrm.Sdk.Query.QueryExpression request)
        {
            if (this.crmConnectionObject != null)
                return this.crmConnectionObject.CrmCommunicator.RetrieveMultiple(request);
            else
                return this.crmConnectionService.RetrieveMultiple(request);
        }

        internal Entity Retrieve(string entityName, Guid id, ColumnSet columnSet)
        {
            if (this.crmConnectionObject != null)
                return this.crmConnectionObject.CrmCommunicator.Retrieve(entityName, id, columnSet);
            else
                return this.crmConnectionService.Retrieve(entityName, id, columnSet);
        }

        /// <summary>
        /// Holds the business unit record after the first successful lookup. It is never cleared,
        /// so later calls skip the three requests for the lifetime of the instance.
        /// </summary>
        private Entity cachedBusinessUnit = null;
        internal int GetMinZoomIterationThreshold()
        {
            // Any exception in the chain or in the final cast is caught and the method returns
            // 5000000. Nothing is cached on failure, so the next call runs the whole chain again.
            try
            {
                if (cachedBusinessUnit == null)
                {
                    Entity businessUnit;
                    // The chain runs in this order: who-am-i for the user ID, then that user's
                    // businessunitid, then that business unit's threshold column. Each step needs
                    // the result of the one before it.
                    WhoAmIResponse _CrmUserId = null;
                    if (this.crmConnectionObject != null)
                        _CrmUserId = (WhoAmIResponse)this.crmConnectionObject.CrmCommunicator.Execute(new WhoAmIRequest());
                    else
                        _CrmUserId = (WhoAmIResponse)this.crmConnectionService.Execute(new WhoAmIRequest());

                    // Retrieve our calling user's business unit:
                    if (this.crmConnectionObject != null)
                        businessUnit = this.crmConnectionObject.CrmCommunicator.Retrieve("systemuser", _CrmUserId.UserId, new ColumnSet("businessunitid"));
                    else
                        businessUnit = this.crmConnectionService.Retrieve("systemuser", _CrmUserId.UserId, new ColumnSet("businessunitid"));

                    // Query our business unit for the threshold:
                    if (this.crmConnectionObject != null)
                        this.cachedBusinessUnit = this.crmConnectionObject.CrmCommunicator.Retrieve("businessunit", ((EntityReference)businessUnit["businessunitid"]).Id, new ColumnSet("minzoomiterationthreshold"));
                    else
                        this.cachedBusinessUnit = this.crmConnectionService.Retrieve("businessunit", ((EntityReference)businessUnit["businessunitid"]).Id, new ColumnSet("minzoomiterationthreshold"));
                }
                return (int)this.cachedBusinessUnit["minzoomiterationthreshold"];
            }
            catch
            {
                return 5000000;
            }
        }
        #endregion

        /// <summary>
        /// Defaults to None and is overwritten by both constructors. The setter lets callers change
        /// it afterwards.
        /// </summary>
        private Titan.Settings.eProduct product = Titan.Settings.eProduct.None;
        public Titan.Settings.eProduct Product
        {
            get { return this.product; }
            set { this.product = value; }
        }
    }
}
