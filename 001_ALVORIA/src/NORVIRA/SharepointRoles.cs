/*
 * Looks up SharePoint role definitions through CSOM on a given ClientContext. It can return the
 * built-in Contributor role or find or create a named role with a chosen permission set. A named
 * role is first requested by exact name, then matched case-insensitively in the web's collection,
 * and only then created on the site's root web from the given permissions. Each method opens an
 * optional debugger session keyed by debuggerGuid and closes it in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace NORVIRA
{
    public class SharepointRoles
    {
        /// <summary>
        /// Used when a caller passes null permissions. It grants viewing, opening, browsing, adding
        /// and editing of list items, and has no delete permission among its entries.
        /// </summary>
        public static readonly List<PermissionKind> DefaultReadWritePermissions = new List<PermissionKind> { PermissionKind.ViewListItems, PermissionKind.UseClientIntegration, PermissionKind.ViewVersions, PermissionKind.OpenItems, PermissionKind.ViewPages, PermissionKind.ViewFormPages, PermissionKind.BrowseDirectories, PermissionKind.AddListItems, PermissionKind.EditListItems, PermissionKind.Open };

        /// <summary>
        /// Makes two server round trips: it loads the web, then the Contributor definition found
        /// with GetByType. A failure of the second query is logged and rethrown to the caller.
        /// </summary>
        public static RoleDefinition GetContributorRole(ClientContext inClientContext, Guid debuggerGuid)
        {
            IDebugger Instance = null;
            if (Debugger.DebuggingIsActive)
            {
                if (debuggerGuid == Guid.Empty)
                {
                    Instance = Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().ReflectedType.Name, null);
                }
                else
                {
                    Instance = Debugger.PluginDebugger(debuggerGuid)
                                                 .StartMemberDebugging(MethodInfo.GetCurrentMethod().ReflectedType.Name,
                                                                       null);
                }
            }
            try
            {
                Web web = inClientContext.Web;
                inClientContext.Load(web);
                inClientContext.ExecuteQuery();
                RoleDefinition collRoleDefinition = inClientContext.Web.RoleDefinitions.GetByType(RoleType.Contributor);
                inClientContext.Load(collRoleDefinition);
                try
                {
                    inClientContext.ExecuteQuery();
                    return collRoleDefinition;
                }
                catch (Exception e)
                {
                    if (Instance != null)
                    {
                        Instance.Error("Failed to execute query", e);
                    }
                    throw;
                }
            }
            finally
            {
                if (Instance != null)
                {
                    Instance.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Tries three steps in order: an exact GetByName lookup, then a case-insensitive scan of
        /// the web's role definitions, then creation on the root web. A null permission list falls
        /// back to DefaultReadWritePermissions.
        /// </summary>
        private static RoleDefinition ReadWriteRole(string inRoleName, ClientContext inClientContext, Guid debuggerGuid, List<PermissionKind> inPermissions)
        {
            IDebugger Instance = null;
            if (Debugger.DebuggingIsActive)
            {
                if (debuggerGuid == Guid.Empty)
                {
                    Instance = Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().ReflectedType.Name, null);
                }
                else
                {
                    Instance = Debugger.PluginDebugger(debuggerGuid)
                                                 .StartMemberDebugging(MethodInfo.GetCurrentMethod().ReflectedType.Name,
                                                                       null);
                }
            }
            try
            {
                if (inPermissions == null)
                {
                    inPermissions = DefaultReadWritePermissions;
                }
                Web web = inClientContext.Web;
                inClientContext.Load(web);
                inClientContext.ExecuteQuery();
                // When the server rejects the name lookup, the exception from ExecuteQuery is
                // swallowed and the method falls through to the scan.
                RoleDefinition ReadOnlyRoleDefinition = inClientContext.Web.RoleDefinitions.GetByName(inRoleName);
                inClientContext.Load(ReadOnlyRoleDefinition);
                try
                {
                    inClientContext.ExecuteQuery();
                    return ReadOnlyRoleDefinition;
                }
                catch (Exception)
                {
                    ReadOnlyRoleDefinition = null;
                }
                if (ReadOnlyRoleDefinition == null)
                {
                    RoleDefinitionCollection roles = inClientContext.Web.RoleDefinitions;
                    inClientContext.Load(roles);
                    inClientContext.ExecuteQuery();
                    foreach (var loopRoleDef in roles)
                    {
                        // Compares lowercased names, so a role stored as "ODATA Read and Write"
                        // matches a request for "Odata READ and Write".
                        if (loopRoleDef.Name.ToLower() == inRoleName.ToLower())
                        {
                            return loopRoleDef;
                        }
                    }
                }
                // Each kind sets one bit in BasePermissions, so repeated kinds in the list have no
                // extra effect.
                BasePermissions permissions = new BasePermissions();
                foreach (var loopPermissionKind in inPermissions)
                {
                    permissions.Set(loopPermissionKind);
                }
                RoleDefinitionCreationInformation roleCreationInfo = new RoleDefinitionCreationInformation();
                roleCreationInfo.Name = inRoleName;
                roleCreationInfo.Description = inRoleName + " Role to read only access to lists and documents";
                roleCreationInfo.BasePermissions = permissions;
                // The site, its root web and the root web's role definitions are each loaded in a
                // separate round trip before the Add call.
                inClientContext.Load(inClientContext.Site);
                inClientContext.ExecuteQuery();
                inClientContext.Load(inClientContext.Site.RootWeb);
                inClientContext.ExecuteQuery();
                inClientContext.Load(inClientContext.Site.RootWeb.RoleDefinitions);
                inClientContext.ExecuteQuery();
                // The role is added to the site's root web collection, and then ExecuteQuery
                // commits it on the server.
                RoleDefinition roleDef = inClientContext.Site.RootWeb.RoleDefinitions.Add(roleCreationInfo);
                var roleList = new RoleDefinitionBindingCollection(inClientContext);
                roleList.Add(roleDef);
                inClientContext.Load(roleDef);
                inClientContext.ExecuteQuery();
                // Reads the role back by name through the current web, so the returned object
                // comes from the same collection the first lookup used. A failure here is logged
                // and rethrown.
                ReadOnlyRoleDefinition = inClientContext.Web.RoleDefinitions.GetByName(inRoleName);
                inClientContext.Load(ReadOnlyRoleDefinition);
                try
                {
                    inClientContext.ExecuteQuery();
                }
                catch (Exception e)
                {
                    if (Instance != null)
                    {
                        Instance.Error("Second execution to check and create role", e);
                    }
                    throw;
                }
                return ReadOnlyRoleDefinition;
            }
            finally
            {
                if (Instance != null)
                {
                    Instance.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Fixes the role name to "Odata READ and Write" and uses DefaultReadWritePermissions when
        /// inPermissions is null. It returns the found or created definition from ReadWriteRole.
        /// </summary>
        public static RoleDefinition MscrmReadWriteRole(ClientContext inClientContext, Guid debuggerGuid, List<PermissionKind> inPermissions = null)
        {
            if (inPermissions == null)
            {
                inPermissions = DefaultReadWritePermissions;
            }
            return ReadWriteRole("Odata READ and Write", inClientContext, debuggerGuid, inPermissions);
        }
    }
}
