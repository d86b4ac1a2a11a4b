using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Returns the final URL or server-relative path, or an existing file's path when
        /// OnUploadFileExistsReturnExisting accepts it. inRetryCount only governs the App-Only
        /// route near the end; the worker and REST routes use a fixed three attempts.
        /// inMinFileNameLength and inMaxFileNameLength go to every SharepointLocationLengthValid
        /// call. inFileContent is rewound to position 0 before each attempt, so the caller's stream
        /// position changes and the stream must stay open and seekable for the whole call.
        /// </summary>
        [MethodName("UploadFileToSharePoint")]
        public string UploadFileToSharepoint(MemoryStream inFileContent, string inSPServer, string inRelativeFolderAndFileName, ClientContext context, NetworkCredential inCredentials, MsOnlineClaimsHelper inClaimsHelper = null, bool overwrite = false, int inRetryCount = 3,
            bool inCreateDocumentLocation = true, bool inFormsAuthentication = false, bool inIterateDublicatesByTimeStamp = false, int inMinFileNameLength = 10, int inMaxFileNameLength = 128)
        {
            // Debug stays null when debugging is off, and every log line below checks it, so the
            // upload takes the same path with or without a debugger. contextInstanceId picks the
            // debugger: Guid.Empty uses the user debugger, and any other value uses the plugin
            // debugger registered for that instance.
            IDebugger Debug = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    Debug = Debugger.UserDebugger.StartMemberDebugging("UploadFileToSharepoint", null);
                else
                    Debug = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("UploadFileToSharepoint", null);
            }
            string result = null;//verwendete Dokumenten-URL in SharePoint
            // uploadState collects short step notes as the method passes branches. The catch near
            // the end puts it into the wrapping exception's message, for example 'vermutlich
            // SP2013, Zielordner nicht validiert!' on the unvalidated route.
            string uploadState = string.Empty;
            try
            {
                // Server and path both pass through ApplyRedirects before they are logged or
                // split, so every later step, including the error texts, sees the redirected
                // values.
                inSPServer = ApplyRedirects(inSPServer);
                inRelativeFolderAndFileName = ApplyRedirects(inRelativeFolderAndFileName);

                if (Debug != null) Debug.Information("inSPServer = " + inSPServer);
                if (Debug != null) Debug.Information("inRelativeFolderAndFileName = " + inRelativeFolderAndFileName);
                if (Debug != null) Debug.Information("context = " + context);
                if (Debug != null) Debug.Information("inCredentials = " + inCredentials);
                if (Debug != null) Debug.Information("inClaimsHelper = " + inClaimsHelper);
                if (Debug != null) Debug.Information("overwrite = " + overwrite.ToString());
                if (Debug != null) Debug.Information("retry = " + inRetryCount);
                if (Debug != null) Debug.Information("inCreateDocumentLocation = " + inCreateDocumentLocation.ToString());
                if (Debug != null) Debug.Information("inFormsAuthentication = " + inFormsAuthentication.ToString());
                if (Debug != null) Debug.Information("inIterateDublicatesByTimeStamp = " + inIterateDublicatesByTimeStamp.ToString());

                string fileLocationRelativeURL = null;

                // Path.GetDirectoryName returns the folder with backslashes on Windows:
                // 'Docs/Sales/a.pdf' gives 'Docs\Sales', which the Replace further down turns back
                // into 'Docs/Sales'. If the call throws, the fallback cuts the path at the last
                // '/' and trims the surrounding slashes.
                try
                {
                    fileLocationRelativeURL = Path.GetDirectoryName(inRelativeFolderAndFileName);
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && Debug != null)
                        Debug.Error("Path.GetDirectoryName Ausnahme:", ex);
                    fileLocationRelativeURL = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.LastIndexOf('/')).Trim('/');
                }

                string fileName = null;
                // The file name follows the same pattern. Path.GetFileName runs first, and on an
                // exception the code takes the text after the last '/' with slashes trimmed, so
                // 'Docs/Sales/a.pdf' gives 'a.pdf'.
                try
                {
                    fileName = Path.GetFileName(inRelativeFolderAndFileName);
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && Debug != null)
                        Debug.Error("Path.GetFileName Ausnahme:", ex);

                    fileName = inRelativeFolderAndFileName.Substring(inRelativeFolderAndFileName.LastIndexOf('/')).Trim('/');
                }
                // The null-conditional keeps a null folder from Path.GetDirectoryName (for a root
                // or null path) from throwing here. Only the backslashes produced by the Path call
                // are converted.
                fileLocationRelativeURL = fileLocationRelativeURL?.Replace('\\', '/');
                if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("fileLocationRelativeURL = " + fileLocationRelativeURL);
                if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("fileName = " + fileName);

                try
                {
                    // f_fileStream is the caller's stream object itself, so the rewinds here and
                    // before each attempt move the caller's position, and every transport below
                    // reads from this one object.
                    MemoryStream f_fileStream = inFileContent;
                    f_fileStream.Position = 0;
                    if (Debugger.DebuggingIsActive && Debug != null)
                        Debug.Information("Quelldatei Position: " + f_fileStream.Position);

                    if (Debugger.DebuggingIsActive && Debug != null)
                        Debug.Information("Quelldatei Length: " + f_fileStream.Length);

                    uploadState += "vermutlich SP2013";
                    // This test picks the route. With neither document-location creation nor forms
                    // authentication requested, the folder is neither verified nor created, and
                    // the method returns from inside this block. Any other combination falls
                    // through to VerifySharepointFolderExists further down.
                    if (!inCreateDocumentLocation && !inFormsAuthentication)
                    {
                        uploadState += ", Zielordner nicht validiert!";
                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("Verzeichnisse werden nicht generiert");

                        // A failing decode is ignored and the folder keeps its previous value, so
                        // a path that is not encoded in the expected form still reaches the
                        // upload.
                        try
                        {
                            fileLocationRelativeURL = ALVORIAUrlKeyValueDecode(fileLocationRelativeURL);
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("ALVORIAUrlKeyValueDecode(fileLocationRelativeURL) = " + fileLocationRelativeURL);
                        }
                        catch { }

                        var encodedFolderUrl = ALVORIAUrlPathEncode(fileLocationRelativeURL.Replace("\\", "/"), true, true);
                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("Encoded fileLocationRelativeURL: " + encodedFolderUrl);

                        // This helper stays null unless the 'moss01' branch below fills it. In
                        // that case the worker thread falls back to inClaimsHelper.
                        var rclientCredentialsHelper = (MsOnlineClaimsHelper)null;

                        string orgFileName = string.Empty;
                        // CalculateAllowedFileNameInSharePoint fills orgFileName and result from
                        // the file name, folder and server. The duplicate loop below cuts
                        // orgFileName's length off the end of the candidate URL, so the rename
                        // lands in the right place only when that URL ends with orgFileName.
                        CalculateAllowedFileNameInSharePoint(fileName, fileLocationRelativeURL, inSPServer, out orgFileName, out result, Debug);

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("overwrite = " + overwrite.ToString() + "; inRelativeFolderAndFileName = " + result);
                        // retry starts at 1, so the first duplicate candidate is numbered 1 and
                        // the counter doubles as the loop's cap.
                        int retry = 1;

                        string newFileName = result;

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("fehlerhafte Stelle entdeckt inRelativeFolderAndFileName = " + inRelativeFolderAndFileName);

                        if (!newFileName.ToLower().StartsWith("/http:"))
                        {
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("Nicht vollqualifizierte Url entdeckt  newFileName = " + newFileName);

                            newFileName = inSPServer.TrimEnd('/') + "/" + newFileName.Trim('/');

                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("Url anpasst auf newFileName = " + newFileName);
                        }
                        string validatedFileName = newFileName;
                        string processedFileName = validatedFileName;

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("Before SharepointLocationLengthValid: inRelativeFolderAndFileName = " + validatedFileName);

                        // SharepointLocationLengthValid receives the full candidate together with
                        // the min and max lengths and returns a possibly changed name in
                        // processedFileName, which replaces validatedFileName on success. Here
                        // preserverFilenameTrailingCharacterCount is 0; inside the duplicate loop
                        // it is 4.
                        if (!SharepointLocationLengthValid(validatedFileName, out processedFileName, inMinLength: inMinFileNameLength,
                            inMaxLength: inMaxFileNameLength, debuggerGuid: contextInstanceId, preserverFilenameTrailingCharacterCount: 0))
                        {
                            var genException = new Exception("Der Dateiname ist ungültig. Prüfen aller Kriterien: Mindestlänge, Maximale Gesamtlänge, Unerlaubte Zeichen insgesamt und regex-Prüfung von Pfad und Datei: Dateiname: " + validatedFileName + "!");
                            // ThrowSpecialized gets the generic exception first. The throw on the
                            // next line runs only if that call returns normally, so a failed check
                            // always ends the method with an exception.
                            SPException.ThrowSpecialized<SP414Exception>(genException);
                            throw genException;
                        }
                        else validatedFileName = processedFileName;

                        // Without overwrite, the target name is probed until no file exists. time
                        // is read once, so every timestamped candidate of this call carries the
                        // same tick value and only the counter differs.
                        if (!overwrite)
                        {

                            var time = DateTime.Now.Ticks.ToString();
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("time: " + time + " inIterateDublicatesByTimeStamp: " + inIterateDublicatesByTimeStamp.ToString());
                            // The loop stops after 999 renamings, while retry runs from 1 to 999.
                            // At that point the last candidate is used even if it still exists.
                            while (CheckFileExistsNoContext(inClaimsHelper, validatedFileName) && retry < 1000)// file exists
                            {
                                // A subscriber to OnUploadFileExistsReturnExisting can stop the
                                // renaming. When it returns true for the existing name, that name
                                // is returned at once and nothing is uploaded. With no subscriber
                                // the ?? yields false and renaming goes on.
                                if (OnUploadFileExistsReturnExisting?.Invoke(validatedFileName) ?? false)
                                {
                                    result = validatedFileName;
                                    return result;
                                }

                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("file " + newFileName + " existiert!");

                                int lastSegmentLength = orgFileName.Length;
                                if (lastSegmentLength < 0) lastSegmentLength = 0;

                                string removalString = string.Empty;

                                if (inIterateDublicatesByTimeStamp)
                                {
                                    removalString = ".TimeStamp." + time + ".Duplikat." + retry.ToString() + ".";


                                    validatedFileName = newFileName.Substring(0, newFileName.Length - lastSegmentLength) + removalString +
                                        orgFileName;
                                    if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("iterateDublicatesByTimestamp: fileName = " + validatedFileName);
                                }
                                else
                                {
                                    validatedFileName = newFileName.Substring(0, newFileName.Length - lastSegmentLength) + ".Duplikat." + retry.ToString() + "." +
                                         orgFileName;
                                }

                                retry++;

                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("Arbeite mit neuem Dateinamen: validatedFileName = " + validatedFileName);

                                string processedFileNameDup = validatedFileName;

                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("Before SharepointLocationLengthValid: inRelativeFolderAndFileName = " + validatedFileName);

                                // Each candidate passes the length check again, now with a
                                // trailing-character count of 4, and the checked result becomes
                                // the next name to probe. A candidate that fails the check ends
                                // the upload with an exception instead of trying further counters.
                                if (!SharepointLocationLengthValid(validatedFileName, out processedFileNameDup, inMinLength: inMinFileNameLength,
                                    inMaxLength: inMaxFileNameLength, debuggerGuid: contextInstanceId, preserverFilenameTrailingCharacterCount: 4))
                                {
                                    var genException = new Exception("Der Dateiname ist ungültig. Prüfen aller Kriterien: Mindestlänge, Maximale Gesamtlänge, Unerlaubte Zeichen insgesamt und regex-Prüfung von Pfad und Datei: Dateiname: " + validatedFileName + "!");
                                    SPException.ThrowSpecialized<SP414Exception>(genException);
                                    throw genException;
                                }
                                else validatedFileName = processedFileNameDup;
                            }
                        }

                        // From here on, result holds the final name: the validated original, a
                        // renamed duplicate, or the last candidate tried.
                        result = validatedFileName;
                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("Jetziger Dateiname: htmlFullUrlName = " + result);

                        // Only servers whose lower-cased URL contains 'moss01' get a claims helper
                        // here. For all other servers rclientCredentialsHelper stays null and the
                        // worker thread receives inClaimsHelper.
                        if (inSPServer.ToLower().Contains("moss01"))
                        {
                            // MOSS Fall
                            if (inClaimsHelper != null)
                            {
                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("Claims Helper not null!");
                                rclientCredentialsHelper = inClaimsHelper;
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && Debug != null)
                                {
                                    if (inCredentials != null)
                                        Debug.Information("inCredentials for MOSS:" +
                                            inCredentials.UserName);
                                    else
                                        Debug.Information("inCredentials for MOSS: null");

                                }

                                // A plain user name becomes user@domain when a domain is set, so
                                // 'user' with Domain 'CORP' becomes 'user@CORP'. Names that
                                // already contain a backslash or '@' are kept as they are. This
                                // step needs inCredentials to be non-null.
                                string usrname = inCredentials.UserName;
                                if (!string.IsNullOrEmpty(inCredentials.Domain) && !usrname.Contains("\\") && !usrname.Contains("@"))
                                {
                                    usrname = usrname + "@" + inCredentials.Domain;
                                }

                                if (Debugger.DebuggingIsActive && Debug != null)
                                {
                                    if (inCredentials != null)
                                        Debug.Information("query uname = " + usrname);
                                }

                                rclientCredentialsHelper =
                                     new MsOnlineClaimsHelper(inSPServer, usrname, inCredentials.Password, this);
                            }
                        }

                        // StartsWithUrl decides whether result is already absolute for this
                        // server. If it is not, the server is prefixed without a separator, so
                        // this relies on result starting with '/' or the server ending with one.
                        if (!result.StartsWithUrl(inSPServer)) result = inSPServer + result;

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("File()::Upload(fullHTMLUrl1) " + result);

                        if (Debugger.DebuggingIsActive && Debug != null)
                            if (context != null)
                                Debug.Information("Context type: " + context.ServerVersion.Major + ". fullHTMLUrl: " + result);

                        // retry is reused as the attempt counter for the transfer, allowing up to
                        // three attempts. workerActive, lastUploadError and lastException are the
                        // class-level fields each attempt reports through.
                        retry = 3;

                        string uploadTarget = null;

                        var delay = 500;

                        var errorRespondedStatus = 0;

                        while (retry > 0)
                        {
                            f_fileStream.Position = 0;

                            // Clearing workerActive and lastUploadError before each attempt means
                            // the checks after the attempt see only what this attempt set. Each
                            // attempt also waits on a new, unsignalled event.
                            workerStartEvent = new AutoResetEvent(false);
                            workerActive = false;
                            lastUploadError = string.Empty;

                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("Hochladen starten...");

                            //https://docs.microsoft.com/en-us/sharepoint/dev/schema/upload-large-files-sample-app-for-sharepoint
                            if (clientContext == null || AdalDesktopConnection == null)
                            {//starte Thread in eigenem Appartment mit ADUserCookie, da es das Nutzerprofil anmeldet!
                                // Without both clientContext and AdalDesktopConnection, the upload
                                // runs on a new STA thread through AsyncUpload. The thread is
                                // started and then waited on through the event, not joined.
                                Thread thread = new Thread(new ParameterizedThreadStart(AsyncUpload));
                                thread.SetApartmentState(ApartmentState.STA);

                                uploadTarget = "Upload: " + result + ". ";

                                // The thread gets its inputs as one object array in a fixed order:
                                // the URL with default ports removed by StripDefaultPortsFromUrl,
                                // the credentials, the claims helper (the one built above, else
                                // inClaimsHelper), and the stream.
                                var threadParameters = new object[]{StripDefaultPortsFromUrl(result, contextInstanceId), inCredentials, rclientCredentialsHelper ??
                                        inClaimsHelper, f_fileStream};

                                // Logging the parameters has its own empty catch, so a failing
                                // GetType or ToString on any of them cannot stop the upload.
                                try
                                {
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                    {
                                        foreach (object threadParameter in threadParameters)
                                            Debug.Information("Thread-Parameter: " + (threadParameter == null ? "null" : threadParameter.GetType().Name + "/" + threadParameter.ToString()));
                                    }
                                }
                                catch { }

                                thread.Start(threadParameters);
                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("wartet auf Thread InTransit[UploadFromStream]...");

                                // 50 * 10000 ms means the wait gives up after 500 seconds. If the
                                // thread has not signalled by then, workerActive is still false
                                // and the attempt counts as failed. The thread is not stopped.
                                workerStartEvent.WaitOne(50 * 10000);
                            }
                            else
                            {
                                // uploadTarget only feeds the failure message thrown after the
                                // loop.
                                uploadTarget = "Upload: " + inRelativeFolderAndFileName + ", Server: " + inSPServer + ". ";

                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("UploadFileWithContext: " + inRelativeFolderAndFileName);

                                try
                                {
                                    var resultFileSegment = result?.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)?.LastOrDefault();
                                    var relativeFileSegment = inRelativeFolderAndFileName?.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)?.LastOrDefault();

                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("Dateiname Ziel: " + resultFileSegment + ", Dateiname relativ: " + relativeFileSegment);

                                    if (relativeFileSegment != null && inRelativeFolderAndFileName != null && !inRelativeFolderAndFileName.Like(relativeFileSegment))
                                    {
                                        inRelativeFolderAndFileName = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.Length - relativeFileSegment.Length);
                                        inRelativeFolderAndFileName += resultFileSegment;

                                        if (Debugger.DebuggingIsActive && Debug != null)
                                            Debug.Information("angepasst inRelativeFolderAndFileName = " + inRelativeFolderAndFileName);
                                    }
                                }
                                catch { }

                                // Here success is decided locally, with no thread or event: a
                                // non-empty return from UploadFileWithContext sets workerActive.
                                var p_RESTResult = UploadFileWithContext(inFileContent, inRelativeFolderAndFileName, overwrite);
                                workerActive = !string.IsNullOrEmpty(p_RESTResult);
                            }

                            if (workerActive)
                            {
                                retry = 0;
                            }
                            else
                            {
                                // A '401' message stops retrying and records 409. An 'Object
                                // reference' message stops and records 503. Any other message
                                // stops with no status. Only a message containing 'remote dataset
                                // was specified as RecordsAffected' waits and doubles the delay:
                                // 500 ms, then 1000, then 2000 on the third failure, 3500 ms in
                                // total. With lastException null, no status is recorded and the
                                // pass is simply counted down.
                                if (this.lastException != null)
                                {
                                    if (this.lastException.Message?.Contains("401") ?? false)
                                    {
                                        retry = 0;
                                        errorRespondedStatus = 409;
                                    }
                                    else if (this.lastException.Message?.Contains("Object reference") ?? false)
                                    {
                                        retry = 0;
                                        errorRespondedStatus = 503;
                                    }
                                    else if (this.lastException.Message?.Contains("remote dataset was specified as RecordsAffected") != true)
                                    {
                                        retry = 0;
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(delay);
                                        delay = delay * 2;
                                    }
                                }
                                // Setting retry to 0 and then decrementing leaves -1, which also
                                // ends the loop, so the stop cases need no break.
                                retry--;
                            }
                        }

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("workerActive = " + workerActive.ToString());

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("workerActive = " + lastUploadError.ToString());

                        // errorRespondedStatus only changes the form of the message. With 409 or
                        // 503 the English text starts with '(409)' or '(503)'; otherwise the
                        // German text is used. Both forms carry uploadTarget and lastUploadError.
                        if (!workerActive)
                        {
                            Exception exThrow = null;
                            if (errorRespondedStatus > 0)
                                exThrow = new Exception(string.Format("({0}) The http request fail to upload the file. {1}! Server: {2}. ", errorRespondedStatus, inRelativeFolderAndFileName, inSPServer) +
                                    uploadTarget + " ExceptionInfo: " + lastUploadError + ".");
                            else
                                exThrow = new Exception("Das Dokument konnte nicht hochgeladen werden. Dokument:" +
                                    inRelativeFolderAndFileName + "\r\nServer: " + inSPServer +
                                    Environment.NewLine + uploadTarget + " Ausnahmeinfo: " + lastUploadError);
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("Ausnahmename gesendet: " + lastUploadError);
                            // lastUploadError is cleared before throwing and after success, so the
                            // next call on this object never starts with this call's error text.
                            lastUploadError = string.Empty;
                            throw exThrow;
                        }

                        // workerActive is reset after success for the same reason, and result goes
                        // back to the caller as the absolute URL built above.
                        lastUploadError = string.Empty;
                        workerActive = false;

                        return result;
                    }
                    // SP2013 Fall

                    var spPath = (string)null;
                    // On success, VerifySharepointFolderExists reports the folder path in spPath,
                    // and that spelling replaces fileLocationRelativeURL for all later path
                    // building. On false, the else at the end of this block throws without
                    // uploading.
                    if (VerifySharepointFolderExists(inSPServer, fileLocationRelativeURL, context, true, out spPath,
                            5, false))
                    {
                        // Verzeichnis existiert bereits oder konnte erfolgreich angelegt werden   
                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("Verzeichnis existiert bereits oder konnte erfolgreich angelegt werden!");
                        if (fileLocationRelativeURL != spPath)
                        {
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("fileLocationRelativeURL = " + fileLocationRelativeURL);
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("spPath = " + spPath);
                            fileLocationRelativeURL = spPath; //hier kriegt man den Real Namen zurück und vermeidet eine Umwandlung ...
                        }

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("inRelativeFolderAndFileName = " + inRelativeFolderAndFileName);

                        // The last segment of the incoming path is checked by
                        // VerifyFileOrFolderNameRules with RegExFileAndFolder and appended to the
                        // verified folder. inRelativeFolderAndFileName then carries the server's
                        // folder spelling plus a rule-checked file name.
                        var loctestFileName = inRelativeFolderAndFileName.Substring(inRelativeFolderAndFileName.LastIndexOf('/')).Trim('/');
                        // now it includes the filename
                        inRelativeFolderAndFileName = fileLocationRelativeURL.TrimEnd('/') + '/' + VerifyFileOrFolderNameRules(loctestFileName, false, RegExFileAndFolder);

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("adapting inRelativeFolderAndFileName = " + inRelativeFolderAndFileName);

                        string orgFileName;
                        var allowedFileName = this.CalculateAllowedFileNameInSharePoint(fileName, fileLocationRelativeURL, inSPServer, out orgFileName, out result, Debug);

                        // If the rebuilt path does not already end with the allowed name
                        // (case-insensitive), its last segment is swapped for that name. For
                        // example, 'Docs/x.pdf' with an allowed name 'b.pdf' becomes 'Docs/b.pdf'.
                        if (!inRelativeFolderAndFileName.EndsWith(allowedFileName, StringComparison.OrdinalIgnoreCase))
                            inRelativeFolderAndFileName = inRelativeFolderAndFileName.Substring(0,
                                inRelativeFolderAndFileName.LastIndexOf('/')).TrimEnd('/') + "/" + allowedFileName.TrimStart('/');

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("overwrite = " + overwrite.ToString() + "; inRelativeFolderAndFileName = " + result);

                        int retry = 1;

                        // The web's server-relative URL is normally put in front of the folder, so
                        // web '/sites/crm' and folder 'Docs' give '/sites/crm/Docs/a.pdf'. If the
                        // folder already starts with the web URL (case-insensitive, slashes
                        // trimmed), as with 'sites/crm/Docs', the folder is used alone, which
                        // avoids '/sites/crm/sites/crm/Docs/a.pdf'. For a root web '/', the
                        // trimmed prefix is empty and always matches.
                        var serverRelPath = context.Web.ServerRelativeUrl + "/" + fileLocationRelativeURL + "/" + allowedFileName;

                        //Pruefung erforderlich, weil erwartet wird, dass auch die Servername im Dokumentenpfad enthalten ist.
                        //Weil bereits kommt Dokument ohne Servername als $DependentAppSettings$Server/Dokumente/...
                        //Diese beide Variante soll mit der Webkontext angeglichen werden.
                        if (fileLocationRelativeURL.ToLowerInvariant().Trim('/').StartsWith(context.Web.ServerRelativeUrl.ToLowerInvariant().Trim('/')))
                            serverRelPath = "/" + fileLocationRelativeURL.Trim('/') + "/" + allowedFileName;
                        serverRelPath = serverRelPath.Replace("\\", "/").Replace("\\", "/");

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("serverRelPath: " + serverRelPath);

                        // new_sharepointFileFolderPath keeps the unrenamed server-relative path
                        // for the rest of the method. Duplicate candidates are built from it, and
                        // the final fix-ups compare against it to tell whether a rename happened.
                        string new_sharepointFileFolderPath = serverRelPath;
                        string lengthCheckedPath = serverRelPath;

                        string pathToStrip = string.Empty;

                        try
                        {
                            if (result.IndexOf(lengthCheckedPath) > 0)
                            {
                                pathToStrip = result.Substring(0, result.IndexOf(lengthCheckedPath));
                                lengthCheckedPath = pathToStrip + lengthCheckedPath;

                                if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("restored new_fileName2: " + lengthCheckedPath);
                            }

                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("Before SharepointLocationLengthValid : new_sharepointFileFolderPath = " + new_sharepointFileFolderPath);

                            if (!SharepointLocationLengthValid(lengthCheckedPath, out lengthCheckedPath, inMinLength: inMinFileNameLength,
                                inMaxLength: inMaxFileNameLength, debuggerGuid: contextInstanceId, preserverFilenameTrailingCharacterCount: 0))
                            {
                                var genException = new Exception("Der Dateiname ist ungültig. Prüfen aller Kriterien: Mindestlänge, Maximale Gesamtlänge, Unerlaubte Zeichen insgesamt und regex-Prüfung von Pfad und Datei: Dateiname:  " + lengthCheckedPath + "!");
                                SPException.ThrowSpecialized<SP414Exception>(genException);
                                throw genException;
                            }

                            // After the check the prefix is removed again so that serverRelPath
                            // stays server-relative. The removal cuts pathToStrip.Length
                            // characters from the front, so it depends on the checked path still
                            // starting with that prefix.
                            if (pathToStrip != string.Empty && lengthCheckedPath.IndexOf(pathToStrip) > -1)
                            {
                                lengthCheckedPath = lengthCheckedPath.Substring(pathToStrip.Length);
                                if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("stripped new_fileName2: " + lengthCheckedPath);
                            }

                            serverRelPath = lengthCheckedPath;
                        }
                        catch (Exception ex)
                        {
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Error("serverRelPath indexoutofr eAusnahme:", ex);
                            throw;
                        }
                        if (!overwrite)
                        {
                            var time = System.DateTime.Now.Ticks.ToString();
                            if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("time: " + time + " inIterateDublicatesByTimeStamp: " + inIterateDublicatesByTimeStamp.ToString());
                            // This is the same probing as on the unvalidated route, but it checks
                            // existence through FileExistsSharePoint on the web context and works
                            // with server-relative paths. The callback receives the
                            // server-relative path, and that path is what gets returned.
                            while (FileExistsSharePoint(context, serverRelPath) && retry < 1000)// file exists
                            {
                                if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("file " + serverRelPath + " existiert!");

                                if (OnUploadFileExistsReturnExisting?.Invoke(serverRelPath) ?? false)
                                {
                                    result = serverRelPath;
                                    return result;
                                }

                                var lastSegmentLength = orgFileName.Length;
                                if (lastSegmentLength < 0) lastSegmentLength = 0;

                                // In the timestamp branch the candidate is length-checked right
                                // away, with the removal text's length as the trailing count, and
                                // then checked again below with 4 like every candidate. The plain
                                // branch only gets the second check. '/sites/crm/Docs/a.pdf' with
                                // orgFileName 'a.pdf' gives '/sites/crm/Docs/.Duplikat.1.a.pdf'.
                                if (inIterateDublicatesByTimeStamp)
                                {
                                    var removal = ".TimeStamp." + time + ".Duplikat." + retry.ToString() + ".";
                                    serverRelPath = new_sharepointFileFolderPath.Substring(0, new_sharepointFileFolderPath.Length - lastSegmentLength) + removal + orgFileName;

                                    string new_serverRelPath = serverRelPath;
                                    if (!SharepointLocationLengthValid(serverRelPath, out new_serverRelPath, inMinLength: inMinFileNameLength,
                                        inMaxLength: inMaxFileNameLength, debuggerGuid: contextInstanceId, preserverFilenameTrailingCharacterCount: removal.Length))
                                    {
                                        var genException = new Exception("Der Dateiname ist ungültig. Prüfen aller Kriterien: Mindestlänge, Maximale Gesamtlänge, Unerlaubte Zeichen insgesamt und regex-Prüfung von Pfad und Datei: Dateiname:  " + lengthCheckedPath + "!");
                                        SPException.ThrowSpecialized<SP414Exception>(genException);
                                        throw genException;
                                    }
                                    else serverRelPath = new_serverRelPath;
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("byTimeStamp::new fileName = " + serverRelPath);
                                }
                                else
                                {
                                    serverRelPath = new_sharepointFileFolderPath.Substring(0, new_sharepointFileFolderPath.Length - lastSegmentLength) + ".Duplikat." + retry.ToString() + "." + orgFileName;
                                }
                                retry++;

                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("Arbeite mit neuem Dateinamen: serverRelPath = " + serverRelPath);

                                // The check below reuses pathToStrip from before the loop. The
                                // prefix is added only when result contains the new candidate
                                // after position 0.
                                lengthCheckedPath = serverRelPath;

                                try
                                {
                                    if (result.IndexOf(lengthCheckedPath) > 0)
                                    {
                                        lengthCheckedPath = pathToStrip + lengthCheckedPath;

                                        if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("restored new_fileName2: " + lengthCheckedPath);
                                    }

                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("Before SharepointLocationLengthValid : new_sharepointFileFolderPath = " + new_sharepointFileFolderPath);

                                    if (!SharepointLocationLengthValid(lengthCheckedPath, out lengthCheckedPath, inMinLength: inMinFileNameLength,
                                        inMaxLength: inMaxFileNameLength, debuggerGuid: contextInstanceId, preserverFilenameTrailingCharacterCount: 4))
                                    {
                                        var genException = new Exception("Der Dateiname ist ungültig. Prüfen aller Kriterien: Mindestlänge, Maximale Gesamtlänge, Unerlaubte Zeichen insgesamt und regex-Prüfung von Pfad und Datei: Dateiname:  " + lengthCheckedPath + "!");
                                        SPException.ThrowSpecialized<SP414Exception>(genException);
                                        throw genException;
                                    }

                                    if (pathToStrip != string.Empty && lengthCheckedPath.IndexOf(pathToStrip) > -1)
                                    {
                                        lengthCheckedPath = lengthCheckedPath.Substring(pathToStrip.Length);
                                        if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("stripped new_fileName2: " + lengthCheckedPath);
                                    }

                                    serverRelPath = lengthCheckedPath;
                                }
                                catch (Exception ex)
                                {
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Error("serverRelPath [2] indexoutofr eAusnahme:", ex);
                                    throw;
                                }

                            }
                        }

                        if (result.ToLowerInvariant().EndsWith(new_sharepointFileFolderPath.ToLowerInvariant()) && new_sharepointFileFolderPath.ToLowerInvariant() != serverRelPath.ToLowerInvariant())
                        {
                            result = result.ToLowerInvariant().Replace(new_sharepointFileFolderPath.ToLowerInvariant(), serverRelPath);
                        }

                        if (inRelativeFolderAndFileName.ToLowerInvariant().EndsWith(new_sharepointFileFolderPath.ToLowerInvariant()) && new_sharepointFileFolderPath.ToLowerInvariant() != serverRelPath.ToLowerInvariant())
                        {
                            inRelativeFolderAndFileName = inRelativeFolderAndFileName.ToLowerInvariant().Replace(new_sharepointFileFolderPath.ToLowerInvariant(), serverRelPath);
                        }

                        // When no rename happened but inRelativeFolderAndFileName does not end
                        // with the server-relative path, only its file segment is replaced by the
                        // last segment of serverRelPath, and its own folder part is kept. If the
                        // path has no '/', Substring fails and the catch reports that the
                        // adjustment was not possible.
                        if (!inRelativeFolderAndFileName.ToLowerInvariant().EndsWith(new_sharepointFileFolderPath.ToLowerInvariant()) && new_sharepointFileFolderPath.ToLowerInvariant() == serverRelPath.ToLowerInvariant())
                        {
                            try
                            {
                                var fileFolder = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.LastIndexOf('/')).TrimEnd('/');
                                var fileStrip = serverRelPath;
                                if (serverRelPath.LastIndexOf('/') > -1) { fileStrip = serverRelPath.Substring(serverRelPath.LastIndexOf('/')).TrimStart('/'); }

                                inRelativeFolderAndFileName = fileFolder + "/" + fileStrip;
                            }
                            catch
                            {
                                throw new Exception("Das Dokument konnte nicht hochgeladen werden. Dokument:" + inRelativeFolderAndFileName + Environment.NewLine + "Ausnahmeinfo: serverFilePath Dateipfad und Name, Anpassung nicht möglich zu " + serverRelPath + ". Das Dokument kann nicht generiert werden!");
                            }
                        }

                        if (Debugger.DebuggingIsActive && Debug != null)
                            Debug.Information("Jetziger Dateiname: htmlFullUrlName = " + result);

                        try
                        {
                            // The stream is rewound before a transport is chosen, because the CSOM
                            // branches below read it from the current position into a buffer.
                            f_fileStream.Position = 0;
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Information("inSPServer = " + inSPServer + ", ServerVersion = " + context.ServerVersion.Major);

                            // Forms authentication always takes the App-Only route in the else
                            // below. Otherwise, 'moss01' servers and servers reporting
                            // ServerVersion.Major 14 or higher take this route.
                            if ((inSPServer.ToLower().Contains("moss01") || context.ServerVersion.Major >= 14) && !inFormsAuthentication) //ServerVersion 14 für SharePoint 2010, 15 für SharePoint 2013 und 16 für SharePoint Online
                            {
                                uploadState += ", Zielordner validiert!";
                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("Verzeichnisse werden generiert!");
                                try
                                {
                                    fileLocationRelativeURL = ALVORIAUrlKeyValueDecode(fileLocationRelativeURL);
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("ALVORIAUrlKeyValueDecode(fileLocationRelativeURL) >= 14 = " + fileLocationRelativeURL);
                                }
                                catch { }

                                var sharepointFileFolderPath = ALVORIAUrlPathEncode(fileLocationRelativeURL.Replace("\\", "/"), true, true);
                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("Encoded SharepointFileFolderPath >= 14: " + sharepointFileFolderPath);
                                // The else branch, a plain CSOM upload, is reached only for
                                // 'moss01' servers that report a version below 14 and send at most
                                // 1,000,000 bytes. Everything else goes through the worker thread
                                // or UploadFileWithContext. sharepointFileFolderPath is used only
                                // by that else branch.
                                if (context.ServerVersion.Major >= 14 || f_fileStream.Length > 1000000)
                                {
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("inFile.Length >= 14 = " + f_fileStream.Length);

                                    var rclientCredentialsHelper = (MsOnlineClaimsHelper)null;
                                    // Unlike the unvalidated route, a helper is also built when
                                    // the ADFS cookie controller reports a cookie scenario. Any
                                    // exception while building it is only logged, so the upload
                                    // continues with a null helper.
                                    try
                                    {
                                        var useADFSCookie = false;
                                        if (_ADFSCookieController != null)
                                            useADFSCookie = _ADFSCookieController.IsCookieEnabledScenario;

                                        if (inSPServer.ToLower().Contains("moss01") | useADFSCookie)
                                        {

                                            if (inClaimsHelper != null)
                                            {
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("Claims Helper not null!");
                                                rclientCredentialsHelper = inClaimsHelper;
                                            }
                                            else
                                            {
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                {
                                                    if (inCredentials != null)
                                                        Debug.Information("inCredentials for MOSS:" +
                                                            inCredentials.UserName);
                                                    else
                                                        Debug.Information("inCredentials for MOSS: null");

                                                }
                                                string usrname = inCredentials.UserName;
                                                if (!string.IsNullOrEmpty(inCredentials.Domain) && !usrname.Contains("\\") && !usrname.Contains("@"))
                                                {
                                                    usrname = usrname + "@" + inCredentials.Domain;
                                                }

                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                {
                                                    if (inCredentials != null)
                                                        Debug.Information("query uname = " + usrname);
                                                }

                                                rclientCredentialsHelper =
                                                     new MsOnlineClaimsHelper(inSPServer, usrname, inCredentials.Password, this);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (Debugger.DebuggingIsActive && Debug != null)
                                            Debug.Error("Ausnahme:", ex);
                                    }

                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("file result = " + result);

                                    // As on the first route, result is made absolute before the
                                    // worker or the REST call sees it.
                                    if (!result.StartsWithUrl(inSPServer)) result = inSPServer + result;

                                    retry = 3;
                                    int delay = 500;
                                    int errorRespondedStatus = 0;
                                    // This uses the same three-attempt loop and failure
                                    // classification as the unvalidated route, with the same
                                    // delays of 500, 1000 and 2000 ms. It waits on
                                    // workerCompleteEvent instead of workerStartEvent.
                                    while (retry > 0)
                                    {
                                        f_fileStream.Position = 0;
                                        workerCompleteEvent = new AutoResetEvent(false);
                                        workerActive = false;
                                        lastUploadError = string.Empty;

                                        if (Debugger.DebuggingIsActive && Debug != null)
                                            Debug.Information("Hochladen starten...");

                                        //https://docs.microsoft.com/en-us/sharepoint/dev/schema/upload-large-files-sample-app-for-sharepoint
                                        if (clientContext == null || AdalDesktopConnection == null)
                                        { //no adalAccess via AccessToken and AuthenticationResult
                                          //starte Thread in eigenem Appartment mit ADUserCookie, da es das Nutzerprofil anmeldet!
                                            Thread thread = new Thread(new ParameterizedThreadStart(AsyncUpload));
                                            thread.SetApartmentState(ApartmentState.STA);

                                            // This route passes result unchanged, without
                                            // StripDefaultPortsFromUrl. It also passes
                                            // rclientCredentialsHelper even when that is null,
                                            // without falling back to inClaimsHelper.
                                            thread.Start(
                                                new object[]{result, inCredentials, rclientCredentialsHelper, f_fileStream});
                                            if (Debugger.DebuggingIsActive && Debug != null)
                                                Debug.Information("wartet auf Thread InTransit[UploadFromStream]...");

                                            workerCompleteEvent.WaitOne(50 * 10000);
                                        }
                                        else
                                        {//adal authenticated by JWT
                                            // After a successful REST upload, result is rebuilt
                                            // from the returned path rather than taken from the
                                            // renaming above.
                                            var p_RESTResult = UploadFileWithContext(inFileContent, inRelativeFolderAndFileName, overwrite);
                                            workerActive = !string.IsNullOrEmpty(p_RESTResult);

                                            if (workerActive)
                                            {
                                                var clientContxtServerURLFull = ((ClientRuntimeContext)clientContext).Url;
                                                var clientContxtServerURLBase = new Uri(clientContxtServerURLFull).GetLeftPart(UriPartial.Authority).TrimEnd('/');
                                                var clientContxtServerURLRelative =
                                                    clientContxtServerURLFull.Length > clientContxtServerURLBase.Length ?
                                                        clientContxtServerURLFull.Substring(clientContxtServerURLBase.Length).TrimStart('/') :
                                                            (string)null;
                                                //overwrite the responded server with the sent url from context if it is a fail to comapre two servers
                                                if (!p_RESTResult.StartsWith(clientContxtServerURLBase, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    // if it is not server, at least is a relative url: so compose it.
                                                    if (p_RESTResult.TrimStart('/').StartsWith(clientContxtServerURLRelative, StringComparison.OrdinalIgnoreCase))
                                                        result = clientContxtServerURLBase + "/" + p_RESTResult.TrimStart('/');
                                                    else // if relative is a fail, at least we have a double protected url: so we fix it
                                                        result = clientContxtServerURLFull.TrimEnd('/') + "/" + p_RESTResult.TrimStart('/');

                                                }
                                                else
                                                {
                                                    result = p_RESTResult;
                                                }
                                            }
                                        }

                                        if (workerActive)
                                        {
                                            retry = 0;
                                        }
                                        else
                                        {
                                            if (this.lastException != null)
                                            {
                                                if (this.lastException.Message?.Contains("401") ?? false)
                                                {
                                                    retry = 0;
                                                    errorRespondedStatus = 409;
                                                }
                                                else if (this.lastException.Message?.Contains("Object reference") ?? false)
                                                {
                                                    retry = 0;
                                                    errorRespondedStatus = 503;
                                                }
                                                else if (this.lastException.Message?.Contains("remote dataset was specified as RecordsAffected") != true)
                                                {
                                                    retry = 0;
                                                }
                                                else
                                                {
                                                    System.Threading.Thread.Sleep(delay);
                                                    delay = delay * 2;
                                                }
                                            }
                                            retry--;
                                        }
                                    }

                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("workerActive = " + workerActive.ToString());

                                    // This message differs from the first route's only in leaving
                                    // out uploadTarget.
                                    if (!workerActive)
                                    {
                                        Exception exThrow = null;
                                        if (errorRespondedStatus > 0)
                                            exThrow = new Exception(string.Format("({0}) The http request fail to upload the file. {1}! Server: {2}. ", errorRespondedStatus, inRelativeFolderAndFileName, inSPServer) +
                                                lastUploadError + ".");
                                        else
                                            exThrow = new Exception("Das Dokument konnte nicht hochgeladen werden. Dokument:" +
                                                inRelativeFolderAndFileName + "\r\nServer: " + inSPServer +
                                                Environment.NewLine + "Ausnahmeinfo: " + lastUploadError);
                                        if (Debugger.DebuggingIsActive && Debug != null)
                                            Debug.Information("Ausnahmename gesendet: " + lastUploadError);
                                        lastUploadError = string.Empty;
                                        throw exThrow;
                                    }

                                    lastUploadError = string.Empty;
                                    workerActive = false;
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("context.Web.GetFolderByServerRelativeUrl()");
                                    var sharepointFolderObject = context.Web.GetFolderByServerRelativeUrl(sharepointFileFolderPath);
                                    context.ExecuteQuery();
                                    if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("context.ExecuteQuery() done");
                                    if (null != sharepointFolderObject)
                                    {
                                        // FileCreationInformation always gets Overwrite true,
                                        // whatever the overwrite argument says. When overwrite is
                                        // false, name collisions were already handled by the
                                        // renaming loop above.
                                        var fileContent = new byte[f_fileStream.Length];
                                        f_fileStream.Read(fileContent, 0, (int)f_fileStream.Length);
                                        if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("fileStream.Read done");
                                        var newFile = new FileCreationInformation { Content = fileContent, Overwrite = true, Url = result };
                                        // Add file to the folder
                                        FileCollection collectionFiles = sharepointFolderObject.Files;

                                        // The folder's file collection is loaded, then the file is
                                        // added and the returned File is loaded, and each of these
                                        // steps is committed by its own ExecuteQuery round trip.
                                        context.Load(collectionFiles);
                                        context.ExecuteQuery();

                                        if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("collectionFiles.Add(newFile)");
                                        var uploadFile = collectionFiles.Add(newFile);
                                        context.Load(uploadFile);
                                        context.ExecuteQuery();

                                        if (Debugger.DebuggingIsActive && Debug != null)
                                            Debug.Information("File upload done!");
                                    }
                                    else
                                    {
                                        throw new ArgumentNullException("Sharepoint-Ordner wurde nicht gefunden: " + sharepointFileFolderPath +
                                                     " Server: " + context?.Url + ". Das Dokument kann nicht generiert werden!");
                                    }
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("inSPServer != moss01, verwende sp2013 mit App-Only");

                                uploadState += ", nicht zu sp2013 gehörends abgelegt!";

                                if (result.StartsWithUrl(SharepointServerURL, out result))
                                {//result wird auf ServerRelativeURL reduziert
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("newFileName = ");
                                    if (!result.StartsWith("/"))
                                    {
                                        result = "/" + result;
                                    }
                                    result = context.Web.ServerRelativeUrl + result;
                                    result = result.Replace("\\", "/");
                                }

                                if (Debugger.DebuggingIsActive && Debug != null)
                                    Debug.Information("result = " + result);

                                try
                                {
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Information("result = " + result);

                                    // This loop makes up to inRetryCount CSOM attempts, and a
                                    // success sets i to inRetryCount to leave it. With
                                    // inRetryCount 0 or less the loop never runs and the method
                                    // returns result without uploading. A null folder ends an
                                    // attempt with no upload and no wait.
                                    int i = 0;
                                    while (i < inRetryCount)
                                    {
                                        f_fileStream.Position = 0;
                                        i++;
                                        try
                                        {
                                            if (Debugger.DebuggingIsActive && Debug != null)
                                                Debug.Information("Anfang im try-catch:" + i);

                                            // The folder is taken from result with
                                            // Path.GetDirectoryName and its backslashes are turned
                                            // back into slashes, so '/sites/crm/Docs/a.pdf' gives
                                            // '/sites/crm/Docs'.
                                            var fileFolder = System.IO.Path.GetDirectoryName(result.TrimEnd('/')).Replace('\\', '/');
                                            if (Debugger.DebuggingIsActive && Debug != null)
                                                Debug.Information("fileFolder = " + fileFolder);

                                            var folder = context.Web.GetFolderByServerRelativeUrl(fileFolder);
                                            context.ExecuteQuery();
                                            if (Debugger.DebuggingIsActive && Debug != null)
                                                Debug.Information("context.ExecuteQuery()");

                                            if (null != folder)
                                            {
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("folder != null");

                                                var fileContent = new byte[f_fileStream.Length];
                                                f_fileStream.Read(fileContent, 0, (int)f_fileStream.Length);
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("Buffer");

                                                var newFile = new FileCreationInformation { Content = fileContent, Overwrite = true, Url = result };
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("newFile = ");

                                                // Add file to the folder
                                                FileCollection collectionFiles = folder.Files;

                                                context.Load(collectionFiles);
                                                context.ExecuteQuery();

                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("collectionFiles.Add(newFile)");

                                                var uploadFile = collectionFiles.Add(newFile);
                                                context.Load(uploadFile);
                                                context.ExecuteQuery();

                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("done");
                                                i = inRetryCount;
                                            }
                                        }
                                        catch (Exception mainEx)
                                        {
                                            // Only the last CSOM failure leads here; the fallback
                                            // is SaveBinaryDirect with up to inRetryCount tries.
                                            // Trace with inRetryCount 3: tries 0 and 1 fail and
                                            // sleep, and try 2 fails, so 2 + 1 >= 3 throws,
                                            // wrapping the CSOM exception mainEx rather than the
                                            // last SaveBinaryDirect error. A success sets
                                            // binaryDirectTry to inRetryCount, and the increment
                                            // then pushes it past the loop bound.
                                            if (i >= inRetryCount)
                                            {
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Error("Seite macht nicht was sie soll:", mainEx);
                                                int binaryDirectTry = 0;
                                                do
                                                {
                                                    try
                                                    {
                                                        if (f_fileStream.CanSeek)
                                                            f_fileStream.Seek(0, SeekOrigin.Begin);

                                                        Microsoft.SharePoint.Client.File.SaveBinaryDirect(context, result, f_fileStream, true);
                                                        binaryDirectTry = inRetryCount;
                                                    }

                                                    catch (Exception subEx)
                                                    {
                                                        Thread.Sleep(new Random().Next(1000, 3000));
                                                        if (Debugger.DebuggingIsActive && Debug != null)
                                                            Debug.Error("Seite macht nicht was sie soll:", subEx);
                                                        if (binaryDirectTry + 1 >= inRetryCount)
                                                        {
                                                            throw new Exception("Ein Dokument konnte nicht unter folgendem Dateipfad erstellt werden: " + result + ". Irgendetwas stimmt nicht - Wiederholungen: " + binaryDirectTry + ".", mainEx);
                                                        }
                                                    }
                                                    binaryDirectTry++;
                                                }
                                                while (binaryDirectTry < inRetryCount);
                                            }
                                            else
                                            {
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Error("Seite macht nicht was sie soll:", mainEx);

                                                // Random.Next excludes its upper bound, so a failed
                                                // attempt before the last waits 1000 to 2999 ms
                                                // before the loop tries again.
                                                int rndnum = new Random().Next(1000, 3000);
                                                if (Debugger.DebuggingIsActive && Debug != null)
                                                    Debug.Information("Quota von Random:" + rndnum);

                                                Thread.Sleep(rndnum);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (Debugger.DebuggingIsActive && Debug != null)
                                        Debug.Error("Seite macht nicht was sie soll:", ex);
                                    throw;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Both catch blocks on this route only log and rethrow. Wrapping with
                            // uploadState happens in the catch after the folder check.
                            if (Debugger.DebuggingIsActive && Debug != null)
                                Debug.Error("Seite macht nicht was sie soll:", ex);
                            throw;
                        }
                    }
                    else
                    {
                        // A false result from VerifySharepointFolderExists ends the call here.
                        // result is cleared first, and the catch below wraps this exception like
                        // every other failure.
                        result = null;
                        throw new Exception("Das Dokument konnte nicht hochgeladen werden. Dokument:" +
                            inRelativeFolderAndFileName + "\r\nServer: " + inSPServer);
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && Debug != null)
                        Debug.Error("Ausnahme:", ex);
                    // Messages containing 'remote dataset was specified' pass through unchanged;
                    // this is the same text the retry loops treat as the only retriable failure.
                    // All other exceptions are wrapped with the uploadState trail, with the
                    // original as the inner exception.
                    if (ex.Message.ToLower().Contains("remote dataset was specified"))
                        throw;
                    throw new Exception("Das Dokument konnte nicht hochgeladen werden. Schritte: " + uploadState, ex);
                }
                // This is reached only by the validated route after a successful upload. The
                // unvalidated route and the duplicate callback return earlier.
                if (Debugger.DebuggingIsActive && Debug != null) Debug.Information("htmlFullUrlName = " + result);

                return result;
            }

            catch (Exception ex)
            {
                // The outermost handler rethrows whatever reaches it. The finally ends the
                // debugger session on every exit, including the early returns from the duplicate
                // callback and the unvalidated route.
                throw ex;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && Debug != null) Debug.StopMemberDebugging();
            }
        }
    }
}
