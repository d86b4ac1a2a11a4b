using Microsoft.SharePoint.Client;
using System;
using System.DirectoryServices;
using System.IO;
using System.Web;
using System.Xml.Linq;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        #region General Purpose
        /// <summary>
        /// From a given file or folder name calculates the name that should be used to correctly name the file or folder
        /// in SharePoint
        /// </summary>
        /// <param name="fileOrFolderName">Original file or folder name. If file for example "Report Jan-Jul.pdf"</param>
        /// <param name="relativeFolder">Folder, relative to the site, where the file or folder is placed</param>
        /// <param name="siteUrl">URL of the SharePoint site</param>
        /// <param name="fileExtension">Extension of the original file or folder name</param>
        /// <param name="clientRelativeUrlFile">Complete URL of the file or folder in SharePoint</param>
        /// <param name="debugger">Debugger used to write trace information. May be null</param>
        /// <returns>The name allowed in SharePoint</returns>
        string CalculateAllowedFileNameInSharePoint(string fileOrFolderName, string relativeFolder, string siteUrl, out string fileExtension, out string clientRelativeUrlFile, IDebugger debugger)
        {
            if (Debugger.DebuggingIsActive && debugger != null)
            {
                g_Information(debugger, "\tNORVIRA.SharePointConnection.CalculateAllowedFileNameInSharePoint()");
                debugger.Information("\t\t" + fileOrFolderName);
                debugger.Information("\t\t" + relativeFolder);
                debugger.Information("\t\t" + siteUrl);
            }
            // The 125-character limit covers the whole name, extension included. For example, a
            // 130-character name ending in ".pdf" keeps its first 121 characters and then ".pdf".
            string allowedName, clientRelativeUrl, serverRelativePath, completeUrl;
            // The extension is taken from the original name, before the rule check, so truncation
            // always re-appends the caller's original extension.
            string extension = Path.GetExtension(fileOrFolderName);
            allowedName = VerifyFileOrFolderNameRules(fileOrFolderName, false, RegExFileAndFolder);
            if (Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                {
                    debugger.Information("\tChecked against name rules to file or folder (result): " + allowedName);
                }
            }
            fileExtension = extension;
            // A single Replace pass only halves a run of spaces (four become two), so it repeats
            // until no double space is left.
            while (allowedName.IndexOf("  ") > -1)
                allowedName = allowedName.Replace("  ", " ");

            //If it has more than 125 we must truncate it
            if (allowedName.Length > 125)
            {
                //We have to leave in the old name at least the extension
                allowedName = System.Extensions.TrimToLength(allowedName.Substring(0, allowedName.Length - extension.Length), 125 - extension.Length) + extension;

                while (allowedName.IndexOf("  ") > -1)
                    allowedName = allowedName.Replace("  ", " ");
            }

            //In a path will never start with blanks
            if (allowedName.StartsWith(" "))
                allowedName = allowedName.Substring(1);
            if (Debugger.DebuggingIsActive && debugger != null)
            {
                debugger.Information("\t\t(name) " + allowedName);
            }
            // Only the URL gets the fully trimmed name. The returned name may still end in a
            // space.
            clientRelativeUrl = "/" + relativeFolder + "/" + allowedName.Trim();
            if (Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                {
                    debugger.Information("\t\t(1) Calculate complete URL (clientRelativeUrl): (result): " + clientRelativeUrl);
                }
            }
            // This collapses the "//" left by an empty relativeFolder or one with slashes at
            // either end. For example, "" plus "a.pdf" gives "//a.pdf", which becomes "/a.pdf".
            clientRelativeUrl = clientRelativeUrl.Replace("//", "/");
            if (siteUrl.EndsWith("/"))
            {
                siteUrl = siteUrl.TrimEnd('/');
            }
            //In ClientRelativeUrl must remove de domain name
            Uri uri = new Uri(siteUrl);

            // This stays null only if the block below throws. In that case the else branch simply
            // joins the site and the relative URL.
            serverRelativePath = null;
            try
            {
                serverRelativePath = siteUrl.Substring(uri.GetLeftPart(System.UriPartial.Authority).Length);
                serverRelativePath = serverRelativePath.Trim('/');//Remove / at start or end
                // When the remaining path begins with "localhost:<port>", that prefix is dropped
                // as well.
                if (serverRelativePath.StartsWith("localhost:" + uri.Port))
                    serverRelativePath = serverRelativePath.Substring(("localhost:" + uri.Port).Length);

                // A root site gives "/" here, which is not empty, so the first branch below runs.
                // Every URL starts with "/", and only that slash is cut.
                serverRelativePath = "/" + serverRelativePath.Trim('/');//Remove / at start or end

            }
            catch { }
            if (!string.IsNullOrEmpty(serverRelativePath))
            {
                completeUrl = clientRelativeUrl;
                completeUrl = siteUrl.TrimEnd('/');
                //Took string without server name
                if (("/" + clientRelativeUrl.TrimStart('/')).ToLowerInvariant().StartsWith(serverRelativePath.ToLowerInvariant()))
                {
                    completeUrl = completeUrl + "/" + ("/" + clientRelativeUrl.TrimStart('/')).Substring(serverRelativePath.Length).TrimStart('/');
                }
                else
                {
                    completeUrl = siteUrl.TrimEnd('/') + "/" + clientRelativeUrl.TrimStart('/');
                }
                clientRelativeUrl = completeUrl;
            }
            else
            {
                clientRelativeUrl = siteUrl.TrimEnd('/') + "/" + clientRelativeUrl.TrimStart('/');
            }
            if (Debugger.DebuggingIsActive && debugger != null)
            {
                debugger.Information("\t\t(2) Calculate complete URL (clientRelativeUrlFile): (result): " + clientRelativeUrl);
            }
            // Both out parameters are assigned on every path that returns.
            clientRelativeUrlFile = clientRelativeUrl;
            if (Debugger.DebuggingIsActive && debugger != null)
            {
                debugger.Information("\tReturn values:");
                debugger.Information("\t\tFileExtension: " + fileExtension);
                debugger.Information("\t\tclientRelativeUrlFile: " + clientRelativeUrlFile);
            }
            return allowedName;
        }

        private static void g_Information(IDebugger debugger, string message)
        {
            debugger.Information(message);
        }
        #endregion
    }
}
