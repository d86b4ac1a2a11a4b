/*
 * Implements IOrganizationServiceFactory over a PTMIServiceProvider by handing out the base
 * provider of its managed CRM connection.
 */
using System;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.Plugins
{
    public class FakeOrganizationServiceFactory : IOrganizationServiceFactory
    {
        private PTMIServiceProvider m_context;

        public FakeOrganizationServiceFactory(PTMIServiceProvider inFakeContext)
        {
            m_context = inFakeContext;
        }

        /// <summary>
        /// userId is not used, so null and every Guid get the same service.
        /// </summary>
        public IOrganizationService CreateOrganizationService(Guid? userId)
        {
            return m_context.ManagedConnection.CrmCommunicator.GetBaseProvider();
        }

    }
}
