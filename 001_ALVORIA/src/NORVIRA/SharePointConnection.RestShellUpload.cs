/*
 * Uploads a MemoryStream to a SharePoint document library through REST calls and returns the
 * absolute URL that the server reports for the new file. The upload method splits the target path
 * into site, library and folder parts and asks the server for the library's server-relative URL.
 * It then either checks an existing file out for overwriting or, when not overwriting, adds a
 * numeric suffix to the file name until a free name is found. Next it tries each REST command form
 * selected in the option flags, stops at the first response that deserializes, checks the file in
 * when asked, and otherwise throws a wrapping exception. The static helpers encode and decode
 * paths with a shared slash placeholder, judge certificates, drop default ports from URLs, and
 * read ADFS settings before handing off to a fuller HookToNORVIRA overload under the syncRoot
 * lock.
 */
using Microsoft.SharePoint.Client.Utilities;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Returns the absolute URL built from the server's creation response, or null when
        /// inRelativeFolderAndFileName is null; every other failure reaches the caller as an
        /// Exception whose InnerException holds the real cause. inSPServer is the site URL, and its
        /// path part is stripped from the target path to find the library. inAPIoptions is treated
        /// as a set of flags, and every enum member fully contained in it is tried in turn until
        /// one upload succeeds.
        /// </summary>
        [MethodName("UploadFileToSharePointREST")]
        public string UploadFileToSharepointRESTShell(MemoryStream inFileContent, string inSPServer, string inRelativeFolderAndFileName, ICredentials inCredentials, bool requiresCheckin, bool overwrite = false, int inRetryCount = 3, eRestAPIOptions inAPIoptions = eRestAPIOptions.byRelativeUrl)
        {
            // fileRef is the only value ever returned: still null on the early exit, and set to
            // the response-based URL on success.
            string fileRef = null;
            // Filled first through the out parameter of GetDocLibRelativeUrlShell, then replaced
            // by the URL built from the server response just before it is returned.
            string newDocumentRelativeUrl = null;

            // md stays null while debugging is off, which is why every log call below tests both
            // DebuggingIsActive and md.
            IDebugger md = null;

            // msg collects a fixed text that is only surfaced in the message of the wrapper
            // exception thrown by the inner catch.
            string msg = string.Empty;

            if (Debugger.DebuggingIsActive)
            {
                // An empty contextInstanceId selects the user-level debugger; any other value
                // selects the plugin debugger keyed by that instance id.
                if (contextInstanceId == Guid.Empty)
                {
                    md = Debugger.UserDebugger.StartMemberDebugging("UploadFileToSharepointRESTShell", null);
                }
                else
                {
                    md = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("UploadFileToSharepointRESTShell", null);
                }
            }

            try
            {
                if (Debugger.DebuggingIsActive && (md != null))
                {
                    // Logging errors are swallowed here so that a failing diagnostic write can
                    // never abort the upload itself.
                    try
                    {
                        if (inFileContent != null)
                        {
                            md.Information("Size of file to upload = " + inFileContent.Length);
                        }
                        else
                        {
                            md.Information("Size of file to upload = NULL");
                        }
                        md.Information("Site URL (should look something like this: https://<CompanyTenant>.sharepoint.com/sites/<site>/<docLib> )= " + inSPServer);
                        md.Information("File name and path relative to sharepoint server root = " + inRelativeFolderAndFileName);
                        if (inCredentials != null)
                        {
                            md.Information("Credentials not null");
                        }
                        else
                        {
                            md.Information("Credentials is null");
                        }
                        md.Information("requiresCheckin = " + requiresCheckin.ToString());
                        md.Information("inRetryCount = " + inRetryCount);
                        // The numeric value is logged because several flags may be combined in one
                        // argument.
                        md.Information("inAPIoptions = " + (int)inAPIoptions);

                    }
                    catch { }
                }

                // A null path ends the call before workerActive is cleared and before the stream
                // is touched, so the result is null with no server traffic.
                if (inRelativeFolderAndFileName == null)
                {
                    return fileRef;
                }

                //if passed in a complete url, truncate server part and use only relative path to file
                workerActive = false;
                // Folder and name are split from the argument exactly as passed; the URL trimming
                // below changes only inRelativeFolderAndFileName. For /sites/team/Docs/A/f.pdf the
                // folder becomes /sites/team/Docs/A and the name f.pdf.
                string getFileContents = Path.GetDirectoryName(inRelativeFolderAndFileName);
                string getFileContentsName = Path.GetFileName(inRelativeFolderAndFileName);
                // On Windows, Path.GetDirectoryName can return backslash separators, so they are
                // turned back into URL slashes.
                getFileContents = getFileContents.Replace('\\', '/');
                // The lower-cased prefix test against "http" also matches "https", so both kinds
                // of absolute URL take this branch.
                if (inRelativeFolderAndFileName.ToLower().StartsWith(Uri.UriSchemeHttp))
                {
                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Information("Full path to file passed in. Need to get relative path. Full path: ");
                    }

                    Uri inRelativeFolderAndFileNameURI = new Uri(inRelativeFolderAndFileName);
                    inRelativeFolderAndFileName = inRelativeFolderAndFileNameURI.AbsolutePath;

                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Information("Full path of file: " + inRelativeFolderAndFileName);
                    }
                }

                if (Debugger.DebuggingIsActive && (md != null))
                {
                    md.Information("Site URL (should look something like this: https://<CompanyTenant>.sharepoint.com/sites/<site>/<docLib> )= " + inSPServer);
                    md.Information("File path and Name = " + inRelativeFolderAndFileName);
                    md.Information("File folder = " + getFileContents);
                }

                try
                {
                    string siteWithDocLibRelativePart;
                    string folderInDocLib;
                    string fileRefInDocLib;
                    RootObject rootObject;
                    // Only the reference is copied, so resetting Position rewinds the caller's
                    // stream for the POST below. A null inFileContent throws a
                    // NullReferenceException here, which the inner catch wraps like any other
                    // failure.
                    MemoryStream fileContentMemoryStream = inFileContent;
                    fileContentMemoryStream.Position = 0;

                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Information("fileStreamWriter.Position = " + fileContentMemoryStream.Position);
                        md.Information("fileStreamWriter.Length = " + fileContentMemoryStream.Length);
                    }

                    msg += "Ich versuche sicherzustellen, dass der Pfad intern aus _%25-Sequenzen ";
                    msg += "im Dateinamen besteht, um die Durchführung definitionsgemäß zu gewährleisten.";

                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Information("Trying to decode _x0025_" + " sequences in filename if existing, so that don't get typical issues with encoding/decoding chain.");
                    }

                    try
                    {
                        // Decoding runs before the encoding step so that escapes already present
                        // in the folder text are not encoded twice; if decoding throws, the
                        // previous folder text is kept.
                        getFileContents = ALVORIAUrlKeyValueDecode(getFileContents);
                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("New fixed folder path " + getFileContents);
                        }
                    }
                    catch { }

                    string fileFolderEncoded;
                    fileFolderEncoded = ALVORIAUrlPathEncode(getFileContents.Replace("%2F", "/"), true, true);
                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Information("Encoded folder path " + fileFolderEncoded);
                    }

                    string fileNameEncoded = string.Empty;
                    string filePathSharePoint;

                    // The returned value is the file name used for the existence checks, the
                    // numbered renaming and placeholder {5} of the REST templates.
                    filePathSharePoint = GetDocLibRelativeUrlShell(getFileContentsName, getFileContents, inSPServer, out fileNameEncoded, out newDocumentRelativeUrl, md);

                    if (!newDocumentRelativeUrl.StartsWithUrl(inSPServer))
                    {
                        newDocumentRelativeUrl = inSPServer + newDocumentRelativeUrl;
                    }

                    //Here's where fileName still contains the entire full path, including folders within sharepoint document library.
                    siteWithDocLibRelativePart = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.LastIndexOf("/"));

                    // The folder part above is everything before the last slash, so
                    // /sites/team/Docs/A/f.pdf gives /sites/team/Docs/A; a path without any slash
                    // makes LastIndexOf return -1 and Substring throw, which the inner catch
                    // wraps.
                    char[] delimiterChars = { '/' };

                    fileRefInDocLib = null;

                    int indexOfForwardSlash;
                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Information("GetListLink");
                    }

                    // listLink ends up holding the first path segment below the site, taken as the
                    // library segment.
                    string listLink = null;

                    //Check if we're in document library somewhere, and if so, remove. Now we should be at the site URL if that's where the file is/will be created.
                    if (siteWithDocLibRelativePart.ToLower().Trim(delimiterChars).StartsWith(
                        (new Uri(inSPServer).AbsolutePath.ToLower().Trim(delimiterChars))))
                    {
                        // The prefix test is case-insensitive, but the cut is by length. With site
                        // path sites/team and folder sites/team/Docs/A, cutting 10 characters and
                        // trimming leaves Docs/A.
                        listLink = siteWithDocLibRelativePart.Trim(delimiterChars)
                                    .Substring((new Uri(inSPServer).AbsolutePath.ToLower().Trim(delimiterChars)).Length)
                                    .Trim(delimiterChars);

                    }
                    else
                    {
                        // When the folder does not start with the site path, the whole trimmed
                        // folder is used, and its first segment becomes the library candidate.
                        listLink = siteWithDocLibRelativePart.Trim(delimiterChars);
                    }


                    //If have a relative folder and file name, split off the relative folder path and get just the first subfolder along the relative path, if exists; this is the docLib part of the file path.
                    if (listLink != null)
                    {
                        // Only the first segment is kept, so Docs/A yields Docs. If the folder
                        // equals the site path, no entries remain, indexing [0] throws and the
                        // inner catch wraps it.
                        listLink = listLink.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[0];

                        // The bare segment name is the fallback library reference whenever the GET
                        // below yields no result.
                        fileRefInDocLib = listLink;
                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("fileRefInDocLib = " + listLink);
                        }
                        string getDocumentUrl = inSPServer.TrimEnd(delimiterChars) +
                            "/_api/web/GetFolderByServerRelativeUrl('" +
                            new Uri(inSPServer).AbsolutePath.Trim(delimiterChars) +
                            "/" +
                            listLink +
                            "')";

                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("getDocumentUrl = " + getDocumentUrl);
                        }

                        // A null response leaves fileRefInDocLib as the segment name from above.
                        string jsonResult = ExecuteRESTUrlShell(inSPServer, getDocumentUrl, inCredentials, SupportedRESTCommands.GET, null);

                        if (jsonResult != null)
                        {
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("jsonResult = " + jsonResult);
                            }
                            // The value is read by plain text search, not by parsing JSON. A
                            // response containing "ServerRelativeUrl":"/sites/team/Docs" gives
                            // cmpWeb = sites/team/Docs.
                            int indexOfNextStart = jsonResult.IndexOf(@"""ServerRelativeUrl"":""");
                            indexOfForwardSlash = jsonResult.IndexOf("\"", indexOfNextStart + 21);
                            // The offset 22 is the 21 characters of the "ServerRelativeUrl":"
                            // prefix plus one more character, so the extracted value starts after
                            // the URL's leading slash and runs up to its closing quote.
                            var cmpWeb = jsonResult.Substring(indexOfNextStart + 22, indexOfForwardSlash - indexOfNextStart - 22);
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("listLink = " + cmpWeb);
                            }
                            fileRefInDocLib = cmpWeb;
                        }
                    }

                    //Here we should be finding the folders that exist within the relativeUrl (knowledge of the docLib should no longer be needed).
                    folderInDocLib = siteWithDocLibRelativePart
                        .Trim(delimiterChars)
                        .Substring((new Uri(inSPServer)
                        .AbsolutePath.ToLower()
                        .Trim(delimiterChars)).Length)
                        .Trim(delimiterChars)
                        .Substring(listLink.Length)
                        .Trim(delimiterChars);

                    // inFileName holds the folder path, not a file name, while iniFileName holds
                    // the name. folderInDocLib, computed just above, drops the site path and then
                    // the library segment: sites/team/Docs/A/B leaves Docs/A/B, then /A/B, then
                    // A/B.
                    var inFileName = siteWithDocLibRelativePart;
                    // Lower-case "true" or "false" is what placeholder {4} of the templates
                    // receives.
                    var overwriteAsString = overwrite.ToString().ToLower();
                    var iniFileName = filePathSharePoint;
                    string checkOutFileUrl = null;
                    string checkInUrl = null;
                    if (requiresCheckin)
                    {
                        // The check-in and check-out URLs are only fetched when check-in is
                        // required; otherwise both stay null and the bySplitUrl override below is
                        // skipped.
                        checkInUrl = getCheckOutAndCheckInURLShell(inSPServer, fileRefInDocLib, inFileName, inCredentials, out checkOutFileUrl);
                    }

                    // fileWasCheckedOut tells the later check-in whether this call did the
                    // check-out; lastException gathers failures that are rethrown after the
                    // processing steps.
                    bool fileWasCheckedOut = false;
                    Exception lastException = null;

                    // In check-in mode, an existing file is overwritten only if this call manages
                    // to check it out. A file that is already checked out is refused, and either
                    // failure is thrown before any upload is attempted.
                    if (requiresCheckin && overwrite)
                    {
                        //Check file out and don't fail if it doesn't exist already
                        overwriteAsString = "True";
                        overwrite = true;
                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("Checkin required, check file out if overwrite is requested at: " + inRelativeFolderAndFileName);
                        }
                        // Existence is tested with the library reference, the folder path and the
                        // file name. A missing file skips the check-out, and the upload then
                        // simply creates it.
                        if (FileExistsRESTShell(inSPServer, fileRefInDocLib, inFileName, iniFileName, inCredentials))
                        {
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("File exists; Wants to Checkout");
                            }
                            // The check-out status is queried with inRelativeFolderAndFileName,
                            // which is a server-relative path by now if a full URL was passed in.
                            if (!CheckFileIsCheckedOutSharepointRESTShell(inSPServer, inRelativeFolderAndFileName, inCredentials))
                            {
                                if (Debugger.DebuggingIsActive && (md != null))
                                {
                                    md.Information("File not checked out, and we need it to over-write.");
                                }
                                // The flag is set before the attempt; a failed attempt ends in the
                                // throw below, so only a successful check-out reaches the check-in
                                // call with this flag.
                                fileWasCheckedOut = true;
                                if (CheckOutFileSharepointRESTShell(inSPServer, inRelativeFolderAndFileName, inCredentials))
                                {
                                    if (Debugger.DebuggingIsActive && (md != null))
                                    {
                                        md.Information("Checked out file successfully");
                                    }
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && (md != null))
                                    {
                                        md.Information("Couldn't check out file So couldn't overwrite at URL " + inRelativeFolderAndFileName + ". This is bad, if file exists.");
                                    }
                                    if (lastException == null)
                                    {
                                        lastException = new Exception("Couldn't check out file So couldn't overwrite at URL " + inRelativeFolderAndFileName);
                                    }
                                    else
                                    {
                                        lastException = new Exception("Couldn't check out file So couldn't overwrite at URL " + inRelativeFolderAndFileName, lastException);
                                    }
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && (md != null))
                                {
                                    md.Information("File is checked out already, so we can overwrite it");
                                }
                                if (lastException == null)
                                {
                                    lastException = new Exception("FileName " + inRelativeFolderAndFileName + " already exists and is checked out; can not overwrite because seems to already be overwritten.");
                                }
                                else
                                {
                                    lastException = new Exception("FileName " + inRelativeFolderAndFileName + " already exists and is checked out; can not overwrite because seems to already be overwritten.", lastException);
                                }
                            }
                        }
                        // This throw goes to the inner catch and arrives at the caller wrapped,
                        // with no upload done.
                        if (lastException != null)
                        {
                            throw lastException;
                        }
                    }

                    // Without overwrite, an existing target is never replaced; a numbered name is
                    // searched for instead.
                    if (!overwrite)
                    {
                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("Not in overwrite mode, checking availability of new file name");
                        }
                        if (FileExistsRESTShell(inSPServer, fileRefInDocLib, inFileName, iniFileName, inCredentials))
                        {
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("File at " + inRelativeFolderAndFileName + " already exists, and is not checked out, but this mode does not want to overwrite. Need to find a file that doesn't exist.");
                            }
                            // For Report.pdf the extension is .pdf and the stem Report, so the
                            // first candidate is Report_1.pdf, then Report_2.pdf and so on.
                            string fileExt = Path.GetExtension(iniFileName);
                            string truncatedReferenceWithoutFileExt = iniFileName.Substring(0, iniFileName.Length - fileExt.Length);

                            int fileBumpNumber = 1;

                            // The stem is cut to 125 minus the extension length minus the digits
                            // of the bump number; with .pdf and bump 1, at most 120 characters
                            // remain.
                            if (truncatedReferenceWithoutFileExt.Length > 125 - fileExt.Length - fileBumpNumber.ToString().Length)
                            {
                                truncatedReferenceWithoutFileExt = truncatedReferenceWithoutFileExt.Substring(0, 125 - fileExt.Length - fileBumpNumber.ToString().Length);
                            }
                            iniFileName = truncatedReferenceWithoutFileExt + "_" + fileBumpNumber.ToString() + fileExt;
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("New file will be at path and name " + iniFileName);
                            }

                            // Each pass asks the server again. The loop ends at the first free
                            // name or once the number reaches 1000, and in the latter case the
                            // _1000 name is used whether or not it exists.
                            while (FileExistsRESTShell(inSPServer, fileRefInDocLib, inFileName, iniFileName, inCredentials) && fileBumpNumber < 1000)
                            {
                                if (Debugger.DebuggingIsActive && (md != null))
                                {
                                    md.Information("File exists at next filename, increment and check again. " + iniFileName);
                                }

                                // The cap uses the digit count of the number before it is
                                // incremented, so it is recomputed on every pass.
                                if (truncatedReferenceWithoutFileExt.Length > 125 - fileExt.Length - fileBumpNumber.ToString().Length)
                                {
                                    truncatedReferenceWithoutFileExt = truncatedReferenceWithoutFileExt.Substring(0, 125 - fileExt.Length - fileBumpNumber.ToString().Length);
                                }

                                fileBumpNumber++;
                                iniFileName = truncatedReferenceWithoutFileExt + "_" + fileBumpNumber.ToString() + fileExt;
                                if (Debugger.DebuggingIsActive && (md != null))
                                {
                                    md.Information("New file will be at path and name " + iniFileName);
                                }
                            }
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("Found filename that doesn't already exist, so we can use that instead: " + iniFileName);
                            }


                        }

                    }

                    // Enum.GetValues returns members in ascending order of their unsigned values,
                    // which fixes the order in which forms are tried. A member matches when all
                    // its bits are set in inAPIoptions, so a zero-valued member would match any
                    // input.
                    foreach (eRestAPIOptions restAPIOption in Enum.GetValues(typeof(eRestAPIOptions)))
                    {
                        if ((restAPIOption & inAPIoptions) == restAPIOption)
                        {
                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("eRestAPIOptions = " + restAPIOption.ToString());
                            }
                            // spRestAPIs supplies one format template per option; the array below
                            // fills placeholders {0} to {5} in the order marked.
                            string preparedCommand = spRestAPIs[restAPIOption];
                            preparedCommand = string.Format(preparedCommand,
                                                new object[]
                                                  { inSPServer               //{0}
                                                  , fileRefInDocLib          //{1}
                                                  , folderInDocLib           //{2}
                                                  , inFileName               //{3}
                                                  , overwriteAsString        //{4}
                                                  , iniFileName              //{5}
                                                  });

                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("preparedCommand = " + preparedCommand);
                            }

                            // With a check-in URL available, the bySplitUrl form discards the
                            // formatted template and appends an AddValidateUpdateItemUsingPath
                            // call to that URL, using only the file name as its argument.
                            if (restAPIOption == eRestAPIOptions.bySplitUrl)
                            {
                                var checkinFile = checkInUrl;
                                if (!string.IsNullOrEmpty(checkinFile))
                                {
                                    preparedCommand = checkinFile + string.Format(@"&/AddValidateUpdateItemUsingPath(decodedurl='{0}',checkinTypeValue=2)?$expand=ListItemAllFields", iniFileName, overwriteAsString);

                                    if (Debugger.DebuggingIsActive && (md != null))
                                    {
                                        md.Information("preparedCommand = " + preparedCommand);
                                    }
                                }
                            }




                            if (Debugger.DebuggingIsActive && (md != null))
                            {
                                md.Information("Try using the prepared URL");
                            }
                            try
                            {
                                // A null response skips the parsing below and leaves nothing
                                // recorded, so the loop simply moves on to the next option.
                                var jsonResult = ExecuteRESTUrlShell(inSPServer, preparedCommand, inCredentials, SupportedRESTCommands.POST, inFileContent);

                                if (jsonResult != null)
                                {
                                    try
                                    {
                                        if (Debugger.DebuggingIsActive && (md != null))
                                        {
                                            md.Information("Successfuly processed SharePoint REST API call");
                                            md.Information(jsonResult);
                                        }
                                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(RootObject));
                                        rootObject = null;
                                        // The raw JSON text is re-encoded as UTF-8 bytes, because
                                        // DataContractJsonSerializer reads from a stream.
                                        rootObject = (RootObject)js.ReadObject(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonResult)));
                                        Uri documentUrlUR = new Uri(rootObject.d.__metadata.uri);
                                        newDocumentRelativeUrl = documentUrlUR.GetLeftPart(UriPartial.Authority) + rootObject.d.ServerRelativeUrl;

                                        // workerActive is set before check-in runs. That way the
                                        // prohibited-file-type test below can tell a
                                        // created-but-rejected file from a failed upload.
                                        workerActive = true;

                                        if (Debugger.DebuggingIsActive && (md != null))
                                        {
                                            md.Information("Completed successfully");
                                        }

                                        // A failed check-in, whether it returns false or throws,
                                        // is only logged; the URL of the created file is still
                                        // returned.
                                        if (requiresCheckin)
                                        {
                                            try
                                            {
                                                // Check-in receives the server-relative URL from the
                                                // response, the check-out URL fetched earlier and
                                                // whether this call did the check-out.
                                                if (!CheckinFileToSharepointRESTShell(inSPServer, rootObject.d.ServerRelativeUrl, checkOutFileUrl, inCredentials, fileWasCheckedOut))
                                                {
                                                    // The prohibited-file-type text only decides whether
                                                    // the outcome is logged as information or as an
                                                    // error; control flow is the same in both branches.
                                                    if ((workerActive) && (lastUploadError != null) && (lastUploadError.Contains("prohibited_file_type")) && (lastUploadError.Contains("isn't a supported file type")))
                                                    {
                                                        if (Debugger.DebuggingIsActive && (md != null))
                                                        {
                                                            md.Information("File will be reversed due to prohibited file type.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (Debugger.DebuggingIsActive && (md != null))
                                                        {
                                                            md.Error("Checkin not completed due to a non-regular condition: " + lastUploadError);
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                // An exception from check-in is handled exactly like
                                                // a false result: logged, then the method goes on to
                                                // return the URL.
                                                if ((workerActive) && (lastUploadError != null) && (lastUploadError.Contains("prohibited_file_type")) && (lastUploadError.Contains("isn't a supported file type")))
                                                {
                                                    if (Debugger.DebuggingIsActive && (md != null))
                                                    {
                                                        md.Information("File will be reversed due to prohibited file type.");
                                                    }
                                                }
                                                else
                                                {
                                                    if (Debugger.DebuggingIsActive && (md != null))
                                                    {
                                                        md.Error("Checkin not completed due to a non-regular condition: " + lastUploadError);
                                                    }
                                                }
                                            }


                                        }



                                        // The return leaves both try blocks; the finally below
                                        // still stops debugging.
                                        fileRef = newDocumentRelativeUrl;
                                        return fileRef;

                                    }
                                    catch (Exception exc)
                                    {
                                        if (Debugger.DebuggingIsActive && (md != null))
                                        {
                                            md.Error("Cannot deserialize file creation response", exc);
                                        }

                                        // Messages accumulate across options, for example "; parse
                                        // error-inner detail" appended to any earlier text.
                                        lastUploadError = lastUploadError + "; " + exc.Message;

                                        if (exc.InnerException != null)
                                        {
                                            lastUploadError = lastUploadError + "-" + exc.InnerException.Message;
                                        }
                                        if (lastException == null)
                                        {
                                            lastException = exc;
                                        }
                                        else
                                        {
                                            // The new exception carries the latest message and
                                            // keeps the earlier failure as InnerException, so
                                            // failures from several options stay chained.
                                            lastException = new Exception(exc.Message, lastException);
                                        }
                                    }

                                }
                            }
                            catch (Exception exc)
                            {
                                // Failures of the POST itself are only logged; they are not stored
                                // in lastException, and the next option is tried.
                                if (Debugger.DebuggingIsActive && (md != null))
                                {
                                    md.Error("Cannot deserialize file creation response", exc);
                                }
                            }
                        }
                    }
                    // Reached only when no option produced a usable response.
                    if (lastException != null)
                    {
                        throw lastException;
                    }

                    // Thrown when no failure was recorded, for example when every selected option
                    // returned null, when each POST threw, or when no option matched the flags.
                    throw new ArgumentException("Not sure how the process ended here, but no return has been found throughout processing, so must have ran into an unhandled exception condition.");

                }
                catch (Exception exc)
                {
                    if (Debugger.DebuggingIsActive && (md != null))
                    {
                        md.Error("Cannot deserialize file creation response", exc);
                    }

                    // Every failure from the processing steps, including the rethrown
                    // lastException and the ArgumentException, reaches the caller as the
                    // InnerException of this one.
                    throw new Exception(
                        "Caught exception in process. processingRequestMessage = " +
                            msg
                            , exc);
                }
            }
            catch (Exception exc)
            {
                // Rethrows whatever the inner catch produced; nothing else can reach here.
                throw exc;
            }
            finally
            {
                // Runs on every exit, including the successful return and the early null return.
                if (Debugger.DebuggingIsActive && (md != null))
                {
                    md.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature and looks only at the policy
        /// errors, not at sender, certificate or chain. Any error, such as a name mismatch or an
        /// untrusted chain, yields false and rejects the connection when this is installed as the
        /// callback.
        /// </summary>
        public static bool TrustAllCertificateCallback(object sender,
          X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // If the certificate is a valid, signed certificate, return true.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }


        public static string ALVORIAUrlKeyValueDecode(string path)
        {
            // Null passes through unchanged. Only the upper-case %2F is swapped for the
            // placeholder before decoding, so A%2FB becomes AALVORIA___SLASH___B instead of a real
            // path separator; lower-case %2f is decoded normally.
            return path == null ? path : HttpUtility.UrlKeyValueDecode(path.Replace("%2F", "ALVORIA___SLASH___"));
        }

        /// <summary>
        /// The encoded slash is replaced with the same placeholder that ALVORIAUrlKeyValueDecode
        /// uses, so both helpers agree on how a literal slash inside a name is represented.
        /// </summary>
        public static string ALVORIAUrlPathEncode(string urlToEncode, bool allowHashParameter, bool encodeUnicodeCharacters)
        {
            // The replacement is ordinal and case-sensitive, so only the upper-case %2F produced
            // by encoding is swapped for the placeholder.
            return HttpUtility.UrlPathEncode(urlToEncode, allowHashParameter, encodeUnicodeCharacters)
                                // Encode slash
                                .Replace("%2F", "ALVORIA___SLASH___");
        }

        /// <summary>
        /// Removes an explicit :443 from https URLs and :80 from http URLs, and returns any other
        /// input unchanged. inGuid picks the debugger the same way contextInstanceId does in the
        /// upload method.
        /// </summary>
        public static string StripDefaultPortsFromUrl(string inUrl, Guid? inGuid = null)
        {
            IDebugger md = null;

            if (Debugger.DebuggingIsActive)
            {
                // Both a null and an empty Guid select the user-level debugger.
                if ((inGuid == null) || (inGuid == Guid.Empty))
                {
                    md = Debugger.UserDebugger.StartMemberDebugging("StripDefaultPortsFromUrl", null);
                }
                else
                {
                    md = Debugger.PluginDebugger(inGuid.Value).StartMemberDebugging("StripDefaultPortsFromUrl", null);
                }
            }

            string outUrl = inUrl;

            try
            {
                if (Debugger.DebuggingIsActive && (md != null))
                {
                    md.Information("Start with " + inUrl);
                }

                // Non-http input skips all checks and is returned as given; a null inUrl throws at
                // ToLower, and the finally block still runs.
                if (inUrl.ToLower().StartsWith(Uri.UriSchemeHttps) || inUrl.ToLower().StartsWith(Uri.UriSchemeHttp))
                {
                    Uri uriOrg = new Uri(inUrl);
                    if (
                        (uriOrg.Scheme == Uri.UriSchemeHttps) &&
                        (uriOrg.Port == 443)
                        )
                    {
                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("Site URI is https on port 443; removing that from the SharePoint site URI.");
                        }
                        outUrl = inUrl.Replace(":443", string.Empty);
                        // Returns at once; the finally block still logs the result.
                        return outUrl;
                    }
                    else if (
                        (uriOrg.Scheme == Uri.UriSchemeHttp) &&
                        (uriOrg.Port == 80)
                        )
                    {
                        if (Debugger.DebuggingIsActive && (md != null))
                        {
                            md.Information("Site URI is http on port 80; removing that from the SharePoint site URI.");
                        }
                        outUrl = inUrl.Replace(":80", string.Empty);
                    }
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && (md != null))
                {
                    md.Information("Finish with " + outUrl);
                }
            }

            return outUrl;
        }

        /// <summary>
        /// Reads the ADFS home realm, the sign-in URL and the relying-party identifier lists from
        /// settings, then delegates to a fuller overload with session logout turned off.
        /// </summary>
        public static SharePointConnection HookToNORVIRA(
                            SharePointConnection inTmpSC
                            , SettingsEntity inSettings
                            , string inSPCompleteFilePath
                            , string subFolderName
                            , bool inRemoveFileNameFromURL
                            , string inSPUser
                            , string inSPPwd
                            , string inSPDomain
                            , string inAlternativeSPConfiguration = null
                            , string inURLExceptionList = ""
                            , string inExternalContextUrl = null
                            , bool inDisableContextApi = false
                            , bool inPreloadLists = true
                            , bool inAdalEnabled = false
                            , string inAdalConnection = null
                            )
        {
            Credentials cred;

            string tempValue;
            string adfsFedPassiveSignInUrl;

            // syncRoot serializes all HookToNORVIRA overloads, so settings lookup and connection setup
            // never interleave across threads.
            lock (syncRoot)
            {
                // The settings keys below use the user name and domain held by this Credentials
                // object, not the raw arguments.
                cred = new Credentials(inSPUser, inSPDomain);

                // Lookup goes from most to least specific: with user name u1 and domain D the keys
                // are u1D_SPADFSHomeRealm, then D_SPADFSHomeRealm, then SPADFSHomeRealm; an empty
                // value counts as missing.
                tempValue = inSettings.GetValue(cred.UserName + cred.Domain + "_SPADFSHomeRealm");
                if (string.IsNullOrEmpty(tempValue))
                {
                    tempValue = inSettings.GetValue(cred.Domain + "_SPADFSHomeRealm");
                }

                if (string.IsNullOrEmpty(tempValue))
                {
                    tempValue = inSettings.GetValue("SPADFSHomeRealm");
                }

                // The sign-in URL uses the same three-step fallback with the _SPADFSAuth suffix.
                adfsFedPassiveSignInUrl = inSettings.GetValue(cred.UserName + cred.Domain + "_SPADFSAuth");
                if (string.IsNullOrEmpty(adfsFedPassiveSignInUrl))
                {
                    adfsFedPassiveSignInUrl = inSettings.GetValue(cred.Domain + "_SPADFSAuth");
                }

                if (string.IsNullOrEmpty(adfsFedPassiveSignInUrl))
                {
                    adfsFedPassiveSignInUrl = inSettings.GetValue("SPADFSAuth");
                }

                // Both settings hold identifiers separated by '|' and are only read globally,
                // without user or domain prefixes.
                string spADFSRelyingPartyIdentifiersCrm = inSettings.GetValue("SPADFSRelyingPartyIdentifiersCrm");

                string spADFSRelyingPartyIdentifiersSP = inSettings.GetValue("SPADFSRelyingPartyIdentifiersSP");

                List<string> tmpSPADFSRelyingPartyIdentifiersCrm = null;

                List<string> tmpSPADFSRelyingPartyIdentifiersSP = null;

                try
                {
                    // "|".ToArray() yields the one-character separator array, so a|b gives two
                    // entries. A missing setting makes Split throw on null, and the list stays
                    // null.
                    tmpSPADFSRelyingPartyIdentifiersCrm = new List<string>(spADFSRelyingPartyIdentifiersCrm.Split("|".ToArray()));
                }
                catch (Exception) { }

                try
                {
                    tmpSPADFSRelyingPartyIdentifiersSP = new List<string>(spADFSRelyingPartyIdentifiersSP.Split("|".ToArray()));
                }
                catch (Exception) { }

                // The trust identifiers passed as strings come from relyingPartyTrustIdentifiersCrm,
                // relyingPartyTrustIdentifiersSP and relyingPartyTrustCredentialKey. The parsed
                // settings go only in the List parameters.
                return HookToNORVIRA(
                     inTmpSC: inTmpSC,
                     inADFSEndpointUrl: adfsFedPassiveSignInUrl,
                     inP3WADFSLoginUrl: tempValue,
                     inSPCompleteFilePath: inSPCompleteFilePath,
                     subFolderName: subFolderName,
                     inRemoveFileNameFromURL: inRemoveFileNameFromURL,
                     inSPUser: inSPUser,
                     inSPPwd: inSPPwd,
                     inSPDomain: inSPDomain,
                     inRelyingPartyTrustIdentifiersCrm: relyingPartyTrustIdentifiersCrm,
                     inRelyingPartyTrustIdentifiersSP: relyingPartyTrustIdentifiersSP,
                     inRelyingPartyTrustCredentialKey: relyingPartyTrustCredentialKey,
                     inRelyingPartyTrustIdentifiersCrmList: tmpSPADFSRelyingPartyIdentifiersCrm,
                     inRelyingPartyTrustIdentifiersSPList: tmpSPADFSRelyingPartyIdentifiersSP,
                     inAlternativeSPConfiguration: inAlternativeSPConfiguration,
                     inURLExceptionList: inURLExceptionList,
                     inExternalContextUrl: inExternalContextUrl,
                     inDisableContextApi: inDisableContextApi,
                     inPreloadLists: inPreloadLists,
                     inLogoutFromOtherSessions: false,
                     inAdalEnabled: inAdalEnabled,
                     inAdalConnection: inAdalConnection);
            }
        }

        /// <summary>
        /// This overload takes the sign-in URLs directly instead of reading them from settings. The
        /// trust string values still come from relyingPartyTrustIdentifiersCrm,
        /// relyingPartyTrustIdentifiersSP and relyingPartyTrustCredentialKey.
        /// </summary>
        public static SharePointConnection HookToNORVIRA(
                            SharePointConnection inTmpSC
                            , string inHomeRealmADFS
                            , string inAuthADFS
                            , string inSPCompleteFilePath
                            , string subFolderName
                            , bool inRemoveFileNameFromURL
                            , string inSPUser
                            , string inSPPwd
                            , string inSPDomain
                            , List<string> inRelyingPartyTrustIdentifiersCrm = null
                            , List<string> inRelyingPartyTrustIdentifiersSP = null
                            , string inAlternativeSPConfiguration = null
                            , string inURLExceptionList = ""
                            , string inExternalContextUrl = null
                            , bool inDisableContextApi = false
                            , bool inPreloadLists = true
                            , bool inAdalEnabled = false
                            , string inAdalConnection = null
                            )
        {
            // The lock is a Monitor, which is reentrant, so the same thread can take syncRoot
            // again in the delegated overload without blocking. Both lists pass through unchanged,
            // and session logout is always false.
            lock (syncRoot)
            {
                return HookToNORVIRA(
                         inTmpSC: inTmpSC,
                         inADFSEndpointUrl: inHomeRealmADFS,
                         inP3WADFSLoginUrl: inAuthADFS,
                         inSPCompleteFilePath: inSPCompleteFilePath,
                         subFolderName: subFolderName,
                         inRemoveFileNameFromURL: inRemoveFileNameFromURL,
                         inSPUser: inSPUser,
                         inSPPwd: inSPPwd,
                         inSPDomain: inSPDomain,
                         inRelyingPartyTrustIdentifiersCrm: relyingPartyTrustIdentifiersCrm,
                         inRelyingPartyTrustIdentifiersSP: relyingPartyTrustIdentifiersSP,
                         inRelyingPartyTrustCredentialKey: relyingPartyTrustCredentialKey,
                         inRelyingPartyTrustIdentifiersCrmList: inRelyingPartyTrustIdentifiersCrm,
                         inRelyingPartyTrustIdentifiersSPList: inRelyingPartyTrustIdentifiersSP,
                         inAlternativeSPConfiguration: inAlternativeSPConfiguration,
                         inURLExceptionList: inURLExceptionList,
                         inExternalContextUrl: inExternalContextUrl,
                         inDisableContextApi: inDisableContextApi,
                         inPreloadLists: inPreloadLists,
                         inLogoutFromOtherSessions: false,
                         inAdalEnabled: inAdalEnabled,
                         inAdalConnection: inAdalConnection);
            }
        }

        /// <summary>
        /// Like the settings-based overload, but it reads only the global SPADFSHomeRealm and
        /// SPADFSAuth keys and also forwards server name, relative URL and file name.
        /// </summary>
        public static SharePointConnection HookToNORVIRA(
                            SharePointConnection inTmpSC
                            , SettingsEntity inSettings
                            , string inSPCompleteFilePath
                            , string subFolderName
                            , bool inRemoveFileNameFromURL
                            , string inSPUser
                            , string inSPPwd
                            , string inSPDomain
                            , string inServerNameWithSites
                            , string inRelativeUrl
                            , string inFilename
                            , string inAlternativeSPConfiguration = null
                            , string inURLExceptionList = ""
                            , string inExternalContextUrl = null
                            , bool inDisableContextApi = false
                            , bool inPreloadLists = true
                            , bool inAdalEnabled = false
                            , string inAdalConnection = null
                            )
        {
            lock (syncRoot)
            {
                // There is no user or domain fallback here; a missing key simply passes its raw
                // settings value on.
                string tempValue = inSettings.GetValue("SPADFSHomeRealm");
                string adfsFedPassiveSignInUrl = inSettings.GetValue("SPADFSAuth");

                List<string> tmpSPADFSRelyingPartyIdentifiersCrm = null;

                List<string> tmpSPADFSRelyingPartyIdentifiersSP = null;

                try
                {
                    // A missing identifier setting throws inside the try, and the list stays null
                    // for the delegated call.
                    tmpSPADFSRelyingPartyIdentifiersCrm = new List<string>(inSettings.GetValue("SPADFSRelyingPartyIdentifiersCrm").Split("|".ToArray()));
                }
                catch (Exception) { }

                try
                {
                    tmpSPADFSRelyingPartyIdentifiersSP = new List<string>(inSettings.GetValue("SPADFSRelyingPartyIdentifiersSP").Split("|".ToArray()));
                }
                catch (Exception) { }

                // The server name, relative URL and file name are forwarded unchanged, and session
                // logout is always false.
                return HookToNORVIRA(
                     inTmpSC: inTmpSC,
                     inADFSEndpointUrl: adfsFedPassiveSignInUrl,
                     inP3WADFSLoginUrl: tempValue,
                     inSPCompleteFilePath: inSPCompleteFilePath,
                     subFolderName: subFolderName,
                     inRemoveFileNameFromURL: inRemoveFileNameFromURL,
                     inSPUser: inSPUser,
                     inSPPwd: inSPPwd,
                     inSPDomain: inSPDomain,
                     inServerNameWithSites: inServerNameWithSites,
                     inRelativeUrl: inRelativeUrl,
                     inFilename: inFilename,
                     inRelyingPartyTrustIdentifiersCrm: relyingPartyTrustIdentifiersCrm,
                     inRelyingPartyTrustIdentifiersSP: relyingPartyTrustIdentifiersSP,
                     inRelyingPartyTrustCredentialKey: relyingPartyTrustCredentialKey,
                     inRelyingPartyTrustIdentifiersCrmList: tmpSPADFSRelyingPartyIdentifiersCrm,
                     inRelyingPartyTrustIdentifiersSPList: tmpSPADFSRelyingPartyIdentifiersSP,
                     inAlternativeSPConfiguration: inAlternativeSPConfiguration,
                     inURLExceptionList: inURLExceptionList,
                     inExternalContextUrl: inExternalContextUrl,
                     inDisableContextApi: inDisableContextApi,
                     inPreloadLists: inPreloadLists,
                     inLogoutFromOtherSessions: false,
                     inAdalEnabled: inAdalEnabled,
                     inAdalConnection: inAdalConnection);
            }
        }
    }
}
