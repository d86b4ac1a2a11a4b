/*
 * Uploads a file into a SharePoint document library through the REST API, creating any missing
 * folders along the way, and can then set item fields, change the owner and check the file in. The
 * XML overload turns an attribute XML into a dictionary and passes it to the dictionary overload.
 * That overload calls VerifyFileOrFolderExistsREST to walk the folder path, create missing folders
 * and get the target folder's REST model. It then builds an add(url,overwrite) call from that
 * model and posts the stream. Instance fields such as lastUploadError, workerActive and
 * relyingPartyTrustIdentifiersCrm are written here and keep their values across calls. Each method
 * starts a member debugger when debugging is active and stops it in its finally block.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Utilities;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using NORVIRA;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NORVIRA
{
    /// <summary>
    /// Connect and consume SharePoint
    /// </summary>
    public partial class SharePointConnection
    {
        #region REST

        /// <summary>
        ///     Verify if a url file or folder exists using the REST API
        ///     This method verifies if a folder exists and in case it doesn't exists, creates the folder
        /// </summary>
        /// <param name="inFullUrlAndFileName">Full url and file name</param>
        /// <param name="inCredentials">Credentials of the Sharepoint server</param>
        /// <param name="contentType">Content type of the folder (set when folder already exists calling this method)</param>
        /// <param name="inAttributeDefinition">Attributes schema to look in database</param>
        /// <param name="inCollectFieldInformation">Set true to collect field information from sharepoint list or doc library to use it when uploading file</param>
        /// <param name="inOptions">Options</param>
        /// <returns>If file exists in tuple it will be set to true otherwise it will return false with the new created response</returns>
        [MethodName("VerifyFileOrFolderExistsREST")]
        public Tuple<bool, RootObject> VerifyFileOrFolderExistsREST(string inFullUrlAndFileName, ICredentials inCredentials, out string contentType, Dictionary<string, string> inAttributeDefinition = null, bool inCollectFieldInformation = false, RESTOptions inOptions = null)
        {
            // When contextInstanceId is Guid.Empty the user debugger is used, otherwise the plugin
            // debugger for that id. The variable stays null when debugging is off, which is why
            // every later log call checks it.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
                };
            }

            try
            {
                // C# requires the out parameter to be assigned on every path, so it is cleared
                // first. It only gets a value again when the full ListItemExistsREST overload runs
                // for a segment.
                contentType = null;

                //Remove default ports
                inFullUrlAndFileName = StripDefaultPortsFromUrl(inFullUrlAndFileName, contextInstanceId);

                // Only the lowercase form "%2f" is replaced by a slash here. The remaining escapes
                // are then decoded with UrlKeyValueDecode, so the splitting below works on the
                // decoded text.
                inFullUrlAndFileName = HttpUtility.UrlKeyValueDecode(inFullUrlAndFileName.Replace("%2f", "/"));

                // errorResponse keeps the fields object from the most recent existence check that
                // returned one. It is attached to whichever model is returned at the end.
                var errorResponse = (FieldsObject)null;

                // GetLeftPart(UriPartial.Authority) keeps only the scheme, host and any port. The
                // result has no path and no trailing slash, and it is the prefix removed from both
                // the site and the full URL below.
                var url = new Uri(inFullUrlAndFileName).GetLeftPart(UriPartial.Authority);

                // The site URL found here is the base for every existence check and folder
                // creation in the loop.
                var site = GetSiteFromFullUrl(inFullUrlAndFileName, inCredentials, _ADFSCookieController, contextInstanceId, inOptions);

                // relativePath is the site's own path below the authority, for example "/sites/a".
                // If the site string is shorter than the authority, Substring throws and the empty
                // catch leaves relativePath empty, so every folder segment gets checked.
                string relativePath = string.Empty;
                try
                {
                    relativePath = site.Substring(url.Trim('/').Length);
                }
                catch
                { }

                // The path after the authority is split on '/' with empty parts dropped. For
                // "/sites/a/Docs/x/f.pdf" this gives sites, a, Docs, x, f.pdf.
                List<string> dirs = new List<string>(inFullUrlAndFileName.Substring(url.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                // The last segment is the file name and is removed, leaving only folder segments.
                // The URL needs at least one segment after the authority, because RemoveAt(-1)
                // throws on an empty list.
                dirs.RemoveAt(dirs.Count - 1);
                var folderCreationPath = string.Empty;

                // tupleResponse holds the result for the segment currently being checked.
                // tupleResponseForErrors keeps the result of the previously checked segment, which
                // is the parent model used when a newly created folder is read back.
                var tupleResponse = (Tuple<bool, RootObject>)null;
                var tupleResponseForErrors = (Tuple<bool, RootObject>)null;

                foreach (var currentDir in dirs)
                {
                    // folderCreationPath is extended by the current segment on each pass, so it
                    // walks down the path: sites, sites/a, sites/a/Docs, sites/a/Docs/x.
                    folderCreationPath = folderCreationPath.ConcatPath('/', currentDir);

                    //Verify if file or folder exists
                    if (string.IsNullOrWhiteSpace(relativePath) || !relativePath.ToLower().TrimStart('/').StartsWith(folderCreationPath.ToLower().TrimStart('/')))
                    {
                        // A segment reaches this point only if the site's relative path does not
                        // start with folderCreationPath, compared without case and without leading
                        // slashes. With relativePath "/sites/a", the segments sites and sites/a
                        // are skipped and checking starts at sites/a/Docs. Once the previous
                        // segment is known to exist, the short overload looks up currentDir inside
                        // that parent's model.
                        if (tupleResponse != null && tupleResponse.Item1)
                        {
                            tupleResponse = ListItemExistsREST(site, folderCreationPath, currentDir, tupleResponse.Item2, inCredentials, inOptions);
                        }
                        else
                        {
                            // The full overload runs for the first checked segment, or after a
                            // lookup that found nothing. It is the only call here that can set
                            // contentType, and it receives the attribute definition and the
                            // request to collect field information.
                            tupleResponse = ListItemExistsREST(site, folderCreationPath, inCredentials, out contentType, inAttributeDefinition, inCollectFieldInformation, inOptions);
                        }

                        if (tupleResponse.Item2 != null && tupleResponse.Item2.GetFields() != null)
                        {
                            errorResponse = tupleResponse.Item2.GetFields();
                        }

                        //Verify if file or folder doesn't exists
                        if (!tupleResponse.Item1)
                        {
                            //Create folder
                            tupleResponse = CreateFolderREST(site, folderCreationPath, inCredentials, inOptions);

                            // The reply from CreateFolderREST is discarded. The folder is looked
                            // up again relative to the parent model from the previous pass, so
                            // tupleResponse describes the created folder itself. For the first
                            // checked segment there is no parent, so null is passed.
                            if (tupleResponseForErrors != null)
                            {
                                tupleResponse = ListItemExistsREST(site, folderCreationPath, currentDir, tupleResponseForErrors.Item2, inCredentials, inOptions);
                            }
                            else
                            {
                                tupleResponse = ListItemExistsREST(site, folderCreationPath, currentDir, (RootObject)null, inCredentials, inOptions);
                            }
                        }

                        // Kept so that the next segment, if it has to be created, can be read back
                        // relative to this one.
                        tupleResponseForErrors = tupleResponse;
                    }
                }

                // If no segment was checked, tupleResponse is still null here, and reading Item1
                // throws NullReferenceException. This happens, for example, when every folder
                // segment lies inside the site path.
                if (tupleResponse.Item1)
                {
                    // The final folder is read again from the site so the returned model is the
                    // full folder description. The content type from this call goes into the field
                    // relyingPartyTrustIdentifiersCrm, not into the out parameter.
                    var response = ListItemExistsREST(site, folderCreationPath, inCredentials, out relyingPartyTrustIdentifiersCrm, null, false, inOptions).Item2;
                    // The fields collected during the walk are placed on the re-read model, so the
                    // caller receives them together with the final folder description.
                    response.SetFields(errorResponse);

                    return new Tuple<bool, RootObject>(true, response);
                }
                else
                {
                    // On failure, the collected fields are set only when the model already carries
                    // a fields object. The failed tuple is then returned as is, with Item1 false.
                    if (tupleResponse.Item2 != null && tupleResponse.Item2.GetFields() != null)
                    {
                        tupleResponse.Item2.SetFields(errorResponse);
                    }
                    return tupleResponse;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Stopping in finally ends the member debugging on returns and on exceptions
                // alike, and only when a debugger was actually started.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }
        #endregion

        #region Upload via REST API

        /// <summary>
        /// Upload file to a a Sharepoint site using the REST API.
        /// This method verifies if the folder exists and in case it doesn't exists, creates the folder.
        /// </summary>
        /// <param name="inFileContent">File content</param>
        /// <param name="inFullUrlAndFileName">Full url and file name</param>
        /// <param name="inCredentials">Credentials of the Sharepoint server</param>
        /// <param name="inAttributeXml">Attributes xml</param>
        /// <param name="inAttributeDefinition">Attributes schema to look in database</param>
        /// <param name="inAssignToUser">User to assign document</param>
        /// <param name="inOptions">Options</param>
        /// <returns>Uploaded file url</returns>
        [MethodName("UploadFileToSharePointREST")]
        public string UploadFileToSharepointREST(MemoryStream inFileContent, string inFullUrlAndFileName, ICredentials inCredentials, string inAttributeXml, Dictionary<string, string> inAttributeDefinition = null, string inAssignToUser = null, RESTOptions inOptions = null)
        {
            // Same debugger selection as in VerifyFileOrFolderExistsREST: user debugger for an
            // empty context id, plugin debugger otherwise.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
                };
            }
            try
            {

                // The dictionary starts empty and is always passed on. Missing or unreadable XML
                // therefore still leads to an upload, just without field updates.
                var attributes = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(inAttributeXml))
                {
                    try
                    {
                        //Parse xml to dictionary  
                        var doc = new XmlDocument();
                        // Malformed XML makes LoadXml throw. That error is only logged by the
                        // catch below, and the upload goes ahead.
                        doc.LoadXml(inAttributeXml);

                        // Each Field node found is expected to carry FieldLogicalName and
                        // FieldValue child elements.
                        foreach (var node in XmlHelper.FindNodes("Field", doc.ChildNodes, true))
                        {
                            var fieldLogicalName = XmlHelper.FindNode("FieldLogicalName", node.ChildNodes);
                            var fieldValue = XmlHelper.FindNode("FieldValue", node.ChildNodes);

                            // A Field node missing either child element is skipped.
                            if (fieldLogicalName != null && fieldValue != null)
                            {
                                // The name is trimmed but the value is kept exactly as written. A
                                // repeated logical name makes Add throw, and the catch then keeps
                                // the pairs read so far and drops the rest.
                                attributes.Add(fieldLogicalName.InnerText.Trim(), fieldValue.InnerText);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Error("Error al intentar convertir atributos xml a diccionario", ex);
                        }
                    }
                }

                // The final file URL from the dictionary overload is returned unchanged.
                return UploadFileToSharepointREST(inFileContent, inFullUrlAndFileName, inCredentials, attributes, inAttributeDefinition, inAssignToUser, inOptions);
            }
            finally
            {
                //Debugger
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Upload file to a a Sharepoint site using the REST API. 
        /// This method verifies if the folder exists and in case it doesn't exists, creates the folder.
        /// </summary>
        /// <param name="inFileContent">File content</param>
        /// <param name="inFullUrlAndFileName">Full url and file name</param>
        /// <param name="inCredentials">Credentials of the Sharepoint server</param>
        /// <param name="inAttribues">Attributes</param>
        /// <param name="inAttributeDefinition">Attributes schema to look in database</param>
        /// <param name="inAssignToUser">User to assign document</param>
        /// <param name="inOptions">Options</param>
        /// <returns>Uploaded file url</returns>
        [MethodName("UploadFileToSharePointREST")]
        public string UploadFileToSharepointREST(MemoryStream inFileContent, string inFullUrlAndFileName, ICredentials inCredentials, Dictionary<string, object> inAttributes, Dictionary<string, string> inAttributeDefinition, string inAssignToUser = null, RESTOptions inOptions = null)
        {
            // lastUrl is assigned only just before the null return and just before the successful
            // return. On every error path it is still empty.
            string lastUrl = string.Empty;

            // Same debugger selection as in VerifyFileOrFolderExistsREST.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
                };
            }

            try
            {

                // options falls back to RESTDefaultOptions and drives the versioning, overwrite
                // and check-in decisions here. Several of the REST calls below still receive
                // inOptions directly.
                var options = inOptions != null ? inOptions : RESTDefaultOptions;

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    // The whole logging block runs inside an empty catch. A null inFileContent or
                    // inOptions makes a call throw, and the remaining lines, including the rewind
                    // to position 0, are skipped. The stream is rewound here only when debugging
                    // is active.
                    try
                    {
                        if (inFileContent != null)
                            debugger.Information("Tama\xF1o inFileContent: " + inFileContent.Length);
                        else
                            debugger.Information("inFileContent no tiene valor");

                        debugger.Information("Url: " + inFullUrlAndFileName);

                        if (inCredentials != null)
                            debugger.Information("inCredentials tiene valor");
                        else
                            debugger.Information("inCredentials no tiene valor");

                        debugger.Information("Options: " + inOptions.ToString());


                        inFileContent.Position = 0;

                        dynamic length = inFileContent.Position;
                        debugger.Information("inFileContent.Position.Position: " + length.ToString());

                        dynamic length2 = inFileContent.Length;
                        debugger.Information("inFileContent.Length: " + length2.ToString());
                    }
                    catch { }
                }


                // A null URL returns null without contacting SharePoint.
                if (inFullUrlAndFileName == null)
                {
                    lastUrl = null;
                    return lastUrl;
                }

                // The URL returned by VerifyFileNameInFullUrl replaces the input. The file name
                // and every later step use this new value.
                var responseNewUrl = VerifyFileNameInFullUrl(inFullUrlAndFileName, debugger, null);
                inFullUrlAndFileName = responseNewUrl;

                // fileName is the last path segment and may be replaced below by a numbered name.
                // The final name is the one used for the upload, the field updates, the check-in
                // and the returned URL.
                var fileName = Path.GetFileName(inFullUrlAndFileName);
                
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        debugger.Information("inFullUrlAndFileName: " + inFullUrlAndFileName);
                    }
                }

                //Verify if file or folder exists
                string contentType;
                // Passing true asks the folder walk to collect field information. Item2 is the
                // target folder's model, from which every later call is built.
                var tupleResponse = VerifyFileOrFolderExistsREST(inFullUrlAndFileName, inCredentials, out contentType, inAttributeDefinition, true, inOptions);

                try
                {
                    // If the walk set no content type, the metadata type of the folder model is
                    // used instead. When the model has no metadata, the empty catch leaves
                    // contentType null.
                    if (contentType == null)
                    {
                        contentType = tupleResponse.Item2.d.__metadata.type;
                    }
                }
                catch
                { }

                var site = GetSiteFromFullUrl(inFullUrlAndFileName, inCredentials, _ADFSCookieController, contextInstanceId);

                try
                {
                    //Some process defectuous their files are stil la checkedout, 
                    //therefore the process that needs to create this files does to be controlate
                    //in a single process to process one file (event in time execution),
                    //to do this we are need to reserve the file before to do
                    //someting with the file that is for the CRM to process events that are virtually in the same time.

                    bool forceTryCheckOutBeforCall = false;
                    Exception exceptionForException = null;
                    bool forceTryCheckoutInCatch = false;

                    // With versioning on, an existing file decides whether the upload may go on.
                    // If check-in then succeeds, an "already exists" exception is thrown. If
                    // check-in fails and the file is checked out, both flags are set and the
                    // upload continues. If check-in fails and the file is not checked out, an
                    // exception is thrown. A file that does not yet exist passes with both flags
                    // false.
                    if (options.VersioningEnabled)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Intentando forzar el CheckOut: " + inFullUrlAndFileName);
                        }
                        if (FileExistsREST(site, tupleResponse.Item2, fileName, inCredentials, inOptions).Item1)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("El archivo ya existe, entonces solo se tiene que reconstruir la biblioteca para realizar el CheckIn");
                            }
                            if (!CheckInFileSharepointREST(site, tupleResponse.Item2, fileName, inCredentials, inOptions))
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("No funciono, se procede a la reconstrucción de los permisos de la biblioteca");
                                }

                                // This flag and forceTryCheckoutInCatch are later handed to
                                // CheckinFileToSharepointREST once the upload has succeeded.
                                forceTryCheckOutBeforCall = true;

                                if (CheckFileIsCheckedOutSharepointREST(site, tupleResponse.Item2, fileName, inCredentials, inOptions))
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Proceso de Reconstrucción de la biblioteca, se realizo con exito ");
                                    }

                                    forceTryCheckoutInCatch = true;
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("No se logro reconstruir la biblioteca y asi hacer el Upload");
                                    }

                                    if (exceptionForException == null)
                                    {
                                        exceptionForException = new Exception("No se logro reconstruir la biblioteca y asi hacer el Upload para el archivo: " + inFullUrlAndFileName);
                                    }
                                    else
                                    {
                                        exceptionForException = new Exception("No se logro reconstruir la biblioteca y asi hacer el Upload para el archivo: " + inFullUrlAndFileName, exceptionForException);
                                    }
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("El proceso de reconstrucción a la biblioteca funcionó");
                                }

                                if (exceptionForException == null)
                                {
                                    exceptionForException = new Exception("El archivo: " + inFullUrlAndFileName + " ya existe");
                                }
                                else
                                {
                                    exceptionForException = new Exception("El archivo: " + inFullUrlAndFileName + " ya existe", exceptionForException);
                                }
                            }
                        }

                        // An exception thrown here is caught by the catch at the end of this block
                        // and wrapped there.
                        if (exceptionForException != null)
                        {
                            throw exceptionForException;
                        }
                    }


                    // Without overwrite, a counter is added to the name until no file of that name
                    // exists in the target folder: "report.pdf" becomes "report(2).pdf", then
                    // "report(3).pdf". The loop stops once i reaches 1000, so at most 999 new
                    // names are tried.
                    if (!options.Overwrite)
                    {
                        //Verify if file exists, and increment file name
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Verify if exist ");
                        }
                        string extension = Path.GetExtension(fileName);
                        // originalInFileName is the name without its extension. For a name with no
                        // extension, extension is empty and the whole name is kept.
                        string originalInFileName = fileName.Substring(0, fileName.Length - extension.Length);
                        int i = 1;
                        while (FileExistsREST(site, tupleResponse.Item2, fileName, inCredentials, inOptions).Item1 && i < 1000)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("File already exists: " + fileName);
                            }


                            //Control length limit of fileName to 125 alfanumeric characters
                            if (originalInFileName.Length > (125 - extension.Length - i.ToString().Length))
                            {
                                // The base is cut so that base, extension and the digits of the
                                // counter fit in 125 characters. With ".pdf" and i = 1, a longer
                                // base is cut to 120 characters. The counter measured is the value
                                // before the increment, and the two parentheses are not counted.
                                originalInFileName = originalInFileName.Substring(0, 125 - extension.Length - i.ToString().Length);
                            }


                            i++;
                            fileName = originalInFileName + "(" + i.ToString() + ")" + extension;

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("File new name: " + fileName);
                            }
                        }

                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("if not options.Overwrite: " + fileName);
                        }

                    }


                    var metadataType = (string)null;

                    var uri = (string)null;

                    // The folder model is either a single object with __metadata or a result list.
                    // In the list case, the first entry supplies the uri and type.
                    if (tupleResponse.Item2.d.__metadata != null)
                    {
                        metadataType = tupleResponse.Item2.d.__metadata.type;
                        uri = tupleResponse.Item2.d.__metadata.uri;
                    }
                    else if (tupleResponse.Item2.d.results != null)
                    {
                        metadataType = tupleResponse.Item2.d.results[0].__metadata.type;
                        uri = tupleResponse.Item2.d.results[0].__metadata.uri;
                    }


                    var haveFiles = false;

                    //The directory to the files
                    //In other way "Model.d.__metadata.uri" is the directory to the files
                    if (uri.Like("*_api/Web/GetFolderByServerRelativeUrl(*"))
                    {
                        // When the model's uri is a GetFolderByServerRelativeUrl call (the Like
                        // pattern uses * wildcards), the upload goes to that folder's Files
                        // collection. haveFiles is set, which also turns off the length check
                        // below.
                        uri = uri.ConcatPath('/', "Files");

                        haveFiles = true;
                    }

                    //The model have the method to call
                    //It really have to have because before finish the verification, the model need to establish the correct method and directory to call for files uploads
                    if (!string.IsNullOrWhiteSpace(tupleResponse.Item2.objectApiCall))
                    {
                        // When present, objectApiCall replaces the uri entirely. This happens
                        // after the Files decision, so haveFiles keeps its earlier value.
                        uri = tupleResponse.Item2.objectApiCall; //the method to call to upload files
                    }

                    // The metadata uri is built from the same base before the add segment is
                    // appended. It is later passed to ChangeOwnerOfFile.
                    var uriModifyMetadata = uri.ConcatPath('/', "ListItemAllFields"); //the uri to modify the metadata
                    // string.Format fills the placeholders {0} and {1} below with the file name
                    // and the overwrite flag.
                    uri = uri.ConcatPath('/', "add(url='{0}',overwrite={1})");

                    //Response to get parameters to call the method to upload file
                    if (!string.IsNullOrWhiteSpace(tupleResponse.Item2.objectApiCallParameters))
                    {
                        // String.Replace acts on every ")" in the uri, so each closing parenthesis
                        // is followed by the extra parameters and another ")". With parameters
                        // ",p", the add segment ends "overwrite={1}),p)".
                        uri = uri.Replace(")", ")" + tupleResponse.Item2.objectApiCallParameters + ")");
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Object Model: ");
                    }

                    // The flag is written as lowercase "true" or "false", giving for example
                    // add(url='report(2).pdf',overwrite=false).
                    uri = string.Format(uri, fileName, options.Overwrite.ToString().ToLower());
                    // uriModifyMetadata changes here only if its base contains a {0} placeholder.
                    uriModifyMetadata = string.Format(uriModifyMetadata, fileName);

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Método a invocar");
                    }

                    try
                    {
                        //Send POST request to upload file
                        var id = (string)null;
                        string response = null;

                        // length stays 0 for uploads to a Files collection, so the shortened
                        // folder path is used only for other folder models.
                        var length = 0;

                        if (!haveFiles)
                        {
                            try
                            {
                                // length is the folder's server-relative URL plus the file name.
                                // If ServerRelativeUrl is missing, the empty catch leaves length
                                // at 0.
                                length = tupleResponse.Item2.d.ServerRelativeUrl.Length + fileName.Length;
                            }
                            catch
                            { }
                        }

                        //In case of SharePoint Online we need to control the fact that it doesn't allow
                        //more then 256 chars in front of a url. Otherwise we will get an error of not valid file name.
                        if (!haveFiles && length > 256)
                        {
                            // Above 256 characters the add call is rebuilt on the base returned by
                            // GetFolderShortenedURI. For example, a 240-character folder URL and a
                            // 20-character name give 260.
                            uri = GetFolderShortenedURI(site, tupleResponse.Item2.d.ServerRelativeUrl, inCredentials, out id, inOptions).Item1.ConcatPath('/', "add(url='{0}',overwrite={1})");
                            uri = string.Format(uri, fileName, options.Overwrite.ToString().ToLower());

                            // ExecuteRESTUrl posts the stream as the request body. The two
                            // branches differ only in the uri they use.
                            response = ExecuteRESTUrl(site, uri, inCredentials, SupportedRESTCommands.POST, inFileContent, true, options);
                        }
                        else
                        {
                            response = ExecuteRESTUrl(site, uri, inCredentials, SupportedRESTCommands.POST, inFileContent, true, options);
                        }


                        // A null response skips all the handling below and ends in the generic "2.
                        // Upload Fallido" exception.
                        if (response != null)
                        {
                            //Manage response
                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("Upload response");
                                    debugger.Information(response);
                                }

                                // response is a string, so the cast through dynamic is bound at
                                // run time. It succeeds only through a conversion from string
                                // defined on RootObject.
                                var responseCast = (RootObject)(dynamic)response;

                                if (responseCast.error != null)
                                {
                                    // An error object in the reply becomes an exception carrying
                                    // its code and message, which is handled by the catch below.
                                    throw new Exception(responseCast.error.code + "/" + responseCast.error.message.value);
                                }

                                // Building a Uri from the returned item uri throws when the reply
                                // has no item metadata, which also sends control to the catch
                                // below.
                                var uploadedFileUrl = new Uri(responseCast.d.__metadata.uri);

                                // workerActive marks that the file reached the server. The check-in failure
                                // handling uses it to tell a moved file apart from a real failure.
                                workerActive = true;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("Metadata");
                                }

                                // Fields are saved by the final file name against the folder
                                // model, after the upload and before the owner change and
                                // check-in.
                                if (inAttributes != null && inAttributes.Count > 0)
                                {
                                    //Update fields
                                    SaveAttribute(site, tupleResponse.Item2, fileName, inAttributes, inCredentials, contextInstanceId, false, options);
                                }

                                if (!string.IsNullOrEmpty(inAssignToUser))
                                {
                                    // The owner change goes through the ListItemAllFields uri,
                                    // together with the content type found earlier.
                                    ChangeOwnerOfFile(site, uriModifyMetadata, contentType, inAssignToUser, inCredentials, inOptions);
                                }

                                // Check-in runs last and receives the two flags set during the
                                // versioning step.
                                if (options.RequiresCheckin)
                                {
                                    try
                                    {
                                        if (!CheckinFileToSharepointREST(site, tupleResponse.Item2, fileName, contentType, inCredentials, forceTryCheckOutBeforCall, forceTryCheckoutInCatch, inOptions))
                                        {
                                            // A failed check-in does not fail the upload. Only the
                                            // logged message depends on lastUploadError holding both "not
                                            // found" texts.
                                            if (workerActive &&
                                                lastUploadError != null &&
                                                lastUploadError.Contains("Objeto no encontrado") &&
                                                lastUploadError.Contains("No se puede ubicar el archivo desde el URI de cadena"))
                                            {
                                                if (Debugger.DebuggingIsActive && debugger != null)
                                                {
                                                    debugger.Information("No se logro realizar el checkin, pero el proceso debio haber reubicado el archivo");
                                                }
                                            }
                                            else
                                            {
                                                if (Debugger.DebuggingIsActive && debugger != null)
                                                {
                                                    debugger.Error("No fue posible realizar el checkin: " + lastUploadError);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // An exception from check-in is handled the same way as a
                                        // false result and is not rethrown.
                                        if (workerActive &&
                                            lastUploadError != null &&
                                            lastUploadError.Contains("Objeto no encontrado") &&
                                            lastUploadError.Contains("No se puede ubicar el archivo desde el URI de cadena"))
                                        {
                                            if (Debugger.DebuggingIsActive && debugger != null)
                                            {
                                                debugger.Information("No se logro realizar el checkin, pero el proceso debio haber reubicado el archivo");
                                            }
                                        }
                                        else
                                        {
                                            if (Debugger.DebuggingIsActive && debugger != null)
                                            {
                                                debugger.Error("No fue posible realizar el checkin: " + lastUploadError);
                                            }
                                        }
                                    }
                                }

                                // The returned URL keeps the folder part of the input URL and ends
                                // with the final file name. For ".../Docs/report.pdf" stored as
                                // "report(2).pdf", it returns ".../Docs/report(2).pdf".
                                lastUrl = inFullUrlAndFileName.Substring(0, inFullUrlAndFileName.LastIndexOf("/")) + "/" + fileName;

                                return lastUrl;
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Error("Error al intentar uploadfiles", ex);
                                }

                                // Errors are appended to lastUploadError, so it collects messages across calls
                                // on the same instance.
                                lastUploadError = lastUploadError + "[ERROR]: " + ex.Message;


                                // Only the first inner exception's message is added.
                                if (ex.InnerException != null)
                                {
                                    lastUploadError = lastUploadError + " - Inner Exception: " + ex.InnerException.Message;
                                }

                                // The error is kept in exceptionForException, chained after any
                                // earlier one, and thrown after the surrounding try ends.
                                if (exceptionForException == null)
                                {
                                    exceptionForException = ex;
                                }
                                else
                                {
                                    exceptionForException = new Exception(ex.Message, exceptionForException);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions raised while building or posting the request are only logged
                        // here. That path then ends in the generic ArgumentException below.
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Error("1. Upload fallido", ex);
                        }
                    }


                    // Every path that reaches this point throws: the kept exception if there is
                    // one, otherwise the generic ArgumentException.
                    if (exceptionForException != null)
                    {
                        throw exceptionForException;
                    }
                    else
                    {
                        throw new ArgumentException("2. Upload Fallido");
                    }

                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error("1. Upload fallido", ex);
                    }

                    // All failures inside are wrapped once more. Because lastUrl is still empty
                    // here, the message ends right after "Root: ", and the cause is in the inner
                    // exception.
                    throw new Exception("Error al subir el archivo Root: " + lastUrl, ex);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //Debugger
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Get form digest value
        /// </summary>
        /// <param name="inUrl">Url</param>
        /// <param name="inCredentials">Credentials of the Sharepoint server</param>
        /// <returns>Form digest</returns>
        /// <seealso cref="UploadFileToSharepointREST(MemoryStream,string,ICredentials,Dictionary{string,object},Dictionary{string,string},string,RESTOptions)"/>
        [MethodName("GetFormDigestShell")]
        private string GetFormDigestShell(string inUrl, ICredentials inCredentials)
        {
            Uri webRequestUri;

            // Same debugger selection as in VerifyFileOrFolderExistsREST.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
                };
            }
            try
            {
                // The trailing slash is trimmed so that the contextinfo endpoint is joined with
                // exactly one slash.
                webRequestUri = new Uri(inUrl.TrimEnd('/') + "/_api/contextinfo");

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("URI: " + webRequestUri.ToString());
                }

                var contextinfoRequest = (HttpWebRequest)WebRequest.Create(webRequestUri);

                // Given credentials replace the default ones. Without them, the process's default
                // network credentials are sent.
                if (inCredentials != null)
                {
                    contextinfoRequest.UseDefaultCredentials = false;
                    contextinfoRequest.Credentials = inCredentials;


                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("NetworkCredential");
                    }
                }
                else
                {
                    contextinfoRequest.UseDefaultCredentials = true;

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("DefaultNetworkCredentials");
                    }
                }

                contextinfoRequest.Method = "POST";
                contextinfoRequest.Headers.Add("X-FORMS_BASED_AUTH_ACCEPTED", "f");
                // ContentLength is set to 0 because this POST sends no body.
                contextinfoRequest.ContentLength = 0;

                XDocument responseDocument;
                // The response is loaded as XML inside the using block, so the response is
                // disposed once its stream has been read.
                using (var contextinfoResponse = (HttpWebResponse)contextinfoRequest.GetResponse())
                    responseDocument = XDocument.Load(contextinfoResponse.GetResponseStream());

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("Formatted response: " + responseDocument.ToString());
                }

                // FormDigestValue is looked up in the OData dataservices namespace. First throws
                // when the element is missing, and that error is logged and rethrown like any
                // other.
                XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices";
                return responseDocument.Descendants(d + "FormDigestValue").First().Value;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error("Unexpected error: ", ex);
                }
                throw ex;
            }
            finally
            {
                //Debugger
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }

        }

        #endregion
        }
}
