/*
 * Turns a resource into embedded content: a Uri is downloaded through the supplied handler and
 * returned as base64 text. HTML given as a string or StringBuilder is parsed with HtmlAgilityPack,
 * and elements carrying the dx.ars(-1282772237) attribute can have that value rewritten to inline
 * base64 bytes. The string path downloads through downloadSharepointFileHandler, gated by
 * FetchExternal.ExternalAuthenticationFilters. The StringBuilder path instead fetches CRM paths
 * using getBearerToken and getCrmBaseUri, and checks absolute addresses with IsCrmHost. Any other
 * input type yields null.
 */
using System;
using System.Linq;
using System.Text;
using HtmlAgilityPack;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class ExternalDataFetchProcessing
    {
        public static string ExecuteExternalDataFetch(object inResourceObj
                                                    , Encoding inEncoding
                                                    , Action<string> ensureSharepointConnection = null
                                                    , Func<string> getCrmBaseUri = null
                                                    , Func<string> getBearerToken = null
                                                    , Func<string, System.IO.MemoryStream> downloadSharepointFileHandler = null
                                                    , Action<string> debug = null)
        {
            //
            // single resource lookup
            //
            string outStr = null;
            Uri uri = null;
            if (inResourceObj is Uri) uri = (Uri)inResourceObj;
            
            if (uri != null)
            {
                System.IO.MemoryStream data = null;
                bool doAuth = false;
                // With filters enabled, a URI that matches no filter, or matches one marked with
                // '!', is handed back as its own text without any download. With filters disabled,
                // every URI is fetched.
                if (FetchExternal.ExternalAuthenticationFilters?.IsEnabled ?? false)
                {
                    if (FetchExternal.ExternalAuthenticationFilters.IsMatch(uri.ToString(), out doAuth))
                    {
                        if (!doAuth) return inResourceObj.ToString();
                    }
                    else return inResourceObj.ToString();
                }

                if (ensureSharepointConnection != null) ensureSharepointConnection(uri.ToString());
                // This check sits outside the try below, so a missing handler surfaces as an
                // exception to the caller rather than as a null result.
                if (downloadSharepointFileHandler == null) throw new Exception(dx.ars(-1282968211));

                // Any exception thrown while downloading or encoding is discarded, leaving outStr
                // null, which is then what a Uri input returns.
                try
                { if (debug != null) debug(dx.ars(-1282968239) + uri);

                    //Get the bytes..
                    data = downloadSharepointFileHandler(uri.ToString());
                    if (data != null)
                    {
                        if (debug != null) debug(dx.ars(-1282968274) + data.Length);

                        //Convert the bytes to a base64 string..
                        outStr = Convert.ToBase64String(data.ToArray());

                        if (debug != null) debug(dx.ars(-1282968295));

                        data.Dispose();
                        data.Close();
                    }
                    else if (debug != null) debug(dx.ars(-1282968074));
                }
                catch { }

            }

            //
            // attached html content processing
            //
            HtmlDocument htmlDoc = null;
            if (inResourceObj is string)
            {
                //
                // Load the input as an HTML document..
                //
                htmlDoc = null;
                try
                {
                    var newHtmlDoc = new HtmlDocument();
                    htmlDoc = newHtmlDoc;
                    htmlDoc.LoadHtml((string)inResourceObj);
                }
                catch (Exception e)
                {
                    if (debug != null) debug(dx.ars(-1282968110) + (string)inResourceObj);
                    // Load failures are logged, then rethrown with the full input and the parser
                    // message embedded in the new exception's text.
                    throw new Exception(dx.ars(-1282968142) + (string)inResourceObj + dx.ars(-1282657439) + e.Message + dx.ars(-1282622869));
                }

                if (debug != null) debug(dx.ars(-1282968456));

                #region USAGE: FIND ALL IMAGES AND RETRIEVE THE SRC URL'S..
                //
                // LOOP THROUGH ALL OF THE IMAGES, RETRIEVING THE SRC URL'S..
                //
                foreach (var item in htmlDoc.DocumentNode.DescendantsAndSelf().Where(x => x.Attributes.Contains(dx.ars(-1282772237))))
                {
                    //
                    // DETERMINE IF THE CURRENT IMAGE SHOULD AUTHENTICATE
                    //
                    var srcUrl = item.Attributes[dx.ars(-1282772237)].Value.ToString();

                    // An element is processed when filters are disabled, or when its value matches
                    // a filter that authenticates. With filters enabled, unmatched or '!' sources
                    // stay as they are.
                    bool doAuthenticate = false;
                    if (!(FetchExternal.ExternalAuthenticationFilters?.IsEnabled ?? false)
                     || (FetchExternal.ExternalAuthenticationFilters.IsMatch(srcUrl, out doAuthenticate) && doAuthenticate != false)
                     )
                    {

                        if (ensureSharepointConnection != null) ensureSharepointConnection(srcUrl);

                        //
                        // GET THE IMAGE FROM SHAREPOINT..
                        //
                        System.IO.MemoryStream imageIn = null;
                        // No partial document is returned: the first null or empty download
                        // throws, and elements already rewritten are lost with it.
                        if (((imageIn = downloadSharepointFileHandler(srcUrl)) == null) || (imageIn.Length == 0L))
                        {
                            //
                            // THIS IS HANDLED TO RETURN A SHARP ERROR BACK TO THE PDF BUILD OUTPUT..
                            //
                            if (debug != null) debug(dx.ars(-1282968481) + srcUrl + dx.ars(-1282968546));
                            throw new Exception(dx.ars(-1282968415) + srcUrl + dx.ars(-1282978963));
                        }

                        // The MIME type comes from the last non-empty segment after splitting on
                        // '/'; for example, a value ending in logo.png maps to image/png. A value
                        // with no such segment makes Last() throw.
                        var fileMimeType = System.Web.MimeMapping.GetMimeMapping(srcUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Last());

                        //
                        // UPDATE THE COLLECTION ITEM TO POINT TO THE LOCAL IMAGE BYTES CONVERTED BACK TO A BASE64 STRING
                        //
                        item.Attributes[dx.ars(-1282772237)].Value = dx.ars(-1282979013) + fileMimeType + dx.ars(-1282979065) + Convert.ToBase64String(imageIn.ToArray());

                    }
                }

                // With an encoding, the document is saved as bytes in that encoding and decoded
                // back with it; without one, it is written straight to a StringWriter.
                var outDoc = new System.IO.MemoryStream();
                if (inEncoding != null)
                {
                    htmlDoc.OptionDefaultStreamEncoding = inEncoding;
                    htmlDoc.Save(outDoc);
                    return inEncoding.GetString(outDoc.ToArray());
                }
                var outWriter = new System.IO.StringWriter();
                htmlDoc.Save(outWriter);
                return outWriter.ToString();

                #endregion USAGE: FIND ALL IMAGES AND RETRIEVE THE SRC URL'S..
            }
            else if (inResourceObj is StringBuilder)
            {
                //
                // Load the input as an HTML document..
                //
                var html = ((StringBuilder)inResourceObj).ToString();
                htmlDoc = null;
                try
                {
                    htmlDoc = new HtmlDocument();
                    htmlDoc.LoadHtml(html);
                }
                catch (Exception e)
                {
                    if (debug != null) debug(dx.ars(-1282968110) + html);
                    throw new Exception(dx.ars(-1282968142) + html + dx.ars(-1282657439) + e.Message + dx.ars(-1282622869));
                }

                if (debug != null) debug(dx.ars(-1282968456));

                #region USAGE: FIND ALL IMAGES AND RETRIEVE THE SRC URL'S..
                //
                // LOOP THROUGH ALL OF THE IMAGES, RETRIEVING THE SRC URL'S..
                //
                foreach (var item in htmlDoc.DocumentNode.DescendantsAndSelf().Where(x => x.Attributes.Contains(dx.ars(-1282772237))))
                {
                    //
                    // DETERMINE IF THE CURRENT IMAGE SHOULD POINT TO EXTERNAL CONTENT (E.G. LAYOUT CONTENT) AND
                    // EMBED THE BYTES WITHIN THE HTML
                    //
                    var srcUrl = item.Attributes[dx.ars(-1282772237)].Value.ToString();

                    if (debug != null) debug(dx.ars(-1282979050) + srcUrl);

                    // LastOrDefault is used here so that a value with no segment gives an empty
                    // name instead of throwing.
                    var fileMimeType = System.Web.MimeMapping.GetMimeMapping(srcUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty);

                    #region CHECK IF THE IMAGE SHOULD QUERY CRM FOR ASSETS
                    /*
                     * NOTE: 17/05/2018 ADDED SUPPORT FOR FETCHING OBJECTS FROM CRM USING THE CRM OAUTH TOKEN
                    */
                    Uri srcUri = null;
                    if (Uri.TryCreate(srcUrl, UriKind.RelativeOrAbsolute, out srcUri))
                    {
                        string authToken = null;
                        string crmBaseUri = null;

                        // The prefix test looks only at the path of an absolute URI, or at the raw
                        // relative text, with leading slashes trimmed and case ignored.
                        if ((srcUri.IsAbsoluteUri ? srcUri.AbsolutePath : srcUri.ToString()).TrimStart(new char[] { '/' }).StartsWith(dx.ars(-1282978835), StringComparison.OrdinalIgnoreCase))
                        {
                            if (debug != null) debug(dx.ars(-1282978819));
                            // Any failure from either delegate, including calling one that was not
                            // supplied, is replaced by a single generic exception that does not
                            // carry the original cause.
                            try
                            {
                                authToken = getBearerToken();
                                crmBaseUri = getCrmBaseUri();
                            }
                            catch { throw new Exception(dx.ars(-1282978908)); }

                            // A relative value is appended to crmBaseUri by plain string
                            // concatenation, untrimmed, so the two together must supply the
                            // separator between base and path.
                            string fullUri = string.Empty;
                            if (srcUri.IsAbsoluteUri)
                            {
                                // An absolute source whose scheme, host or port differs from the
                                // CRM base address is skipped and keeps its original value.
                                if (!IsCrmHost(srcUri, crmBaseUri)) continue;
                                fullUri = srcUri.ToString();
                            }
                            else fullUri = crmBaseUri + srcUri.ToString();

                            if (debug != null) debug(dx.ars(-1282979256) + fullUri);
                            
                            // The request carries the bearer token, and its raw response bytes
                            // become the new attribute value. The MIME type taken from the file
                            // name is overwritten with the fixed value from dx.ars(-1282663880).
                            var image = ALVORIA.CrmDataProvider.WebApi.CRM.DynamicsWebRequest.Create(fullUri, authToken, dx.ars(-1282659896)).ExecuteRaw();
                            fileMimeType = dx.ars(-1282663880);
                            item.Attributes[dx.ars(-1282772237)].Value = dx.ars(-1282979013) + fileMimeType + dx.ars(-1282979065) + Convert.ToBase64String(image.ToArray());

                        }
                    }
                    #endregion
                }

                var outDoc = new System.IO.MemoryStream();
                if (inEncoding != null)
                {
                    htmlDoc.OptionDefaultStreamEncoding = inEncoding;
                    htmlDoc.Save(outDoc);
                    return inEncoding.GetString(outDoc.ToArray());
                }
                else htmlDoc.Save(outDoc);

                // Without an encoding, the saved bytes are decoded as ASCII, so any byte above
                // 0x7F comes back as '?'.
                return (new ASCIIEncoding()).GetString(outDoc.ToArray());

                #endregion USAGE: FIND ALL IMAGES AND RETRIEVE THE SRC URL'S..
            }

            return outStr;

        }

        /// <summary>
        /// Parses the base address as absolute and compares only scheme, host and port, ignoring
        /// case; an unparsable base returns false. For example, a source matching the base's scheme
        /// and host but not its port is not a CRM host.
        /// </summary>
        private static bool IsCrmHost(Uri inUri, string inCrmBaseUri)
        {
            Uri baseUri;
            return Uri.TryCreate(inCrmBaseUri, UriKind.Absolute, out baseUri)
                && Uri.Compare(inUri, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
