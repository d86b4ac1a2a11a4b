/*
 * An in-memory IPluginExecutionContext in which every member is a plain settable property over a
 * private field, so code written against the plugin context can run with values a caller fills in.
 * Defaults are stage 10, mode, isolation mode and depth 1, and in a transaction. Parameter and
 * image collections start empty, and id Guids start empty. Nothing is validated or cross-checked:
 * PrimaryEntityId need not match any image, and the setters accept null.
 */
using System;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.Plugins
{
    public class FakePluginExecutionContext : IPluginExecutionContext
    {
        /// <summary>
        /// ParentContext starts null; nothing links contexts automatically, so a nested scenario
        /// needs it assigned by the caller.
        /// </summary>
        private IPluginExecutionContext m_parent;

        int m_Stage = 10; //PreValidation
        int m_Mode = 1;
        int m_IsolationMode = 1;
        int m_Depth = 1;
        string m_MessageName = dx.ars(-1282916980);
        string m_PrimaryEntityName = dx.ars(-1282917278);
        /// <summary>
        /// RequestId is nullable but starts as Guid.Empty rather than null, so a HasValue check
        /// sees a value.
        /// </summary>
        Guid? m_RequestId = Guid.Empty;
        string m_SecondaryEntityName = dx.ars(-1282917254);
        /// <summary>
        /// Each instance creates its own collections, so contexts share none unless one is assigned
        /// through a setter.
        /// </summary>
        ParameterCollection m_InputParameters = new ParameterCollection();
        ParameterCollection m_OutputParameters = new ParameterCollection();
        ParameterCollection m_SharedVariables = new ParameterCollection();
        /// <summary>
        /// These ids stay Guid.Empty until set; FakeOrganizationServiceFactory ignores the user id
        /// it is given in any case.
        /// </summary>
        Guid m_UserId;
        Guid m_InitiatingUserId;
        Guid m_BusinessUnitId;
        Guid m_OrganizationId;
        string m_OrganizationName = dx.ars(-1282917296);
        Guid m_PrimaryEntityId;
        EntityImageCollection m_PreEntityImages = new EntityImageCollection();
        EntityImageCollection m_PostEntityImages = new EntityImageCollection();
        /// <summary>
        /// OwningExtension is never null by default but carries Guid.Empty as its id.
        /// </summary>
        EntityReference m_OwningExtension = new EntityReference(dx.ars(-1282917342), Guid.Empty);
        Guid m_CorrelationId;
        bool m_IsExecutingOffline;
        bool m_IsOfflinePlayback;
        /// <summary>
        /// Starts true, while IsExecutingOffline and IsOfflinePlayback start false.
        /// </summary>
        bool m_IsInTransaction = true;
        Guid m_OperationId;
        /// <summary>
        /// The initializer runs per instance, so each context records its own UTC creation time.
        /// </summary>
        DateTime m_OperationCreatedOn = DateTime.UtcNow;

        /// <summary>
        /// Only the field initializers run here; every other value is supplied afterwards through
        /// the properties.
        /// </summary>
        public FakePluginExecutionContext()
        {
        }

        #region IExecutionContext Members

        public int Stage
        {
            get { return m_Stage; }
            set { m_Stage = value; }
        }

        public IPluginExecutionContext ParentContext
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public int Mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }

        public int IsolationMode
        {
            get { return m_IsolationMode; }
            set { m_IsolationMode = value; }
        }

        public int Depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public string MessageName
        {
            get { return m_MessageName; }
            set { m_MessageName = value; }
        }

        public string PrimaryEntityName
        {
            get { return m_PrimaryEntityName; }
            set { m_PrimaryEntityName = value; }
        }

        public Guid? RequestId
        {
            get { return m_RequestId; }
            set { m_RequestId = value; }
        }

        public string SecondaryEntityName
        {
            get { return m_SecondaryEntityName; }
            set { m_SecondaryEntityName = value; }
        }

        /// <summary>
        /// The setters replace the collection object itself, so a reference kept to the earlier
        /// collection no longer reflects the context.
        /// </summary>
        public ParameterCollection InputParameters
        {
            get { return m_InputParameters; }
            set { m_InputParameters = value; }
        }

        public ParameterCollection OutputParameters
        {
            get { return m_OutputParameters; }
            set { m_OutputParameters = value; }
        }

        public ParameterCollection SharedVariables
        {
            get { return m_SharedVariables; }
            set { m_SharedVariables = value; }
        }

        public Guid UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        public Guid InitiatingUserId
        {
            get { return m_InitiatingUserId; }
            set { m_InitiatingUserId = value; }
        }

        public Guid BusinessUnitId
        {
            get { return m_BusinessUnitId; }
            set { m_BusinessUnitId = value; }
        }

        public Guid OrganizationId
        {
            get { return m_OrganizationId; }
            set { m_OrganizationId = value; }
        }

        public string OrganizationName
        {
            get { return m_OrganizationName; }
            set { m_OrganizationName = value; }
        }

        public Guid PrimaryEntityId
        {
            get { return m_PrimaryEntityId; }
            set { m_PrimaryEntityId = value; }
        }

        public EntityImageCollection PreEntityImages
        {
            get { return m_PreEntityImages; }
            set { m_PreEntityImages = value; }
        }

        public EntityImageCollection PostEntityImages
        {
            get { return m_PostEntityImages; }
            set { m_PostEntityImages = value; }
        }

        public EntityReference OwningExtension
        {
            get { return m_OwningExtension; }
            set { m_OwningExtension = value; }
        }

        public Guid CorrelationId
        {
            get { return m_CorrelationId; }
            set { m_CorrelationId = value; }
        }

        public bool IsExecutingOffline
        {
            get { return m_IsExecutingOffline; }
            set { m_IsExecutingOffline = value; }
        }

        public bool IsOfflinePlayback
        {
            get { return m_IsOfflinePlayback; }
            set { m_IsOfflinePlayback = value; }
        }

        public bool IsInTransaction
        {
            get { return m_IsInTransaction; }
            set { m_IsInTransaction = value; }
        }

        public Guid OperationId
        {
            get { return m_OperationId; }
            set { m_OperationId = value; }
        }

        public DateTime OperationCreatedOn
        {
            get { return m_OperationCreatedOn; }
            set { m_OperationCreatedOn = value; }
        }

        #endregion
    }

}
