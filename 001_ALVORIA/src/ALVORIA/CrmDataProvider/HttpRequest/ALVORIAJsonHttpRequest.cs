/*
 * Sends a REST request set up by the base class and turns the JSON reply into an object of the
 * requested type. ExecuteRequest writes a body only for POST or MERGE with content, reads the
 * whole response as text, and then deserializes it. It uses a public static Deserialize method on
 * the target type, found by reflection, and otherwise DataContractJsonSerializer. The result tuple
 * holds the object and null on success, or default and the error body for an HTTP error that has a
 * response. The result is null when reading or deserializing fails.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.CrmDataProvider.HttpRequest
{
    public class ALVORIAJsonHttpRequest : ALVORIAWebHttpRequest
    {
        /// <summary>
        /// Everything goes to the base constructor, so _request already exists with its method and
        /// headers before ExecuteRequest is called.
        /// </summary>
        public ALVORIAJsonHttpRequest(Uri inResource, NORVIRA.SharePointConnection.SupportedRESTCommands inCommand, Guid? inDebuggerGuid) : base(inResource, inCommand, inDebuggerGuid)
        {
        }

        /// <summary>
        /// Executes REST commands in WebRequest
        /// </summary>
        /// <param name="inContent"></param>
        public Tuple<DeserializeJsonAsT, string> ExecuteRequest<DeserializeJsonAsT>(Stream inContent = null)
        {
            IDebugger xDebugger = null;
            // An empty _debuggerGuid selects the user debugger and any other guid the plugin
            // debugger for that guid. With debugging off, xDebugger stays null and every log call
            // below is skipped.
            if (Debugger.DebuggingIsActive)
            {
                if (_debuggerGuid == Guid.Empty)
                    xDebugger = Debugger.UserDebugger.StartMemberDebugging();
                else
                    xDebugger = Debugger.PluginDebugger(_debuggerGuid).StartMemberDebugging();
            }

            Tuple<DeserializeJsonAsT, string> results;
            // The body is sent only for POST and MERGE; any other command ignores inContent and
            // sends ContentLength 0. ContentLength has to be set before GetRequestStream or
            // GetResponse is called.
            bool hasContent = (_command == NORVIRA.SharePointConnection.SupportedRESTCommands.POST || _command == NORVIRA.SharePointConnection.SupportedRESTCommands.MERGE) && inContent != null;
            if (hasContent)
            {
                _request.ContentLength = inContent.Length;
            }
            else
            {
                _request.ContentLength = 0;
            }

            if (Debugger.DebuggingIsActive && xDebugger != null)
                xDebugger.Information("Command send: (" + _request.ContentLength + ") [" + _request.Address);

            if (hasContent)
            {
                if (inContent.CanSeek)
                {
                    // Rewinds only when the position is at or one before the end; a stream in the
                    // middle is copied from where it stands.
                    if (inContent.Position >= inContent.Length - 1)
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Set stream position in PostRaw()");
                        inContent.Seek(0, SeekOrigin.Begin);
                    }
                }
                // Disposing the request stream completes the body before GetResponse is called.
                using (Stream objStream = _request.GetRequestStream())
                {
                    inContent.CopyTo(objStream);
                }
            }
            if (Debugger.DebuggingIsActive && xDebugger != null)
                xDebugger.Information("_request.GetResponse()");

            try
            {
                // GetResponse throws WebException for error status codes; that case is handled in
                // the outer catch.
                using (HttpWebResponse response = _request.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader httpWebStreamReader = new StreamReader(response.GetResponseStream()))
                    {
                        try
                        {
                            string xText = httpWebStreamReader.ReadToEnd();
                            // The method must be public, static and named Deserialize, return
                            // DeserializeJsonAsT, and take a string as its first parameter. It is
                            // invoked with the response text as the only argument.
                            var retMethod = typeof(DeserializeJsonAsT).GetMethods(BindingFlags.Public | BindingFlags.Static)
                                .Where(a => (a.Name == "Deserialize" || a.Name == "Deserialize") && a.ReturnType == typeof(DeserializeJsonAsT))
                                .Where(b =>
                                {
                                    ParameterInfo firstParameter = b.GetParameters().FirstOrDefault();
                                    return firstParameter != null && firstParameter.ParameterType == typeof(string);
                                })
                                .FirstOrDefault();
                            if (retMethod != null)
                            {
                                results = new Tuple<DeserializeJsonAsT, string>((DeserializeJsonAsT)retMethod.Invoke(null, new object[1] { xText }), null);
                            }
                            else
                            {
                                // The fallback re-encodes the text as UTF-8 bytes and lets the
                                // data contract serializer read them.
                                var serializer = new DataContractJsonSerializer(typeof(DeserializeJsonAsT));
                                results = new Tuple<DeserializeJsonAsT, string>((DeserializeJsonAsT)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(xText))), null);
                            }
                        }
                        catch(Exception ex)
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Error("Execute HttpWebRequest: ", ex);

                            // A body that cannot be read or deserialized yields a null tuple
                            // instead of an exception.
                            results = null;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // Failures without an HTTP response, such as a connection error, reach the caller
                // as the original exception.
                if (ex.Response == null)
                    throw;
                using (WebResponse errorResponse = ex.Response)
                {
                    HttpWebResponse httpErrorResponse = (HttpWebResponse)errorResponse;
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Request failed with status: " + (httpErrorResponse == null ? (HttpStatusCode?)null : httpErrorResponse.StatusCode));

                    using (Stream errorStream = errorResponse.GetResponseStream())
                    {
                        using (StreamReader errorReader = new StreamReader(errorStream))
                        {
                            string errorText = errorReader.ReadToEnd();
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Error response: " + errorText);

                            // The caller can tell an HTTP error apart from success because Item2
                            // is non-null and Item1 is default, for example null for a class type.
                            results = new Tuple<DeserializeJsonAsT, string>(default(DeserializeJsonAsT), errorText);
                        }
                    }
                }
            }
            return results;
        }
    }
}
