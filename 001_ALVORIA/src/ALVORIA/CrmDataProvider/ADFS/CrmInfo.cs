using System;

namespace ALVORIA.CrmDataProvider.ADFS
{
    /// <summary>
    /// Represents CRM User - BusinessUnit mapping
    /// </summary>
    public class CrmInfo
    {
        /// <summary>
        /// Values are set once here; the private setters mean no later change from outside the
        /// class, and no argument is checked, so empty Guids or a null name pass through.
        /// </summary>
        public CrmInfo(Guid crmUserId, Guid crmBusinessUnitId, string fullName)
        {
            CrmUserId = crmUserId;
            CrmBusinessUnitId = crmBusinessUnitId;
            FullName = fullName;
        }

        private Guid crmUserId;
        /// <summary>
        /// Id of CRM system user
        /// </summary>
        public Guid CrmUserId { get => crmUserId; private set => crmUserId = value; }

        private Guid crmBusinessUnitId;
        /// <summary>
        /// Id of CRM business unit
        /// </summary>
        public Guid CrmBusinessUnitId { get => crmBusinessUnitId; private set => crmBusinessUnitId = value; }

        private string fullName;
        /// <summary>
        /// Full name of CRM system user
        /// </summary>
        public string FullName { get => fullName; private set => fullName = value; }
    }
}
