namespace System
{

    using ALVORIA.CrmDataProvider.PerfectCoding;

    /// <summary>
    /// Extension methods placed in the System namespace so they are visible wherever System is
    /// imported, without a using for this project.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// To decoded and lower-case representation
        /// </summary>
        /// <param name="inSource"></param>
        /// <returns></returns>
        public static string ToDecodedLower(this string inSource)
        {
            // Null and empty input are returned unchanged, so callers can get null back.
            if (string.IsNullOrEmpty(inSource))
                return inSource;

            // Triple NUL runs are stripped before decoding; the result is URL-decoded and then
            // lower-cased with the invariant culture.
            return Microsoft.SharePoint.Client.Utilities.HttpUtility.UrlKeyValueDecode(inSource.Replace("\0\0\0", string.Empty)).ToLowerInvariant();
        }
        /// <summary>
        /// Determines if a URL starts with a specified URL
        /// </summary>
        /// <param name="source">Source URL</param>
        /// <param name="inMatchUrl">URL to see if Source URL starts with</param>
        /// <param name="relativeUrl">Any part of the URL after the first three slashes</param>
        /// <param name="debuggerGuid"></param>
        /// <returns></returns>
        /// <remarks>This version compares the port, scheme and host, but not path</remarks>
        public static bool StartsWithUrl(this string source, string inMatchUrl, out string relativeUrl, Guid? debuggerGuid = null)
        {
            // Tracing runs only while debugging is active; with no Guid or an empty Guid the user
            // debugger is used, otherwise the plugin debugger for that Guid.
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
            {
                if ((debuggerGuid ?? Guid.Empty) == Guid.Empty)
                {
                    dbg = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = Debugger.PluginDebugger(debuggerGuid.Value).StartMemberDebugging();
                }
            }

            relativeUrl = null;

            try
            {

                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("source:" + source + " or Matching Url:" + inMatchUrl + "..");

                // Both arguments must be absolute URLs; a relative or malformed value makes the
                // Uri constructor throw, and the exception leaves this method after the finally
                // block.
                var sourceUri = new Uri(source);
                var compareTo = new Uri(inMatchUrl);

                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("source2:" + sourceUri.ToString() + " or Matching Url:" + inMatchUrl.ToString() + "..");

                var result = Uri.Compare(sourceUri, compareTo, UriComponents.Port | UriComponents.Path | UriComponents.NormalizedHost, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase);

                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("1st result=" + result);


                if (result != 0)
                {
                    if (Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("Comparing again, ignoring the difference between http and https.");

                    // This text test covers the scheme too, so http and https still differ here.
                    if (sourceUri.ToString().ToLowerInvariant().StartsWith(compareTo.ToString().ToLowerInvariant()))
                    {
                        if (Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("Success, ignoring that the URLs may differ in the 'http' vs 'https' syntax");
                        result = 0;
                    }
                }

                if (result == 0)
                {
                    if (Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("Result is success.  Proceeding to process as Sharepoint relative");

                    relativeUrl = "/" + sourceUri.ToString().Substring(sourceUri.Scheme.Length + compareTo.ToString().Length - compareTo.Scheme.Length).Trim(new char[] { '/' });
                    if (Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("Got relative url:" + relativeUrl);
                }


                // When the result is false, relativeUrl stays null.
                return result == 0;
            }

            finally
            {
                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.StopMemberDebugging();
            }
        }



        /// <summary>
        /// Determines if a URL starts with a specified URL
        /// </summary>
        /// <param name="source">Source URL</param>
        /// <param name="inMatchUrl">URL to see if Source URL starts with</param>
        /// <param name="debuggerGuid"></param>
        /// <returns></returns>
        /// <remarks>This version compares the port, scheme and host, but not path</remarks>
        public static bool StartsWithUrl(this string source, string inMatchUrl, Guid? debuggerGuid = null)
        {
            // The relative path is discarded; only the match result is returned.
            string relativeUrl = null; // dont care
            return source.StartsWithUrl(inMatchUrl, out relativeUrl, debuggerGuid);
        }
    }
}
