using CrmDataProvider.Helper;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Utilities;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Xml.XPath;
using File = System.IO.File;
using Microsoft.Xrm.Sdk;
using ClientContext = Microsoft.SharePoint.Client.ClientContext;

namespace NORVIRA
  {
  /// <summary>
  /// A SharePoint conneciton helper object
  /// </summary>
  public partial class SharePointConnection
    {
    /// <summary>
    /// Method to check if particular file is checked out sharepoint.
    /// </summary>
    /// <param name="inFulURLOfFileWithoutApi"> Non Encoded Full URL of File (but without '<code>/_Api/Web</code>')</param>
    /// <param name="inParentRootFolder">ParentRootFolder of file.</param>
    /// <param name="inCredentials">User credentials to use</param>
    /// <param name="inFileName">File name to check.</param>
    /// <param name="inOptions">Optional advanced options controlling this call</param>
    /// <returns>True if file is checked out else false</returns>
    [MethodName("CheckFileIsCheckedOutSharepointREST")]
    private bool CheckFileIsCheckedOutSharepointREST(string inFulURLOfFileWithoutApi, RootObject inParentRootFolder, string inFileName, ICredentials inCredentials, RESTOptions inOptions)
      {
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        {
          // When contextInstanceId is Guid.Empty the user debugger is used; otherwise the plugin debugger for
          // that id is used. The same selection appears in each method here.
          if (contextInstanceId == Guid.Empty)
          debugger = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.cs", inMessage: null);
          else
          debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("SharePointConnection.cs", inMessage: null);
        }

      string strDescription = string.Empty;
      Exception exceptionStack = null;

      try
        {
        if (inOptions == null) _ = RESTDefaultOptions;

        // Without a parent folder there is no metadata uri to build the request from, so this is
        // reported as not checked out.
        if (inParentRootFolder == null)
          {
            return false;
          }

        this.workerActive = false;

        try
          {
          strDescription = strDescription + "CheckFileIsCheckedOutSharepointREST:: Start" + Environment.NewLine;
          exceptionStack = null;

          // The file name is filled in after the path is joined, through the "{0}" placeholder.
          string url = ExtensionsRest.ConcatPath(inParentRootFolder.d.__metadata.uri, '/', "Files('{0}')/checkouttype");
          if (string.IsNullOrEmpty(url))
            {
              return false;
            }
          url = string.Format(url, inFileName?.Replace("'", "''"));

          if (Debugger.DebuggingIsActive && debugger != null)
            debugger.Information("Calling Sharepoint with URL:" + url);

          try
            {
            // A failure of this call is caught further down, logged, and ends in a false result.
            string response = this.ExecuteRESTUrl(inFulURLOfFileWithoutApi, url, inCredentials, SharePointConnection.SupportedRESTCommands.GET, null, false, inOptions);

            if (response != null)
              {
              try
                {
                if (Debugger.DebuggingIsActive && debugger != null)
                  {
                    debugger.Information("Received to HTTP Response:");
                    debugger.Information(response);
                  }

                // The reply carries the file's check-out type; 2 is None, the type of a file that
                // is not checked out, and any other type counts as checked out.
                bool checkedOut = response != "null" && ((RootObject)response).d.CheckOutType != 2;
                if (Debugger.DebuggingIsActive && debugger != null)
                  debugger.Information("Function Result inCheckedOutSharepointFile:" + checkedOut.ToString());

                return checkedOut;
                }
              catch (WebException webEx)
                {
                  var webResponse = webEx.Response;
                  try
                    {
                      var httpResponse = (HttpWebResponse)webResponse;

                    if (Debugger.DebuggingIsActive && debugger != null)
                      debugger.Information("HTTP Return Code:" + httpResponse.StatusCode);

                    //read response body
                    using (var streamReader = webResponse.GetResponseStream())
                      {
                        using (var sr = new StreamReader(streamReader))
                          {
                          string strContent = sr.ReadToEnd();
                          if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(strContent);

                            lastUploadError = lastUploadError + "HTTP GET Response:ErrorResponse" + strContent;
                          }
                      }
                  }
                  finally
                    {
                      if (webResponse != null) webResponse.Dispose();
                    }
                }
              catch (Exception exinercheckout)
                {
                  if (Debugger.DebuggingIsActive && debugger != null)
                  {
                    debugger.Error("Exception", exinercheckout);
                  }

                  lastUploadError = lastUploadError + "EnsureFileIsCheckedOutREST >> Ex:" + exinercheckout.Message;

                  if (exinercheckout.InnerException != null)
                    lastUploadError = lastUploadError + "EnsureFileIsCheckedOutREST > > Inner Ex:" + exinercheckout.InnerException.Message;

                  if (exceptionStack == null)
                    {
                      exceptionStack = exinercheckout;
                    }
                  else
                    {
                      exceptionStack = new Exception(exinercheckout.Message, exceptionStack);
                    }
                }
              }
            }
          catch (Exception ex)
            {
              if (Debugger.DebuggingIsActive && debugger != null)
              {
                debugger.Error("Exception", ex);
              }
            }
          }
        catch (Exception omwTry)
          {
            if (Debugger.DebuggingIsActive && debugger != null)
            {
              debugger.Error("Exception", omwTry);
            }

            throw new Exception("CheckFileIsCheckedOutSharepointREST: " + strDescription, omwTry);
          }

        // This is reached when the call returned null or failed; both count as not checked out.
        return false;
        }
      catch (Exception ex)
        {
          throw ex;
        }
      finally
        {
          if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
        }
      }


    /// <summary>
    /// Method to check in a file via the Sharepoint REST API.
    /// </summary>
    /// <param name="inFulURLOfFileWithoutApi"> Non Encoded Full URL (but without '<code>/_Api/Web</code>')</param>
    /// <param name="inParentRootFolder">Parent Root folder of file.</param>
    /// <param name="inCredentials">User credentials to use</param>
    /// <param name="inFileName">File name to check in.</param>
    /// <param name="inOptions">Optional advanced options controlling this call</param>
    /// <returns>True if the call returned the expected response else false</returns>
    [MethodName("CheckFileIsCheckedOutSharepointREST")]
    private bool CheckInFileSharepointREST(string inFulURLOfFileWithoutApi, RootObject inParentRootFolder, string inFileName, ICredentials inCredentials, RESTOptions inOptions)
      {
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        {
          if (contextInstanceId == Guid.Empty)
          debugger = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.cs", inMessage: null);
          else
          debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("SharePointConnection.cs", inMessage: null);
        }

      string strDescription = string.Empty;
      Exception exceptionStack = null;

      try
        {
        if (inOptions == null) _ = RESTDefaultOptions;

        if (inParentRootFolder == null)
          {
            return false;
          }

        this.workerActive = false;

        try
          {
          strDescription = strDescription + "CheckFileIsCheckedOutSharepointREST:: Start" + Environment.NewLine;
          exceptionStack = null;

          // The same URL building is used as for the checkout query, ending in "checkin" instead
          // of "checkouttype".
          string url = ExtensionsRest.ConcatPath(inParentRootFolder.d.__metadata.uri, '/', "Files('{0}')/checkin");
          if (string.IsNullOrEmpty(url))
            {
              return false;
            }
          url = string.Format(url, inFileName?.Replace("'", "''"));

          if (Debugger.DebuggingIsActive && debugger != null)
            debugger.Information("Calling Sharepoint with URL:" + url);

          try
            {
            // This is sent as a POST with no payload.
            string response = this.ExecuteRESTUrl(inFulURLOfFileWithoutApi, url, inCredentials, SharePointConnection.SupportedRESTCommands.POST, null, false, inOptions);

            if (response != null)
              {
              try
                {
                if (Debugger.DebuggingIsActive && debugger != null)
                  {
                    debugger.Information("Received to HTTP Response:");
                    debugger.Information(response);
                  }

                if (Debugger.DebuggingIsActive && debugger != null)
                  debugger.Information("Function Result inCheckedOutSharepointFile:" + (response != "null").ToString());

                // Only a body that is exactly "OK" counts as success.
                return response == "OK";
                }
              catch (WebException webEx)
                {
                  var webResponse = webEx.Response;
                  try
                    {
                      var httpResponse = (HttpWebResponse)webResponse;

                    if (Debugger.DebuggingIsActive && debugger != null)
                      debugger.Information("HTTP Return Code:" + httpResponse.StatusCode);

                    //read response body
                    using (var streamReader = webResponse.GetResponseStream())
                      {
                        using (var sr = new StreamReader(streamReader))
                          {
                          string strContent = sr.ReadToEnd();
                          if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(strContent);

                            lastUploadError = lastUploadError + "HTTP GET Response:ErrorResponse" + strContent;
                          }
                      }
                  }
                  finally
                    {
                      if (webResponse != null) webResponse.Dispose();
                    }
                }
              catch (Exception exinercheckout)
                {
                  if (Debugger.DebuggingIsActive && debugger != null)
                  {
                    debugger.Error("Exception", exinercheckout);
                  }

                  lastUploadError = lastUploadError + "EnsureFileIsCheckedOutREST >> Ex:" + exinercheckout.Message;

                  if (exinercheckout.InnerException != null)
                    lastUploadError = lastUploadError + "EnsureFileIsCheckedOutREST > > Inner Ex:" + exinercheckout.InnerException.Message;

                  if (exceptionStack == null)
                    {
                      exceptionStack = exinercheckout;
                    }
                  else
                    {
                      exceptionStack = new Exception(exinercheckout.Message, exceptionStack);
                    }
                }
              }
            }
          catch (Exception ex)
            {
              if (Debugger.DebuggingIsActive && debugger != null)
              {
                debugger.Error("Exception", ex);
              }
            }
          }
        catch (Exception omwTry)
          {
            if (Debugger.DebuggingIsActive && debugger != null)
            {
              debugger.Error("Exception", omwTry);
            }

            throw new Exception("CheckFileIsCheckedOutSharepointREST: " + strDescription, omwTry);
          }

        // This is reached when the call returned null or failed.
        return false;
        }
      catch (Exception ex)
        {
          throw ex;
        }
      finally
        {
          if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
        }
      }


    /// <summary>
    ///   Checks whether the specified site object exists
    /// </summary>
    /// <param name="inFullSPurl">The full Sharepoint url to check</param>
    /// <param name="inCredentials">Credentials to use for authorisation</param>
    /// <param name="_cookieController"></param>
    /// <param name="inOptions">Optional advanced options controlling this call</param>
    /// <returns><c>null</c> if the given URL could not be resolved/identified as a site, otherwise the equivalent decoded URL to the site or folder or file specified</returns>
    [MethodName("GetSiteFromFullUrl")]
    public string GetSiteFromFullUrl(string inFullSPurl, ICredentials inCredentials,
      ADFSCookieController _cookieController, Guid debuggerguid, RESTOptions inOptions = null)
    {
      var inUrl = inFullSPurl;
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
      {
        if (contextInstanceId == Guid.Empty)
          debugger = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.cs", inMessage: null);
        else
          debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("SharePointConnection.cs", inMessage: null);
      }

      try
      {
        if (inOptions == null) _ = RESTDefaultOptions;

        string url = inUrl;

        RootObject result = null;

        bool recall = true;

        while (recall)
        {
          // Default ports and the "sites/:/" form are normalised again on every pass, because the
          // url is reassigned from the trimmed path after each failed attempt.
          url = StripDefaultPortsFromUrl(url, contextInstanceId);
          url = HttpUtility.UrlKeyValueDecode(url.Replace(@"sites/:/", @"/sites"));

          if (Debugger.DebuggingIsActive && debugger != null)
          {
            debugger.Information("Work with: "+url);
          }

          // Trailing slashes are ignored when finding the last segment, so "…/lib/" and "…/lib"
          // strip to the same parent.
          var splitter = url.TrimEnd(new[] { '/' }).LastIndexOf('/');
          var path = url;

          if (splitter > 0)
          {
            if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("URL strip successfull");
            path = url.Substring(0, splitter);
          }
          else
          {
            // This is reached once no slash is left after the first character. It is caught below
            // and the method then returns null.
            throw new ArgumentException("The folder structure was not correct");
          }

          if (Debugger.DebuggingIsActive && debugger != null)
            debugger.Information("Call URL: " + path.TrimEnd(new[] { '/' }) +
                                 "/_api/contextinfo");

          // The contextinfo endpoint is called on the parent of the current URL, never on the URL
          // itself.
          HttpWebRequest midRequest =
            (HttpWebRequest)HttpWebRequest.Create(path.TrimEnd(new[] { '/' }) + $"/_api/contextinfo");
          midRequest.Method = System.Net.WebRequestMethods.Http.Post;
          // This call sits outside the inner try, so a SAMLException raised here propagates to the
          // caller. A SAMLException raised while reading the response is absorbed by the inner
          // catch like any other failure.
          RESTFunctions.EnsureAuthentication(midRequest, inCredentials, _cookieController, contextInstanceId);
          // The POST carries no body, so the content length is set to zero explicitly.
          midRequest.ContentLength = 0;
          midRequest.ContentType = "application/json;charset=utf-8";
          midRequest.Accept = "application/json";

          if (Debugger.DebuggingIsActive && debugger != null)
            debugger.Information("[CrmDataProvider - GetSiteFromFullUrl] --> Request:" + path);

          try
          {
            var midResponse = (HttpWebResponse)midRequest.GetResponse();
            if (Debugger.DebuggingIsActive && debugger != null)
              debugger.Information("[CrmDataProvider - GetSiteFromFullUrl] --> Response:");


            string midContent;
            using (midResponse)
            using (var midStreamRequest = new StreamReader(midResponse.GetResponseStream()))
              midContent = midStreamRequest.ReadToEnd();

            if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(midContent);
            // The conversion to RootObject happens in the type's own explicit cast operator. If
            // parsing fails, the inner catch treats it as a failed level.
            result = (RootObject)midContent;

            recall = result.d.GetContextWebInformation.WebFullUrl == null;
            if (recall) url = path;
          }
          catch (Exception ex)
          {
            // Any failure, including an authentication error response, moves one level up and
            // tries again; an error response is closed first.
            (ex as WebException)?.Response?.Dispose();
            url = path;
          }
        }

        if (Debugger.DebuggingIsActive && debugger != null)
          debugger.Information("[CrmDataProvider - GetSiteFromFullUrl] --> Result:" +
                               result.d.GetContextWebInformation.WebFullUrl);

        // This returns the site URL as reported by SharePoint, not the URL that was passed in.
        return result.d.GetContextWebInformation.WebFullUrl;
      }
      catch (SAMLException)
      {
        // SAML failures are rethrown untouched so the caller can react to authentication problems.
        // Everything else is logged and turns into a null result.
        throw;
      }
      catch (Exception ex)
      {
        if (Debugger.DebuggingIsActive && debugger != null)
        {
          debugger.Error(ex);

          var exInner = ex.InnerException;
          while (exInner != null)
          {
            debugger.InnerError(exInner);
            exInner = exInner.InnerException;
          }

          debugger.LastException = ex;
        }

        // Ignore and fall through
      }
      finally
      {
        if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
      }

      // Null means no level of the URL could be resolved to a site.
      return null;
    }



    /// <summary>
    ///   Method to verify filenames that are not allowed by the Sharepoint REST API
    /// </summary>
    /// <param name="inFileName">File name of file</param>
    [MethodName("VerifyFileNameRestrictionREST")]
    private string VerifyFileNameRestrictionREST(string inFileName, IDebugger debugger, RESTOptions inOptions)
      {
      if (inOptions == null) _ = RESTDefaultOptions;

      if (Debugger.DebuggingIsActive && debugger != null)
        {
          debugger.Information("Method VerifyFileNameRestrictionREST started.");
          debugger.Information("inFileName" + inFileName);

        }


      //extract filename without extension
      string sFileNameOnly = VerifyFileOrFolderNameRules(inFileName, false, RegExFileAndFolder);

      if (Debugger.DebuggingIsActive)
        {
          if (debugger != null)
            debugger.Information("sFileNameOnly:" + sFileNameOnly);
        }
      //Identify extension of file
      string extensionOfFile = Path.GetExtension(sFileNameOnly);

      //Replace consecutive "." values with "-"
      while (sFileNameOnly.IndexOf("..") > -1)
        {
          sFileNameOnly = sFileNameOnly.Replace("..", "-");
        }

      //Restricts the filename to be less then 125 chars - that is a work around from an internal sharepoint problem
      //file names with filenames larger then 125 chars are identified as not existant by the sharepoint REST API
      if (sFileNameOnly.Length > (125 - extensionOfFile.Length))
        {
          sFileNameOnly = sFileNameOnly.Substring(0, 125 - extensionOfFile.Length) + extensionOfFile;
        }

      //Replace consecutive "." values with "-"
      while (sFileNameOnly.IndexOf("..") > -1)
        {
          sFileNameOnly = sFileNameOnly.Replace("..", "-");
        }

      //Remove leading "-"
      if (sFileNameOnly.StartsWith("-"))
      sFileNameOnly = sFileNameOnly.Substring(1);


      if (Debugger.DebuggingIsActive && debugger != null)
        {
          debugger.Information("Method VerifyFileNameRestrictionREST done with:" + sFileNameOnly);
        }

      //return verified filename
      return sFileNameOnly;
      }


    /// <summary>
    ///   Method to verify filenames that are not allowed by the Sharepoint REST API
    /// </summary>
    /// <param name="inFileName">File name of file</param>
    [MethodName("VerifyFileNameInFullUrl")]
    private string VerifyFileNameInFullUrl(string inFileName, IDebugger debugger, RESTOptions inOptions)
      {
      if (inOptions == null) _ = RESTDefaultOptions;

      //remove default ports
      inFileName = StripDefaultPortsFromUrl(inFileName, contextInstanceId);

      //Decode Url
      inFileName = HttpUtility.UrlKeyValueDecode(inFileName.Replace(@"sites/:/", @"/sites"));


      //split full url file to get file name
      string strfileName = inFileName.Substring(inFileName.LastIndexOf("/"));

      // The slice keeps the leading slash, so it is trimmed before the name rules are applied.
      strfileName = strfileName.Trim(new char[] { '/' }); //Get only filename with extensions

      //get filename
      strfileName = this.VerifyFileNameRestrictionREST(strfileName, debugger, inOptions);

      //combine filename with it's url.
      inFileName = ExtensionsRest.ConcatPath(inFileName.Substring(0, inFileName.LastIndexOf("/")), '/', strfileName);

      return inFileName;
      }


    /// <summary>
    /// Method to save Attribute of Folder
    /// </summary>
    /// <param name="inFulURLOfFileWithoutApi">URL of FIle Without API</param>
    /// <param name="inParentRootFolder">Root Object of Parent Folder</param>
    /// <param name="inFolderName">Folder Name</param>
    /// <param name="inAttributeDefinition">Folder Attribute Definition</param>
    /// <param name="inCredentials"> Credentials</param>
    /// <param name="inCollectFieldInformation">True if need to collect field information else False</param>
    /// <param name="inOptions">Optional advanced options controlling this call</param>
    /// <returns>Dictionary with the conversion information per attribute</returns>
    [MethodName("SaveAttribute")]
    private Dictionary<string, string> SaveAttribute(string inFulURLOfFileWithoutApi, RootObject inParentRootFolder, string inFolderName, Dictionary<string, object> inAttributeDefinition,
      ICredentials inCredentials, Guid? inDebuggerGuid, bool inCollectFieldInformation, RESTOptions inOptions)
      {
      string urlListItemAttributeCalled = null, idFolderType = null;

      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        {
          debugger = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.cs", inMessage: null);
        }

      string stopInformation = string.Empty;
      var errorInformation = new Dictionary<string, string>();
      try
        {
        if (inOptions == null) _ = RESTDefaultOptions;

        if (inParentRootFolder != null && inParentRootFolder.GetFields() != null)
          {
            if (Debugger.DebuggingIsActive && debugger != null)
              debugger.Information("FolderPath: ");


            //check if a special calling method was registered so the application using this library can implement some exotic fake folder content
            var objectApiCall = inParentRootFolder.objectApiCall;
            var objectApiCallParameters = inParentRootFolder.objectApiCallParameters;
            urlListItemAttributeCalled = objectApiCall;

            //no special calling mechanism was specified - use regulare folder url
            if (string.IsNullOrWhiteSpace(urlListItemAttributeCalled)) urlListItemAttributeCalled = ExtensionsRest.ConcatPath(inParentRootFolder.d.__metadata.uri, '/', "ListItemAllFields");

            urlListItemAttributeCalled = ExtensionsRest.ConcatPath(urlListItemAttributeCalled, '/', $"Web/GetFolderByServerRelativeUrl('{inFolderName}')?$select=ListItemAllFields");

            if (Debugger.DebuggingIsActive)
              debugger?.Information("APICall Folder:" + urlListItemAttributeCalled);

            var response = (RootObject)this.ExecuteRESTUrl(inFulURLOfFileWithoutApi, urlListItemAttributeCalled, inCredentials, SharePointConnection.SupportedRESTCommands.GET, null, true, inOptions);

            // Get folder content type
            idFolderType = response.d.__metadata.type;

            var uriFolderListItem = response.d.__metadata.uri;

            if (!string.IsNullOrEmpty(uriFolderListItem))
              {
              // Only entries with a non-empty string value are written. Nulls, empty strings and
              // non-string values are silently left out of both the payload and the returned
              // dictionary.
              var values = ((from p in inAttributeDefinition where (p.Key != null && p.Value != null && p.Value is string && !string.IsNullOrEmpty((string)p.Value)) select p) ?? new Dictionary<string, object>());

              // The payload starts with the item's own metadata type, read from the GET above, as
              // the MERGE request requires.
              var patchtxtFolderObject = $"    {{\"__metadata\" : {{ \"type\" : \"{idFolderType}\" }},";
              foreach (var p in values)
                {
                  // Fields are matched by StaticName. If a key has no matching field, fieldInfo is
                  // null, the next line throws, and the whole call ends in the catch below.
                  var fieldInfo = inParentRootFolder.GetFields().d.results.FirstOrDefault(f => f.StaticName == p.Key);

                  string field = $"\"{p.Key}\":";
                  object fieldValue = null;
                  var translatedSuccessfully = false;
                  var wrapWithQuotes = false;

                  switch ((FieldType)fieldInfo.FieldTypeKind)
                    {
                      case FieldType.Boolean:
                        // JSON needs "true"/"false" in lower case, while bool.ToString gives
                        // "True"/"False".
                        if (translatedSuccessfully = TryParseToType<bool>(p.Value, ref fieldValue)) fieldValue = fieldValue.ToString().ToLower();
                        break;
                      case FieldType.DateTime:
                        wrapWithQuotes = true;
                        translatedSuccessfully = TryParseToType<DateTime>(p.Value, ref fieldValue);
                        break;
                      case FieldType.Currency:
                        translatedSuccessfully = TryParseToType<decimal>(p.Value, ref fieldValue);
                        break;
                      case FieldType.Guid:
                        wrapWithQuotes = true;
                        translatedSuccessfully = TryParseToType<Guid>(p.Value, ref fieldValue);
                        break;
                      case FieldType.Integer:
                        translatedSuccessfully = TryParseToType<int>(p.Value, ref fieldValue);
                        break;
                      case FieldType.Number:
                        translatedSuccessfully = TryParseToType<double>(p.Value, ref fieldValue);
                        break;
                      case FieldType.Text:
                        wrapWithQuotes = true;
                        fieldValue = p.Value.ToString();
                        // Text values are cut to 255 characters. For example, a 300-character
                        // value keeps its first 255.
                        if (((string)fieldValue).Length > 255)
                          {
                            fieldValue = ((string)fieldValue).Substring(0, 255);
                          }

                        translatedSuccessfully = true;
                        break;
                      case FieldType.Note:
                        wrapWithQuotes = true;
                        fieldValue = p.Value.ToString();

                        translatedSuccessfully = true;
                        break;

                    }
                  if (translatedSuccessfully)
                    {
                      errorInformation.Add(p.Key, $"Value for Field:{p.Value}; Need Type:{(FieldType)fieldInfo.FieldTypeKind}; Given Value:{fieldValue}");

                      if (wrapWithQuotes) field += @"""";

                      if (fieldValue is DateTime)
                        {
                          // Dates are sent as round-trip ISO 8601 in UTC. For example, a local
                          // 14:00 at UTC+2 is sent as "…T12:00:00.0000000Z".
                          field += ((DateTime)fieldValue).ToUniversalTime().ToString("o");
                        }
                      else
                        {
                          // Numbers are written in the invariant culture, since JSON needs a
                          // decimal point whatever the server's culture. Quoted values are escaped
                          // as JSON string content, so quotes, backslashes and line breaks stay text.
                          string text = Convert.ToString(fieldValue, System.Globalization.CultureInfo.InvariantCulture);
                          field += wrapWithQuotes ? System.Web.HttpUtility.JavaScriptStringEncode(text) : text;
                        }

                      if (wrapWithQuotes) field += @""",";
                      else field += ",";

                      errorInformation[p.Key] = errorInformation[p.Key] + Environment.NewLine + "Payload:" + field;

                      patchtxtFolderObject += field;
                    }
                  else
                    {
                      errorInformation.Add(p.Key, $"Value for Field:{p.Value}; Need Type:{(FieldType)fieldInfo.FieldTypeKind}; -----------;NO CONVERSION POSSIBLE" );
                    }
                }
              // The trailing comma of the last field is removed before closing the object. With no
              // convertible fields, the result is just the metadata entry.
              patchtxtFolderObject = patchtxtFolderObject.TrimEnd(' ', ',') + "}";

              var payloadReq = new MemoryStream(Encoding.UTF8.GetBytes(patchtxtFolderObject));

              // MERGE updates only the listed fields of the folder's list item and leaves the
              // others as they are.
              this.ExecuteRESTUrl(inFulURLOfFileWithoutApi, uriFolderListItem, inCredentials, SharePointConnection.SupportedRESTCommands.MERGE, payloadReq, true, inOptions);
              }
          }
        else
          {
            if (Debugger.DebuggingIsActive)
              debugger?.Information("Failed to find parent item");
          }

        if (Debugger.DebuggingIsActive && debugger != null)
          stopInformation = errorInformation != null ? "Return Value:" + errorInformation.ToString() : "No return Value present";

        // The dictionary maps each written or rejected field to a line describing the conversion,
        // with the payload fragment appended for written fields.
        return errorInformation;
        }
      catch (Exception ex)
        {
          if (Debugger.DebuggingIsActive && debugger != null)
          {
            debugger.Error(ex);

            var exInner = ex.InnerException;
            while (exInner != null)
            {
              debugger.InnerError(exInner);
              exInner = exInner.InnerException;
            }

            debugger.LastException = ex;
          }

          // Unless ThrowOnException is set, failures return null rather than a partial dictionary.
          if (Debugger.ThrowOnException) throw ex;

          if (Debugger.DebuggingIsActive && debugger != null)
            stopInformation = errorInformation != null ? "Exception occurred - collected information discarded" : "Exception occurred - no return Value present";

          return null;

        }
        finally
          {
            if (Debugger.DebuggingIsActive && debugger != null)
              debugger.StopMemberDebugging(stopInformation);
          }
      }


    /// <summary>
    /// Method to check whether the specified folder, described by its full URL exists
    /// </summary>
    /// <param name="inCredentials">Security-context</param>
    /// <param name="inFullUrlFolderonly">Full Url of folder including all folders</param>
    /// <param name="contentType">Out parameter to get the content type of the found folder</param>
    /// <param name="inAttributeDefinition">Optional - Attribut Defintion for the folder</param>
    /// <param name="inCollectFieldInformation">True/False True if additional fiel information is required</param>
    /// <param name="inOptions">Optional advanced options controlling this call</param>
    /// <returns>Tupel - bool - if folder exists</returns>
    [MethodName("VerifyFolderExistsREST")]
    public Tuple<bool, RootObject> VerifySharepointFolderExistsREST(string inFullUrlFolderonly, ICredentials inCredentials, out string contentType, Dictionary<string, string> inAttributeDefinition = null, bool inCollectFieldInformation = false, RESTOptions inOptions = null)
      {
      // "/_api/web/" is appended to the folder URL before the shared file-or-folder check runs.
      return VerifyFileOrFolderExistsREST(ExtensionsRest.ConcatPath(inFullUrlFolderonly, '/', @"/_api/web/"), inCredentials, out contentType, inAttributeDefinition, inCollectFieldInformation, inOptions);
      }

    /// <summary>
    /// Converts inValue to T into outValue; returns false, leaving outValue, when it cannot.
    /// </summary>
    private static bool TryParseToType<T>(object inValue, ref object outValue)
    {
      try
      {
        outValue = inValue is T ? inValue : System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(inValue.ToString());
        return true;
      }
      catch { return false; }
    }
    }
  }
