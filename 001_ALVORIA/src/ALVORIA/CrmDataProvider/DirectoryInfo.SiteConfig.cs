/*
 * Queries and creates records of a site configuration entity through the CRM service, and reads a
 * string from the application's registry key. SiteConfigExists and CreateSiteConfig both call
 * fek.CrmCommunicator and write debug messages only while Debugger.DebuggingIsActive is set.
 * CreateSiteConfig does no existence check of its own, so SiteConfigExists is the way to test for
 * a matching record before creating one.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.Win32;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        /// <summary>
        /// Matches on the same attribute that CreateSiteConfig fills from its value argument,
        /// combined by a single-condition AND filter.
        /// </summary>
        private bool SiteConfigExists(string value)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282698784) + value);
            }
            ConditionExpression condition = new ConditionExpression();
            condition.AttributeName = dx.ars(-1282701928);
            condition.Operator = ConditionOperator.Equal;
            condition.Values.Add(value);
            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;
            filter.Conditions.Add(condition);
            QueryExpression query = new QueryExpression();
            query.EntityName = SiteConfigEntityName;
            // All columns are requested, though only the number of returned entities is used.
            query.ColumnSet = new ColumnSet(true);
            query.Criteria = filter;
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282698809));
            }
            EntityCollection result = fek.CrmCommunicator.RetrieveMultiple(query);
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282698821) + result.Entities.Count.ToString());
            }
            // One match or several duplicates both give true; only an empty result gives false.
            if (result.Entities.Count == 0)
                return false;
            return true;
        }

        private void CreateSiteConfig(Guid id, string name, string value)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282699146));
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282699185) + id.ToString());
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282699225) + name);
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282699203) + value);
            }
            Entity entity = new Entity(SiteConfigEntityName);
            // The id is stored as upper-cased text, formatted with the string from dx.ars, not as
            // a Guid value.
            entity.Attributes.Add(dx.ars(-1282701982), id.ToString(dx.ars(-1282729819)).ToUpper());
            entity.Attributes.Add(dx.ars(-1282701969), name);
            entity.Attributes.Add(dx.ars(-1282701928), value);
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282699233));
            }
            // The id returned by the service is used only for the debug message.
            Guid createdId = fek.CrmCommunicator.Create(entity);
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282699068) + createdId.ToString());
            }
        }

		/// <summary>
		/// Returns null when the application key is missing, an empty string when the value is
		/// absent or any exception occurs, and otherwise the value's ToString().
		/// </summary>
		public static string ReadRegValue(string name, DPRegistryController.eRegHives hive)
		{
			try
			{
				RegistryKey regRoot;

				// Any hive other than LocalMachine is read from CurrentUser.
				if (hive==DPRegistryController.eRegHives.LocalMachine)
					regRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot);
				else
					regRoot = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(DPRegistryController.ApplicationRegistryRoot);

                if (regRoot==null)
                    return null;

				return regRoot.GetValue(name,string.Empty).ToString();
			}
			catch
			{
			}
			return string.Empty;
		}
	}
}
