/*
 * Presents one IPTMOrganizationProxy surface over two kinds of Dynamics CRM connection: a SOAP
 * OrganizationServiceProxy or a web IOrganizationService client. The constructor chooses the kind
 * once and records it in isWebClient. Every member branches on that flag: the SOAP branch calls
 * isSoapServiceClient, and the web branch goes through GetWebServiceClient, which re-invokes the
 * stored factory on each call when one was given. For web clients, the properties and Dispose
 * first probe by reflection for a public Proxy property on the client and act on that object, then
 * fall back to typed checks for AdalWeb and AdalCore and finally a cast to
 * OrganizationWebProxyClient. SOAP data calls are wrapped in
 * CrmService2011Handler.HandleTransientError, while web data calls go to the client directly.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class ALVORIAOrganizationProxy : IPTMOrganizationProxy
    {
        #region Declarations and Variables

        /// <summary>
        /// Holds the current web client. When a factory is set, every GetWebServiceClient call
        /// overwrites it, so it holds the latest factory result rather than a fixed instance.
        /// </summary>
        private IOrganizationService isWebServiceClient;
        /// <summary>
        /// Set only when a SOAP proxy is supplied; every non-web branch below dereferences it.
        /// </summary>
        private OrganizationServiceProxy isSoapServiceClient;
        /// <summary>
        /// Routing flag read by every member. It is true only after a web client was accepted,
        /// false for SOAP, and left false if the IOrganizationService constructor throws inside its
        /// try block.
        /// </summary>
        private bool isWebClient;
        /// <summary>
        /// Optional factory. When it is non-null, GetWebServiceClient calls it on every access
        /// instead of reusing isWebServiceClient.
        /// </summary>
        private Func<IOrganizationService> getAdalOrganizationWebProxyClient;

        #endregion

        #region constructor

        /// <summary>
        /// Calls the factory once here to prime isWebServiceClient, and later reads call it again
        /// through GetWebServiceClient. An exception thrown by the factory propagates out of this
        /// constructor.
        /// </summary>
        public ALVORIAOrganizationProxy(Func<IOrganizationService> inGetAdalOrganizationWebProxyClient)
        {
            getAdalOrganizationWebProxyClient = inGetAdalOrganizationWebProxyClient;
            this.SetWebServiceClient(inGetAdalOrganizationWebProxyClient());
            isWebClient = true;
        }

        /// <summary>
        /// SOAP mode: no factory and no web client are stored, so AdalConnection reads null for
        /// such an instance.
        /// </summary>
        public ALVORIAOrganizationProxy(OrganizationServiceProxy inInstanceSPC)
        {
            this.isSoapServiceClient = inInstanceSPC;
            isWebClient = false;
        }

        /// <summary>
        /// Decides the mode from the runtime type of the argument rather than from the declared
        /// overload.
        /// </summary>
        public ALVORIAOrganizationProxy(IOrganizationService inInstanceSPC)
        {
            // An OrganizationServiceProxy passed through the interface is routed to the SOAP path,
            // just as the OrganizationServiceProxy overload would route it.
            if (inInstanceSPC is OrganizationServiceProxy)
            {
                this.isSoapServiceClient = inInstanceSPC as OrganizationServiceProxy;
                isWebClient = false;
                return;
            }

            // Any exception in this block is swallowed, so construction does not fail here;
            // isWebClient then stays false.
            try
            {
                this.SetWebServiceClient(inInstanceSPC);
                // Fallback step: reads a public WebServiceClient property of the argument by
                // reflection. The as cast keeps the value only if it is an
                // OrganizationWebProxyClient and yields null for any other type.
                if (this.GetWebServiceClient() == null)
                {
                    this.SetWebServiceClient(inInstanceSPC.GetType().GetProperty("WebServiceClient", BindingFlags.Instance | BindingFlags.Public)?.GetValue(inInstanceSPC) as OrganizationWebProxyClient);
                }
                isWebClient = true;
            }
            catch
            { }

        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the web client, refreshing it from the factory first when one exists. Members
        /// below call this several times per operation, so with a factory a single property read or
        /// Dispose can invoke the factory several times, and each step acts on whatever that call
        /// returned.
        /// </summary>
        private IOrganizationService GetWebServiceClient()
        {
            if (this.getAdalOrganizationWebProxyClient != null)
            {
                isWebServiceClient = this.getAdalOrganizationWebProxyClient();
            }
            return isWebServiceClient;
        }

        private void SetWebServiceClient(IOrganizationService value)
        {
            isWebServiceClient = value;
        }

        #endregion

        #region public properties
        /// <summary>
        /// Exposes the raw web client, typed as object, to callers that need the underlying
        /// connection.
        /// </summary>
        public object AdalConnection
        {
            get { return GetWebServiceClient(); }
        }

        /// <summary>
        /// Lookup order is the SOAP service endpoint, then a reflected Proxy.Endpoint.ListenUri,
        /// then AdalWeb, then AdalCore, and last OrganizationWebProxyClient.
        /// </summary>
        public Uri EndpointUri
        {
            get
            {
                if (isSoapServiceClient != null)
                    return isSoapServiceClient.ServiceManagement.CurrentServiceEndpoint.ListenUri;

                // Reflection path: if the client has a public Proxy property, walk Proxy,
                // Endpoint, ListenUri. If Proxy has no public Endpoint property, control drops to
                // the typed checks below.
                PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                if (endpointPropertyInfo != null)
                {
                    object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                    endpointPropertyInfo = proxyObject.GetType().GetProperty("Endpoint", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object endpointObject = endpointPropertyInfo.GetValue(proxyObject);
                        endpointPropertyInfo = endpointObject.GetType().GetProperty("ListenUri", BindingFlags.Instance | BindingFlags.Public);
                        return endpointPropertyInfo.GetValue(endpointObject) as Uri;
                    }
                }

                if (GetWebServiceClient() is AdalWeb)
                    return ((AdalWeb)GetWebServiceClient()).Proxy.Endpoint.ListenUri;

                if (GetWebServiceClient() is AdalCore)
                    return ((AdalCore)GetWebServiceClient()).Proxy.Endpoint.ListenUri;

                // Last resort; the cast throws InvalidCastException for a client of any other
                // type.
                return ((OrganizationWebProxyClient)GetWebServiceClient()).Endpoint.ListenUri;
            }
        }

        #endregion

        #region organization proxy members

        /// <summary>
        /// Disposes the inner Proxy object when one is exposed, otherwise the client itself; in
        /// SOAP mode it disposes isSoapServiceClient.
        /// </summary>
        public void Dispose()
        {
            if (isWebClient)
            {
                // Prefers a public Dispose method found by reflection on the Proxy object. On that
                // path the wrapping client itself is not disposed.
                PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                if (endpointPropertyInfo != null)
                {
                    object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                    MethodInfo disposePropertyInfo = proxyObject.GetType().GetMethod("Dispose", BindingFlags.Instance | BindingFlags.Public);
                    if (disposePropertyInfo != null)
                    {
                        disposePropertyInfo.Invoke(proxyObject, null);
                        return;
                    }
                }

                // These typed branches are reached only when no public Proxy property or no public
                // Dispose method on it was found.
                if (GetWebServiceClient() is AdalWeb)
                {
                    ((AdalWeb)GetWebServiceClient()).Proxy.Dispose();
                    return;
                }

                if (GetWebServiceClient() is AdalCore)
                {
                    ((AdalCore)GetWebServiceClient()).Proxy.Dispose();
                    return;
                }

                ((OrganizationWebProxyClient)GetWebServiceClient()).Dispose();
                return;
            }
            isSoapServiceClient.Dispose();
        }

        /// <summary>
        /// Reads the impersonated caller, using the same lookup order as EndpointUri, with an
        /// AdalCore check added in front.
        /// </summary>
        public Guid CallerId
        {
            get
            {
                if (isWebClient)
                {
                    // AdalCore keeps impersonation in a nullable ImpersonateAsUserInstanced. An
                    // unset value reads as Guid.Empty through GetValueOrDefault, and no Proxy
                    // lookup happens for it.
                    if (GetWebServiceClient() is AdalCore adalClient)
                        return adalClient.ImpersonateAsUserInstanced.GetValueOrDefault();

                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("CallerId", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            // Unboxing cast: it throws if the reflected CallerId value is not a
                            // Guid.
                            return (Guid)endpointPropertyInfo.GetValue(proxyObject);
                        }
                    }

                    if (GetWebServiceClient() is AdalWeb)
                        return ((AdalWeb)GetWebServiceClient()).Proxy.CallerId;

                    if (GetWebServiceClient() is AdalCore)
                        return ((AdalCore)GetWebServiceClient()).Proxy.CallerId;

                    return ((OrganizationWebProxyClient)GetWebServiceClient()).CallerId;
                }
                return isSoapServiceClient.CallerId;

            }
            // Writes the caller to every place the client type exposes: the AdalCore impersonation
            // value, a public CallerId field, and a reflected Proxy.CallerId. Unlike the getter,
            // it has no typed fallback, so a client that matches none of these keeps its caller
            // unchanged.
            set
            {

                if (isWebClient)
                {
                    // Does not return after this, so an AdalCore client also gets its
                    // Proxy.CallerId set below when that property exists.
                    if (GetWebServiceClient() is AdalCore adalClient)
                        adalClient.ImpersonateAsUserInstanced = value;

                    // Matched by simple type name, not by type, so any class named AdalWeb in any
                    // namespace qualifies.
                    if (GetWebServiceClient().GetType().Name == "AdalWeb")
                    {
                        FieldInfo calleridFieldInfo = GetWebServiceClient().GetType().GetField("CallerId", BindingFlags.Instance | BindingFlags.Public);
                        if (calleridFieldInfo != null)
                        {
                            calleridFieldInfo.SetValue(GetWebServiceClient(), value);
                        }
                    }
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("CallerId", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            endpointPropertyInfo.SetValue(proxyObject, value);
                            return;
                        }
                    }
                }
                else
                {
                    isSoapServiceClient.CallerId = value;
                }
            }

        }

        /// <summary>
        /// Applies to web clients only: SOAP instances read Guid.Empty and ignore writes.
        /// </summary>
        public Guid CallerRegardingObjectId
        {
            get
            {
                if (isWebClient)
                {
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("CallerRegardingObjectId", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            return (Guid)endpointPropertyInfo.GetValue(proxyObject);
                        }
                    }

                    if (GetWebServiceClient() is AdalWeb)
                        return ((AdalWeb)GetWebServiceClient()).Proxy.CallerRegardingObjectId;

                    if (GetWebServiceClient() is AdalCore)
                        return ((AdalCore)GetWebServiceClient()).Proxy.CallerRegardingObjectId;

                    return ((OrganizationWebProxyClient)GetWebServiceClient()).CallerRegardingObjectId;
                }
                return default(Guid);
            }
            // Written only through a reflected Proxy.CallerRegardingObjectId. Clients without that
            // property drop the value without any error.
            set
            {
                if (isWebClient)
                {
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("CallerRegardingObjectId", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            endpointPropertyInfo.SetValue(proxyObject, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reflected value is converted with ToString, so a non-string property still yields
        /// text, and a null value yields null.
        /// </summary>
        public string SyncOperationType
        {
            get
            {
                if (isWebClient)
                {
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("SyncOperationType", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            return endpointPropertyInfo.GetValue(proxyObject)?.ToString();
                        }
                    }
                    if (GetWebServiceClient() is AdalWeb)
                        return ((AdalWeb)GetWebServiceClient()).Proxy.SyncOperationType;

                    if (GetWebServiceClient() is AdalCore)
                        return ((AdalCore)GetWebServiceClient()).Proxy.SyncOperationType;

                    return ((OrganizationWebProxyClient)GetWebServiceClient()).SyncOperationType;
                }
                return isSoapServiceClient.SyncOperationType;
            }
            // Same write-through pattern as the CallerRegardingObjectId setter for web clients,
            // except that SOAP instances do store the value.
            set
            {
                if (isWebClient)
                {
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("SyncOperationType", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            endpointPropertyInfo.SetValue(proxyObject, value);
                        }
                    }
                }
                else
                {
                    isSoapServiceClient.SyncOperationType = value;
                }
            }
        }

        /// <summary>
        /// Applies to web clients only: SOAP instances read 0 and ignore writes. Reflected and
        /// typed values are both cast to int before they are returned.
        /// </summary>
        public int userType
        {
            get
            {
                if (isWebClient)
                {
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("userType", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            return (int)endpointPropertyInfo.GetValue(proxyObject);
                        }
                    }

                    if (GetWebServiceClient() is AdalWeb)
                        return (int)((AdalWeb)GetWebServiceClient()).Proxy.userType;

                    if (GetWebServiceClient() is AdalCore)
                        return (int)((AdalCore)GetWebServiceClient()).Proxy.userType;

                    return (int)((OrganizationWebProxyClient)GetWebServiceClient()).userType;
                }
                return 0;

            }
            set
            {
                if (isWebClient)
                {
                    PropertyInfo endpointPropertyInfo = GetWebServiceClient().GetType().GetProperty("Proxy", BindingFlags.Instance | BindingFlags.Public);
                    if (endpointPropertyInfo != null)
                    {
                        object proxyObject = endpointPropertyInfo.GetValue(GetWebServiceClient());
                        endpointPropertyInfo = proxyObject.GetType().GetProperty("userType", BindingFlags.Instance | BindingFlags.Public);
                        if (endpointPropertyInfo != null)
                        {
                            endpointPropertyInfo.SetValue(proxyObject, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SOAP calls run inside CrmService2011Handler.HandleTransientError with the argument 5.
        /// Web calls go straight to the client with no such wrapper, so their exceptions reach the
        /// caller as thrown.
        /// </summary>
        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            if (isWebClient)
            {
                this.GetWebServiceClient().Associate(entityName, entityId, relationship, relatedEntities);
                return;
            }
            CrmService2011Handler.HandleTransientError(() =>
            {
                this.isSoapServiceClient.Associate(entityName, entityId, relationship, relatedEntities);
            }, 5);
        }

        /// <summary>
        /// Returns the new record id from whichever client is active, under the same routing as
        /// Associate.
        /// </summary>
        public Guid Create(Microsoft.Xrm.Sdk.Entity entity)
        {
            if (isWebClient)
            {
                return this.GetWebServiceClient().Create(entity);
            }
            return CrmService2011Handler.HandleTransientError(() =>
            {
                return this.isSoapServiceClient.Create(entity);
            }, 5);
        }

        /// <summary>
        /// Delete, Disassociate, Retrieve, RetrieveMultiple, Execute and Update below all follow
        /// the same two-branch routing.
        /// </summary>
        public void Delete(string entityName, Guid id)
        {
            if (isWebClient)
            {
                this.GetWebServiceClient().Delete(entityName, id);
                return;
            }
            CrmService2011Handler.HandleTransientError(() =>
            {
                this.isSoapServiceClient.Delete(entityName, id);
            }, 5);
        }

        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            if (isWebClient)
            {
                this.GetWebServiceClient().Disassociate(entityName, entityId, relationship, relatedEntities);
                return;
            }
            CrmService2011Handler.HandleTransientError(() =>
            {
                this.isSoapServiceClient.Disassociate(entityName, entityId, relationship, relatedEntities);
            }, 5);
        }

        public Microsoft.Xrm.Sdk.Entity Retrieve(string entityName, Guid id, ColumnSet columnSet)
        {
            if (isWebClient)
            {
                return this.GetWebServiceClient().Retrieve(entityName, id, columnSet);
            }
            return CrmService2011Handler.HandleTransientError(() =>
            {
                return this.isSoapServiceClient.Retrieve(entityName, id, columnSet);
            }, 5);
        }

        public EntityCollection RetrieveMultiple(QueryBase query)
        {
            if (isWebClient)
            {
                return this.GetWebServiceClient().RetrieveMultiple(query);
            }
            return CrmService2011Handler.HandleTransientError(() =>
            {
                return this.isSoapServiceClient.RetrieveMultiple(query);
            }, 5);
        }

        /// <summary>
        /// Any OrganizationRequest takes the same path, so request-specific behaviour depends only
        /// on the underlying client.
        /// </summary>
        public OrganizationResponse Execute(OrganizationRequest request)
        {
            if (isWebClient)
            {
                return this.GetWebServiceClient().Execute(request);
            }
            return CrmService2011Handler.HandleTransientError(() =>
            {
                return this.isSoapServiceClient.Execute(request);
            }, 5);
        }

        public void Update(Microsoft.Xrm.Sdk.Entity entity)
        {
            if (isWebClient)
            {
                this.GetWebServiceClient().Update(entity);
                return;
            }
            CrmService2011Handler.HandleTransientError(() =>
            {
                this.isSoapServiceClient.Update(entity);
            }, 5);
        }

        #endregion


    }
}
