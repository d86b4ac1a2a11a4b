/*
 * Sends relationship and batch requests to a CRM organization service through a shared, escalating
 * retry sequence, and rewrites fetch results so that image placeholders carry base64 image data
 * read back from the server. Each service call is bracketed the same way: when
 * _initParams.ImpersonateCaller is set, the proxy's CallerId is set to CrmUser.UserId, and
 * _currentUserId is restored after success. The trace object from the PerfectCoding debugger is
 * handed to CrmService2011Handler before the first attempt. On failure the sequence is a 200 ms
 * pause and one retry, then an attempt under channelConstructorLock that reconnects through
 * ConnectCRMServiceWithParameters if it fails, then another attempt, then SwapManager analysis and
 * a final attempt. Retries happen only when ManagedConnection.Instance.RetryOnConnectionError is
 * true.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;


namespace ALVORIA.CrmDataProvider.WebService
{
    public partial class CrmService2011 : ALVORIA.CrmDataProvider.Interfaces.ICrmCommunication
    {
        /// <summary>
        /// Returns inFetchResult unchanged unless it holds an image or binaryfile marker and a
        /// re-query returns exactly one entity per result row. In that case the placeholders are
        /// filled with base64 image data. Rows are paired with entities by position, so sourceQuery
        /// is expected to describe the same rows, in the same order, as inFetchResult.
        /// </summary>
        public string PostProcessImageLinks(string inFetchResult, string sourceQuery)
        {
            // Checks the raw text for the markers before paying for two XML parses and a server
            // round trip. A marker found at index 0 does not count as a match.
            if (inFetchResult.IndexOf("<image>") > 0 || inFetchResult.IndexOf("<binaryfile>") > 0)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(inFetchResult);

                // Only these three lowercased entity names get an entityimage attribute in the
                // rewritten query. The comparison uses the lowercased value of the parent
                // element's name attribute.
                List<string> entityImageNames = new List<string>(new string[] { "account", "contact", "systemuser" });

                XmlDocument srcDoc = new XmlDocument();
                srcDoc.LoadXml(sourceQuery);

                // The first pass strips every named attribute element whose name does not contain
                // entityimage, ignoring case, so the re-query asks only for image columns. For
                // example, name="fullname" is removed, while name="EntityImage" stays.
                foreach (XmlNode node in XmlHelper.FindNodes("attribute", srcDoc.ChildNodes, true))
                {
                    // Attribute elements that have no name attribute are skipped, so they survive
                    // this pass and are handled by the second pass.
                    if (node.Attributes["name"] == null) continue;
                        if (!node.Attributes["name"].Value.ToString().ToLower().Contains("entityimage"))
                        {
                            node.ParentNode.RemoveChild(node);
                        }
                }


                List<string> addedAttributes = new List<string>();
                // The second pass removes each remaining attribute element. When its parent's name
                // is account, contact or systemuser, it appends a plain entityimage attribute to
                // that parent instead. The parent is captured before removal because RemoveChild
                // detaches the node and clears its ParentNode.
                foreach (XmlNode node in XmlHelper.FindNodes("attribute", srcDoc.ChildNodes, true))
                {
                    XmlNode imageAttribute = node;
                    XmlNode parent = imageAttribute.ParentNode;

                    parent.RemoveChild(imageAttribute);

                    // Any exception while handling one node is swallowed, and the loop moves on to
                    // the next node.
                    try
                    {
                        if (parent.Attributes["name"] != null)
                        {
                            string entity = parent.Attributes["name"].Value.ToLower();

                            if (entityImageNames.Contains(entity))
                            {
                                XmlNode newAttribute = srcDoc.CreateElement("attribute");
                                XmlAttribute attrName = srcDoc.CreateAttribute("name");
                                attrName.Value = "entityimage";
                                newAttribute.Attributes.Append(attrName);
                                parent.AppendChild(newAttribute);
                                // addedAttributes records the literal name entityimage once per
                                // element added, so it can hold duplicates. Only membership is
                                // tested later, so the duplicates have no effect.
                                addedAttributes.Add(attrName.Value);
                            }
                        }
                    }
                    catch
                    {

                    }
                }


                // The server converts the rewritten FetchXML into a QueryExpression, which is then
                // run with RetrieveMultiple. Neither call goes through the retry sequence used by
                // the methods below, so their exceptions go straight to the caller.
                OrganizationRequest req = new FetchXmlToQueryExpressionRequest { FetchXml = srcDoc.OuterXml };
                QueryExpression q = ((FetchXmlToQueryExpressionResponse)this.CreateProxyInstance().Execute(req)).Query;
                EntityCollection r = CreateProxyInstance().RetrieveMultiple(q);
                // Result rows are the children of xDoc.FirstChild. The merge runs only when the
                // entity count equals the row count and is non-zero; otherwise the original text
                // is returned unchanged. For example, 3 entities against 3 rows proceeds, while 3
                // against 2, or 0 against 0, falls through to the final return.
                if (r.Entities.Count == xDoc.FirstChild.ChildNodes.Count && r.Entities.Count > 0)
                {
                    object foundImage = null;
                    int c = 0;

                    // Entity number c is paired with result row number c, so the merge depends on
                    // both queries returning rows in the same order.
                    foreach (var entitiy in r.Entities)
                    {
                        XmlNode node = xDoc.FirstChild.ChildNodes[c];
                        c++;
                        string keyUsed = null;

                        foreach (KeyValuePair<string, object> attribute in entitiy.Attributes)
                        {
                            // An attribute counts as an added image column when its key is in
                            // addedAttributes, or when the text after the first dot is. This
                            // covers aliased keys from linked entities; for example, key
                            // a.entityimage is tested as entityimage.
                            bool contains = false;
                            contains = addedAttributes.Contains(attribute.Key);

                            if (attribute.Key.IndexOf('.') > -1)
                            {
                                contains = contains || addedAttributes.Contains(attribute.Key.Substring(attribute.Key.IndexOf('.') + 1));
                            }

                            if (contains)
                            {
                                // When the row has no element named after the key, a placeholder
                                // element with the text <image> is added, so the replacement loop
                                // further down finds it.
                                if (XmlHelper.FindNodeFlat(attribute.Key, node.ChildNodes) == null)
                                {
                                    // add node
                                    XmlNode newAttribute = xDoc.CreateElement(attribute.Key);
                                    newAttribute.InnerText = "<image>";

                                    node.AppendChild(newAttribute);
                                }
                            }

                            // A key with no matching element in the row ends the scan of this
                            // entity's attributes. Attributes listed after it are not examined, so
                            // an image column that comes later is not picked up.
                            XmlNode foundNode = XmlHelper.FindNodeFlat(attribute.Key, node.ChildNodes);
                            if (foundNode == null)
                            {
                                break;
                            }

                            // Guid values are compared with the row element's text after
                            // lowercasing and trimming braces. For example, {AB12…} and ab12…
                            // count as equal. A mismatch ends the scan of this entity's
                            // attributes.
                            if (attribute.Value is Guid)
                            {
                                if (foundNode.InnerXml.ToLower().Trim(new char[] { '{', '}' })
                                    != attribute.Value.ToString().ToLower().Trim(new char[] { '{', '}' }))
                                {
                                    break;
                                }
                            }
                            else if (attribute.Value is string)
                            {
                                // string
                            }
                            else if (attribute.Value is byte[])
                            {
                                // byte[]
                                if (attribute.Key.ToLower().Contains("entityimage"))
                                {
                                    // A direct byte array under a key containing entityimage
                                    // becomes the image to write. A later match in the same entity
                                    // replaces it.
                                    keyUsed = attribute.Key;
                                    foundImage = attribute.Value;
                                }
                            }
                            else if (attribute.Value is AliasedValue)
                            {
                                // aliased base64
                                AliasedValue a = (AliasedValue)attribute.Value;
                                // Linked-entity columns arrive as AliasedValue. The wrapped value
                                // must be a byte array, and the underlying attribute name must
                                // contain entityimage. keyUsed keeps the aliased key so that the
                                // placeholder lookup uses the row's element name.
                                if (a.Value is byte[] && a.AttributeLogicalName.ToLower().Contains("entityimage"))
                                {
                                    keyUsed = attribute.Key;
                                    foundImage = a.Value;
                                }
                            }
                        }

                        if (foundImage != null)
                        {
                            // The image bytes are encoded once and written into every placeholder
                            // named keyUsed whose text is <image>, searched recursively under the
                            // row.
                            string base64 = Convert.ToBase64String((byte[])foundImage);

                            foreach (XmlNode placeholderNode in XmlHelper.FindNodesByNameAndValue(keyUsed, "<image>", node.ChildNodes, true))
                            {
                                if (base64 != null)
                                {
                                    // For a key containing _binaryfile, the placeholder stays in
                                    // place and a new sibling element receives the base64 text.
                                    // The sibling's name is the lowercased key with _binaryfile
                                    // replaced by _filename; for example, key Doc_BinaryFile
                                    // produces element doc_filename.
                                    if (keyUsed.ToLower().Contains("_binaryfile"))
                                    {
                                        XmlNode imageFileNameNode = xDoc.CreateElement(keyUsed.ToLower().Replace("_binaryfile", "_filename"));
                                        imageFileNameNode.InnerText = base64;
                                        placeholderNode.ParentNode.AppendChild(imageFileNameNode);
                                    }
                                    else
                                    {
                                        // For any other key, the placeholder's own text is
                                        // replaced by the base64 string.
                                        placeholderNode.InnerText = base64;
                                    }
                                }
                                else
                                {
                                    placeholderNode.ParentNode.RemoveChild(placeholderNode);
                                }
                            }
                        }
                    }
                    // Returns the reserialized result document with all merged image data. Rows
                    // without an image keep any <image> placeholders that were added.
                    return xDoc.OuterXml;
                }
            }

            // Reached when there is no marker or the entity and row counts differ; the caller gets
            // the input text untouched.
            return inFetchResult;
        }

        /// <summary>
        /// Forwards to Fetch, passing true as its second argument and the optional impersonation
        /// user, and returns whatever Fetch returns.
        /// </summary>
        [MethodName("FetchImageAware")]
        public string FetchImageAware(string inFetchXmlStatement, Guid? inImpersonateAsUser = null)
        {
            return Fetch(inFetchXmlStatement, true, inImpersonateAsUser);
        }

        /// <summary>
        /// Always ends by throwing. When the SOAP detail mentions AttributeIsNull, it throws a
        /// fixed user-facing message that wraps e; otherwise it throws a new Exception carrying
        /// only strFehler. e.Detail must be non-null, because its InnerXml is read first.
        /// </summary>
        [MethodName("f_Error")]
        protected void f_Error(SoapException e, string strParameter1, string strParameter2, string strFehler)
        {
            // trace is null whenever debugging is off, which is why every trace call below tests
            // both conditions.
            var trace = Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("f_Error", (string)null) : null;

            try
            {
                if (e.Detail.InnerXml.ToString().IndexOf("AttributeIsNull") != -1)
                {
                    throw new Exception("Votre navigateur a exp" + (char)233 + " Veuillez actualiser la page", e);
                }

                // The full diagnostic text, built from e and both parameters, is assembled here
                // but written only to the trace, and only while debugging is active.
                string strErrorText = "Error: Detail: " + e.Detail.InnerXml + "Source: " + e.Source + " InnerException: " + e.InnerException
                        + " SOAP-Exception: " + e.Detail + "; Reason: " + e.Code + "; StackTrace: " + e.StackTrace + " TargetSite: "
                        + e.TargetSite + " HelpLink: " + e.HelpLink + " Actor: " + e.Actor + "Message: " + e.Message
                        + " Parameter1 " + strParameter1 + " Parameter2" + strParameter2;
                string outputXml = "";
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive) outputXml = strErrorText;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information(outputXml);
                // The exception thrown here does not carry e as its inner exception, so callers
                // see only the strFehler text.
                throw new Exception(strFehler);

            }
            finally
            {
                // Closes the debugging scope even though both paths in the try block end by
                // throwing.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Unlike the SoapException overload, this one writes the exception details and both
        /// parameters to the trace and then returns normally.
        /// </summary>
        [MethodName("f_Error")]
        protected void f_Error(Exception e, string strParameter1, string strParameter2, string strFehler)
        {
            var trace = Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("f_Error", (string)null) : null;

            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("Error: Source: " + e.Source + " InnerException: " + e.InnerException
                        + "; StackTrace: " + e.StackTrace + " TargetSite: "
                        + e.TargetSite + " HelpLink: " + e.HelpLink + "Message: " + e.Message
                        + " Parameter1 " + strParameter1 + " Parameter2" + strParameter2);
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.StopMemberDebugging();
            }
        }

        
        #pragma warning disable 1591
        /// <summary>
        /// The body is empty, so calling this method has no effect.
        /// </summary>
        public void SetMetaDataAdditions(string loadAdditionalEntities)
        {
        }

        #region CRM SDK 4.0 compatibility


        #pragma warning disable 1591

        /// <summary>
        /// Links relatedEntities to record entityId of entityName through relationship, making at
        /// most five service calls through the retry sequence. A failure that escapes the sequence
        /// is logged. It is rethrown only when Debugger.ThrowOnException is set; otherwise the
        /// method returns normally, and the caller cannot tell it failed.
        /// </summary>
        [MethodName("Associate")]
        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            IDebugger trace = Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("Associate", (string)null) : null;

            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("Calling crmservice.Associate");

                try
                {
                    // With impersonation on, CallerId is set before every attempt and reset to _currentUserId
                    // after each success. A failed attempt leaves CallerId at CrmUser.UserId until
                    // the next reset.
                    if (_initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    var dbg = trace;

                    // Hands this call's trace object to CrmService2011Handler before the first
                    // attempt. The retries below do not set it again.
                    CrmService2011Handler.ThreadStaticDebugger = dbg;

                    this.CreateProxyInstance().Associate(entityName, entityId, relationship, relatedEntities);

                    if (_initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (ThreadAbortException)
                {
                    // ThreadAbortException is rethrown before the general catch, so an aborting
                    // thread is not retried.
                    throw;
                }
                catch (Exception ex)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("this.CreateProxyInstance().Associate() threw exception:" + ex.Message);

                    string s = "this.CreateProxyInstance().Associate() threw exception:" + ex.Message;

                    System.Diagnostics.Trace.WriteLine(s);

                    if (ex is SoapException && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("ex.Detail as XML: " + ((SoapException)(ex)).Detail.OuterXml);

                    if (ex.InnerException != null && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("ex.InnerException.Message:" + ex.InnerException.Message);

                    // With retry disabled, the first failure goes straight to the outer catch
                    // below, where ThrowOnException decides whether it reaches the caller.
                    if (ManagedConnection.Instance.RetryOnConnectionError == false)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                            trace.Information("RetryOnConnectionError==false => throwing exception...");

                        throw ex;
                    }
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("RetryOnConnectionError==true => retrying this.CreateProxyInstance().Associate()...");

                    try
                    {
                        // Second attempt, after a fixed 200 ms pause and without reconnecting.
                        int retryDelay = 200;

                        System.Threading.Thread.Sleep(retryDelay);

                        if (_initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }

                        this.CreateProxyInstance().Associate(entityName, entityId, relationship, relatedEntities);
                        if (_initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception retryEx)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("this.CreateProxyInstance().Associate() with tries=1 threw exception:" + retryEx.Message);
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("ex2.Message:" + retryEx.Message);
                        // object lock
                        try
                        {
                            // Third attempt, run while holding channelConstructorLock. If it
                            // fails, the connection is rebuilt from _initParams under the same
                            // lock, so the rebuild does not overlap other code that holds
                            // channelConstructorLock.
                            lock (channelConstructorLock)
                            {
                                try
                                {
                                    if (_initParams.ImpersonateCaller)
                                    {
                                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                    }
                                    this.CreateProxyInstance().Associate(entityName, entityId, relationship, relatedEntities);
                                    if (_initParams.ImpersonateCaller)
                                    {
                                        this.CreateProxyInstance().CallerId = _currentUserId;
                                    }
                                }
                                catch
                                {
                                    // The locked attempt's own exception is discarded here. An
                                    // exception from the reconnect itself leaves the lock and is
                                    // caught as reconnectEx.
                                    this.ConnectCRMServiceWithParameters(_initParams);
                                }
                            }
                            // Fourth attempt, outside the lock, on the possibly rebuilt
                            // connection. A failure here becomes reconnectEx.
                            if (_initParams.ImpersonateCaller)
                            {
                                this.CreateProxyInstance().CallerId = CrmUser.UserId;
                            }
                            this.CreateProxyInstance().Associate(entityName, entityId, relationship, relatedEntities);
                            if (_initParams.ImpersonateCaller)
                            {
                                this.CreateProxyInstance().CallerId = _currentUserId;
                            }
                        }
                        catch (Exception reconnectEx)
                        {
                            // The last attempt runs after SwapManager has seen the failure. If it
                            // fails too, reconnectEx is rethrown, not the newer error.
                            SwapManager.AnalyzeSwapRequest(reconnectEx);

                            try
                            {
                                if (_initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                this.CreateProxyInstance().Associate(entityName, entityId, relationship, relatedEntities);
                                if (_initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                throw reconnectEx;
                            }
                        }
                    }
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("this.CreateProxyInstance().Associate()");

                return;
            }
            catch (Exception ex)
            {
                // Logs the exception and each nested inner exception in turn, and stores it as the
                // trace's LastException for later inspection.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                {
                    trace.Error(ex);

                    for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                        trace.InnerError(innerEx);

                    trace.LastException = ex;
                }
                // With ThrowOnException off, the error is swallowed, and the method returns as if
                // the association had succeeded.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
                    throw ex;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                    trace.Information("Exception");

                return;
            }
            finally
            {
                // Closes the debugging scope on every exit path, including the rethrow above.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                    trace.StopMemberDebugging();
            }
        } // Associate


        /// <summary>
        /// Disassociates the specified relationship.
        /// </summary>
        /// <param name="entityName">The entity logical name.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="relationship">The relationship collection to disassociate.</param>
        /// <param name="relatedEntities">The related entities to disassociate</param>
        [MethodName("Disassociate")]
        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            // Follows the same five-attempt sequence, impersonation bracketing and error
            // swallowing as Associate, calling Disassociate on the proxy at each step.
            IDebugger trace = Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("Disassociate", (string)null) : null;

            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("Calling crmservice.Associate");
                try
                {
                    if (_initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    
                    var dbg = trace;

                    CrmService2011Handler.ThreadStaticDebugger = dbg;

                    this.CreateProxyInstance().Disassociate(entityName, entityId, relationship, relatedEntities);

                    if (_initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("this.CreateProxyInstance().Execute() threw exception:" + ex.Message);
                    string s = "this.CreateProxyInstance().Execute() threw exception:" + ex.Message;

                    System.Diagnostics.Trace.WriteLine(s);
                    if (ex is SoapException && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("ex.Detail as XML: " + ((SoapException)ex).Detail.OuterXml);
                    if (ex.InnerException != null && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("ex.InnerException.Message:" + ex.InnerException.Message);

                    // With retry disabled, the first failure goes to the outer catch, which
                    // decides whether it reaches the caller.
                    if (ManagedConnection.Instance.RetryOnConnectionError == false)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                            trace.Information("RetryOnConnectionError==false => throwing exception...");

                        throw ex;
                    }
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                        trace.Information("RetryOnConnectionError==true => retrying this.CreateProxyInstance().Disassociate()...");

                    try
                    {
                        int retryDelay = 200;

                        // Second attempt, after a fixed 200 ms pause and without reconnecting.
                        Thread.Sleep(retryDelay);

                        if (_initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }
                        this.CreateProxyInstance().Disassociate(entityName, entityId, relationship, relatedEntities);
                        
                        if (_initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception retryEx)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("this.CreateProxyInstance().Execute() with tries=1 threw exception:" + retryEx.Message);
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("ex2.Message:" + retryEx.Message);
                        // object lock
                        try
                        {
                            // Third attempt, under channelConstructorLock. A failure triggers a
                            // reconnect from _initParams before the lock is released, and
                            // exceptions from that reconnect escape to the reconnectEx handler.
                            lock (channelConstructorLock)
                            {
                                try
                                {
                                    if (_initParams.ImpersonateCaller)
                                    {
                                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                    }
                                    this.CreateProxyInstance().Disassociate(entityName, entityId, relationship, relatedEntities);
                                    if (_initParams.ImpersonateCaller)
                                    {
                                        this.CreateProxyInstance().CallerId = _currentUserId;
                                    }
                                }
                                catch
                                {
                                    this.ConnectCRMServiceWithParameters(_initParams);
                                }
                            }
                            if (_initParams.ImpersonateCaller)
                            {
                                this.CreateProxyInstance().CallerId = CrmUser.UserId;
                            }
                            this.CreateProxyInstance().Disassociate(entityName, entityId, relationship, relatedEntities);
                            if (_initParams.ImpersonateCaller)
                            {
                                this.CreateProxyInstance().CallerId = _currentUserId;
                            }
                        }
                        catch (Exception reconnectEx)
                        {
                            // SwapManager sees the reconnect-stage failure before the final
                            // attempt. If that attempt also fails, reconnectEx is rethrown to the
                            // outer catch rather than the newer error.
                            SwapManager.AnalyzeSwapRequest(reconnectEx);

                            try
                            {
                                if (_initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                this.CreateProxyInstance().Disassociate(entityName, entityId, relationship, relatedEntities);
                                if (_initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                throw reconnectEx;
                            }
                        }
                    }
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("this.CreateProxyInstance().Associate()");

                return;
            }
            catch (Exception ex)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                {
                    trace.Error(ex);
                    for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                        trace.InnerError(innerEx);
                    trace.LastException = ex;
                }
                // As in Associate, the error reaches the caller only when ThrowOnException is set;
                // otherwise Disassociate returns normally after logging.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
                    throw ex;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("Exception");
                return;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.StopMemberDebugging();
            }
        } // Disassociate


        /// <summary>
        /// Executes the specified CRM requests as a batch.
        /// </summary>
        /// <param name="request">The batch of requests to execute.</param>
        /// <returns>The response of the batch execution, or null if no service is available.</returns>
        public OrganizationResponse ExecuteMultipleRequest(ExecuteMultipleRequest request)
        {
            // Unlike Associate and Disassociate, this method has no general outer catch, so any
            // exception that leaves the retry sequence reaches the caller regardless of
            // ThrowOnException.
            IDebugger trace = Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ExecuteMultipleRequest", (string)null) : null;

            OrganizationResponse response = null;
            try
            {
                if (_initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                }

                // A null proxy ends the call with a null response. The finally block still closes
                // the debugging scope.
                if (CreateProxyInstance() == null)
                {
                    return null;
                }
 
                var trc = trace;

                CrmService2011Handler.ThreadStaticDebugger = trc;

                // When the caller supplied no settings, defaults are written into the caller's
                // request object itself. ContinueOnError is true, so one failing request does not
                // stop the batch, and ReturnResponses is true, so each request's response is
                // returned. Every retry below reuses these same settings.
                if (request.Settings == null) request.Settings = new ExecuteMultipleSettings { ContinueOnError = true, ReturnResponses = true };
                response = this.CreateProxyInstance().Execute(request);

                if (_initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = _currentUserId;
                }
                
                return response;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                {
                    trace.Information("this.CreateProxyInstance().Execute() threw exception: type:" + ex.GetType().ToString() + ": " + ex.Message);
                    trace.Error(ex);
                }
                // Errors whose message begins with PlatformErrorUnreported: are rethrown at once,
                // before the Trace.WriteLine log and without any retry.
                if (ex.Message.StartsWith("PlatformErrorUnreported:"))
                {
                    throw ex;
                }
                string s = "this.CreateProxyInstance().Execute() threw exception:" + ex.Message;

                System.Diagnostics.Trace.WriteLine(s);
                if (ex is SoapException && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                    trace.Information("ex.Detail as XML: " + ((SoapException)ex).Detail.OuterXml);
                
                if (ex.InnerException != null && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                    trace.Information("ex.InnerException.Message:" + ex.InnerException.Message);

                // With retry disabled, the first failure is rethrown directly to the caller.
                if (ManagedConnection.Instance.RetryOnConnectionError == false)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("RetryOnConnectionError==false => throwing exception...");
                    throw ex;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.Information("RetryOnConnectionError==true => retrying this.CreateProxyInstance().Execute()...");

                try
                {
                    int retryDelay = 200;

                    // Second attempt, after a fixed 200 ms pause. If it succeeds, its response is
                    // returned immediately.
                    Thread.Sleep(retryDelay);

                    if (_initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }

                    response = this.CreateProxyInstance().Execute(request);
                    if (_initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }

                    return response;
                }
                catch (Exception retryEx)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null)
                    {
                        trace.Information("this.CreateProxyInstance().Execute() with tries=1 threw exception:" + retryEx.Message);
                        trace.Information("ex2.Message:" + retryEx.Message);
                    }
                    // object lock
                    try
                    {
                        // Third attempt, under channelConstructorLock. A failure triggers
                        // ConnectCRMServiceWithParameters with _initParams before the lock is
                        // released, and an exception from that reconnect escapes to the
                        // reconnectEx handler.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                if (_initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                response = this.CreateProxyInstance().Execute(request);
                                if (_initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                this.ConnectCRMServiceWithParameters(_initParams);
                            }
                        }
                        if (_initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }

                        // Fourth attempt, outside the lock. If it succeeds, its response is
                        // returned through the final return at the end of the method, not from
                        // inside this block.
                        response = this.CreateProxyInstance().Execute(request);

                        if (_initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception reconnectEx)
                    {
                        // SwapManager analyses the reconnect-stage failure before one last attempt
                        // is made.
                        SwapManager.AnalyzeSwapRequest(reconnectEx);

                        try
                        {
                            if (_initParams.ImpersonateCaller)
                            {
                                this.CreateProxyInstance().CallerId = CrmUser.UserId;
                            }
                            response = this.CreateProxyInstance().Execute(request);
                            if (_initParams.ImpersonateCaller)
                            {
                                this.CreateProxyInstance().CallerId = _currentUserId;
                            }

                            // Only this final attempt's failure reaches the caller, as reconnectEx.
                            return response;
                        }
                        catch
                        {
                            throw reconnectEx;
                        }
                    }
                }
            }
            finally
            {
                // Closes the debugging scope on every exit, including the early null return and
                // all rethrows.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && trace != null) trace.StopMemberDebugging();
            }

            // Reached only when the fourth attempt, after the lock, succeeds, because every other
            // path returns or throws earlier.
            return response;
        }// ExecuteMultipleRequest
        #endregion
    }//end class CrmService2011



}//end namespace
