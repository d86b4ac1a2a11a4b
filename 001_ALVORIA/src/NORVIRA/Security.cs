/*
 * Grants one user a role directly on the folder that holds a document, through the SharePoint
 * client object model. AssignUserToListItem resolves the user and a role, then gets the folder's
 * list item from GetFolder. It cuts that item off from inherited permissions and binds the user to
 * the role. GetFolder turns the document URL into a server-relative folder path and loads the
 * folder's list item. When debugging is on, both methods report each step.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using Microsoft.SharePoint.Client;
using NORVIRA;

namespace NORVIRA
{
    public class Security
    {
        /// <summary>Assign the declared user to file.</summary>
        ///
        /// <param name="inFullUrl">        URL of the document.</param>
        /// <param name="inUserUPN">        The user's active directory user principle name.</param>
        /// <param name="inClientContext">  The SharePoint client context.</param>
        /// <param name="debuggerGuid">     A process/plugin GUID used for debugging.</param>
        public static void AssignUserToListItem(string inFullUrl, string inUserUPN, ClientContext inClientContext, Guid debuggerGuid)
        {
            // Acquire debugging object
            var debugger = 
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? 
                    (debuggerGuid == Guid.Empty ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("AssignUserToListItem", null) :
                        ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(debuggerGuid).StartMemberDebugging("AssignUserToListItem", null)) :
                            null;
            try
            {
                debugger?.Information("inUserUPN='" + inUserUPN + "'");
                // EnsureUser only queues a request, which is sent with the next ExecuteQuery, here
                // the one inside GetFolder.
                Principal spUser = inClientContext.Web.EnsureUser(inUserUPN);
                debugger?.Information("EnsureUser");
                // MscrmReadWriteRole is used only when GetContributorRole returns null.
                RoleDefinition permissionFromRole =
                    SharepointRoles.GetContributorRole(inClientContext, debuggerGuid) ??
                    SharepointRoles.MscrmReadWriteRole(inClientContext, debuggerGuid);
                debugger?.Information("GetContributorRole, " + permissionFromRole?.Name);
                SecurableObject folder = GetFolder(inFullUrl, inClientContext, debuggerGuid);
                debugger?.Information("GetFolder");

                // With copyRoleAssignments false, the item keeps none of its parent's assignments.
                // With clearSubscopes false, child items keep their own permissions.
                folder.BreakRoleInheritance(false, false);
                // Sends the inheritance break in its own round trip before the new assignment is
                // queued.
                inClientContext.ExecuteQuery();
                debugger?.Information("ExecuteQuery");

                RoleDefinitionBindingCollection roleDefBindings = new RoleDefinitionBindingCollection(inClientContext);
                roleDefBindings.Add(permissionFromRole);

                folder.RoleAssignments.Add(spUser, roleDefBindings);
                inClientContext.ExecuteQuery();
            }
            finally
            {
                debugger?.StopMemberDebugging();
            }
        }

        /// <summary>Gets the folder.</summary>
        ///
        /// <param name="inFullFileName">   Filename of the in full file.</param>
        /// <param name="inClientContext">  Context for the in client.</param>
        /// <param name="debuggerGuid">     A process/plugin GUID used for debugging.</param>
        ///
        /// <returns>The folder.</returns>
        public static SecurableObject GetFolder(string inFullFileName, ClientContext inClientContext, Guid debuggerGuid)
        {
            // Acquire debugging object
            var debugger = 
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? 
                    (debuggerGuid == Guid.Empty ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("GetFolder", null) :
                        ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(debuggerGuid).StartMemberDebugging("GetFolder", null)) :
                            null;
            try
            {
                String url = inFullFileName;
                // A last segment with a dot counts as a file name and is cut off. For example, a
                // URL ending "/sites/a/Docs/f.docx" becomes one ending "/sites/a/Docs". A path
                // without an extension is kept whole.
                if (!String.IsNullOrEmpty(Path.GetExtension(url)))
                    url = url.Substring(0, url.LastIndexOf("/"));
                // GetLeftPart(Authority) keeps only the scheme, host and port of the context URL,
                // so stripping it leaves "/sites/a/Docs". The comparison ignores case. A URL on
                // another server passes through unchanged.
                var context = new Uri(inClientContext.Url).GetLeftPart(UriPartial.Authority);
                if (url.StartsWith(context, StringComparison.OrdinalIgnoreCase))
                    url = url.Substring(context.Length).TrimEnd(new char[] { '/' });

                debugger?.Information("Using URL '" + url + "' instead of '" + context);

                // ListItemAllFields gives the folder as a list item, the securable object whose
                // permissions AssignUserToListItem changes.
                ListItem item = inClientContext.Web.GetFolderByServerRelativeUrl(url).ListItemAllFields;
                inClientContext.Load(item);
                inClientContext.ExecuteQuery();

                return item;
            }
            catch (Exception e)
            {
                debugger?.Error("Error obtaining folder path", e);
                // Logs the error, then rethrows the same exception with its stack trace.
                throw;
            }
        }
    }
}
