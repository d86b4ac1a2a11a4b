using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Messages;
using CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.WebServiceClient;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;

namespace ALVORIA.CrmDataProvider.MetaData
{
	/// <summary>
	/// Helper methods for security roles.
	/// </summary>
	public static class Roles
	{
		/// <summary>
		/// Role name used by every add-on helper. Create, find, assign and remove all match roles
		/// by this exact name.
		/// </summary>
		private static string AddOnAdmin = "CrmBelmeTix Administrator";
		#region Create Role/Delete Role

		/// <summary>
		/// Create role for given role name
		/// </summary>
		/// <param name="roleName">Role Name to be create</param>
		/// <param name="inCrmConnection">CRMConnection</param>
		/// <returns>Role Guid</returns>
		public static Role[] CreateRole(string roleName, ManagedConnection inCrmConnection)
		{
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Create role for name " + roleName);
            }

            // check if exist allready
            Role[] retVal = GetRole(roleName, inCrmConnection);

            // An existing role is returned untouched, so calling this method again never creates a
            // duplicate in the top-level unit.
            if (retVal.Length > 0)
            {
                // already exists
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Role was \"found\"");
                }
                return retVal;
            }
            else
            {
                // not found
                // must create role
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Role was \"not found\"");
                }
                Role role = new Role();
                role.Name = roleName;
                // New roles are always placed in the top-level business unit, which is the unit
                // that GetRole(name) searches.
                role.BusinessUnitId = new Microsoft.Xrm.Sdk.EntityReference(BusinessUnit.EntityLogicalName, GetTopLevelBusinessUnit(inCrmConnection));
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Try to create role");
                }
                // try to create role
                try
                {
                    inCrmConnection.CrmCommunicator.Create(role);
                    // The role is read back to get its server-assigned id and business unit, in
                    // the same shape GetRole gives for an existing role.
                    retVal = GetRole(roleName, inCrmConnection);
                    return retVal;
                }
                catch (System.Web.Services.Protocols.SoapException ex)
                {

                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Error on create role ... Detail: " + ex.Detail.InnerText);
                    }
                }
                catch
                {
                    // just give up!!
                }
                // Any create failure ends here with null rather than an empty array.
                return null;
            }
		}

		/// <summary>
		/// Remove role
		/// </summary>
		/// <param name="roleName">Role Name to be deleted</param>
		/// <param name="inCrmConnection">CRMConnection</param>
		public static bool RemoveRole(string roleName, ManagedConnection inCrmConnection)
		{
			bool retVal = false;
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Removing role " + roleName);
            }

            // get the role for the roleName
            Role[] roles = GetRole(roleName, inCrmConnection);

            retVal = false;
            
            foreach(Role role in roles)
            {
                try
                {
                    // remove the role
                    inCrmConnection.CrmCommunicator.Delete(Role.EntityLogicalName, (System.Guid)role.RoleId);
                }
                catch(System.Web.Services.Protocols.SoapException ex)
                {
                    // Here a true result means at least one delete failed. Later roles are still
                    // tried after a failure, and an empty array returns false.
                    retVal = true;
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Error on delete role ... Detail:" + ex.Detail.InnerText);
                    }
                }
                catch
                {
                    retVal = true;
                }
            }

			return retVal;
		}

        public static bool RemoveRole(Role[] roles, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Removing role.");
            }

            bool retVal = false;

            foreach (Role role in roles)
            {
                try
                {
                    // remove the role
                    inCrmConnection.CrmCommunicator.Delete(Role.EntityLogicalName, (System.Guid)role.RoleId);
                }
                catch (System.Web.Services.Protocols.SoapException ex)
                {
                    // Same convention as the name overload: true means some delete failed, false
                    // means all succeeded or there was nothing to delete.
                    retVal = true;
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Error on delete role ... Detail:" + ex.Detail.InnerText);
                    }
                }
                catch
                {
                    retVal = true;
                }
            }

            return retVal;
        }

		#endregion Create Role

		#region Read Role

		/// <summary>
		/// Get top level business unit
		/// at minimum on CRM4 there can only be one top level business unit so this is a nice way to get it!
		/// </summary>
		/// <param name="inCrmConnection">CRMConnection</param>
		/// <returns>top level business unit</returns>
		public static System.Guid GetTopLevelBusinessUnit(ManagedConnection inCrmConnection)
		{
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("GetTopLevelBusinessUnit");
            }
            //Query to get the top level business unit query object.
            QueryExpression
                businessUnitQuery = new QueryExpression(BusinessUnit.EntityLogicalName);

            //Fetch Columns
            businessUnitQuery.ColumnSet = new ColumnSet(new string[] { "name", "businessunitid" });

            //Criteria
            businessUnitQuery.Criteria.AddCondition("parentbusinessunitid",
                ConditionOperator.Null);

            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("retrieving businessUnit");
            }
            try
            {
                //Execute the retrieve to get the BU collection
                EntityCollection 
                    businessUnits = inCrmConnection.CrmCommunicator.RetrieveMultiple(businessUnitQuery);

                // if found ... this also normaly only contains one entity ...
                // but perhaps we have to look at the security role of the user
                if (businessUnits.Entities.Count == 1)
                {
                    //return ID Found
                    return (Guid)((BusinessUnit)businessUnits.Entities[0]).BusinessUnitId;
                }
                else
                {
                    // the given user is the system admin -> so return his business unit
                    return inCrmConnection.CrmCommunicator.GetCurrentCrmUser().BusinessUnitId;
                }
            
				
            }
            catch
            {
                // Used whenever the query throws. This fallback call itself is not guarded, so an
                // error here reaches the caller.
                return inCrmConnection.CrmCommunicator.GetCurrentCrmUser().BusinessUnitId;
            }
		}

        /// <summary>
        /// Get the roles for a name
        /// </summary>
        /// <param name="roleName">Role name</param>
        /// <param name="LimitToTopLevelBU">Limit the roles to the level BU</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static Role[] GetRole(string roleName, Boolean LimitToTopLevelBU, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("GetRole for name " + roleName + " with Top level filter " + LimitToTopLevelBU.ToString());
            }
            //create columns set
            ColumnSet columns = new ColumnSet();
            columns.Columns.AddRange(new string[] { "businessunitid", "name", "roleid" });

            ConditionExpression ce1 = new ConditionExpression();
            ce1.AttributeName = "name";
            ce1.Operator = ConditionOperator.Equal;
            ce1.Values.Add(roleName);


            ConditionExpression ce2 = new ConditionExpression();
            // Only roles with no role template are matched, so template-based system roles with
            // the same name never count.
            ce2.AttributeName = "roletemplateid";
            ce2.Operator = ConditionOperator.Null;

            ConditionExpression ce3 = new ConditionExpression();
            if (LimitToTopLevelBU == true)
            {
                ce3.AttributeName = "businessunitid";
                ce3.Operator = ConditionOperator.Equal;
                // The top-level unit is looked up anew on every call. Together with the conditions
                // above, this gives at most the same-named roles of that one unit.
                ce3.Values.AddRange(new object[] { GetTopLevelBusinessUnit(inCrmConnection).ToString() });
            }
            // Create a filter expression and add the condition to it.
            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;

            if (LimitToTopLevelBU == true)
            {
                // All conditions are combined with And, so the name, the missing template and the
                // business unit must all match.
                filter.Conditions.AddRange(new ConditionExpression[] { ce1, ce2, ce3 });
            }
            else
            {
                filter.Conditions.AddRange(new ConditionExpression[] { ce1, ce2 });
            }


            QueryExpression queryExp = new QueryExpression();
            queryExp.EntityName = Role.EntityLogicalName;
            queryExp.ColumnSet = columns;
            queryExp.Criteria = filter;

            EntityCollection entityColl = null;
            try
            {
                entityColl = inCrmConnection.CrmCommunicator.RetrieveMultiple(queryExp);
            }
            catch(System.Web.Services.Protocols.SoapException ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Error while try to get user for business units... Detail:" + ex.Detail.InnerText);
                }
            }
            catch
            {
            }

			// A failed query leaves entityColl null and the method returns null. A successful
			// query that finds nothing returns an empty array instead.
			if (entityColl != null)
			{
                Role[] roles = new Role[entityColl.Entities.Count];

				// there exist one else not ;)
				int index = 0;
				foreach(Entity user in entityColl.Entities)
				{
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Role with name: " + ((Role)user).Name + " and ID: " + ((Role)user).RoleId.Value.ToString());
                    }
                    roles[index++] = (Role)user;
				}
				return roles;
			}
			else
			{
				return null;
			}
        }

        

		#endregion Read Role

        #region Update Role

        /// <summary>
        /// Get user roles
        /// </summary>
        /// <param name="inUserID">User Guid</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>user role</returns>
        public static List<Role> GetRolesOfUser(Guid inUserID, ManagedConnection inCrmConnection)
        {
            return GetRolesOfUser(inUserID, null, inCrmConnection);
        }

        /// <summary>
        /// Get user roles
        /// </summary>
        /// <param name="inUserID">User Guid</param>
        /// <param name="inRoleNameFilter">Filter the roles to a specific role</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>user role</returns>
        public static List<Role> GetRolesOfUser(Guid inUserID, string inRoleNameFilter, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("retrieveUserRoles");
            }
            StringBuilder      fetch;
            Role           role;
            List<Role> retVal;
            DataSet            dataSet;
            StringReader       stringReader;

            try
            {
                

                fetch = new StringBuilder("<fetch mapping='logical'>");

                fetch.Append("<entity name='role'>");
                fetch.Append("<all-attributes/>");

                fetch.Append("<link-entity name='roleprivileges' from='roleid' to='roleid' visible='false' intersect='true'>");
                fetch.Append("<link-entity name='privilege' from='privilegeid' to='privilegeid' alias='aa'>");
                fetch.Append("<attribute name='name' />");
                fetch.Append("</link-entity>");
                fetch.Append("</link-entity>");
                fetch.Append("<link-entity name='systemuserroles' from='roleid' to='roleid' visible='false' intersect='true'>");
                fetch.Append("<link-entity name='systemuser' from='systemuserid' to='systemuserid' alias='ab'>");

                // add filter
                fetch.Append("<filter type= 'and'>");
                // The Guid is placed in the fetch XML directly; its text form contains only hex
                // digits and hyphens.
                fetch.Append("<condition attribute='systemuserid' operator='eq' value='" + inUserID + "' />");
                fetch.Append("</filter>");
                fetch.Append("</link-entity>");
                fetch.Append("</link-entity>");

                // add condition ...
                if (!string.IsNullOrEmpty(inRoleNameFilter))
                {
                    fetch.Append("<filter type=\"and\">");
                    // The name is escaped so quotes or angle brackets in it cannot break the fetch
                    // XML. The server filter is an exact match.
                    fetch.Append("<condition attribute=\"name\" operator=\"eq\" value=\"" + System.Security.SecurityElement.Escape(inRoleNameFilter) + "\" />");
                    fetch.Append("</filter>");
                }
                fetch.Append("</entity>");
                fetch.Append("</fetch>");

                stringReader = new StringReader(inCrmConnection.CrmCommunicator.Fetch(fetch.ToString()));
                
                dataSet      = new DataSet(); 
                dataSet.ReadXml(stringReader, XmlReadMode.InferSchema);
                stringReader.Close();
                retVal = new List<Role>();

                // When the user has no matching roles the data set has no result table, and an empty
                // list is returned.
                if (dataSet.Tables["result"] != null)
                {

                    foreach (DataRow row in dataSet.Tables["result"].Rows)
                    {
                        role = new Role();

                        role.Name = row["name"].ToString();
                        role.RoleId = new Guid(row["roleid"].ToString());
                        // With no filter, every role of the user is returned.
                        if (string.IsNullOrEmpty(inRoleNameFilter))
                        {
                            retVal.Add(role);
                        }
                        else if (role.Name.ToLower().IndexOf(inRoleNameFilter.ToLower()) != -1)
                        {
                            retVal.Add(role);
                        }

                    }

                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("retrieveUserRoles: " + retVal.Count.ToString());
                }

                return retVal;
            }
            catch
            {

            }
            // Any failure, such as a fetch or parse error, is reported as an empty list, so
            // callers cannot tell it apart from a user with no roles.
            return new List<Role>();
        }

        /// <summary>
        /// Get the roles for a name
        /// </summary>
        /// <param name="roleName">Role name</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static Role[] GetAllRolesForName(string roleName, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("GetRole for name " + roleName);
            }
            //create columns set
            ColumnSet columns = new ColumnSet();
            columns.Columns.AddRange(new string[] { "businessunitid", "name", "roleid" });

            ConditionExpression ce1 = new ConditionExpression();
            ce1.AttributeName = "name";
            ce1.Operator = ConditionOperator.Equal;
            ce1.Values.Add(roleName);

            // create a query expression and add the condition to it.
            QueryExpression queryExp = new QueryExpression();
            queryExp.EntityName = Role.EntityLogicalName;
            queryExp.ColumnSet = columns;
            // Unlike GetRole, this query adds no template or business-unit condition, so
            // same-named roles from every unit come back.
            queryExp.Distinct = true;
            queryExp.Criteria.AddCondition(ce1);

            // Retrieve the roles.
            EntityCollection entityColl = null;
            try
            {
                entityColl = inCrmConnection.CrmCommunicator.RetrieveMultiple(queryExp);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Error while try to get user for business units... Detail:" + ex.Detail.InnerText);
                }
            }
            catch
            {
            }

            if (entityColl != null)
            {
                Role[] roles = new Role[entityColl.Entities.Count];

                // there exist one else not ;)
                int index = 0;
                foreach (Entity user in entityColl.Entities)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Role with name: " + ((Role)user).Name + " and ID: " + ((Role)user).RoleId.Value.ToString());
                    }
                    roles[index++] = (Role)user;
                }
                return roles;
            }
            else
            {
                // As with GetRole: null when the query failed, an empty array when nothing
                // matched.
                return null;
            }
        }

        public static bool CheckUserHasRole(Guid inUserID, Guid inRoleGuid, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("retrieveUserRoles");
            }
            StringBuilder fetch;

            try
            {


                fetch = new StringBuilder("<fetch mapping='logical'>");

                fetch.Append("<entity name='role'>");
                fetch.Append("<all-attributes/>");
                fetch.Append("<link-entity name='systemuserroles' from='roleid' to='roleid' visible='false' intersect='true'>");
                fetch.Append("<link-entity name='systemuser' from='systemuserid' to='systemuserid' alias='ab'>");

                // add filter
                fetch.Append("<filter type= 'and'>");
                fetch.Append("<condition attribute='systemuserid' operator='eq' value='" + inUserID + "'/>");
                fetch.Append("<condition attribute='roleid' operator='eq' value='" + inRoleGuid + "'/>");
                fetch.Append("</filter>");
                fetch.Append("</link-entity>");
                fetch.Append("</link-entity>");

                fetch.Append("</entity>");
                fetch.Append("</fetch>");

                // A non-empty fetch result always starts with its wrapper element, so a result
                // element can never sit at index zero. Any match counts as holding the role, and
                // an empty or failed result gives false.
                return (inCrmConnection.CrmCommunicator.Fetch(fetch.ToString()).IndexOf("<result>") > 0);

            }
            catch
            {

            }
            return false;
        }
        #endregion Update Role


        #region Role Helper

        /// <summary>
        /// Create or get Role for role name
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>Role Guid</returns>
        public static Role[] GetRole(string roleName, ManagedConnection inCrmConnection)
        {
            return GetRole(roleName, true, inCrmConnection);
        }

        /// <summary>
        /// Set role privileges
        /// </summary>
        /// <param name="roleName">Role Guid</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>if out has error</returns>
        public static bool SetRolePrivileges(Role[] roleID, RolePrivilege[] requiredPrivileges, ManagedConnection inCrmConnection)
        {
            // retrieve the privileges
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Add Privilege to role");
            }
            int errorCount = 0;

            foreach (Role roleId in roleID)
            {
                try
                {
                    // do the role setup
                    int temp = 0;
                    foreach (RolePrivilege privilege in requiredPrivileges)
                    {
                        try
                        {
                            // Build a request to add privileges to the new Role.
                            AddPrivilegesRoleRequest arequest = new AddPrivilegesRoleRequest();
                            arequest.RoleId = (System.Guid)roleId.RoleId;
                            // temp tracks the foreach position, so requiredPrivileges[temp] is the
                            // current privilege. One request per privilege means that a privilege
                            // the role already has fails alone and does not stop the rest.
                            arequest.Privileges = new RolePrivilege[] { requiredPrivileges[temp] };
                            // Execute the request.
                            AddPrivilegesRoleResponse aresponse =
                                (AddPrivilegesRoleResponse)inCrmConnection.CrmCommunicator.Execute(arequest);
                        }
                        catch (System.Web.Services.Protocols.SoapException ex)
                        {
                            // there are some privilege that exits allready
                            // this on results in some soap exceptions ... but
                            // we may ignore them
                            errorCount++;
                            if (Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("Error on set privilege ... Detail: " + ex.Detail.InnerText);
                            }
                        }
                        catch
                        {
                            // just give up!!
                            errorCount++;
                        }
                        temp++;
                    }
                }
                catch (Exception)
                {
                    errorCount++;
                }
            }

            // Returns true only if every privilege request for every role succeeded.
            // Already-present privileges count as failures here as well.
            return (errorCount == 0);
        }

        /// <summary>
        /// Apply role to user
        /// </summary>
        /// <param name="userGuid">user Guid</param>
        /// <param name="roleId">Role Guid</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void ApplyRoleToUser(SystemUser systemUser, Role[] roleID, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Add role to user " + systemUser.FullName);
            }

            // retrieve the role
            Guid[] roles = new Guid[roleID.Length];

            int temp = 0;
            foreach (Role role in roleID)
            {
                // Only roles in the same business unit as the user are copied, packed at the front
                // of the array in input order.
                if (role.BusinessUnitId.Id == systemUser.BusinessUnitId.Id)
                {
                    roles[temp] = role.RoleId.Value;
                    temp++;
                }
            }
            Array.Resize(ref roles, temp);
            List<RelationshipMetadataBase> relations = MetaDataManager.Instance.GetMetaData(inCrmConnection).GetRelations(SystemUser.EntityLogicalName, Role.EntityLogicalName).FindAll(r => r is ManyToManyRelationshipMetadata);


            EntityReferenceCollection entities = new EntityReferenceCollection();
            foreach (Guid roleItem in roles)
            {
                entities.Add(new EntityReference(Role.EntityLogicalName, roleItem));
            }

            // apply the required 
            foreach (RelationshipMetadataBase relation in relations)
            {
                // The same role references are associated once for every user-to-role relationship
                // the metadata reports.
                inCrmConnection.CrmCommunicator.Associate(SystemUser.EntityLogicalName, systemUser.SystemUserId.Value, new Relationship(relation.SchemaName), entities);
            }

        }

        /// <summary>
        /// Remove user roles
        /// </summary>
        /// <param name="userGuid">user Guid</param>
        /// <param name="roleId">Role Guid</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void RemoveRoleFromUser(SystemUser systemUser, Role[] roleID, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Remove role from user " + systemUser.FullName);
            }

            // retrieve the role
            Guid[] roles = new Guid[roleID.Length];

            int temp = 0;
            foreach (Role role in roleID)
            {
                // Same business-unit match as in ApplyRoleToUser, since a user can only be linked
                // to roles of their own unit.
                if (role.BusinessUnitId.Id == systemUser.BusinessUnitId.Id)
                {
                    roles[temp] = role.RoleId.Value;
                    temp++;
                }
            }
            Array.Resize(ref roles, temp);


            List<RelationshipMetadataBase> relations = MetaDataManager.Instance.GetMetaData(inCrmConnection).GetRelations(SystemUser.EntityLogicalName, Role.EntityLogicalName).FindAll(r => r is ManyToManyRelationshipMetadata);


            EntityReferenceCollection entities = new EntityReferenceCollection();
            foreach (Guid roleItem in roles)
            {
                entities.Add(new EntityReference(Role.EntityLogicalName, roleItem));
            }

            // apply the required 
            foreach (RelationshipMetadataBase relation in relations)
            {
                // remove the roles
                inCrmConnection.CrmCommunicator.Disassociate(SystemUser.EntityLogicalName, systemUser.SystemUserId.Value, new Relationship(relation.SchemaName), entities);
            }

        }



        #endregion // Role Helper

        #region Add-On Security Privilege Helper

        /// <summary>
        /// Create and initialize the role for mscrmaddon security role and return the role guid
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>Role with settings</returns>
        public static Role[] CreateBelmeTixSecurityRole(ManagedConnection inCrmConnection)
        {
            // get the addon admin id
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Create addon admin");
            }

            // This control ensures the AddOn admin role exists, if not it creates it ... 
            Role[] roles = GetBelmeTixSecurityRoleRoleId(AddOnAdmin, inCrmConnection);

            // The role is created only if no top-level role with this name exists yet, and
            // privileges are added in both cases.
            if (roles.Length == 0)
                roles = CreateRole(AddOnAdmin, inCrmConnection);

            // set the access rights ..
            RolePrivilege      addonsAddAccess = null;
            List<RolePrivilege> privList        = new List<RolePrivilege>();

            // go threw the privileges
            foreach (KeyValuePair<Guid, bool> kvp in PrivilegeManagement.GetVELTEVIKConfigPrivileges(inCrmConnection)) 
            {
                //Create the role privileges
                addonsAddAccess = null;

                if (kvp.Value)
                {
                    // A true flag gives the privilege depth value 3 and a false flag gives 1. Both
                    // are sent for every privilege listed by PrivilegeManagement.
                    addonsAddAccess = new RolePrivilege(3, kvp.Key);
                }
                else
                {
                    addonsAddAccess = new RolePrivilege(1, kvp.Key);
                }
                // must add it to the array list!!!!
                privList.Add(addonsAddAccess);
            }


            // only add new privileges -> because the static create will always create the role!!
            SetRolePrivileges(roles, privList.ToArray(), inCrmConnection);

            return roles;
        }



        /// <summary>
        /// Remove the mscrmaddon security role
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>if an error occurred</returns>
        public static bool RemoveBelmeTixSecurityRole(ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Remove addon admin");
            }

            // Removes every add-on role found in the top-level unit. The result is true when any
            // delete failed.
            return RemoveRole(GetBelmeTixSecurityRoleRoleId(AddOnAdmin, inCrmConnection), inCrmConnection);
        }

        /// <summary>
        /// Gets the roles for a given role name
        /// On security role deletion it can happen that two or more roles can exist with the same name ...
        /// so that this method also returns only more than one role ...
        /// </summary>
        /// <param name="roleName">role name</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static Role[] GetBelmeTixSecurityRoleRoleId(string roleName, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Get BelmeTix SecurityRole RoleId");
            }
            // The search is limited to the top-level business unit through GetRole(name).
            return GetRole(roleName, inCrmConnection);
        }

        /// <summary>
        /// Add user roles
        /// </summary>
        /// <param name="systemUser">system user</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void ApplyBelmeTixSecurityRoleToUser(SystemUser systemUser, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Add addon user to role");
            }

            // retrieve the role
            Role[] roles;
            // This also makes sure the role exists and has its privileges before the user is
            // assigned to it.
            roles = CreateBelmeTixSecurityRole(inCrmConnection);
            ApplyRoleToUser(systemUser, roles, inCrmConnection);            
        }

        /// <summary>
        /// Remove user roles
        /// </summary>
        /// <param name="systemUser">system user</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void RemoveBelmeTixSecurityRoleFromUser(SystemUser systemUser, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Remove addon role from user");
            }

            // Only top-level roles are found, so the removal affects users of that unit alone.
            Role[] roles = GetBelmeTixSecurityRoleRoleId(AddOnAdmin, inCrmConnection);

           RemoveRoleFromUser(systemUser, roles, inCrmConnection);
        }

        /// <summary>
        /// Remove user roles
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void RemoveBelmeTixSecurityRoleFromAllUser(ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Remove addon user from role");
            }


            // Roles are looked up by name in the top-level unit before they are removed from each
            // user.
            RemoveBelmeTixSecurityRoleFromAllUser(GetBelmeTixSecurityRoleRoleId(AddOnAdmin, inCrmConnection), inCrmConnection);
        }

        /// <summary>
        /// Add user roles
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void ApplyBelmeTixSecurityRoleToAllUser(ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Apply addon role to all user");
            }

            // retrieve the role
            try
            {
                Role[] roles = GetBelmeTixSecurityRoleRoleId(AddOnAdmin, inCrmConnection);
                // There is nothing to assign without the role. This method never creates the role,
                // unlike ApplyBelmeTixSecurityRoleToUser.
                if (roles.Length == 0)
                {
                    // if there is no role there can't be any user which has the role
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("no role defined for add-on, can't ApplyBelmeTixSecurityRoleToAllUser");
                    }
                    return;
                }

                // and go threw all users
                ApplyBelmeTixSecurityRoleToAllUser(roles, inCrmConnection);

            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Error while try to create AddOn SecurityRole... Detail: " + ex.Detail.InnerText);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get all users with the role
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>Array of users</returns>
        public static Entity[] GetAllUsersWithRole(ManagedConnection inCrmConnection)
        {
            return GetAllUsersWithRole(inCrmConnection, AddOnAdmin);
        }

        /// <summary>
        /// Get all users with the role with name
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>Array of users</returns>
        public static Entity[] GetAllUsersWithRole(ManagedConnection inCrmConnection, string roleName)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("GetAllUsersWithRole " + roleName);
            }
            
            try
            {
                // column
                ColumnSet columns = new ColumnSet();
                columns.Columns.AddRange(new string[]{"systemuserid"});
                // link system user
                QueryExpression add = new QueryExpression();
                add.EntityName = SystemUser.EntityLogicalName;
                add.ColumnSet = columns;
                // Only enabled users are returned. The role name is matched through the two joins
                // below.
                add.Criteria.AddCondition("isdisabled", ConditionOperator.Equal, false);

                LinkEntity link1 = new LinkEntity();
                link1.LinkFromEntityName = SystemUser.EntityLogicalName;
                link1.LinkFromAttributeName = "systemuserid";
                link1.LinkToEntityName = "systemuserroles";
                link1.LinkToAttributeName = "systemuserid";
                link1.JoinOperator = JoinOperator.Inner;

                LinkEntity link2 = new LinkEntity();
                link2.LinkFromEntityName = "systemuserroles";
                link2.LinkFromAttributeName = "roleid";
                link2.LinkToEntityName = Role.EntityLogicalName;
                link2.LinkToAttributeName = "roleid";
                link2.JoinOperator = JoinOperator.Inner;

                FilterExpression filter2 = new FilterExpression();
                filter2.FilterOperator = LogicalOperator.And;
                ConditionExpression con1 = new ConditionExpression();
                con1.AttributeName = "name";
                con1.Operator = ConditionOperator.Equal;
                con1.Values.Add(roleName);
                filter2.Conditions.Add(con1);
                link2.LinkCriteria = filter2;

                link1.LinkEntities.Add(link2);
                add.LinkEntities.Add(link1);

                // An empty collection, or any failure caught below, gives an empty array.
                return inCrmConnection.CrmCommunicator.RetrieveMultiple(add).Entities.ToArray();

            }
            catch
            {
            }

            return new Entity[]{};
        }

        /// <summary>
        /// Add user roles to all users
        /// </summary>
        /// <param name="roleID">Role Guid</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void ApplyBelmeTixSecurityRoleToAllUser(Role[] roleID, ManagedConnection inCrmConnection)
        {
            ApplyBelmeTixSecurityRoleToAllUser(roleID, AddOnAdmin, inCrmConnection);
        }

        /// <summary>
        /// Add user roles to all users
        /// </summary>
        /// <param name="roleID">Role Guid</param>
        /// <param name="roleName">Role Name</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void ApplyBelmeTixSecurityRoleToAllUser(Role[] roleID, string roleName, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Apply BelmeTix SecurityRole to all user");
            }
            
            // For all User IN CRM . display Messages
            QueryExpression querySystemUser = new QueryExpression("systemuser");

            // Add columns to QueryExpression querySystemUser.ColumnSet
            querySystemUser.ColumnSet = new ColumnSet(new string[] { "businessunitid", "fullname", "systemuserid" });
            // Add conditions to QueryExpression querySystemUser.Criteria
            querySystemUser.Criteria.AddCondition("isdisabled", ConditionOperator.Equal, false);
            // Only users whose accessmode is 0 or 2 are taken, along with the isdisabled filter
            // above.
            querySystemUser.Criteria.AddCondition("accessmode", ConditionOperator.In, 0, 2);

            // Add link-entity _systemuser_user_administrators QueryExpression querySystemUser
             LinkEntity _systemuser_user_administrators = new LinkEntity("systemuser", "systemuserroles", "systemuserid", "systemuserid", JoinOperator.Inner)
            {
                EntityAlias = "_var_"
            };
            querySystemUser.LinkEntities.Add(_systemuser_user_administrators);
            // Select Distinct
            querySystemUser.Distinct = true;

            // execute the query to retrieve data
            EntityCollection SystemUsers = inCrmConnection.CrmCommunicator.RetrieveMultiple(querySystemUser);

            Entity[] usersWithRole = GetAllUsersWithRole(inCrmConnection, roleName);

            List<SystemUser> users = new List<SystemUser>();

            // go threw all users
            foreach (SystemUser systemUser in SystemUsers.Entities)
            {
                bool roleFound = true;

                // usersWithRole comes from GetAllUsersWithRole, which matches by role name in
                // every business unit and only returns enabled users. A user holding a same-named
                // role in another unit is therefore skipped here too.
                foreach (SystemUser user in usersWithRole)
                {
                    // roleFound stays true when the user is not yet in usersWithRole, so only
                    // users without the role reach the list. Ids are compared as lower-case
                    // strings, so a difference in letter case never splits one user into two.
                    if (systemUser.SystemUserId.Value.ToString().ToLower() == user.SystemUserId.Value.ToString().ToLower())
                    {
                        roleFound = false;
                        break;
                    }
                }
                // apply the new role
                if (roleFound)
                {
                    // if we have more then on business unit which have an administrator
                    // we perhaps must also apply an hierarchicaly ordered task ...
                    users.Add(systemUser);
                }
            }

            // go threw all users
            foreach (SystemUser systemUser in users)
            {
                try
                {
                    // each User mut have a role in the business unit 
                    // O . Name of the Role must the same as the actually role
                    foreach (Role role in roleID)
                    {

                        // A user only gets the role of their own business unit. Users in units
                        // without such a role are left unchanged.
                        if (role.BusinessUnitId.Id == systemUser.BusinessUnitId.Id)
                        {
                            Role[] r = new Role[] { role };
                            // Each call is inside the try, so a failure skips this user's
                            // remaining roles, but the loop still goes on with the next user.
                            ApplyRoleToUser(systemUser, r, inCrmConnection);
                        }
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Add user roles to all users
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void ApplySecurityRoleToAllUser(string roleName, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Apply SecurityRole to all user");
            }

            // get the roles for the name
            Role[] roles = GetAllRolesForName(roleName, inCrmConnection);
            // Roles of every business unit are returned here, so users in any unit holding the
            // role can be served.
            if (roles.Length == 0)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("no role found for name, can't ApplySecurityRoleToAllUser");
                }
                return;
            }

            // Add columns
            ColumnSet columns = new ColumnSet();
            columns.Columns.AddRange(new string[] { "businessunitid", "fullname", "systemuserid" });
            QueryExpression querySystemUser = new QueryExpression();
            // Add conditions to QueryExpression querySystemUser.Criteria
            querySystemUser.Criteria.AddCondition("isdisabled", ConditionOperator.Equal, false);
            // Same user filter as in ApplyBelmeTixSecurityRoleToAllUser: enabled users whose
            // accessmode is 0 or 2.
            querySystemUser.Criteria.AddCondition("accessmode", ConditionOperator.In, 0, 2);
            querySystemUser.EntityName = SystemUser.EntityLogicalName;
            querySystemUser.ColumnSet = columns;
            // execute the query to retrieve data
            EntityCollection SystemUsers = inCrmConnection.CrmCommunicator.RetrieveMultiple(querySystemUser);

            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("First query: " + SystemUsers.Entities.Count);
            }

            if (Debugger.DebuggingIsActive)
            {
                foreach (Entity systemUser in SystemUsers.Entities)
                {
                    ManagedConnection.Instance.DebugMsg("GetAllRolesForName - systemUser " + systemUser["systemuserid"].ToString());
                }
            }
            Entity[] usersWithRole = GetAllUsersWithRole(inCrmConnection, roleName);
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("usersWithRole: " + usersWithRole.Length);
            }
            if (Debugger.DebuggingIsActive)
            {
                foreach (Entity systemUser in usersWithRole)
                {
                    ManagedConnection.Instance.DebugMsg("usersWithRole - systemUser " + systemUser["systemuserid"].ToString());
                }
            }


            List<SystemUser> users = new List<SystemUser>();
            // go threw all users
            foreach (SystemUser systemUser in SystemUsers.Entities)
            {
                bool roleFound = true;

                // As above, a true roleFound means the user does not hold any role with this name
                // yet, so such users are the only ones added to the list.
                foreach (SystemUser user in usersWithRole)
                {
                    if (systemUser.SystemUserId.Value.ToString().ToLower() == user.SystemUserId.Value.ToString().ToLower())
                    {
                        roleFound = false;
                        break;
                    }
                }
                // apply the new role
                if (roleFound)
                {
                    // if we have more then on business unit which have an administrator
                    // we perhaps must also apply an hierarchicaly ordered task ...
                    users.Add(systemUser);
                }
            }

            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("users for role: " + users.Count);
            }
            // go threw all users
            foreach (SystemUser systemUser in users)
            {
                // find the role and apply the new role

                try
                {
                    
                    foreach (Role rolekey in roles)
                    {

                        // The role is matched to the user's business unit, as in
                        // ApplyBelmeTixSecurityRoleToAllUser.
                        if (rolekey.BusinessUnitId.Id == systemUser.BusinessUnitId.Id)
                        {
                            Role[] r = new Role[] { rolekey };
                            ApplyRoleToUser(systemUser, r, inCrmConnection);
                        }
                    }
                }
                catch(System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Remove user roles to all users
        /// </summary>
        /// <param name="roleID">Role Guid</param>
        /// <param name="inCrmConnection">CRMConnection</param>
        public static void RemoveBelmeTixSecurityRoleFromAllUser(Role[] roleID, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Remove BelmeTix SecurityRole from all user");
            }

            // Add columns
            ColumnSet columns = new ColumnSet();
            columns.Columns.AddRange(new string[] { "businessunitid", "fullname", "systemuserid" });
            // No criteria are set here, so every user is visited, disabled ones included. Removal
            // only touches roles in the user's own business unit.
            QueryExpression querySystemUser = new QueryExpression();
            querySystemUser.EntityName = SystemUser.EntityLogicalName;
            querySystemUser.ColumnSet = columns;
            // execute the query to retrieve data
            EntityCollection SystemUsers = inCrmConnection.CrmCommunicator.RetrieveMultiple(querySystemUser);
            // go threw all users
            foreach (SystemUser systemUser in SystemUsers.Entities)
            {
                // each User mut have a role in the business unit 
                // O . Name of the Role must the same as the actually role
                try
                    {
                    
                    foreach (Role role in roleID)
                        {
                        
                        // The role is only removed where its business unit equals the user's unit.
                        // Errors are swallowed per user.
                        if (role.BusinessUnitId.Id == systemUser.BusinessUnitId.Id)
                        {
                            Role[] r = new Role[] { role };
                            RemoveRoleFromUser(systemUser, r, inCrmConnection);
                        }
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Check for an addon admin role
        /// </summary>
        /// <param name="inCrmConnection">CRMConnection</param>
        /// <returns>security role exists?</returns>
        /// <remarks> There are two ways to implement the verification that the user has the role of BelmeTix Administrator 
        /// the used one. The second one otherwise when we using a direct access to the CRM-DB ... we also 
        /// kneed to add the REGARDINGOBJID searches ... because the rights of the role were also a part of 
        /// the conditions when we do a serch for a without a regarding ... if all works right ... we don't add the regardings! 
        /// but if one part of the role fail within the creation task ... we may got an new role but without 
        /// the full rights!! we must also remember tha the user can call an import and don't notice that there is a 
        /// security role mismatch between the admininistration user and the admninistration role.
        /// 
        /// The first one is the implemented ... because there we also must block the admin user to access the files and discoveres.
        /// </remarks>
        public static bool SecurityRoleExists(string securityRoleName, ManagedConnection inCrmConnection)
        {
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Check attached role " + securityRoleName);
                }
                string roleName = securityRoleName;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("roleName is set");
                }
                // All business units are searched here, and they are narrowed down to the current
                // user's unit below.
                Role[] roleCollection = GetRole(roleName, false, inCrmConnection);
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("inCrmConnection.CrmCommunicator.GetRole retruns roles");
                }

                // create a local role list cause CRM can contain the roles multiple per business unit ... strange ... 
                ArrayList localNotProtectedRoles = new ArrayList();

                // Several same-named roles can exist, one per business unit, so each one is
                // compared with the user's unit.
                for (int i = 0; i < roleCollection.Length; i++)
                {
                    Role actualRole = roleCollection[i];
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("check role with businessunit " + actualRole.BusinessUnitId.Id.ToString() + " and curr business unit " + inCrmConnection.CrmCommunicator.GetCurrentCrmUser().BusinessUnitId.ToString());
                    }

                    // it seems that only the roles of the actual business unit of the user are listed ... within the queried roles!
                    // a role from one user which have no business unit are localy declared sub roles ... so thouse roles could be a problem when
                    // the user don't want to use these sub roles!!!
                    // to follow the purpos of an overall administrator (not an BU3 sub administrator ... for instance!!!!) we must
                    // add only the roles of parent's to our local roles ... to avouid non administrating administrators!!!!!
                    // if we have no different roles ... this code changes nothing!!!!
                    if (actualRole.BusinessUnitId.Id == inCrmConnection.CrmCommunicator.GetCurrentCrmUser().BusinessUnitId)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("the role of the business unit of the current user");
                        }
                        localNotProtectedRoles.Add(actualRole);
                    }
                }
                // set local collection to array and test it!
                roleCollection = (Role[])localNotProtectedRoles.ToArray(typeof(Role));

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("now check the role prvileges!!!!");
                }
                if (roleCollection.Length > 0)
                {
                    try
                    {
                        // check the role of the user which is signed in
                        Guid roleId = Guid.Parse(roleCollection[0].RoleId.ToString());
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("got a role ID");
                        }
                        Guid currentUser = inCrmConnection.CrmCommunicator.GetCurrentCrmUser().UserId;
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("got a user ID");
                        }

                        // roles have a businessunitid as their own ... so the role of the 
                        // first configuration task will be a local task at minimum...
                        StringBuilder fetch = new StringBuilder("<fetch mapping='logical'>");
                        fetch.Append("<entity name='systemuser'>");
                        fetch.Append("<attribute name='systemuserid' />");
                        fetch.Append("<attribute name='businessunitid' />");
                        fetch.Append("<attribute name='isdisabled' />");
                        fetch.Append("<filter type='and'>");
                        // The user must also be enabled, so a disabled signed-in user always gets
                        // false.
                        fetch.Append("<condition attribute='isdisabled' operator='eq' value='0' />");
                        fetch.Append("<condition attribute='systemuserid' operator='eq' value='" + currentUser + "' />");
                        fetch.Append("</filter>");
                        fetch.Append("<link-entity name='systemuserroles' to='systemuserid' from='systemuserid' alias='ah' link-type='inner'>");
                        fetch.Append("<link-entity name='role' to='roleid' from='roleid' alias='ai' link-type='inner'>");
                        fetch.Append("<filter type='and'>");
                        fetch.Append("<condition attribute='roleid' operator='eq' value='" + roleId + "' />");
                        fetch.Append("</filter>");
                        fetch.Append("</link-entity>");
                        fetch.Append("</link-entity>");
                        fetch.Append("</entity>");
                        fetch.Append("</fetch>");

                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("execute fetch");
                        }
                        string res = inCrmConnection.CrmCommunicator.Fetch(fetch.ToString());
                        // The raw fetch text is searched for both names. It is a text test, not a
                        // parse, so any answer containing both words counts as a match.
                        if (res.Contains("systemuserid") && res.Contains(Role.EntityLogicalName))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Debug inner catch : " + ex.Message);
                        }
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure, including the role lookup returning null, is reported as the role
                // not existing.
                return false;
            }
        }
        #endregion // Add-On Security Privilege Helper


	}
}
