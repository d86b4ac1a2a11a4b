/*
 * Rewrites values in FetchXML result text by passing them to a caller-supplied file handler,
 * guided by elements in the matching FetchXML request. PostProcessExternalLink parses both
 * documents and, for each request element that has child elements, finds result elements with the
 * same local name. One of the request element's attributes decides how each value is passed to the
 * handler, and the handler's answer is written back. ExtractbAssociatedLink walks up the request
 * tree to build a path that is written to the debug log. A static filter set shared by all callers
 * can be read or replaced as text through ExternalAuthenticationFiltersCSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using ALVORIA.CrmDataProvider.PerfectCoding;
using static ALVORIA.CrmDataProvider.WebService.FetchExternalRequest;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class FetchExternal
    {

        #region Optional Filters

        /// <summary>
        /// Because this is static, one filter set is shared by all callers and threads in the
        /// process.
        /// </summary>
        private static ExternalAuthenticationFilters _externalAuthenticationFilters = new ExternalAuthenticationFilters();


        public static ExternalAuthenticationFilters ExternalAuthenticationFilters { get => _externalAuthenticationFilters; private set => _externalAuthenticationFilters = value; }

        public static string ExternalAuthenticationFiltersCSV
        {
            get => ExternalAuthenticationFilters.ToString();
            set
            {
                // A null string resets to a new default filter set instead of parsing. Any other
                // value is handed to Parse, and anything it throws reaches the caller.
                if (value == null)
                {
                    ExternalAuthenticationFilters = new ExternalAuthenticationFilters();
                    return;
                }
                ExternalAuthenticationFilters = ExternalAuthenticationFilters.Parse(value);
            }
        }
        #endregion

        #region AST Paternized DOT

        /// <summary>
        /// Extract associated links from <see cref="XElement"/> 
        /// </summary>
        private static string ExtractbAssociatedLink(XElement inElementTofollow)
        {
            // Null ends the recursion, so climbing past the root yields an empty string.
            if (inElementTofollow == null) return string.Empty;

            string remoteBasePath = inElementTofollow.Attribute(XName.Get(dx.ars( -1282979116), string.Empty))?.Value;
            string remoteAltPath = inElementTofollow.Attribute(XName.Get(dx.ars( -1282523657), string.Empty))?.Value;
            string docLibName = inElementTofollow.Attribute(XName.Get(dx.ars( -1282458947), string.Empty))?.Value;

            // For a LOCAL_SOURCE element, whichever of the two path attributes is present wins,
            // the first if both are. With neither, the parent's path plus a backslash and the
            // third attribute is used: a parent path "lib" and third attribute "Docs" give
            // "lib\Docs". Any other element uses its own path attributes or inherits its parent's
            // path unchanged.
            if (ExtensionsCO.Eq(inElementTofollow.Name.LocalName, "LOCAL_SOURCE"))
            {
                string localPath = remoteBasePath ?? remoteAltPath;
                if (localPath == null)
                {
                    localPath = ExtractbAssociatedLink(inElementTofollow.Parent) + "\\" + docLibName;
                }
                return localPath;
            }

            string linkPath = remoteBasePath ?? remoteAltPath;
            if (linkPath == null)
            {
                linkPath = ExtractbAssociatedLink(inElementTofollow.Parent);
            }

            return linkPath;
        }

        /// <summary>
        /// Process FetchXMLResult(s) file contents
        /// </summary>
        public static string PostProcessExternalLink(ref string inFetchResult, ref string inFetchXmlRequest, object pDataPassThrough, Func<object, object, Encoding, string> ExternalFileHandler, IDebugger inDebug = null)
        {
            try
            {
                inDebug?.Information(dx.ars(-1282979168));

                // The result comes back untouched when there is no handler. It is also untouched
                // when the request text does not contain a marker string, matched without regard
                // to case, past its first character.
                if (ExternalFileHandler == null) return inFetchResult;

                if (inFetchXmlRequest.IndexOf( dx.ars( -1282979200), StringComparison.OrdinalIgnoreCase) <= 0) return inFetchResult;

                inDebug?.Information(dx.ars(-1282979183));

                XDocument inFetchXmlRequestDoc = XDocument.Parse(inFetchXmlRequest, LoadOptions.None);
                XDocument inFetchResultDoc = XDocument.Parse(inFetchResult, LoadOptions.None);

                // Errors are collected instead of thrown, so every element is tried before the
                // method fails as a whole.
                List<Exception> Uploaderrors = new List<Exception>();
                List<XElement> NodeToRemove = new List<XElement>();

                if (inDebug != null) inDebug.Information(dx.ars( -1282979457));

                // Only request elements that have child elements drive the rewrite.
                IEnumerable<XElement> relaventFields = inFetchXmlRequestDoc.Root.Descendants().Where(k => k.HasElements);
                foreach (XElement li_ec in relaventFields)
                {
                    try
                    {
                        // The encoding stays null when the charset attribute is absent, blank or
                        // not accepted by Encoding.GetEncoding; the handler then receives null.
                        Encoding encoding = default;

                        var charSet = li_ec.Attribute(dx.ars( -1282979538))?.Value;
                        if (!string.IsNullOrWhiteSpace(charSet))
                        {
                            try
                            {
                                encoding = Encoding.GetEncoding(charSet);
                            }
                            catch
                            {
                            }
                        }

                        // Trimming removes leading and trailing dots from the path, which is only
                        // written to the debug log.
                        var linkRoot = ExtractbAssociatedLink(li_ec).Trim('.');
                        if (inDebug != null) inDebug.Information( dx.ars(-1282979527) + linkRoot);

                        // Matches result elements whose parent passes IsIdentical against the
                        // request element's parent and whose local name equals the request
                        // element's.
                        foreach (var li_Result in inFetchResultDoc.Root.Descendants().Where(d => d.Parent.IsIdentical(li_ec.Parent) && d.Name.LocalName == li_ec.Name.LocalName))
                        {
                            try
                            {
                                // Blank values are skipped, not treated as errors.
                                if (string.IsNullOrWhiteSpace(li_Result.Value))
                                {
                                    if (inDebug != null) inDebug.Information(dx.ars(-1282979350) + li_Result.Name.LocalName + " value was null or empty");
                                    continue;
                                }

                                if (inDebug != null) inDebug.Information(dx.ars(-1282979406) + li_Result.Value);

                                string newUrl = null;
                                bool modfiyOrignal = false;
                                // A missing mode attribute throws here and is recorded as an error
                                // for this value. The first two modes hand the raw text or a
                                // StringBuilder to the handler and overwrite the value with its
                                // reply. Any other mode needs an absolute URI, or the Uri
                                // constructor throws.
                                if (li_ec.Attribute(dx.ars( -1282979131)).Value.Equals(dx.ars(-1282979738), StringComparison.OrdinalIgnoreCase))
                                {
                                    newUrl = ExternalFileHandler?.Invoke(li_Result.Value, pDataPassThrough, encoding);
                                    modfiyOrignal = true;
                                }
                                else if (li_ec.Attribute(dx.ars( -1282979131)).Value.Equals(dx.ars(-1282979731), StringComparison.OrdinalIgnoreCase))
                                {
                                    newUrl = ExternalFileHandler?.Invoke(new StringBuilder(li_Result.Value), pDataPassThrough, encoding);
                                    modfiyOrignal = true;
                                }
                                else
                                {
                                    newUrl = ExternalFileHandler?.Invoke(new Uri(li_Result.Value, UriKind.Absolute), pDataPassThrough, encoding);
                                }

                                if (!string.IsNullOrWhiteSpace(newUrl))
                                {
                                    if (modfiyOrignal)
                                    {
                                        li_Result.Value = newUrl;
                                    }
                                    else
                                    {
                                        // In URI mode, the element takes the handler's reply. A
                                        // copy holding the old value, named with a fixed suffix,
                                        // is added to the same parent.
                                        var currentUri = li_Result.Value;
                                        li_Result.Value = newUrl;
                                        XElement newencElem = new XElement(li_Result);
                                        newencElem.Name = XName.Get(li_Result.Name.LocalName + dx.ars( -1282979776), li_Result.Name.NamespaceName);
                                        newencElem.Value = currentUri;
                                        li_Result.Parent.Add(newencElem);
                                        if (inDebug != null) inDebug.Information( dx.ars( -1282979758) + li_Result.Value?.Length);
                                        if (string.IsNullOrWhiteSpace(li_Result.Value))
                                        {
                                            if (!NodeToRemove.Contains(li_Result)) NodeToRemove.Add(li_Result);
                                        }
                                    }
                                }
                                else
                                {
                                    // A blank reply from the handler counts as a failure for this
                                    // value.
                                    throw new Exception( dx.ars(-1282979829) + li_Result.Name.LocalName + dx.ars( -1282853690) + li_Result.Value + dx.ars(-1282979611));
                                }
                            }
                            catch (Exception ex)
                            {
                                Uploaderrors.Add(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (inDebug != null) inDebug.Error( dx.ars(-1282979635), ex);
                        Uploaderrors.Add(ex);
                    }
                }

                // If anything failed, no text is returned: all errors are thrown together,
                // carrying the first one's message.
                if (Uploaderrors.Count > 0) throw new AggregateException(Uploaderrors.First().Message, Uploaderrors);

                // Removals wait until enumeration is over, since removing nodes while the lazy
                // Descendants query runs would disturb it.
                foreach (XElement itemCire in NodeToRemove) itemCire.Remove();
                // The result is re-serialised by LINQ to XML, which indents it and drops any XML
                // declaration. Its text may therefore differ from the input beyond the rewritten
                // values.
                return inFetchResultDoc.ToString();

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
