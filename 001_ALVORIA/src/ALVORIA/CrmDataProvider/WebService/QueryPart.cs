/*
 * Splits a FetchXML query into a tree of QueryPart nodes, runs each non-virtual part through an
 * ExecuteFetchRequest on an organization proxy, and joins the partial results back into one result
 * document. DeepFetch fills a QuerySettings, picks the static rule set in ActiveSplitRules and
 * calls CreateRoot; the constructors detach matching elements into child parts through SplitLinks
 * and cut oversized groups into chunks through SplitRoot. Execute then fetches the root and walks
 * the children with Merge. Merge gathers key GUIDs from parent rows with GetKeys, fetches each
 * child restricted to those keys through Fetch and BuildFetchXml, and copies the child's columns
 * into the matching parent rows. SupplyLog separately loads statement/result pairs from a log file
 * into a static table and installs ResolveLoggedResult as LoggedResultProvider.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
    #region Using from Auto Code Generator
    #region Default System and 3rd Party Assemblies

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.WebServiceClient;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Crm.Sdk.Messages;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


    #endregion

    #region Using defined by user

using ALVORIA.CrmDataProvider.PerfectCoding;


using Extensions = global::System.Extensions;

    #endregion
    #endregion

    /// <summary>
    /// One node of the split query tree. A non-virtual node owns a parsed fetch document and can be
    /// executed; a virtual node only groups children, which SplitRoot creates when it cuts a query
    /// into chunks. Parent and child links are kept in both directions, and the static split rules
    /// decide where the tree branches.
    /// </summary>
    public class QueryPart
    {
        /// <summary>
        /// Identity of this node; SplitLinks writes it into the placeholder left where a child's
        /// element was cut out, and Describe prints it.
        /// </summary>
        private readonly Guid id = Guid.NewGuid();
        private QueryPart parent;
        private string tag;
        /// <summary>
        /// Child parts, merged in list order by Merge. SplitLinks, SplitRoot and the constructors
        /// add to this list, and SplitRoot moves the whole list to a new chunk node.
        /// </summary>
        private List<QueryPart> children;
        /// <summary>
        /// Stays null until SupplyLog has loaded a log file, after which it points to
        /// ResolveLoggedResult.
        /// </summary>
        internal static Func<string, string> LoggedResultProvider = null;
        /// <summary>
        /// Position used by ResolveLoggedResult when a statement has no exact match; it is
        /// incremented on every call, hit or miss.
        /// </summary>
        internal static int LoggedResultIndex = 0;
        /// <summary>
        /// Statement-to-result pairs read by SupplyLog. Keys compare ignoring case, so two
        /// statements that differ only in case count as the same key.
        /// </summary>
        private static Dictionary<string, string> loggedResults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Parsed form of SourceFetch. SplitLinks and SplitRoot remove elements from it in place,
        /// so after construction it can hold less than the text in sourceFetch and originalFetch.
        /// </summary>
        internal XDocument fetchDocument;
        internal string sourceFetch;
        /// <summary>
        /// Text given to the constructor, kept as received; the string stays the same even when
        /// splitting later edits fetchDocument.
        /// </summary>
        internal string originalFetch;
        /// <summary>
        /// Element name of the placeholders SplitLinks inserts; GetExecutableFetch removes every
        /// element with this name before a query is sent.
        /// </summary>
        internal static string LinkPlaceholderName = dx.ars(-1282976447);
        /// <summary>
        /// AnnotationLinkRule is also the last entry of DefaultSplitRules. ActiveSplitRules is the
        /// list that constructors, SplitLinks and SplitRoot read, and DeepFetch swaps it between
        /// the other two lists on each call.
        /// </summary>
        internal static SplitRule AnnotationLinkRule;
        internal static List<SplitRule> AnnotationLinkRules;
        internal static List<SplitRule> DefaultSplitRules;
        internal static List<SplitRule> ActiveSplitRules;
        /// <summary>
        /// Set by Merge once this part's rows have been joined into a parent result.
        /// </summary>
        private bool isMerged;
        private bool virtualNode;
        private List<Guid> keyList;
        private QuerySettings settings;

        /// <summary>
        /// Builds an empty virtual node. SplitRoot uses it as the grouping parent of chunks, and
        /// the fetch-XML constructor calls it first before marking the node non-virtual.
        /// </summary>
        internal QueryPart(QueryPart parentPart, QuerySettings querySettings)
        {
            // Virtual nodes are skipped by Fetch, which returns null for them.
            VirtualNode = true;
            SetChildren(new List<QueryPart>());
            SetParent(parentPart);
            SetSettings(querySettings);
            KeyList = new List<Guid>();
        }

        /// <summary>
        /// Builds a real node from fetch XML and splits it right away. owner returns the node that
        /// ends up standing for this query; after splitting it can be a new virtual parent or a
        /// node deeper in the tree, and CreateRoot climbs from it to the top.
        /// </summary>
        internal QueryPart(QueryPart parentPart, string fetchXml, out QueryPart owner, QuerySettings querySettings)
            : this(parentPart, querySettings)
        {
            // owner defaults to this node and only changes when a split rule matches below.
            owner = this;
            VirtualNode = false;
            // Assigning SourceFetch parses the XML into fetchDocument, and the rule checks below
            // need that parsed document.
            SourceFetch = fetchXml;
            originalFetch = fetchXml;

            // SplitLinks runs once for each active rule that matches anywhere under the root, with
            // the deep flag set to true. A later run sees the document as an earlier run left it.
            foreach (SplitRule rule in ActiveSplitRules)
            {
                if (rule.HasMatch(fetchDocument.Root, true))
                {
                    SplitLinks(this, out owner);
                }
            }
        }

        // Writable properties.
        public bool IsMerged
        {
            get { return isMerged; }
            set { isMerged = value; }
        }
        public bool VirtualNode
        {
            get { return virtualNode; }
            set { virtualNode = value; }
        }
        public List<System.Guid> KeyList
        {
            get { return keyList; }
            set { keyList = value; }
        }
        public string SourceFetch
        {
            get { return sourceFetch; }
            // A null value leaves fetchDocument as it was, so setting this to null does not clear
            // the parsed document.
            set { sourceFetch = value; if (sourceFetch != null) fetchDocument = XDocument.Parse(sourceFetch); }
        }

        /// <summary>
        /// Reads an attribute of the document's first node, but only when that node's local name is
        /// Like one of the two names from dx.ars. It returns null when the attribute is missing,
        /// the name does not match, or any step throws, for example when the first node is not an
        /// element.
        /// </summary>
        private string GetRootAttribute(string attributeName)
        {
            try
            {
                if (Extensions.Like(((fetchDocument.FirstNode as XElement).Name.LocalName), dx.ars(-1282981394)))
                {
                    return (fetchDocument.FirstNode as XElement)
                        .Attribute(XName.Get(attributeName, String.Empty))
                        ?.Value;
                }

                if (Extensions.Like(((fetchDocument.FirstNode as XElement).Name.LocalName), dx.ars(-1282579452)))
                {
                    return (fetchDocument.FirstNode as XElement)
                        .Attribute(XName.Get(attributeName, String.Empty))
                        ?.Value;
                }
            }
            catch
            {
            }

            return null;
        }

        // Readonly properties.
        public Microsoft.Xrm.Sdk.Query.JoinOperator LinkType
        {
            get
            {
                var type = typeof(Microsoft.Xrm.Sdk.Query.JoinOperator);
                // If the root has no such attribute, the default value from dx.ars is used. The
                // value is passed through Replace and then parsed by name into JoinOperator, and
                // Enum.Parse throws if the result is not a member name.
                string value = GetRootAttribute(dx.ars(-1282976562));
                if (value == null)
                {
                    value = dx.ars(-1282976546);
                }

                return (Microsoft.Xrm.Sdk.Query.JoinOperator)Enum.Parse(type, value.Replace(dx.ars(-1282976600), dx.ars(-1282976588)));
            }
        }

        /// <summary>
        /// Column that links this part to its parent. The root attribute is preferred; when it is
        /// missing or empty, up to three patterns are tried in turn on child elements of the first
        /// descendant with the dx.ars(-1282579452) name.
        /// </summary>
        public string UpLinkKey
        {
            get
            {

                string upLinkKey = GetRootAttribute(dx.ars(-1282428610));
                if (String.IsNullOrEmpty(upLinkKey))
                {
                    // Only the first such descendant is searched. If there is none, the empty or
                    // null root value is returned.
                    var link = fetchDocument.Descendants(XName.Get(dx.ars(-1282579452), String.Empty)).FirstOrDefault();

                    if (link != null)
                    {
                        try
                        {
                            // Each attempt is in its own try, so a throwing pattern falls through
                            // to the next one. A match returns that element's dx.ars(-1282458947)
                            // attribute.
                            var condition = 
                                link
                                .Elements(XName.Get(dx.ars(-1282671825), String.Empty))
                                .Where(a => 
                                    Extensions.Like(
                                        a.Attribute(XName.Get(dx.ars(-1282976112), String.Empty))?.Value, dx.ars(-1282976428)
                                    )
                                )
                              .FirstOrDefault()
                              ;
                            if (condition != null)
                            {
                                return condition.Attribute(XName.Get(dx.ars(-1282458947), String.Empty)).Value;
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            var condition =
                                link
                                .Elements(XName.Get(dx.ars(-1282671825), String.Empty))
                              .Where(a =>
                                  Extensions.Like(
                                      a.Attribute(XName.Get(dx.ars(-1282969509), String.Empty))?.Value, dx.ars(-1282971099)
                                  )
                              )
                              .FirstOrDefault()
                              ;
                            if (condition != null)
                            {
                                return condition.Attribute(XName.Get(dx.ars(-1282458947), String.Empty)).Value;
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            var condition =
                                link.Elements(XName.Get(dx.ars(-1282671825), String.Empty))
                              .Where(a =>
                                  Extensions.Like(
                                      a.Attribute(XName.Get(dx.ars(-1282962019), String.Empty))?.Value, dx.ars(-1282655683)
                                  )
                              )
                              .FirstOrDefault()
                              ;
                            if (condition != null)
                            {
                                return condition.Attribute(XName.Get(dx.ars(-1282458947), String.Empty)).Value;
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Reached when every pattern failed; this returns the root attribute value, which
                // is null or empty here.
                return upLinkKey;
            }
        }

        /// <summary>
        /// Column of this part's own key, used by GetKeys on flat merges. The element searched
        /// depends on the root: it is the root itself for either of the first two names, and the
        /// root's first child element for the third, which wraps the query.
        /// </summary>
        public string PrimaryKey
        {
            get
            {

                XElement entityElement = null;

                try
                {
                    if (Extensions.Like(((fetchDocument.FirstNode as XElement).Name.LocalName), dx.ars(-1282981394)))
                    {
                        entityElement = fetchDocument.FirstNode as XElement;
                    }
                    else
                      if (Extensions.Like(((fetchDocument.FirstNode as XElement).Name.LocalName), dx.ars(-1282579452)))
                    {
                        entityElement = fetchDocument.FirstNode as XElement;
                    }
                    else
                    if (Extensions.Like(((fetchDocument.FirstNode as XElement).Name.LocalName), dx.ars(-1282976636)))
                    {
                        // With the wrapping root, only the first child node is looked at, and the
                        // cast gives null if that node is not an element.
                        entityElement = ((fetchDocument.FirstNode as XElement).FirstNode as XElement);
                    }


                    // Two attribute patterns are tried in order, and the first matching child
                    // element supplies the dx.ars(-1282458947) attribute. If no root name matched,
                    // entityElement is null, the call throws, and the catch turns that into a null
                    // result.
                    var condition =
                      entityElement.Elements(XName.Get(dx.ars(-1282671825), String.Empty))
                      .Where(a =>
                          Extensions.Like(
                              a.Attribute(XName.Get(dx.ars(-1282976112), String.Empty))?.Value, dx.ars(-1282976480)
                          )
                      )
                      .FirstOrDefault()
                      ;
                    if (condition != null)
                    {
                        return condition.Attribute(XName.Get(dx.ars(-1282458947), String.Empty))?.Value;
                    }


                    condition =
                      entityElement.Elements(XName.Get(dx.ars(-1282671825), String.Empty))
                      .Where(a =>
                          Extensions.Like(
                              a.Attribute(XName.Get(dx.ars(-1282976112), String.Empty))?.Value, dx.ars(-1282976532)
                          )
                      )
                      .FirstOrDefault()
                      ;
                    if (condition != null)
                    {
                        return condition.Attribute(XName.Get(dx.ars(-1282458947), String.Empty))?.Value;
                    }


                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// From, To, Alias and LinkEntityName are plain root attributes through GetRootAttribute,
        /// so each is null when the root is not one of the two names it accepts. From uses the same
        /// attribute that UpLinkKey reads first.
        /// </summary>
        public string From
        {
            get
            {

                return GetRootAttribute(dx.ars(-1282428610));
            }
        }

        public string To
        {
            get
            {

                return GetRootAttribute(dx.ars(-1282523657));
            }
        }

        public string Alias
        {
            get
            {

                return GetRootAttribute(dx.ars(-1282979116));
            }
        }

        public string LinkEntityName
        {
            get
            {

                return GetRootAttribute(dx.ars(-1282458947));
            }
        }

        /// <summary>
        /// Used by Describe. A single Guid.Empty key fills the key filter for display, and the
        /// source document is used, so placeholder elements are kept in the output.
        /// </summary>
        public string DebugQuery
        {
            get
            {
                // For a virtual node fetchDocument is null and the result is null.
                return this.BuildFetchXml((new List<Guid>() { Guid.Empty }), true);
            }
        }

        // Statics

        static QueryPart()
        {
            // The annotation rule has a limit of 0, so SplitRoot gives each matched element a
            // chunk of its own, as worked out in SplitRoot.
            AnnotationLinkRule = new SplitRule();
            AnnotationLinkRule.SetElementName(dx.ars(-1282981394));
            AnnotationLinkRule.SetAttributeName(dx.ars(-1282458947));
            AnnotationLinkRule.SetAttributeValue(dx.ars(-1282466399));
            AnnotationLinkRule.SetLimit(0);

            AnnotationLinkRules = new List<SplitRule>()
            {
                AnnotationLinkRule
            };

            // Matches on element name alone and allows up to 10 counted matches per chunk.
            SplitRule firstRule = new SplitRule();
            firstRule.SetElementName(dx.ars(-1282981394));
            firstRule.SetLimit(10);

            // Matches elements with the dx.ars(-1282671825) name whose named attribute has the
            // given value, with the same limit of 10.
            SplitRule secondRule = new SplitRule();
            secondRule.SetElementName(dx.ars(-1282671825));
            secondRule.SetAttributeName(dx.ars(-1282976422));
            secondRule.SetAttributeValue(dx.ars(-1282649315));
            secondRule.SetLimit(10);

            DefaultSplitRules = new List<SplitRule>()
            {
                firstRule,
                secondRule,
                AnnotationLinkRule
            };
            // This is the default until DeepFetch chooses a list for a call.
            ActiveSplitRules = DefaultSplitRules;
        }

        /// <summary>
        /// Looks up a logged result for a statement. The statement is first normalized the same way
        /// SupplyLog normalized the logged statements, with new lines also removed here, so the
        /// keys can line up.
        /// </summary>
        internal static string ResolveLoggedResult(string statement)
        {
            try
            {
                statement = statement.Replace(dx.ars(-1282976462), dx.ars(-1282657632));
                statement = statement.Replace(Environment.NewLine, String.Empty);

                // The replace is repeated until the pattern no longer occurs, because one pass can
                // leave a new occurrence behind.
                while (statement.IndexOf(dx.ars(-1282976453)) >= 0)
                {
                    statement = statement.Replace(dx.ars(-1282976453), dx.ars(-1282657632));
                }

                // An exact match is looked up ignoring case, through the dictionary's comparer.
                if (loggedResults.ContainsKey(statement))
                {
                    return loggedResults[statement];
                }

                // On a miss, the entry at position LoggedResultIndex in the dictionary's
                // enumeration is returned. Once the index passes the last entry, FirstOrDefault
                // yields a default pair, so the result is null.
                return loggedResults.Skip(LoggedResultIndex).Take(1).FirstOrDefault().Value;
            }
            finally
            {
                // In finally, so the index moves forward on hits and misses alike.
                LoggedResultIndex++;
            }
        }

        /// <summary>
        /// Loads statement/result pairs from a log file and switches LoggedResultProvider to
        /// ResolveLoggedResult. Earlier entries are cleared first, so only the last file loaded is
        /// used.
        /// </summary>
        public static void SupplyLog(string inFName)
        {
            string statement = null;
            string result = null;
            bool started = false;

            loggedResults.Clear();

            string statementMarker = dx.ars(-1282976512);
            string resultMarker = dx.ars(-1282976484);

            using (StreamReader reader = File.OpenText(inFName))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();

                    // Lines before the first line that contains the start marker are ignored, and
                    // capture stays on from then to the end of the file.
                    if (!started)
                    {
                        started = line.Contains(dx.ars(-1282976318));
                    }

                    if (started)
                    {
                        // LastIndexOf means that only the last marker on a line counts. A marker
                        // at column 0 gives an index of 0 and is skipped by the > 0 tests.
                        int statementIndex = line.LastIndexOf(statementMarker);
                        int resultIndex = line.LastIndexOf(resultMarker);

                        if (statementIndex > 0)
                        {
                            int start = statementIndex + statementMarker.Length;
                            // The value runs from just after the marker up to the next '|'. With
                            // no '|' after it, the length is negative and Substring throws.
                            statement = line.Substring(start, line.IndexOf('|', start) - start);
                            statement = statement.Replace(dx.ars(-1282976462), dx.ars(-1282657632));
                            while (statement.IndexOf(dx.ars(-1282976453)) >= 0)
                            {
                                statement = statement.Replace(dx.ars(-1282976453), dx.ars(-1282657632));
                            }
                        }

                        // The statement and its result may be on the same line or on different
                        // lines; whichever comes first waits in its variable until the other
                        // arrives.
                        if (resultIndex > 0)
                        {
                            int start = resultIndex + resultMarker.Length;
                            result = line.Substring(start, line.IndexOf('|', start) - start);
                            result = result.Replace(dx.ars(-1282976462), dx.ars(-1282657632));
                            while (result.IndexOf(dx.ars(-1282976453)) >= 0)
                            {
                                result = result.Replace(dx.ars(-1282976453), dx.ars(-1282657632));
                            }
                        }

                        if (statement != null && result != null)
                        {
                            // Both values are trimmed before they are stored. A statement already
                            // stored, ignoring case, makes Dictionary.Add throw and stops the
                            // load.
                            loggedResults.Add(statement.Trim(), result.Trim());
                            statement = null;
                            result = null;
                        }
                    }
                }

                LoggedResultProvider = ResolveLoggedResult;
            }
        }

        /// <summary>
        /// Runs a FetchXML statement, splitting it into parts when inEnableFetchSplitting is set,
        /// and returns the result XML. On an exception it returns null, unless
        /// Debugger.ThrowOnException is set, in which case it rethrows. The debug session is
        /// stopped in the outer finally on every path.
        /// </summary>
        public static string DeepFetch(string inFetchXmlStatement, IPTMOrganizationProxy inServiceProxy, bool inResolveEntityImages = false, Guid? inImpersonateAsUser = null, bool inTraceFetchRuntime = false, bool inEnableFetchSplitting = true, bool inEnableFetchOptimizing = true, bool inRetryOnConnectionError = false, IDebugger inDebug = null, bool inAlwayMergeResults = true, bool linkEntityCountOnly = false)
        {
            // Debug start.
            var debug = inDebug;
            // A debugger passed in by the caller is reused, and one is started here only when
            // debugging is active and none was given.
            if (Debugger.DebuggingIsActive && debug == null)
            {
                debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282976347));
            }
            else if (Debugger.DebuggingIsActive && debug != null)
            {
                debug.Information(dx.ars(-1282980983));
            }

            // The choice is stored in a static, so it holds for every QueryPart built until the
            // next call changes it.
            if (linkEntityCountOnly)
            {
                ActiveSplitRules = AnnotationLinkRules;
            }
            else
            {
                ActiveSplitRules = DefaultSplitRules;
            }

            try
            {
                QuerySettings querySettings = new QuerySettings();
                querySettings.FetchXmlStatement = inFetchXmlStatement;
                querySettings.ServiceProxy = inServiceProxy;
                querySettings.ResolveEntityImages = inResolveEntityImages;
                querySettings.ImpersonateAsUser = inImpersonateAsUser;
                querySettings.TraceFetchRuntime = inTraceFetchRuntime;
                querySettings.EnableFetchSplitting = inEnableFetchSplitting;
                querySettings.EnableFetchOptimizing = inEnableFetchOptimizing;
                querySettings.RetryOnConnectionError = inRetryOnConnectionError;
                // The settings get the caller's inDebug as given, not the debugger that may have
                // been started above.
                querySettings.Debug = inDebug;

                QueryPart root = null;

                if (inEnableFetchSplitting)
                {
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282976378));
                    }

                    // CreateRoot always returns a node when it does not throw, so root is null
                    // only when splitting is turned off.
                    root = CreateRoot(inFetchXmlStatement, querySettings);
                }

                if (Debugger.DebuggingIsActive && debug != null && root != null)
                {
                    debug.Information(dx.ars(-1282976353));
                    debug.Information(root.Describe(0));
                    debug.Information(dx.ars(-1282976318));
                }
                else if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Information(dx.ars(-1282976702));
                }

                Guid originalCallerId = Guid.Empty;
                try
                {
                    // CallerId on the shared proxy is swapped to the user to impersonate and
                    // restored in the inner finally, so the change ends with this call even when
                    // execution throws.
                    if (inImpersonateAsUser.HasValue)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                        {
                            debug.Information(dx.ars(-1282976678) + inServiceProxy.CallerId + dx.ars(-1282737361) + inImpersonateAsUser.Value);
                        }

                        originalCallerId = inServiceProxy.CallerId;
                        inServiceProxy.CallerId = inImpersonateAsUser.Value;
                    }

                    if (root != null)
                    {
                        // The split path returns the merged tree result, and
                        // RemoveUnprintableCharacters is not applied to it.
                        string result = root.Execute(inServiceProxy, inAlwayMergeResults);

                        if (Debugger.DebuggingIsActive && debug != null)
                        {
                            debug.Information(dx.ars(-1282976720) + result);
                        }

                        return result;
                    }

                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282976761));
                    }

                    // Unsplit path: the statement runs as one request, and the raw result goes
                    // through RemoveUnprintableCharacters.
                    Microsoft.Crm.Sdk.Messages.ExecuteFetchRequest request = new Microsoft.Crm.Sdk.Messages.ExecuteFetchRequest() { FetchXml = inFetchXmlStatement };
                    Tuple<string, int> cleaned = RemoveUnprintableCharacters(((Microsoft.Crm.Sdk.Messages.ExecuteFetchResponse)inServiceProxy.Execute(request)).FetchXmlResult, inDebug);

                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282976720) + cleaned.Item1);
                    }

                    return cleaned.Item1;
                }
                finally
                {
                    if (inImpersonateAsUser.HasValue)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                        {
                            debug.Information(dx.ars(-1282976540) + inImpersonateAsUser.Value + dx.ars(-1282711197) + originalCallerId);
                        }

                        inServiceProxy.CallerId = originalCallerId;
                    }
                }
            }
            catch (Exception ex)
            {
                // Each inner exception is logged in turn, and the outermost one is stored as the
                // debugger's LastException.
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        debug.InnerError(inner);
                    }
                    debug.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                {
                    throw;
                }

                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.StopMemberDebugging(dx.ars(-1282976514));
                }
            }
        }

        public static Tuple<string, int> RemoveUnprintableCharacters(string inSource, IDebugger debug)
        {
            int replacedCount = 0;

            // With a null or empty map the input is returned as it is, with a count of 0.
            if (FetchMethods.UnprintableCharacters != null && FetchMethods.UnprintableCharacters.Count > 0)
            {
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Information(dx.ars(-1282975382));
                }

                StringBuilder builder = new StringBuilder(inSource.Length);
                foreach (char character in inSource.ToCharArray())
                {
                    if (!FetchMethods.UnprintableCharacters.ContainsKey(character))
                    {
                        builder.Append(character);
                    }
                    else
                    {
                        if (FetchMethods.UnprintableCharacters[character].HasValue)
                        {
                            builder.Append((object)FetchMethods.UnprintableCharacters[character]);
                        }
                        // The count covers both dropped and replaced characters.
                        replacedCount++;
                    }
                }

                inSource = builder.ToString();

                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Information(dx.ars(-1282975396) + replacedCount);
                }
            }
            else if (Debugger.DebuggingIsActive && debug != null)
            {
                debug.Information(dx.ars(-1282975254));
            }

            return new Tuple<string, int>(inSource, replacedCount);
        }

        /// <summary>
        /// True when the annotation rule matches more than once across all elements of the
        /// statement, with the deep flag off. Unparsable XML gives false, because the exception is
        /// swallowed.
        /// </summary>
        public static bool RequiresAnnotationLinkEntitySplitting(string inFetchXml)
        {
            try
            {
                XDocument document = XDocument.Parse(inFetchXml);
                return AnnotationLinkRule.CountMatches(document.Descendants(), false) > 1;
            }
            catch
            {
            }

            return false;
        }

        internal QuerySettings GetSettings()
        {
            return settings;
        }
        internal void SetSettings(QuerySettings value)
        {
            settings = value;
        }

        private QueryPart GetParent()
        {
            return parent;
        }
        private void SetParent(QueryPart value)
        {
            parent = value;
        }
        private string GetTag()
        {
            return tag;
        }
        private void SetTag(string value)
        {
            tag = value;
        }
        internal List<QueryPart> GetChildren()
        {
            return children;
        }
        internal void SetChildren(List<QueryPart> value)
        {
            children = value;
        }
        /// <summary>
        /// Returns a copy of fetchDocument, so the node's own document is not changed. In the copy,
        /// placeholder elements are removed and the alias attribute of elements with the
        /// dx.ars(-1282981394) name is cut to at most 128 characters. A virtual node gives null.
        /// </summary>
        internal XDocument GetExecutableFetch()
        {
            if (fetchDocument != null)
            {
                var rc = new XDocument(fetchDocument);
                // The matches are copied into a list before removal, because removing nodes while
                // the Descendants query is still being enumerated would change the sequence being
                // walked.
                var cutThislist = new List<XElement>(rc.Descendants(XName.Get(LinkPlaceholderName, String.Empty)));
                foreach (var cutThis in cutThislist)
                {
                    cutThis.Remove();
                }

                var aliasedElements = new List<XElement>(rc.Descendants(XName.Get(dx.ars(-1282981394), String.Empty)));
                foreach (var aliasedElement in aliasedElements)
                {
                    if (aliasedElement.Attribute(XName.Get(dx.ars(-1282979116), String.Empty)) != null)
                    {
                        aliasedElement.Attribute(XName.Get(dx.ars(-1282979116), String.Empty)).Value =
                            Extensions.TrimToLength(aliasedElement.Attribute(XName.Get(dx.ars(-1282979116), String.Empty)).Value, 128);
                    }
                }

                return rc;
            }
            return null;

        }


        /// <summary>
        /// Produces the XML text that Fetch sends. With useSourceDocument the placeholders stay in;
        /// otherwise GetExecutableFetch strips them. A root with the wrapping query name is sent as
        /// it is. A root with the dx.ars(-1282981394) name is rebuilt under a new wrapper that
        /// carries a filter on the From column listing every key. Any other root, or a virtual
        /// node, gives null.
        /// </summary>
        private string BuildFetchXml(List<Guid> keys, bool useSourceDocument)
        {
            // Debug start.
            var debug = GetSettings().Debug;
            if (Debugger.DebuggingIsActive)
            {
                if (debug == null)
                {
                    debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282976624));
                }
            }

            if (Debugger.DebuggingIsActive && debug != null)
            {
                debug.Information(dx.ars(-1282954392));

                if (keys != null)
                    debug.Information(dx.ars(-1282954416) + String.Join(dx.ars(-1282669640), keys.Select(key => key.ToString()).ToArray()));

                debug.Information(dx.ars(-1282954494) + fetchDocument?.ToString());
                debug.Information(dx.ars(-1282954263) + id.ToString());
                debug.Information(dx.ars(-1282954241) + GetChildren()?.Count());

            }

            if (fetchDocument != null)
            {
                XDocument root = null;
                if (useSourceDocument)
                {
                    root = fetchDocument;
                }
                else
                {
                    root = GetExecutableFetch();
                }

                if (Extensions.Like(((root.FirstNode as XElement).Name.LocalName), dx.ars(-1282976636)))
                {
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282954280));
                    }

                    // When entity images are resolved, the text goes through the image
                    // preprocessor both here and in the rebuilt branch below. Here an exception
                    // from the preprocessor propagates, while the branch below catches it and
                    // returns the text unprocessed.
                    if (GetSettings().ResolveEntityImages)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                        {
                            debug.Information(dx.ars(-1282954367));
                        }

                        return FetchMethods.PreProcessFetchImageAttributes(root.ToString(), FetchMethods.NotesAttachmentLogicalNames);
                    }

                    return root.ToString();
                }
                else
                if (Extensions.Like(((root.FirstNode as XElement).Name.LocalName), dx.ars(-1282981394)))
                {
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282954653));
                    }

                    // Rebuild: a new wrapper element takes over the old root's alias if there is
                    // one, and holds one element with the dx.ars(-1282579452) name whose
                    // dx.ars(-1282458947) attribute is copied from the old root. The old root must
                    // have that attribute, or .Value throws.
                    XElement oldRoot = root.FirstNode as XElement;
                    XDocument newDoc = new XDocument();

                    XElement fetch = null;
                    if (oldRoot.Attribute(XName.Get(dx.ars(-1282979116), String.Empty)) != null)
                    {
                        fetch = new XElement(XName.Get(dx.ars(-1282976636), String.Empty), new XAttribute(dx.ars(-1282979116), oldRoot.Attribute(XName.Get(dx.ars(-1282979116), String.Empty)).Value));
                    }
                    else
                    {
                        fetch = new XElement(XName.Get(dx.ars(-1282976636), String.Empty));
                    }
                    XElement link = new XElement(XName.Get(dx.ars(-1282579452), String.Empty), new XAttribute(dx.ars(-1282458947), oldRoot.Attribute(XName.Get(dx.ars(-1282458947), String.Empty)).Value));
                    fetch.Add(link);
                    // Copies of all the old root's children are moved under the new element, so
                    // the original document is not changed.
                    link.Add(new XElement(oldRoot).Elements());

                    // Reuses the first child whose dx.ars(-1282458947) attribute equals From, as
                    // tested by IsFromAttribute, or builds such an element. Either way the named
                    // attribute is then set to the fixed value before the element is added.
                    var linkFilter = link.Elements(XName.Get(dx.ars(-1282671825), String.Empty)).Where(element => this.IsFromAttribute(element)).FirstOrDefault()
                        ?? new XElement(XName.Get(dx.ars(-1282671825), String.Empty), new XAttribute(dx.ars(-1282458947), From), new XAttribute(dx.ars(-1282976112), dx.ars(-1282649315)))
                        ;

                    linkFilter.SetAttributeValue(XName.Get(dx.ars(-1282976112)), dx.ars(-1282649315));

                    if (linkFilter != null)
                    {
                        link.Add(linkFilter);
                    }

                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282954688));
                    }

                    // Only the first element with the dx.ars(-1282977612) name is looked at. If
                    // its attribute is Like the first value, it is wrapped inside a new element
                    // carrying the second value, and the key condition goes into that new wrapper;
                    // otherwise the key condition is added straight into the existing element.
                    var multiFilter = link.Elements(XName.Get(dx.ars(-1282977612), String.Empty)).FirstOrDefault();

                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(dx.ars(-1282954668));
                    }

                    XElement sampleLinkFilter = multiFilter;

                    if (multiFilter != null)
                    {
                        if (Extensions.Like(multiFilter.Attribute(XName.Get(dx.ars(-1282431221), String.Empty))?.Value, dx.ars(-1282667150)))
                        {
                            sampleLinkFilter = new XElement(XName.Get(dx.ars(-1282977612), String.Empty), new XAttribute(XName.Get(dx.ars(-1282431221), String.Empty), dx.ars(-1282667164)));
                            multiFilter.Remove();
                            sampleLinkFilter.Add(multiFilter);
                            multiFilter = null;
                        }
                    }

                    // With no such element at all, a new one with the second value is made to hold
                    // the key condition.
                    if (sampleLinkFilter == null)
                    {
                        sampleLinkFilter = new XElement(XName.Get(dx.ars(-1282977612), String.Empty), new XAttribute(XName.Get(dx.ars(-1282431221), String.Empty), dx.ars(-1282667164)));
                    }


                    // Condition on the From column with a fixed operator value, holding one child
                    // value element per key. For keys {k1, k2} it gets two value children with the
                    // GUIDs' text.
                    XElement additionalLinkFilter = new XElement(XName.Get(dx.ars(-1282954732), String.Empty), new XAttribute(XName.Get(dx.ars(-1282671825), String.Empty), From), new XAttribute(XName.Get(dx.ars(-1282954524), String.Empty), dx.ars(-1282954505)));
                    sampleLinkFilter.Add(additionalLinkFilter);
                    // keys is enumerated here without a null check, so this branch needs a key
                    // list.
                    foreach (Guid guid in keys)
                    {
                        additionalLinkFilter.Add(
                            new XElement(XName.Get(dx.ars(-1282561378), String.Empty))
                            {
                                Value = guid.ToString()
                            }
                            );
                    }

                    // multiFilter is null either when it never existed or when it was wrapped
                    // above; in both cases the holder element still has to be attached to the
                    // link.
                    if (multiFilter == null)
                    {
                        link.Add(sampleLinkFilter);
                    }

                    newDoc.Add(fetch);

                    if (GetSettings().ResolveEntityImages)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                        {
                            debug.Information(dx.ars(-1282954367));
                        }

                        try
                        {
                            return FetchMethods.PreProcessFetchImageAttributes(newDoc.ToString(), FetchMethods.NotesAttachmentLogicalNames);
                        }
                        catch
                        {
                            return newDoc.ToString();
                        }
                    }

                    return newDoc.ToString();
                }
            }


            return null;
        }
        /// <summary>
        /// Builds a node for the whole statement and returns the topmost node of the resulting
        /// tree. The owner returned by the constructor can point at a node deep in the tree after
        /// splitting, so the loop follows parents up to a node with no parent.
        /// </summary>
        internal static QueryPart CreateRoot(string fetchXml, QuerySettings querySettings)
        {
            QueryPart q = null;
            QueryPart result = new QueryPart(null, fetchXml, out q, querySettings);

            if (q == null)
            {
                return result;
            }

            while (q.GetParent() != null)
            {
                q = q.GetParent();
            }

            return q;
        }
        /// <summary>
        /// Detaches every element that a rule matches, with the deep flag set, into a child
        /// QueryPart, then lets SplitRoot chunk what is left. outOwner reports the node that now
        /// stands for this query: this node, a new parentless virtual root, or whatever the last
        /// nested constructor returned.
        /// </summary>
        internal void SplitLinks(QueryPart source, out QueryPart outOwner)
        {
            outOwner = this;

            // The candidates are the root's children. When there is exactly one child, that child
            // is treated as a wrapper and its children are used instead.
            List<XElement> linkEntities = new List<XElement>(source.fetchDocument.Root.Elements());
            if (linkEntities.Count() == 1)
            {
                linkEntities = new List<XElement>(linkEntities[0].Elements());
            }

            foreach (SplitRule c in QueryPart.ActiveSplitRules)
            {
                foreach (XElement xe in linkEntities)
                {
                    if (c.HasMatch(xe, true))
                    {
                        // The parent is saved before Remove, because Remove clears the Parent
                        // property.
                        XElement ref_nextNode = xe.Parent;
                        xe.Remove();
                        // The detached element becomes a full QueryPart, which splits itself again
                        // through its own constructor. The out parameter is overwritten by each
                        // child created here.
                        QueryPart qp = new QueryPart(this, xe.ToString(), out outOwner, this.GetSettings());
                        this.GetChildren().Add(qp);

                        // The placeholder marks where the child was cut out. XName.Get(name,
                        // namespace) gives its attribute the child's id as the namespace, and the
                        // value is empty.
                        ref_nextNode.Add(new XElement(XName.Get(LinkPlaceholderName, String.Empty), new XAttribute(XName.Get(dx.ars(-1282497243), qp.id.ToString()), String.Empty)));
                    }
                }
            }
            QueryPart newParent = SplitRoot();

            if (newParent == null)
            {
                return;
            }

            // When SplitRoot made a new virtual parent: if this node had no parent, the new node
            // becomes the owner of the whole tree; otherwise it replaces this node in the parent's
            // children list.
            if (newParent != this)
            {
                if (newParent.GetParent() == null)
                {
                    outOwner = newParent;
                    return;
                }
                else
                {
                    QueryPart parentPart = newParent.GetParent();
                    if (parentPart.GetChildren().Contains(this))
                    {
                        parentPart.GetChildren().Remove(this);
                    }
                    parentPart.GetChildren().Add(newParent);
                }
            }

            return;
        }
        /// <summary>
        /// Cuts the elements that each root-level rule matches into chunks under a new virtual
        /// node, which it returns. It returns this when no rule matches at the root, and null when
        /// splitting would yield only a trivial remainder. Each chunk is a full copy of the trimmed
        /// document plus up to the rule's limit in counted matches.
        /// </summary>
        public QueryPart SplitRoot()
        {
            QueryPart retVal = this;

            XDocument data;
            List<XElement> xes = null;
            foreach (var c in ActiveSplitRules)
            {
                // The rule is tested non-deep on the root. Only rules that match here take part,
                // and the rules run in list order on a document the earlier rules have already
                // trimmed.
                if (!c.HasMatch(fetchDocument.Root, false))
                {
                    continue;
                }

                // Candidates are root children with the rule's element name. If there are none,
                // the children with that name of the root's first child are used; a root with no
                // children makes FirstOrDefault yield null, and the call on it throws.
                var cutList = new List<XElement>(fetchDocument.Root.Elements(XName.Get(c.GetElementName(), string.Empty)));
                xes = cutList;

                if (xes.Count == 0)
                {
                    var xes2List = new List<XElement>(fetchDocument.Root.Elements().FirstOrDefault().Elements(XName.Get(c.GetElementName(), string.Empty)));
                    xes = xes2List;
                }

                List<XElement> toCut = new List<XElement>(
                    xes.Where(element => c.HasMatch(element, false))
                    );

                xes = toCut;
                // The virtual grouping node is made once and then shared by every rule that
                // matches. It takes this node's parent, so it can take this node's place.
                if (retVal == this)
                {
                    retVal = new QueryPart(this.GetParent(), this.GetSettings());
                }

                // Matched elements are grouped by their former parent, so they can be put back if
                // the split is abandoned.
                Dictionary<XElement, List<XElement>> link_files = new Dictionary<XElement, List<XElement>>();

                foreach (XElement xe in xes)
                {
                    if (!link_files.ContainsKey(xe.Parent))
                    {
                        link_files.Add(xe.Parent, new List<XElement>());
                    }
                    link_files[xe.Parent].Add(xe);
                    xe.Remove();
                }

                int count = 0;

                // Copy of the document with all matched elements removed. Each chunk starts from
                // this remainder.
                data = new XDocument(fetchDocument);

                // The remainder is at most a single element and every match came from fewer than
                // two parents, so a split would gain nothing: the elements are put back and null
                // stops the split.
                if (data.Descendants().Count() < 2 && link_files.Count < 2)
                {
                    foreach (var link_file in link_files)
                    {
                        foreach (var fl in link_file.Value)
                        {
                            link_file.Key.Add(fl);
                        }
                    }

                    return null;
                }


                // Chunk elements go under the first descendant with the dx.ars(-1282579452) name,
                // or under the root when there is none.
                var destNode = data.Descendants(XName.Get(dx.ars(-1282579452), String.Empty)).FirstOrDefault();

                if (destNode == null)
                {
                    destNode = data.Root;
                }

                foreach (var xe in xes)
                {
                    // Weight of one element, counted deep. With the annotation rule's limit of 0,
                    // any weight of 1 or more exceeds the limit, so the remainder alone becomes
                    // the first chunk and each matched element then gets its own chunk: three
                    // matches give four children.
                    int lc = c.CountMatches(xe, true);
                    // Chunking rule: a new chunk starts when this element's count would push the
                    // running total past c.GetLimit(). For example, with a limit of 10 and each element
                    // counting 4, the first two elements share a chunk (8), and the third starts a
                    // new one (8 + 4 = 12 > 10).
                    if (count + lc > c.GetLimit())
                    {
                        QueryPart qp;
                        var newModel = new QueryPart(retVal, data.ToString(), out qp, this.GetSettings());
                        // The first chunk emitted takes all of this node's children, and the list
                        // is then cleared, so later chunks start with none.
                        newModel.GetChildren().AddRange(this.GetChildren());
                        this.GetChildren().Clear();
                        retVal.GetChildren().Add(newModel);

                        // A new copy of the remainder starts the next chunk. The destination node
                        // has to be found again in the new copy.
                        data = new XDocument(fetchDocument);
                        count = 0;

                        destNode = data.Descendants(XName.Get(dx.ars(-1282579452), String.Empty)).FirstOrDefault();

                        if (destNode == null)
                        {
                            destNode = data.Root;
                        }
                    }

                    destNode.Add(new XElement(xe));
                    count += lc;
                }

                QueryPart qp2;
                // The last chunk being built is always added, even when it holds no matched
                // element.
                retVal.GetChildren().Add(new QueryPart(retVal, data.ToString(), out qp2, this.GetSettings()));
            }

            return retVal;
        }


        /// <summary>
        /// Runs this part's query and returns the parsed result. A virtual node returns null. The
        /// keys are stored in KeyList and passed to BuildFetchXml as the filter values. When Alias
        /// is set, each row column whose name lacks the separator is renamed with the alias in
        /// front.
        /// </summary>
        internal XDocument Fetch(List<Guid> keys, IPTMOrganizationProxy serviceProxy)
        {
            // Debug start.
            var debug = GetSettings().Debug;
            if (Debugger.DebuggingIsActive)
            {
                if (debug == null)
                {
                    debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282954500));
                }
            }

            if (VirtualNode)
            {
                return null;
            }

            if (keys != null)
                KeyList = new List<Guid>(keys);

            Microsoft.Crm.Sdk.Messages.ExecuteFetchRequest request = new Microsoft.Crm.Sdk.Messages.ExecuteFetchRequest();
            // Placeholders are stripped here, because useSourceDocument is false.
            request.FetchXml = this.BuildFetchXml(keys, false);

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954536) + request.FetchXml);
            }

            Microsoft.Crm.Sdk.Messages.ExecuteFetchResponse response = null;

            response = (Microsoft.Crm.Sdk.Messages.ExecuteFetchResponse)serviceProxy.Execute(request);
            string fetchResult = response.FetchXmlResult;

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954573) + fetchResult);
            }

            // The image post-process works on the raw response text, and then the multi-select
            // post-process runs on its output. A failure in the multi-select step keeps the text
            // from the image step.
            if (GetSettings().ResolveEntityImages)
                fetchResult = FetchMethods.PostProcessImageLinks(response.FetchXmlResult, request.FetchXml, serviceProxy, null);

            try
            {
                fetchResult = FetchMethods.PostProcessMultiSelectPicklist(fetchResult, request.FetchXml, serviceProxy, null);
            }
            catch
            {

            }

            XDocument data = XDocument.Parse(fetchResult);
            if (!String.IsNullOrEmpty(Alias))
            {

                foreach (var link in data.Descendants(XName.Get(dx.ars(-1282705510), String.Empty)))
                {
                    foreach (var attr in link.Elements())
                    {
                        // Columns that already contain the separator are left as they are, so
                        // running the step twice does not add the alias twice.
                        if (!attr.Name.LocalName.Contains(dx.ars(-1282627813)))
                        {
                            attr.Name = XName.Get(Alias + dx.ars(-1282627813) + attr.Name, String.Empty);
                        }
                    }
                }
            }

            return data;

        }

        /// <summary>
        /// Runs the whole tree from its root and returns the merged result text. It has to be
        /// called on a node with no parent, or InvalidOperationException is thrown. The root's own
        /// rows come from Fetch(null), which is null for a virtual root.
        /// </summary>
        public string Execute(IPTMOrganizationProxy inServiceProxy, bool inAlwaysMergeResults = false)
        {
            var debug = GetSettings().Debug;
            if (Debugger.DebuggingIsActive)
            {
                if (debug == null)
                {
                    debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282954612));
                }
            }

            if (this.GetParent() != null)
            {
                throw new InvalidOperationException(dx.ars(-1282954909));
            }

            XDocument data = this.Fetch(null, inServiceProxy);

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954918));
            }

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954957) + data);
            }

            // Children are merged one after another into the same document. A virtual root passes
            // true for flat merge, so its children are joined by their own key columns.
            foreach (QueryPart qp in this.GetChildren())
            {
                data = this.Merge(data, qp, inServiceProxy, null, this.VirtualNode, null, inAlwaysMergeResults);
            }

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954992));
            }

            return data.ToString();
        }

        /// <summary>
        /// Collects the distinct GUID values of one column across the row elements of root, and
        /// returns through its out parameters the column names that Merge joins on. For a non-flat
        /// merge the keys come from prefix+To, and child rows are matched on Alias+separator+From.
        /// For a flat merge, keys come from the UpLinkKey column, but the join names are switched
        /// to the PrimaryKey column.
        /// </summary>
        public List<Guid> GetKeys(XDocument root, QueryPart inMergeWith, string inAliasPrefix, bool inFlatMerge, out string outRefNodeName, out string outTargetNodeName)
        {
            string reference_node_name;
            var keys = root.Descendants(XName.Get(dx.ars(-1282705510), string.Empty));

            outRefNodeName = null;
            outTargetNodeName = null;

            // No rows gives an empty list, and both out names stay null.
            if (keys == null || keys.Count() == 0)
            {
                return new List<Guid>();
            }

            List<Guid> guids = new List<Guid>();

            reference_node_name = null;
            string target_node_name = null;

            IEnumerable<XElement> filteredKeys = null;
            IEnumerable<string> values = null;

            if (inFlatMerge)
            {
                // Trim('.') removes any '.' characters at either end of each composed name.
                reference_node_name = (inMergeWith.Alias + dx.ars(-1282627813) + inMergeWith.UpLinkKey).Trim('.');
                target_node_name = (inMergeWith.Alias + dx.ars(-1282627813) + inMergeWith.UpLinkKey).Trim('.');
            }
            else
            {
                reference_node_name = (inAliasPrefix + inMergeWith.To).Trim('.');
                target_node_name = (inMergeWith.Alias + dx.ars(-1282627813) + inMergeWith.From).Trim('.');
            }

            filteredKeys = keys.Where(
                            a => a.Element(XName.Get(reference_node_name, String.Empty)) != null
                            );

            if (filteredKeys != null)
            {
                values = filteredKeys.Select(a => a.Element(XName.Get(reference_node_name, String.Empty))?.Value);
            }

            if (values != null)
            {
                // Empty values are skipped and duplicates are kept only once. A value that is not
                // a valid GUID makes the Guid constructor throw FormatException.
                foreach (string guidString in values)
                {
                    if (!String.IsNullOrEmpty(guidString))
                        if (!guids.Contains(new Guid(guidString)))
                            guids.Add(new Guid(guidString));
                }
            }
            else
            {
                guids = null;
            }

            if (inFlatMerge)
            {
                reference_node_name =
                (inMergeWith.Alias + dx.ars(-1282627813) + inMergeWith.PrimaryKey)
                .Trim('.');
                target_node_name = (inMergeWith.Alias + dx.ars(-1282627813) + inMergeWith.PrimaryKey).Trim('.');
            }
            outRefNodeName = reference_node_name;
            outTargetNodeName = target_node_name;

            return guids;
        }

        /// <summary>
        /// Joins one child part into root and then recurses into that child's own children. For a
        /// non-virtual child it fetches the child's rows restricted to the keys found in root, and
        /// emits a copy of each matching parent row with the child's columns added. With more than
        /// one grandchild, each branch is joined separately against a saved copy, and the branches
        /// are combined through the second Merge overload.
        /// </summary>
        public XDocument Merge(
            XDocument root,
            QueryPart inMergeWith,
            IPTMOrganizationProxy inServiceProxy,
            string inAliasPrefix = null,
            bool inFlatMerge = false,
            XDocument inFlatKeyContainer = null,
            bool alwaysMergeResults = false
        )
        {
            // Debug start.
            var debug = GetSettings().Debug;
            if (Debugger.DebuggingIsActive)
            {
                if (debug == null)
                {
                    debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282954612));
                }
            }
            // Debug end.

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954771) + inMergeWith?.id);
            }

            if (debug != null)
            {
                debug.Information((root != null ? root.ToString() : null) ?? dx.ars(-1282954802));
            }

            if (debug != null)
            {
                debug.Information(dx.ars(-1282954792));
            }

            XDocument newDoc = null;

            string l_alias = inAliasPrefix;

            string targetrefnode = null;
            string targettargetnode = null;

            if (!inMergeWith.VirtualNode)
            {
                IEnumerable<XElement> keys = null;

                List<Guid> values = null;

                // With no root document, the rows are fetched first. Keys come from
                // inFlatKeyContainer when given, using non-flat naming. If this node has no
                // children, the fetched child rows are returned without any join.
                if (root == null)
                {
                    if (inFlatKeyContainer != null)
                    {
                        values = GetKeys(inFlatKeyContainer, inMergeWith, inAliasPrefix, false, out targetrefnode, out targettargetnode);
                    }

                    if (GetChildren().Count > 0)
                    {
                        root = inMergeWith.Fetch(values, inServiceProxy);
                    }
                    else
                    {
                        return inMergeWith.Fetch(values, inServiceProxy);
                    }
                }

                // Prefix for the child's columns: the child's alias, or its linked entity name
                // when the alias is null, followed by the separator.
                l_alias = (inMergeWith.Alias ?? inMergeWith.LinkEntityName) + dx.ars(-1282627813);
                keys = root.Descendants(XName.Get(dx.ars(-1282705510), String.Empty));

                values = GetKeys(root, inMergeWith, inAliasPrefix, inFlatMerge, out targetrefnode, out targettargetnode);

                // Without key values nothing is fetched, and root is returned unchanged.
                if (values == null || values.Count == 0)
                {
                    if (debug != null)
                    {
                        debug.Information(dx.ars(-1282954830));
                    }

                    return root;
                }

                try
                {
                    if (debug != null)
                    {
                        debug.Information(dx.ars(-1282954857) + String.Join(dx.ars(-1282669640), values.Select(a => a.ToString()).ToArray()));
                    }
                }
                catch { }


                IEnumerable<XElement> data_rows = inMergeWith.Fetch(values, inServiceProxy).Descendants(XName.Get(dx.ars(-1282705510), String.Empty));


                // The new result root copies the attributes of the old root's element.
                newDoc = new XDocument();
                newDoc.Add(new XElement(XName.Get(dx.ars(-1282852073), String.Empty), root.Root.Attributes()));

                List<XElement> registeredRows = new List<XElement>();

                inMergeWith.IsMerged = true;

                foreach (XElement drdr in data_rows)
                {
                    IEnumerable<XElement> selected_rows = new List<XElement>();
                    try
                    {
                        // Rows are matched by Like on lower-cased values of the parent's reference
                        // column and the child's target column. A parent row that matches k child
                        // rows appears k times in the output. If the match throws, that child row
                        // matches nothing.
                        selected_rows =
                            keys.Where(
                                a =>
                                    a.Element(XName.Get(targetrefnode.Trim('.'), String.Empty)) != null &&
                                    drdr.Element(XName.Get(targettargetnode.Trim('.'), String.Empty)) != null &&
                                    Extensions.Like(
                                          a.Element(XName.Get(targetrefnode.Trim('.'), String.Empty)).Value.ToLower(),
                                          drdr.Element(XName.Get(targettargetnode.Trim('.'), String.Empty)).Value.ToLower())
                            ).ToList();
                    }
                    catch (Exception ex)
                    {
                    }

                    foreach (XElement r in selected_rows)
                    {
                        XElement newNode = new XElement(r);

                        foreach (XElement dre in drdr.Elements())
                        {
                            string attributename = dre.Name.LocalName;
                            // A child column keeps its name when it already contains the
                            // separator, and otherwise gets the prefix. A column already on the
                            // parent row is not overwritten, so the parent's value wins.
                            if (!attributename.Contains(dx.ars(-1282627813)))
                            {
                                attributename = (l_alias + dre.Name.LocalName).Trim('.');
                            }

                            if (newNode.Elements(XName.Get(attributename, String.Empty)).FirstOrDefault() == null)
                            {
                                newNode.Add(
                                    new XElement(
                                        XName.Get(attributename, String.Empty),
                                        dre.Attributes(),
                                        dre.Elements(),
                                        dre.Value
                                        )
                                    );
                            }

                        }

                        newDoc.Root.Add(newNode);

                        // Each parent row that joined is recorded once, so it can be told apart
                        // from unmatched rows below.
                        if (!registeredRows.Contains(r))
                        {
                            registeredRows.Add(r);
                        }
                    }

                }

                keys = keys.Where(a => !registeredRows.Contains(a));
                // Parent rows with no matching child row are kept as they are only for a LeftOuter
                // link. For any other join type they do not reach the output.
                if (inMergeWith.LinkType == Microsoft.Xrm.Sdk.Query.JoinOperator.LeftOuter)
                {
                    // Not found: add as-is.
                    foreach (var key in keys)
                    {
                        if (newDoc != null)
                        {
                            newDoc.Root.Add(new XElement(key));
                        }
                        else
                        {
                            newDoc.Add(new XElement(key));
                        }
                    }
                }

            }
            else
            {
                // A virtual child adds no rows of its own, and the document passes through to its
                // children.
                newDoc = root;
            }



            // Merge childs recursively.
            XDocument source = null;
            // With several branches, the joined result is set aside as source, and each branch
            // starts from null. Each branch then fetches its keys from source, in flat mode,
            // instead of joining onto the previous branch's rows.
            if (inMergeWith.GetChildren().Count > 1)
            {
                source = newDoc;
                newDoc = null;
            }

            foreach (QueryPart qp in inMergeWith.GetChildren())
            {
                bool branches = inMergeWith.GetChildren().Count > 1;
                newDoc = this.Merge(newDoc, qp, inServiceProxy, l_alias, branches, source ?? inFlatKeyContainer, alwaysMergeResults);
            }

            // Merge multiple branches.
            if (inMergeWith.GetChildren().Count > 1 && source != null && (!inMergeWith.VirtualNode || alwaysMergeResults))
            {
                // Folds the combined branch rows back into source, using the first non-virtual
                // child's To and From columns for the join.
                this.IsMerged = true;
                newDoc = this.Merge(source, newDoc, inMergeWith.FirstNonVirtualChild(), inServiceProxy, l_alias, false, alwaysMergeResults);
            }

            if (debug != null)
            {
                debug.Information(dx.ars(-1282955160));
            }

            if (debug != null)
            {
                debug.Information((newDoc != null ? newDoc.ToString() : null) ?? dx.ars(-1282955195));
            }

            if (debug != null)
            {
                debug.Information(dx.ars(-1282955179));
            }

            return newDoc;
        }

        /// <summary>
        /// Returns the first direct child that is not virtual. If every direct child is virtual, it
        /// searches only within the first child and returns what that search finds. With no
        /// children at all it returns null.
        /// </summary>
        public QueryPart FirstNonVirtualChild(bool deep = false)
        {
            foreach (var a in GetChildren())
            {
                if (a.VirtualNode)
                    continue;

                return a;
            }

            foreach (var a in GetChildren())
            {
                return a.FirstNonVirtualChild(false);
            }

            if (deep)
            {
                foreach (var a in GetChildren())
                {
                    return a.FirstNonVirtualChild(true);
                }
            }

            return null;
        }

        /// <summary>
        /// Joins rows that are already fetched (inMergeResult) into a copy of root's rows without
        /// fetching anything. The join columns are prefix+To on the root side and From on the
        /// result side, prefixed with the part's alias when the part has one. Only matched root
        /// rows are written to the output.
        /// </summary>
        public XDocument Merge(XDocument root, XDocument inMergeResult, QueryPart inMergeWith,
            IPTMOrganizationProxy inServiceProxy, string inAliasPrefix = null, bool inFlatMerge = false, bool alwaysMergeResults = false)
        {


            string l_alias = inAliasPrefix;


            // l_alias is taken from the part that was passed in, before the loop below can climb
            // to a parent.
            l_alias = (inMergeWith.Alias ?? inMergeWith.LinkEntityName) + dx.ars(-1282627813);
            var keys = root.Descendants(XName.Get(dx.ars(-1282705510), String.Empty));

            string reference_node_name = null;
            string target_node_name = null;
            reference_node_name = inAliasPrefix + inMergeWith.To;
            target_node_name = inMergeWith.From;

            // While the part is virtual, the join columns come from this node's first non-virtual
            // child, and the part moves up to its parent. Climbing past the top returns null.
            while (inMergeWith != null && inMergeWith.VirtualNode)
            {
                var chld = this.FirstNonVirtualChild();
                reference_node_name = inAliasPrefix + chld.To;
                target_node_name = chld.From;
                inMergeWith = inMergeWith.GetParent();
            }

            if (inMergeWith == null)
            {
                return null;
            }


            IEnumerable<XElement> data_rows = inMergeResult.Descendants(XName.Get(dx.ars(-1282705510), String.Empty));

            XDocument newDoc = new XDocument();
            newDoc.Add(new XElement(XName.Get(dx.ars(-1282852073), String.Empty), root.Root.Attributes()));

            List<XElement> registeredRows = new List<XElement>();

            foreach (XElement drdr in data_rows)
            {
                IEnumerable<XElement> selected_rows = new List<XElement>();
                try
                {
                    string dbg = target_node_name.Trim('.');
                    if (!string.IsNullOrEmpty(inMergeWith.Alias))
                    {
                        dbg = inMergeWith.Alias + dx.ars(-1282627813) + dbg;
                    }

                    // Unlike the first overload, values are compared by Like without lower-casing.
                    selected_rows =
                        keys.Where(
                            a =>
                                a.Element(XName.Get(reference_node_name.Trim('.'), String.Empty)) != null &&
                                drdr.Element(XName.Get(dbg, String.Empty)) != null &&
                                Extensions.Like(
                                      a.Element(XName.Get(reference_node_name.Trim('.'), String.Empty)).Value,
                                      drdr.Element(XName.Get(dbg, String.Empty)).Value)
                        ).ToList();
                }
                catch (Exception ex)
                {
                }

                foreach (XElement r in selected_rows)
                {
                    XElement newNode = new XElement(r);

                    foreach (XElement dre in drdr.Elements())
                    {
                        string attributename = dre.Name.LocalName;
                        if (!attributename.Contains(dx.ars(-1282627813)))
                        {
                            // The prefix is added without trimming here, unlike the first
                            // overload.
                            attributename = l_alias + dre.Name.LocalName;
                        }

                        if (newNode.Elements(XName.Get(attributename, String.Empty)).FirstOrDefault() == null)
                        {
                            newNode.Add(
                                new XElement(
                                    XName.Get(attributename, String.Empty),
                                    dre.Attributes(),
                                    dre.Elements(),
                                    dre.Value
                                    )
                                );
                        }

                    }

                    newDoc.Root.Add(newNode);

                    if (!registeredRows.Contains(r))
                    {
                        registeredRows.Add(r);
                    }
                }

            }

            keys = keys.Where(a => !registeredRows.Contains(a));
            // Add as-is not necessary, because linked results are in inMergeResult.

            return newDoc;
        }

        // Non-Static methods
        private string Describe(int depth)
        {
            // Builds a nested text description of this node and all its descendants: id, depth,
            // whether it is virtual, its parent's id or a root marker, the DebugQuery text for
            // non-virtual nodes, and the child count. It recurses with depth + 1 for each child.
            string retVal = dx.ars(-1282955213) + id.ToString() + dx.ars(-1282955257) + depth + dx.ars(-1282657687);

            if (VirtualNode)
            {
                retVal += dx.ars(-1282955243);
            }
            else
            {
                retVal += dx.ars(-1282955025);
            }

            if (this.GetParent() == null)
            {
                retVal += dx.ars(-1282955065);
            }
            else
            {
                retVal += dx.ars(-1282955043) + this.GetParent().id.ToString() + dx.ars(-1282955074);
            }

            if (!VirtualNode)
            {
                // DebugQuery builds the query XML every time, so describing a large tree builds
                // one XML text per real node.
                retVal += dx.ars(-1282955129) + DebugQuery + dx.ars(-1282955115);
            }

            retVal += dx.ars(-1282953368) + this.GetChildren().Count + dx.ars(-1282955074);
            foreach (QueryPart q in this.GetChildren())
            {
                retVal += q.Describe(depth + 1);
            }

            retVal += dx.ars(-1282953402);
            return retVal;
        }

        /// <summary>
        /// Prints the whole subtree below this node through Describe(0).
        /// </summary>
        public override string ToString()
        {
            return this.Describe(0);
        }

        private bool IsFromAttribute(XElement xe)
        {
            var causingAttr = xe.Attribute(XName.Get(dx.ars(-1282458947), String.Empty));
            string value = causingAttr != null ? causingAttr.Value : null;
            // True when the element's dx.ars(-1282458947) attribute equals From. An element
            // without the attribute also counts as a match when From is null.
            return value == From;
        }

    }
}
