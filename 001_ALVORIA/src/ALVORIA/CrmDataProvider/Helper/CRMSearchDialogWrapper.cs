/*
 * Builds the address of a CRM lookup search dialog from its option properties, and afterwards
 * reads the records the user picked from the page hosting that dialog. The constructor normalizes
 * the server address, and the Uri getter rebuilds the query string from the current property
 * values on every read. GetSelectedRecords uses reflection to find an InvokeScript method, either
 * on the COM browser object itself or on its Document. It then calls the script function
 * "etn_JavaScriptLanguage" with different argument strings and takes records from one of three
 * shapes: a JSON string, per-index values, or JSON read from "context.innerHTML". SearchResult and
 * SearchResultCollection are the data contracts for those records. LookupStyle must be set before
 * GetSelectedRecords runs, because it decides whether type names are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;


// See https://msdn.microsoft.com/en-US/library/gg327947.aspx for details about Lookup Views settings

using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Options are plain settable properties with no validation; every read of Uri turns them into
    /// a dialog address, and LookupStyle also steers how results are read back.
    /// </summary>
    public class CRMSearchDialogWrapper
    {
        public CRMSearchDialogWrapper(string inServerWithOrgname)
        {
            ServerWithOrgname = inServerWithOrgname.TrimEnd('/');
            // Starting with an empty list lets the Uri getter loop without a null check; an empty
            // list still writes "&ObjectTypes=" with no value.
            objecttypes = new List<int>();
            DefaultViewId = new Guid("00000000-0000-0000-0000-000000000000");
        }

        public string ServerWithOrgname { get; set; }

        /// <summary>
        /// A relative path shared by all instances, appended after ServerWithOrgname and a single
        /// slash.
        /// </summary>
        private static string sValidationUrlFormat = "sfa/util/dlg/searchdialog.aspx";
        /// <summary>
        /// Parameters are always written in this fixed order, and booleans are written as "1" or
        /// "0". With defaults, for example, AllowFilterOff false and DefaultType 0 give
        /// "&amp;AllowFilterOff=0&amp;DefaultType=0".
        /// </summary>
        public Uri Uri { get
            {
                string url = sValidationUrlFormat;
                url += "?ServerUrl=";
                url += "&AllowFilterOff=" + (AllowFilterOff ? "1" : "0");
                url += "&DefaultType=" + DefaultType;
                Guid guid = DefaultViewId;
                url += "&DefaultViewId=" + guid.ToString();
                url += "&DisableQuickFind=" + (DisableQuickFind ? "1" : "0");
                url += "&DisableViewPicker=" + (DisableViewPicker ? "1" : "0");
                // Enum ToString yields the member name, so the URL carries "single" or "multi",
                // not 0 or 1.
                url += "&LookupStyle=" + LookupStyle.ToString();
                url += "&ShowNewButton=" + (ShowNewButton ? "1" : "0");
                url += "&ShowPropButton=" + (ShowPropButton ? "1" : "0");
                url += "&browse=" + (browse ? "1" : "0");
                // SearchText is appended as-is and only when it has text; otherwise the parameter
                // is left out entirely.
                if (!string.IsNullOrEmpty(SearchText))
                {
                    url += "&SearchText=" + SearchText;
                }
                // The codes are joined with commas and the last comma is trimmed: objecttypes {1,
                // 2} builds "1,2," and then "1,2".
                string typesStr = string.Empty;
                foreach (int inObjType in objecttypes)
                {
                    typesStr += inObjType + ",";
                }
                url += "&ObjectTypes=" + typesStr.TrimEnd(',');

                // The Uri constructor throws UriFormatException unless ServerWithOrgname is an
                // absolute address, so it must include the scheme.
                return new Uri(ServerWithOrgname + "/" + url);
            }
        }

        public bool AllowFilterOff { get; set; }
        public int DefaultType { get; set; }
        public Guid DefaultViewId { get; set; }
        public bool DisableQuickFind { get; set; }
        public bool DisableViewPicker { get; set; }
        /// <summary>
        /// With multi, GetSelectedRecords also reads a type name for each record; with single,
        /// ObjectTypeName stays null.
        /// </summary>
        public enum eViewStyle
        {
            single = 0,
            multi = 1
        }
        public eViewStyle LookupStyle { get; set; }
        public bool ShowNewButton { get; set; }
        public bool ShowPropButton { get; set; }
        public bool browse { get; set; }
        /// <summary>
        /// Must not be null when Uri is read, because the getter iterates it directly.
        /// </summary>
        public List<int> objecttypes { get; set; }
        public string SearchText { get; set; }

        /// <summary>
        /// Returns the picked records, or an empty list when the dialog gave none. It returns null
        /// when any step outside the per-record handlers fails and Debugger.ThrowOnException is
        /// false. A record that fails to parse is logged and skipped, so the list can be shorter
        /// than the dialog's selection.
        /// </summary>
        [MethodName("GetSelectedRecords")]
        public List<SearchResult> GetSelectedRecords(object inWebBrowser)
        {
            object wnd = null;
            MethodInfo invoker = null;

            List<SearchResult> results = new List<SearchResult>();

            #region Debug stuff
            // A debugger session exists only while debugging is active, and every log call below
            // checks both conditions again, so logging is optional on every path.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod().Name);
                if (debugger != null)
                {
                    debugger.Information("Preparing to fetch current selection");
                }
            }
            #endregion

            // Passed to StopMemberDebugging in the finally block, so its last assigned value
            // becomes the closing debug message.
            string debugmessage = string.Empty;

            List<SearchResult> response = null;
            try
            {
                // "System.__ComObject" is the runtime type name of a COM wrapper. In that case
                // InvokeScript is looked up on the browser object itself; otherwise it is looked
                // up on the object returned by its public Document property. Both lookups require
                // the exact signature (string, object[]).
                if (inWebBrowser.GetType().ToString() == "System.__ComObject")
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Running in Explorer bubble - going for modern approach");
                    }
                    invoker = inWebBrowser.GetType().GetMethod("InvokeScript", BindingFlags.Instance | BindingFlags.Public, null, new Type[] { typeof(string), typeof(Object[]) }, null);
                    wnd = inWebBrowser;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Not running in Explorer bubble - going for non-modern approach");
                    }

                    // If the object has no public Document property, GetProperty returns null and
                    // GetValue throws NullReferenceException, which the outer catch handles like
                    // any other failure.
                    object document = inWebBrowser.GetType().GetProperty("Document", BindingFlags.Instance | BindingFlags.Public).GetValue(inWebBrowser, null);
                    wnd = document;
                    if (document != null)
                    {
                        invoker = document.GetType().GetMethod("InvokeScript", BindingFlags.Instance | BindingFlags.Public, null, new Type[] { typeof(string), typeof(Object[]) }, null);
                    }
                }

                // Both guards throw into the outer catch, so a caller sees either null or the
                // rethrown exception, never a partial list.
                if (wnd == null)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Unable to retrieve parent window/document");
                    }
                    throw new ArgumentNullException("Unable to retrieve parent window/document");
                }

                if (invoker == null)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Unable to retrieve script invoker");
                    }
                    throw new ArgumentNullException("Unable to retrieve script invoker");
                }

                #region Debug stuff
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("Checking JavaScript engine");
                }
                #endregion
                // The first call passes "context". A non-null answer selects one of the two
                // script-based paths; a null answer falls through to the innerHTML path at the
                // bottom.
                object response_first_line = invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "context" } });
                if (response_first_line != null)
                {
                    #region Debug stuff
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("preparing to fetch: " + response_first_line.ToString());
                    }
                    #endregion
                    string json = null;
                    // -1 marks JSON mode. Only the log branch below overwrites it, and the later
                    // check uses it to choose between per-index reading and JSON parsing.
                    int resultscount = -1;
                    #region Debug stuff
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Fetching number of CRM result items");
                    }
                    #endregion
                    // A null answer to the "Console.log" probe means the "context" answer itself
                    // is treated as the JSON text; any other answer means the records are read one
                    // by one after fetching a count.
                    if (invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "Console.log" } }) == null)
                    {
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("No loggin capacity, so parsing dialogue JSON result");
                        }
                        #endregion
                        json = response_first_line.ToString();
                    }
                    else
                    {
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Log mode on - seeing number of result");
                        }
                        #endregion
                        // The unboxing cast needs a boxed int. Any other returned type throws
                        // InvalidCastException into the outer catch, which fails the whole call
                        // rather than one record.
                        resultscount = (int)invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "Console.logCount" } });
                    }

                    if (resultscount != -1)
                    {
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Result came in Console.log - fetching results one by one");
                        }
                        #endregion
                        // Each record is read through indexed keys: for r = 2 the keys are
                        // "Console.log_2_name", "Console.log_2_type" and "Console.log_2_id". A
                        // count of 0 skips the loop and returns an empty list.
                        for (int r = 0; r < resultscount; r++)
                        {
                            // The catch is per record: a null answer, a non-numeric type or a
                            // malformed Guid drops only that record, and the loop continues with
                            // the next index.
                            try
                            {
                                #region Debug stuff
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("Preparing to fetch result #" + r);
                                }
                                #endregion

                                string name = (string)invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "Console.log_" + r + "_name" } }).ToString();
                                int type = int.Parse(invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "Console.log_" + r + "_type" } }).ToString());
                                Guid id = new Guid((string)invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "Console.log_" + r + "_id" } }).ToString());

                                #region Debug stuff
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("Name : " + name);
                                    debugger.Information("Type: " + type);
                                    debugger.Information("Guid: " + id);
                                }
                                #endregion

                                SearchResult result = new SearchResult()
                                {
                                    DisplayName = name,
                                    ObjectTypeCode = type,
                                    Id = id
                                };

                                // The extra "_typename" call is made only for multi lookups.
                                if (LookupStyle == eViewStyle.multi)
                                {
                                    #region Debug stuff
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Preparing to fetch type name");
                                    }
                                    #endregion
                                    result.ObjectTypeName = (string)invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "Console.log_" + r + "_typename" } }).ToString();
                                    #region Debug stuff
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Fetched: " + result.ObjectTypeName);
                                    }
                                    #endregion
                                }

                                results.Add(result);
                            }
                            catch (Exception ex)
                            {
                                #region Debug stuff
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Error("Unable to fetch single result, due to: ", ex);
                                }
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Fetching from JSON response");
                        }
                        #endregion
                        // FromJson turns the "context" text into items whose type and id are
                        // strings; they are parsed below with int.Parse and the Guid constructor.
                        JsonSearchDialogResults sdr = JsonSearchDialogResults.FromJson(json);
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Fetched " + sdr.items.Count + " from JSON");
                        }
                        #endregion
                        if (sdr != null)
                        {
                            foreach (JsonSearchDialogItem sdi in sdr.items)
                            {
                                // As in the per-index path, a record whose type or id cannot be
                                // parsed is logged and skipped without stopping the other records.
                                try
                                {
                                    #region Debug stuff
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Fetching");
                                    }
                                    #endregion

                                    #region Debug stuff
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Name : " + sdi.name);
                                        debugger.Information("Type: " + sdi.type);
                                        debugger.Information("Guid: " + sdi.id);
                                    }
                                    #endregion

                                    SearchResult result = new SearchResult()
                                    {
                                        DisplayName = sdi.name,
                                        ObjectTypeCode = int.Parse(sdi.type),
                                        Id = new Guid(sdi.id)
                                    };

                                    if (LookupStyle == eViewStyle.multi)
                                    {
                                        result.ObjectTypeName = sdi.typename;
                                    }

                                    results.Add(result);
                                }
                                catch (Exception ex)
                                {
                                    #region Debug stuff
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Error("Unable to fetch single result, due to: ", ex);
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This fallback runs when "context" returned null. Both a null result and the
                    // literal string "null" count as no response, which leaves the empty list in
                    // place.
                    object docrespns = invoker.Invoke(wnd, new object[] { "etn_JavaScriptLanguage", new object[] { "context.innerHTML" } });
                    if (docrespns != null && docrespns.ToString() != "null")
                    {
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Fetching from //HTML/body/div#route/pre - containing: " + docrespns);
                        }
                        #endregion
                        string json = docrespns.ToString();
                        // The serializer maps the JSON through the DataMember names, so it expects
                        // text shaped like
                        // {"items":[{"id":"...","type":1,"name":"...","typename":"..."}]}. The
                        // result replaces the list built so far.
                        results = (new DataContractJsonSerializer(typeof(SearchResultCollection)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json))) as SearchResultCollection).items;
                    }
                    else
                    {
                        #region Debug stuff
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Got no response at all, sorry..");
                        }
                        #endregion
                    }
                }

                // response is assigned only after every branch has finished, so the catch block
                // can still return null after any failure.
                response = results;

                #region Debug stuff
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (response != null)
                    {
                        // List<T>.ToString gives the type name, so this message does not list the
                        // returned records.
                        debugmessage = "Returning: " + response.ToString();
                    }
                    else
                    {
                        debugmessage = "Returning null";
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                #region Debug stuff
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                    {
                        debugger.InnerError(innerEx);
                    }
                    debugger.LastException = ex;
                }
                #endregion

                // When ThrowOnException is set, the caller receives the exception instead of null;
                // the finally block still closes the debug session.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }

                #region Debug stuff
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (response != null)
                    {
                        debugmessage = "Returning: ";
                    }
                    else
                    {
                        debugmessage = "Returning null.";
                    }
                }
                #endregion
                // null (rather than an empty list) tells callers that reading failed, as opposed
                // to a selection that was simply empty.
                response = null;
            }
            finally
            {
                #region Debug stuff
                // Runs on every exit, including a rethrow, so each StartMemberDebugging is paired
                // with a stop.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(debugmessage);
                }
                #endregion
            }
            return response;
        }

        /// <summary>
        /// The lowercase member names match the JSON keys read by the innerHTML path. The two
        /// script paths fill the same properties by hand instead.
        /// </summary>
        [DataContract]
        public class SearchResult
        {
            [DataMember(Name = "id")]
            public Guid Id { get; set; }

            [DataMember(Name = "type")]
            public int ObjectTypeCode { get; set; }

            [DataMember(Name = "name")]
            public string DisplayName { get; set; }

            [DataMember(Name = "typename")]
            public string ObjectTypeName { get; set; }
        }

        /// <summary>
        /// "items" is serialized under its member name. DataContractJsonSerializer does not run
        /// constructors, so the constructor's empty list only applies to instances created in code.
        /// </summary>
        [DataContract]
        public class SearchResultCollection
        {
            [DataMember]
            public List<SearchResult> items { get; set; }

            public SearchResultCollection()
            {
                items = new List<SearchResult>();
            }
        }
    }
}
