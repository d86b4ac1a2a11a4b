/*
 * Wraps one CRM solution record for a given connection and manages it from creation to export or
 * deletion. A constructor either adopts a Solution already fetched from CRM, looking up its
 * publisher, or builds a local record whose name comes from a publisher and version, adopting a
 * CRM match found through Search. Instance work runs through the shared solution field: Save
 * creates the record when it has no SolutionId and updates it otherwise, and AddEntity and
 * IncludeSitemap call Save first and then add components by the solution's unique name. Export
 * also saves before writing the exported zip to disk, and Delete removes the record and clears the
 * field. Static helpers search solutions by name, version or publisher, pick the latest by major
 * and minor version, delete, export and publish. ApplyInclusionToMsCrmSolutionXML edits a
 * MsCrmSolutionXML document in place, adding RootComponent entries for a web resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk;
using CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    //! \brief  Implementation of the MsCrmSolution with direct connection to CRM.
    public class MsCrmLiveSolution
    {
        #region private fields
        /// <summary>
        /// Set by both constructors; among the members shown it is read only by the second
        /// constructor, to build the generated name, the publisher reference and the description.
        /// </summary>
        Publisher publisher = null;
        /// <summary>
        /// Connection used by every instance method that talks to CRM: Save, Export, AddEntity,
        /// IncludeSitemap, Publish and Delete.
        /// </summary>
        ManagedConnection crmConnection = null;
        /// <summary>
        /// Starts as an empty Solution so the second constructor can assign UniqueName on it
        /// directly; it is replaced by an existing record in either constructor and set to null by
        /// Delete.
        /// </summary>
        Solution solution = new Solution();
        #endregion
        #region constructors
        //! \brief  Don't use directly. Don't implement as final, this ctor is used for mocking
        [MethodName("MsCrmLiveSolution(global::CrmDataProvider.CRMWebService.Solution inExistingSolution, ALVORIA.CrmDataProvider.ManagedConnection inCrmConnection)")]
        internal MsCrmLiveSolution(Solution inExistingSolution, ManagedConnection inCrmConnection)
        {
            // loDb stays null unless debugging is active, which is why every log call below checks
            // both conditions.
            IDebugger loDb = null;
            if (Debugger.DebuggingIsActive) { loDb = Debugger.UserDebugger.StartMemberDebugging("MsCrmLiveSolution"); }
            try
            {
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("MsCrmLiveSolution: Ctor call 0001"); }
                crmConnection = inCrmConnection;

                // Looks up the publisher before storing the solution, so if the lookup fails, solution
                // keeps its empty default Solution while crmConnection is already set.
                publisher = MsCrmPublisher.RetrievePublisher(inExistingSolution.PublisherId.Id, inCrmConnection);
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("MsCrmLiveSolution: Ctor call 0002"); }


                // The caller's Solution object is kept as it is, so its SolutionId is already set
                // and a later Save takes the Update path.
                solution = inExistingSolution;
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("MsCrmLiveSolution: Initialized from exsiting solution"); }
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("MsCrmLiveSolution: Ctor: Ctor call done"); }
                return;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && loDb != null)
                {
                    loDb.Error(ex);
                    for (Exception loEx = ex.InnerException; loEx != null; loEx = loEx.InnerException) { loDb.InnerError(loEx); }
                    loDb.LastException = ex;
                }
                // When ThrowOnException is off, the failure is only logged and the constructor
                // returns normally, leaving publisher null and solution as the empty default, so a
                // later Save on this instance goes down the Create path.
                if (Debugger.ThrowOnException) { throw ex; }
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("MsCrmLiveSolution: Ctor: Ctor call failed"); }
                return;
            }
            finally
            {
                // Runs on every path, including the early return inside try, so each
                // StartMemberDebugging is paired with a stop.
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.StopMemberDebugging(); }
            }
        }
        //! \brief  Don't use directly. Don't implement as final, this ctor is used for mocking
        internal MsCrmLiveSolution(Publisher inPublisher, String inUniqueName, String inVersion, ManagedConnection inCrmConnection)
        {
            // This constructor logs through ManagedConnection.Instance instead of the connection
            // passed in, and it has no catch, so every exception below reaches the caller.
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Ctor call"); }
            crmConnection = inCrmConnection;
            publisher = inPublisher;
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Initialized private fields"); }
            if (String.IsNullOrEmpty(inUniqueName))
            {
                solution.UniqueName = publisher.UniqueName + "_" + inVersion;
                solution.UniqueName = solution.UniqueName.Replace('.', '_');
            }
            else
            {
                solution.UniqueName = inUniqueName;
            }
            // The search matches the unique name and the exact version, so the same name with
            // another version counts as a new solution here.
            List<Solution> loSolutions = Search(solution.UniqueName, inVersion, inCrmConnection);
            // With no match, the fields are filled only on the local object; nothing is written to
            // CRM until Save creates it.
            if (loSolutions.Count == 0)
            {
                solution.Version = inVersion;
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Solution " + solution.UniqueName + " is new"); }
                // PublisherId.Value throws InvalidOperationException if the publisher has no id,
                // since it is a nullable Guid.
                solution.PublisherId = new EntityReference(Publisher.EntityLogicalName, publisher.PublisherId.Value);
                // FriendlyName takes the unique name, the given or the generated one.
                solution.FriendlyName = solution.UniqueName;
                // DateTime.Now.ToString uses local time and the current culture's format, so the
                // description text varies by machine.
                solution.Description = "Generated solution from publisher " + publisher.FriendlyName + " " + DateTime.Now.ToString();
            }
            else if (loSolutions.Count == 1)
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Solution is an existing solution"); }
                // With exactly one match, the whole fetched record replaces the local one,
                // including its SolutionId, so Save will update rather than create.
                solution = loSolutions[0];
            }
            else
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Unknown error, we have more than one solution with the same version"); }
                // Two or more records with the same name and version stop construction with an
                // exception.
                throw new Exception("MsCrmLiveSolution: Unknown error, we have more than one solution with the same version");
            }
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Ctor call done"); }
        }
        #endregion

        #region resolve managed

        //! \brief  Searches for the unique name of the solution holding the given web resource in CRM
        static String ResolveManaged(String inUniqueName, ManagedConnection inCrmConnection)
        {
            // Stays null unless the query below returns a first entity, and null makes the method
            // return null.
            WebResource loWebresource = null;

            // Build the Query
            QueryExpression loQuery = new QueryExpression("webresource");
            // All columns are requested, though only SolutionId is read from the result.
            loQuery.ColumnSet = new ColumnSet(true);
            loQuery.Criteria.AddCondition("name", ConditionOperator.Equal, inUniqueName);

            try
            {
                // Indexing an empty result throws, and the empty catch turns that, or any other
                // query or cast failure, into "not found".
                loWebresource = (WebResource)inCrmConnection.CrmCommunicator.RetrieveMultiple(loQuery)[0];
            }
            catch
            {
            }

            if (loWebresource != null)
            {
                // The second lookup sits outside the try, so if the solution record cannot be
                // retrieved, the exception propagates to ApplyInclusionToMsCrmSolutionXML and its
                // caller.
                return ((Solution)inCrmConnection.CrmCommunicator.Retrieve("solution", (Guid)loWebresource.SolutionId, new ColumnSet(true))).UniqueName;
            }

            return null;
        }

        #endregion

        #region Apply inclusion to MsCrmSolutionXML
        /// <summary>
        /// Adds the prefix that ApplyInclusionToMsCrmSolutionXML requires, so the name passes its
        /// prefix test and is used as given.
        /// </summary>
        internal static void AddChildToSolution(MsCrmSolutionXML solution, String webResourceName)
        {
            ApplyInclusionToMsCrmSolutionXML(solution, "IncludeWebresource:" + webResourceName);
        }

        //! \brief  Applies the inclusion IncludeWebresource:* to MsCrmSolutionXML
        //! \param  loMsCrmSolutionXML [in/out]     MsCrmSolutionXML object that will be updated
        //! \param  inInclude [in]  Inclusion reference
        internal static void ApplyInclusionToMsCrmSolutionXML(MsCrmSolutionXML loMsCrmSolutionXML, String inInclude)
        {
            // The prefix test is case-insensitive, so "IncludeWebResource:" and
            // "includewebresource:" both pass; any other inclusion string leaves the document
            // untouched.
            if (inInclude.ToLower().StartsWith("includewebresource:") == false) return;
            // 19 is the length of "includewebresource:", so the remainder is the web resource
            // name, for example "IncludeWebresource:new_script.js" gives "new_script.js".
            String lostr_Webresource = inInclude.Substring(19);
            MsCrmSolutionXML MyMsCrmSolutionXML = loMsCrmSolutionXML;
            if (MyMsCrmSolutionXML != null)
            {
                // When FindNode returns no RootComponents node, nothing is added.
                XmlNode loNode = Helper.XmlHelper.FindNode("RootComponents", MyMsCrmSolutionXML.Document.ChildNodes);
                if (loNode != null)
                {
                    // Existing RootComponent and IncludedWebResources nodes are gathered so their
                    // MsCrmRoleId and VersionNumber values can be reused or counted.
                    List<XmlNode> loNodeList = Helper.XmlHelper.FindNodes("RootComponent", loNode.ChildNodes, true);
                    loNodeList.AddRange(Helper.XmlHelper.FindNodes("IncludedWebResources", loNode.ChildNodes, true));
                    //
                    // Find existing MsCrmRoleId's
                    //
                    Dictionary<string, string> loRoleIds = new Dictionary<string, string>();
                    // Holds the highest VersionNumber seen; starting at -1 makes the first new
                    // number 0 when no nodes exist.
                    int iLastUsedRoleId = -1;
                    // The catch sits outside the loop, so a node with no VersionNumber attribute
                    // or a non-integer value ends the scan at that node, keeping the ids and
                    // maximum gathered so far.
                    try
                    {
                        foreach (XmlNode loRootComponentNode in loNodeList)
                        {
                            String strMsCrmRoleId = String.Empty;
                            try
                            {
                                // A missing MsCrmRoleId attribute leaves strMsCrmRoleId empty, so
                                // that node only contributes its VersionNumber.
                                if (loRootComponentNode.Attributes["MsCrmRoleId"] != null)
                                {
                                    strMsCrmRoleId = loRootComponentNode.Attributes["MsCrmRoleId"].Value;
                                }
                            }
                            catch
                            { }
                            if (string.IsNullOrEmpty(strMsCrmRoleId) == false)
                            {
                                // For duplicate role ids the first node's VersionNumber is kept.
                                if (loRoleIds.ContainsKey(strMsCrmRoleId) == false)
                                {
                                    loRoleIds.Add(strMsCrmRoleId, loRootComponentNode.Attributes["VersionNumber"].Value);
                                }                                    
                            }

                            // Every node counts toward the maximum, with or without a role id; for
                            // VersionNumbers 3, 7 and 5 iLastUsedRoleId ends as 7.
                            String str_VersionNumber = loRootComponentNode.Attributes["VersionNumber"].Value;
                            if (iLastUsedRoleId < int.Parse(str_VersionNumber))
                            {
                                // Found a new last used number
                                iLastUsedRoleId = int.Parse(str_VersionNumber);
                            }
                        }
                    }
                    catch
                    { }

                    // The lookup uses the MsCrmRoleId attribute against the resource name among
                    // IncludedWebResources nodes; when a node is found, nothing is added, so
                    // repeating the call for the same resource changes nothing.
                    if (XmlHelper.FindNodeByNameAndAttribute("MsCrmRoleId", lostr_Webresource, "IncludedWebResources", loNode.ChildNodes, true) == null)
                    {
                        // The new entry is a wrapper RootComponent holding a nested RootComponent
                        // and an IncludedWebResources element.
                        XmlNode loNewRootComponent = MyMsCrmSolutionXML.Document.CreateElement("RootComponent");
                        XmlNode loNewNode = MyMsCrmSolutionXML.Document.CreateElement("RootComponent");

                        XmlAttribute loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("VersionNumber");
                        String lostr_attrib = lostr_Webresource;
                        // A known role id keeps its earlier number; otherwise the next number is
                        // taken and recorded, for example a maximum of 7 gives "8".
                        if (loRoleIds.ContainsKey(lostr_attrib))
                        {
                            loAttrib.Value = loRoleIds[lostr_attrib];
                        }
                        else
                        {
                            iLastUsedRoleId += 1;
                            loAttrib.Value = iLastUsedRoleId.ToString();
                            loRoleIds.Add(lostr_attrib, loAttrib.Value);
                        }

                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("Behavior");
                        loAttrib.Value = "2";
                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("MsCrmRoleId");
                        loAttrib.Value = lostr_attrib;
                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("SchemaName");
                        loAttrib.Value = lostr_attrib;
                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("solution");
                        // Queries CRM through the parent's connection to find which solution
                        // already holds this web resource, so this XML edit makes network calls.
                        String str_RoleId = ResolveManaged(lostr_attrib, loMsCrmSolutionXML.GetParent().connection);
                        if (str_RoleId != null)
                        {
                            loAttrib.Value = str_RoleId;
                        }
                        else
                        {
                            // When no holding solution is found, the attribute gets the
                            // connection's product text, a tab and "Non managed".
                            loAttrib.Value = loMsCrmSolutionXML.GetParent().connection.Product.ToString() + " \t Non managed";
                        }

                        loNewNode.Attributes.Append(loAttrib);

                        loNewRootComponent.AppendChild(loNewNode);

                        loNewNode = MyMsCrmSolutionXML.Document.CreateElement("IncludedWebResources");

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("VersionNumber");
                        // The name was recorded in loRoleIds above, so this lookup finds it and
                        // the IncludedWebResources element reuses the same number, 8 in the
                        // example, rather than taking 9.
                        lostr_attrib = lostr_Webresource;
                        if (loRoleIds.ContainsKey(lostr_attrib))
                        {
                            loAttrib.Value = loRoleIds[lostr_attrib];
                        }
                        else
                        {
                            iLastUsedRoleId += 1;
                            loAttrib.Value = iLastUsedRoleId.ToString();
                            loRoleIds.Add(lostr_attrib, loAttrib.Value);
                        }
                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("Behavior");
                        loAttrib.Value = "2";
                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("MsCrmRoleId");
                        loAttrib.Value = lostr_attrib;
                        loNewNode.Attributes.Append(loAttrib);

                        loAttrib = MyMsCrmSolutionXML.Document.CreateAttribute("SchemaName");
                        loAttrib.Value = lostr_attrib;
                        loNewNode.Attributes.Append(loAttrib);

                        // Unlike the nested RootComponent, this element gets no solution
                        // attribute.
                        loNewRootComponent.AppendChild(loNewNode);

                        // The wrapper becomes the last child of RootComponents; the document is
                        // changed in memory only and is not saved here.
                        loNode.AppendChild(loNewRootComponent);
                        
                    }
                }
            }
        }
        #endregion

        #region Search Solutions functions
        //! \brief  Searches all solutions from CRM with given unique name
        //! \param  inUniqueName   [in]  Can be NULL or missing (any number of instances allowed)
        //! \param  inCrmConnection [in]  Connection to CRM
        internal static List<Solution> Search(String inUniqueName, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: SearchSolutions"); }
            // A null version means the search filters by unique name only.
            return Search(inUniqueName, null, inCrmConnection);
        }
        //! \brief  Searches all solutions from CRM with given unique name and version
        //! \remark If version not empty, matching exact
        //! \param  inUniqueName   [in]  Can be NULL or missing (any number of instances allowed)
        //! \param  inVersion  [in]  Can be NULL or missing
        //! \param  inCrmConnection [in]  Connection to CRM
        //! \result Returns the found solutions
        internal static List<Solution> Search(String inUniqueName, String inVersion, ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Search solution " + inUniqueName); }

            // Build the Query
            QueryExpression loQuery = new QueryExpression()
            {
                EntityName = "solution",
                ColumnSet = new ColumnSet(true),
                Criteria = new FilterExpression()
            };
            // The unique name condition is always added; conditions in a FilterExpression combine
            // with And by default, so a version condition narrows the result further.
            loQuery.Criteria.Conditions.Add(new ConditionExpression("uniquename", ConditionOperator.Equal, new Object[] { inUniqueName }));
            // An empty version is treated like null, so no version filter is added.
            if (!String.IsNullOrEmpty(inVersion))
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Version of solution is " + inVersion); }
                loQuery.Criteria.Conditions.Add(new ConditionExpression("version", ConditionOperator.Equal, new Object[] { inVersion }));
            }
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Query CRM"); }

            try
            {
                // Each returned Entity is cast to Solution and copied into a new list for the
                // caller.
                Solution[] loSolutions = (from loSolution in inCrmConnection.CrmCommunicator.RetrieveMultiple(loQuery).Entities
                                          select (Solution)loSolution).ToArray();
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Found " + loSolutions.Length.ToString() + " solutions"); }

                var lSolutions = new List<Solution>();
                foreach (var loSolution in loSolutions) { lSolutions.Add(loSolution); }
                return lSolutions;

            }
            catch (Exception ex)
            {
                // Failures are only logged when debugging, and control falls through to the empty
                // list, so callers cannot tell a failed query from no matches; the second
                // constructor would then treat the solution as new.
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Search fetch fails " + ex.Message); }
            }
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: No solution matching criteria found"); }
            return new List<Solution>();
        }
        //! \brief  Gets all solutions of the managed add-ons publisher from an organization
        //! \param[in] inCrmConnection   [in]  Connection to CRM
        //! \result List of solutions
        public static List<Solution> RetrieveBelmeTixSolutions(ManagedConnection inCrmConnection)
        {
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Search solution "); }

            // Build the Query
            QueryExpression loQuery = new QueryExpression()
            {
                EntityName = "solution",
                ColumnSet = new ColumnSet(true),
                Criteria = new FilterExpression()
            };

            try
            {
                // The publisher lookup is inside the try, so a failure there also yields an empty
                // list.
                Publisher customPublisher = MsCrmPublisher.BelmeTixPublisher(inCrmConnection).ManagedPublisher;

                loQuery.Orders.Add(new OrderExpression("uniquename", OrderType.Ascending));
                // Results are limited to solutions of the managed publisher from MsCrmPublisher
                // and sorted ascending by unique name.
                loQuery.Criteria.Conditions.Add(new ConditionExpression("publisherid", ConditionOperator.Equal, new Object[] { customPublisher.Id }));

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Query CRM"); }

                Solution[] loSolutions = (from loSolution in inCrmConnection.CrmCommunicator.RetrieveMultiple(loQuery).Entities
                                          select (Solution)loSolution).ToArray();
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Found " + loSolutions.Length.ToString() + " solutions"); }

                var lSolutions = new List<Solution>();
                foreach (var loSolution in loSolutions) { lSolutions.Add(loSolution); }
                return lSolutions;

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Search fetch fails " + ex.Message); }
            }
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: No solution matching criteria found"); }
            return new List<Solution>();
        }
        #endregion

        #region Solution maintenance (static)
        //! \brief  Deletes solution from CRM
        //! \param[in]  inUniqueName    Unique solution name
        //! \param[in] inCrmConnection     CrmConnection
        //! \result Returns result of deleting the solution (true/false)
        [MethodName("DeleteSolution(string, ALVORIA.CrmDataProvider.ManagedConnection)")]
        public static bool DeleteSolution(String inUniqueName, ManagedConnection inCrmConnection)
        {
            Solution loSolution = null;
            IDebugger loDb = null;
            if (Debugger.DebuggingIsActive) { loDb = Debugger.UserDebugger.StartMemberDebugging("DeleteSolution"); }
            Guid loSolutionId;
            try
            {
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Try to delete CRM solution " + inUniqueName); }
                
                // Only the record chosen as latest by major and minor version is deleted; other
                // versions with the same unique name stay in CRM.
                loSolution = RetrieveLatestSolutions(inUniqueName, inCrmConnection);
                if (loSolution != null)
                {
                    loSolutionId = loSolution.Id;
                    if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Solution id is " + loSolutionId.ToString()); }

                    try
                    {
                        if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Deleting record " + loSolutionId.ToString()); }
                        // A failing Delete is caught here and execution reaches the final return
                        // false.
                        inCrmConnection.CrmCommunicator.Delete(Solution.EntityLogicalName, loSolution.Id);
                        if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Deleting record " + loSolutionId.ToString() + " succeeded"); }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && loDb != null) { loDb.Error("Deleting record " + loSolutionId.ToString() + " failed", ex); }
                    }
                }
                else
                {
                    // A solution that is not found also ends in false.
                    if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Solution " + inUniqueName + " not found. should be removed"); }
                }
            }
            catch (Exception oEx)
            {
                if (Debugger.DebuggingIsActive && loDb != null)
                {
                    loDb.Error(oEx);
                    for (Exception loEx = oEx.InnerException; loEx != null; loEx = loEx.InnerException) { loDb.InnerError(loEx); }
                    loDb.LastException = oEx;
                }
                // Unlike the first constructor, this catch returns false whatever ThrowOnException
                // is set to.
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.StopMemberDebugging(); }
            }
            return false;
        }
        //! \brief  Retriese latest solution with given unique name from CRM
        //! \param[in]  inUniqueName    Unique name of the solution
        //! \param[in]  inCrmConnection CrmConnection
        //! \result Returns Solution object
        [MethodName("RetrieveLatestSolutions(string inUniqueName, ALVORIA.CrmDataProvider.ManagedConnection inCrmConnection)")]
        public static Solution RetrieveLatestSolutions(String inUniqueName, ManagedConnection inCrmConnection, Boolean throwOnError = false)
        {
            IDebugger loDb = null;
            if (Debugger.DebuggingIsActive) { loDb = Debugger.UserDebugger.StartMemberDebugging("RetrieveLatestSolutions"); }
            String loResult = String.Empty;
            Solution loSolution = null;
            try
            {
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Search CRM for solution " + inUniqueName); }
                // Searches by name alone, so every version of the solution is a candidate.
                List<Solution> loSolutions = Search(inUniqueName, inCrmConnection);
                if (loSolutions.Count == 0)
                {
                    if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("No solutions found"); }
                    loSolution = null;
                }
                else
                {
                    try
                    {
                        Solution loLastSolution = loSolutions[0];
                        // new Version throws for a null or badly formatted version string; the
                        // inner catch then leaves loSolution null unless throwOnError is set.
                        Version MyVersion = new Version(loLastSolution.Version);
                        if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Found existing solutions, start with version " + MyVersion.ToString()); }
                        foreach (Solution loTmpSolution in loSolutions)
                        {
                            Version loVersion = new Version(loTmpSolution.Version);
                            if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Compare version to existing solution with version " + loVersion.ToString()); }
                            if (loVersion.Major > MyVersion.Major)
                            {
                                MyVersion = loVersion;
                                loLastSolution = loTmpSolution;
                            }
                            else if ((loVersion.Major == MyVersion.Major) && (loVersion.Minor > MyVersion.Minor))
                            {
                                MyVersion = loVersion;
                                loLastSolution = loTmpSolution;
                            }
                        }
                        if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("Closest version found"); }
                        loSolution = loLastSolution;
                    }
                    catch (Exception loEx)
                    {
                        if (Debugger.DebuggingIsActive && loDb != null) { loDb.Information("ERROR: Trying to retrieve solution: " + loEx.Message); }
                        if (throwOnError)
                            throw;
                    }
                }

                // loResult only feeds the message passed to StopMemberDebugging in finally.
                if (Debugger.DebuggingIsActive && loDb != null)
                {
                    if (loSolution != null)
                    { loResult = "Solution Version: " + loSolution.ToString(); }
                    else
                    { loResult = "No solution found"; }
                }
                return loSolution;

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && loDb != null)
                {
                    loDb.Error(ex);
                    for (Exception loEx = ex.InnerException; loEx != null; loEx = loEx.InnerException) { loDb.InnerError(loEx); }
                    loDb.LastException = ex;
                }

                // throw; rethrows with the original stack trace, and it takes priority over
                // ThrowOnException.
                if (throwOnError)
                    throw;

                if (Debugger.ThrowOnException) { throw ex; }
                if (Debugger.DebuggingIsActive && loDb != null)
                {
                    if (loSolution != null)
                    { loResult = "Solution Version: "; }
                    else
                    { loResult = "No solution found"; }
                }


                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && loDb != null) { loDb.StopMemberDebugging(loResult); }
            }

        }

        //! \brief  Retrievs the latest version available or creates a new solution instance
        //! \param  inUniqueName [in]  Unique name of solution
        //! \param  inCrmConnection [in]  Connection to CRM
        public static MsCrmLiveSolution RetrieveLatestOrCreateSolution(String inUniqueName, ManagedConnection inCrmConnection, Boolean inIsManaged)
        {
            // throwOnError defaults to false here, so a failed lookup returns null and is treated
            // as "create".
            Solution loSolution = RetrieveLatestSolutions(inUniqueName, inCrmConnection);
            if (loSolution == null)
            {
                // Create solution
                if (inIsManaged)
                    return new MsCrmLiveSolution(MsCrmPublisher.BelmeTixPublisher(inCrmConnection).ManagedPublisher, inUniqueName, "1.0.0.0", inCrmConnection);
                else
                    return new MsCrmLiveSolution(MsCrmPublisher.BelmeTixPublisher(inCrmConnection).UnmanagedPublisher, inUniqueName, "1.0.0.0", inCrmConnection);
            }
            else
            {
                // Update solution
                // Do not reset any data
                return new MsCrmLiveSolution(loSolution, inCrmConnection);
            }
        }

        #endregion

        #region public functions
        //! \brief  Returns the unique name of the solution
        public String UniqueName
        {
            get { MsCrmLiveSolution MyMsCrmLiveSolution = this; return MyMsCrmLiveSolution.solution.UniqueName; }
        }
        //! \brief  Returns the version of the solution
        public String Version
        {
            get { MsCrmLiveSolution MyMsCrmLiveSolution = this; return MyMsCrmLiveSolution.solution.Version; }
        }

        //! \brief  Saves the solution to CRM (create / update)
        //! \result Returns the state of operation (true/false)
        public Boolean Save()
        {
            try
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Save, check solution id"); }
                // A null SolutionId means the record does not exist in CRM yet; the id returned by
                // Create is stored so the next Save updates.
                if (solution.SolutionId == null)
                {
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Add new solution"); }
                    solution.SolutionId = crmConnection.CrmCommunicator.Create(solution);
                }
                else
                {
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Update solution"); }
                    // Managed solutions are never updated, yet Save still reports success; a
                    // solution created here has no IsManaged value and counts as unmanaged.
                    if (solution.IsManaged != true)
                    {
                        crmConnection.CrmCommunicator.Update(solution);
                    }
                }
                return true;
            }
            catch (Exception oEx)
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution: Save failed with exception - Message: " + oEx.Message); }
                // Any failure returns false, and the message is only logged when debugging is
                // active.
                return false;
            }
        }
        #endregion

        #region Solution exportation functions
        //! \brief Export a solution to a target folder
        //! \param[in] inTargetFolder     Target file
        //! \param[in] inUniqueName       Solution unique name
        //! \param[in] inVersion          Solution version
        //! \param[in] inCrmConnection         CRM connexion
        //! \result Returns the CRM exported solution (NULL if failed)
        public static MsCrmExportedSolution ExportSolution(string inTargetFolder, string inUniqueName, string inVersion, ManagedConnection inCrmConnection)
        {
            ExportSolutionRequest exportRequest;
            String targetFolderName;

            try
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: Will export Solution " + inUniqueName); }
                targetFolderName = System.IO.Path.Combine(inTargetFolder, inVersion);
                FileIO.CreateDirectoryTree(targetFolderName);
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: Target folder is " + targetFolderName); }

                exportRequest = new ExportSolutionRequest();
                // A new request has no "Managed" parameter, so it is always added as false and the
                // export is unmanaged.
                if (!exportRequest.Parameters.Contains("Managed"))
                {
                    exportRequest.Parameters.Add("Managed", false);
                }
                exportRequest.SolutionName = inUniqueName;

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: Export from CRM system"); }
                ExportSolutionResponse exportResponse = (ExportSolutionResponse)inCrmConnection.CrmCommunicator.Execute(exportRequest);

                Byte[] loResult = exportResponse.ExportSolutionFile;
                string loAssemblyFile = inUniqueName + ".zip";
                string loAssemblyFullname = System.IO.Path.Combine(targetFolderName, loAssemblyFile);
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: Saving solution as local file: " + loAssemblyFullname); }
                // WriteAllBytes replaces any existing zip of the same name.
                System.IO.File.WriteAllBytes(loAssemblyFullname, loResult);

                MsCrmExportedSolution SolutionInstance = new MsCrmExportedSolution(loAssemblyFullname, inUniqueName, inCrmConnection);
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: Export completed"); }
                return SolutionInstance;
            }
            catch (Exception ex)
            {
                // On failure null is returned, though the target folder may already have been
                // created.
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: Export of solution fails with exception - " + ex.Message); }
            }
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Solution.ExportSolution: No export found"); }
            return null;
        }
        //! \brief  Exports the solution to the given target folder
        //! \param  inTargetFolder [in]  Target folder
        public MsCrmExportedSolution Export(String inTargetFolder)
        {
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Export solution " + solution.UniqueName); }
            if (Save())
            {
                return ExportSolution(System.IO.Path.Combine(inTargetFolder, UniqueName), solution.UniqueName, solution.Version, crmConnection);
            }
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Export solution failed"); }
            return null;
        }
        #endregion
        #region solution management
        //! \brief  Adds an entity to the solution and all it's components
        //! \param  inEntitySchemaNames [in]  List of Entity names
        public void AddEntity(IEnumerable<String> inEntitySchemaNames)
        {
            // Names are added one by one; if one throws, the ones before it stay in the solution
            // and the rest are skipped.
            foreach (String loName in inEntitySchemaNames)
            {
                AddEntity(loName);
            }
        }
        //! \brief  Adds an entity to the solution
        //! \param  inEntitySchemaName [in]  Entity name
        public void AddEntity(String inEntitySchemaName)
        {
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Fetch entity " + inEntitySchemaName); }
            // The component request names the solution by unique name, so the record must exist in
            // CRM first; a failed Save aborts with an exception.
            if (solution.SolutionId == null)
            {
                if (!Save())
                {
                    throw new Exception("MsCrmLiveSolution: Failed to save solution, cancel adding entity");
                }
            }

            RetrieveEntityRequest loEntityRequest = new RetrieveEntityRequest
            {
                LogicalName = inEntitySchemaName
            };
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Query CRM for entity with remove prefix"); }
            // The name is passed as LogicalName, and the entity's MetadataId is the component id
            // added below.
            Guid loComponentId = ((RetrieveEntityResponse)crmConnection.CrmCommunicator.Execute(loEntityRequest)).EntityMetadata.MetadataId.Value;


            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Entity found with id " + loComponentId); }

            SolutionComponent component = new SolutionComponent();
            // AddRequiredComponents is false, so only this component is added, without its
            // dependencies.
            AddSolutionComponentRequest request = new AddSolutionComponentRequest()
            {
                AddRequiredComponents = false,
                ComponentType = 1,
                ComponentId = loComponentId,
                SolutionUniqueName = solution.UniqueName
            };          

            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Inserting/Updating solutioncomponent"); }
            // Execute errors are not caught and reach the caller.
            crmConnection.CrmCommunicator.Execute(request);
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Add done"); }
        }
        /// \brief  Includes the sitemap with the highest version number into the solution
        public void IncludeSitemap()
        {
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Include Sitemap"); }
            // As in AddEntity, the record is created first so the request below can refer to it by
            // unique name.
            if (solution.SolutionId == null)
            {
                if (!Save())
                {
                    throw new Exception("MsCrmLiveSolution: Failed to save solution, cancel adding entity");
                }
            }

            QueryExpression loQuery = new QueryExpression("sitemap");
            // Only the id and version number are fetched, as they are all the selection needs.
            loQuery.ColumnSet = new ColumnSet(new string[] { "sitemapid", "versionnumber" });

            EntityCollection loResults = crmConnection.CrmCommunicator.RetrieveMultiple(loQuery);

            Guid loSiteMapId = Guid.Empty;
            //
            //  The biggest version number is newer than a smaller version number
            //
            long loVersionNumber = Int64.MinValue;
            // Keeps the sitemap with the highest VersionNumber; with no sitemaps the id stays
            // Guid.Empty and is still sent in the request, and a null VersionNumber throws.
            foreach (global::CrmDataProvider.CRMWebService.SiteMap loSiteMap in loResults.Entities)
            {
                long loVersion = loSiteMap.VersionNumber.Value;
                if (loVersion > loVersionNumber)
                {
                    loSiteMapId = (Guid)loSiteMap.SiteMapId;
                    loVersionNumber = loVersion;
                }
            }

            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Sitemap found with version " + loSiteMapId); }

            AddSolutionComponentRequest request = new AddSolutionComponentRequest()
            {
                AddRequiredComponents = false,
                ComponentType = 62,
                ComponentId = loSiteMapId,
                SolutionUniqueName = solution.UniqueName
            };
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Inserting/Updating solutioncomponent"); }
            crmConnection.CrmCommunicator.Execute(request);
            if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("MsCrmLiveSolution: Include sitemap done"); }
        }
        //! \brief  Publishes a solution after updates into CRM
        //! \result Returns the state of publishment (true/false)
        public Boolean Publish()
        {
            // After Delete solution is null, and an unsaved solution has no SolutionId; both cases
            // return false without a call to CRM.
            if (solution == null)
            {
                return false;
            }

            if (solution.SolutionId == null)
            {
                return false;
            }

            try
            {
                // PublishAllXmlRequest publishes every pending customization in the organization,
                // not only this solution's components; any error gives false.
                PublishAllXmlRequest lrqPublish = new PublishAllXmlRequest();
                PublishAllXmlResponse lrpPublish = (PublishAllXmlResponse)crmConnection.CrmCommunicator.Execute(lrqPublish);
                return true;
            }
            catch
            {
            }
            return false;
        }
        //! \brief Publish all within CRM system
        //! \param inCrmConnection Connection to CRM
        //! \result Returns the state of publishment (true/false)
        public static Boolean PublishAll(ManagedConnection inCrmConnection)
        {
            try
            {
                // Same request as Publish, without the instance checks, so it can run with only a
                // connection.
                PublishAllXmlRequest lrqPublish = new PublishAllXmlRequest();
                PublishAllXmlResponse lrpPublish = (PublishAllXmlResponse)inCrmConnection.CrmCommunicator.Execute(lrqPublish);
                return true;
            }
            catch
            {
            }
            return false;
        }
        //! \brief  Deletes the solution instance (in the cloud) within MS CRM
        //! \result Returns the state of deletion (true/false)
        public Boolean Delete()
        {
            // After deletion solution is null, so UniqueName, Version, Save and the Add methods would
            // throw on this instance; only Publish checks for that.
            crmConnection.CrmCommunicator.Delete(Solution.EntityLogicalName, solution.Id);
            solution = null;
            // true is returned only when Delete did not throw; a failure propagates to the caller
            // and leaves solution as it was.
            return true;
        }
        #endregion
    }
}
