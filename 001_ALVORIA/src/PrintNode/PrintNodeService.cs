/*
 * Calls the remote print service's REST API with basic authentication and wraps its printers.
 * Requests pass through three DoCallService layers. The generic layer builds the URI and auth
 * header inside a factory and throws if all attempts fail. The retry layer calls that factory up
 * to three times with a fresh body copy each time. The single-request layer sends through a static
 * HttpClient and returns a success flag with the response text. The printer list is fetched once
 * and then serves the indexer and the pattern search.
 */
using PrintNode.JSON;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
namespace PrintNode
{
  public class PrintNodeService
  {
    public PrintNodeService(string inApiKey)
    {
      ApiKey = inApiKey;
    }

    public string PrintNodeEndpoint { get => "https://api.printnode.com/"; }

    /// <summary>
    /// new Guid() equals Guid.Empty, so a debugger is opened only when debugging is globally
    /// active.
    /// </summary>
    private Guid externalDebuggerGuid = new Guid();
    private IDebugger Debugger;
    public Guid ExternalDebuggerGuid { get => externalDebuggerGuid; }
    private void SetExternalDebuggerGuid(Guid id) => externalDebuggerGuid = id;

    /// <summary>
    /// Static, so every service instance shares one client; assigning _httpClient replaces it for
    /// all of them.
    /// </summary>
    private static HttpClient httpClient = new HttpClient();
    public static HttpClient _httpClient { get => httpClient; set => httpClient = value; }

    private string apiKey;
    public string ApiKey { get => apiKey; private set => apiKey = value; }

    /// <summary>
    /// Not cached: each read sends a new request.
    /// </summary>
    public JSONPrintNodeWhoAmI WhoAmI
    {
      get
      {
        return DoCallService<JSONPrintNodeWhoAmI>("whoami");
      }
    }

    private JSONPrintNodePrinterCollection Printers_JSON
    {
      get
      {
        return DoCallService<JSONPrintNodePrinterCollection>("printers");
      }
    }

    private List<PrintNodePrinter> printersBuffer;
    public List<PrintNodePrinter> Printers
    {
      get
      {
        // Kept for the life of this service once filled; if the fetch throws, the buffer stays
        // null and the next read tries again.
        if (printersBuffer == null)
          printersBuffer = Printers_JSON.Printers.Select(p => ToPrinter(p)).ToList();
        return printersBuffer;
      }
    }
    /// <summary>
    /// Matches UniqueName, the remote printer id as text; returns null when nothing matches.
    /// </summary>
    public PrintNodePrinter this[string inPrinterUniqueName]
    {
      get => Printers.Where(p => p.UniqueName == inPrinterUniqueName).FirstOrDefault();
    }

    /// <summary>
    /// The pattern is a regular expression tested against DisplayName, e.g. "^Office" matches
    /// "Office Laser". Evaluation is deferred, so a bad pattern throws only when the result is
    /// enumerated.
    /// </summary>
    public IEnumerable<PrintNodePrinter> FindPrinter(string inNamePattern)
    {
      return this.Printers.Where(p => System.Text.RegularExpressions.Regex.IsMatch(p.DisplayName, inNamePattern));
    }

    /// <summary>
    /// The factory builds a new HttpRequestMessage for every attempt, because a message cannot be
    /// sent twice. On success a dynamic cast converts the response text to T, so T must be string
    /// or convertible from string.
    /// </summary>
    internal T DoCallService<T>(string call, string targetEndpoint = null, HttpMethod requestMethod = null, MemoryStream inBody = null, string appendQueryString = null, Action<HttpRequestMessage> specialPrepare = null, Action<HttpResponseMessage> results = null, bool inUseApiKey = true)
    {
      var res = DoCallService(() => 
      {
        string uriRequest = string.Empty;
        // Relative calls are appended to the endpoint: call "/printers/" with appendQueryString
        // "?limit=5" gives base + "/printers?limit=5". An absolute call skips the endpoint.
        if (!Uri.TryCreate(call, UriKind.Absolute, out Uri finalUri))
        {
          uriRequest = (targetEndpoint ?? PrintNodeEndpoint).TrimEnd('/') + "/" + call.Trim('/', '?') + (string.IsNullOrEmpty(appendQueryString) ? string.Empty : "?" + appendQueryString.TrimStart('?'));
        }
        else
        {
          uriRequest = call.Trim('/', '?') + (string.IsNullOrEmpty(appendQueryString) ? string.Empty : "?" + appendQueryString.TrimStart('?'));
        }
        HttpRequestMessage wRequest = new HttpRequestMessage(requestMethod ?? HttpMethod.Get, uriRequest);
        // The API key is the user name and the password is empty, so base64 of "key:".
        if (inUseApiKey)
          wRequest.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", ApiKey, string.Empty))));
        return wRequest;
      }
        , ExternalDebuggerGuid,inBody,false,Debugger,specialPrepare, results);
      

      if (res.Item1)
        return (T)(dynamic) res.Item2;
      else
      {
        throw new Exception(res.Item2);
      }
    }

    /// <summary>
    /// The counter advances only on failure, and the thread sleeps one second after each failure,
    /// including the third. A failed response's text replaces the stored error unless that text is
    /// null, while exception messages are appended.
    /// </summary>
    internal static Tuple<bool, string> DoCallService(Func<HttpRequestMessage> RequestFactory, Guid inPluginGuid, System.IO.MemoryStream inBody, bool DontLogContent, IDebugger outDebugger, Action<HttpRequestMessage> speciaPrepare, Action<HttpResponseMessage> inResults)
    {
      long bLen = inBody != null ? inBody.Length : 0;
      string error = null;
      for (int rec = 0; rec < 3;)
      {
        //we need to use a new instance of the input stream because internet shot for internet shot
        try
        {
          MemoryStream useThisInputstream = null;
          if (inBody != null)
          {
            useThisInputstream = new MemoryStream(inBody.ToArray());
            useThisInputstream.Position = inBody.Position;
          }

          var res = DoCallService(RequestFactory(), inPluginGuid, useThisInputstream, DontLogContent, outDebugger, speciaPrepare, inResults);
          if (!res.Item1)
          {
            error = res.Item2 ?? error;
            rec++;
          }
          else
          { //return if success
            return res;
          }
        }
        catch (Exception ex)
        {
          error += ex.Message;
          rec++;
        }
        //until next while loop
        Thread.Sleep(1000);
      }
      return new Tuple<bool, string>(false,error);
    }

    /// <summary>
    /// Returns (true, body) for any status below 400, and (false, error body) for 400 and above
    /// when DontLogContent is false. Otherwise, including when sending throws, it returns (false,
    /// null), so the retry loop sees a plain failure.
    /// </summary>
    internal static Tuple<bool, string> DoCallService(HttpRequestMessage RequestMessage, Guid inPluginGuid, System.IO.MemoryStream inBody,bool DontLogContent, IDebugger outDebugger, Action<HttpRequestMessage> speciaPrepare, Action<HttpResponseMessage> inResults)
    {
      HttpResponseMessage response = null;
      string content = null;
      IDebugger Debugger = null;
      // A non-empty plugin guid selects the plugin debugger; otherwise a user debugger opens only
      // when debugging is active. A passed debugger overrides either.
      if (inPluginGuid != Guid.Empty)
        Debugger = outDebugger ?? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(inPluginGuid).StartMemberDebugging("Integration");
      else if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
        Debugger = outDebugger ?? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("Integration");

      try
      {
        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && Debugger != null)
          Debugger.Information($"Calling {RequestMessage?.Method} {RequestMessage?.RequestUri}");

        try
        {
          if (inBody != null)
          {
            RequestMessage.Content = new ByteArrayContent(inBody.ToArray(), 0, (int)inBody.Length);
            RequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
          }
          // Runs after the body is attached, so it can replace headers or content.
          if (speciaPrepare != null)
            speciaPrepare(RequestMessage);
          response = _httpClient.SendAsync(RequestMessage).Result;
          // Sees every response, error statuses included.
          if (inResults != null)
          {
            inResults(response);
          }
          if ((int)response.StatusCode < 400)
          {
            {
              string result = response.Content.ReadAsStringAsync().Result;
              if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && Debugger != null)
                Debugger.Information($"Response, data recieved: {result?.Length}");
              {
                return new Tuple<bool, string>(true, result);
              }
            }
          }
          else if (!DontLogContent)
          {
            string error = response.Content.ReadAsStringAsync().Result;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && Debugger != null)
              Debugger.Information($"Response, error recieved: {error}");
            return new Tuple<bool, string>(false, error);
          }
        }
        catch (Exception ex)
        {
          if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && Debugger != null)
            Debugger.Information($"Response, error recieved: {ex.Message}");
        }
        return new Tuple<bool, string>(false, null);
      }
      catch (Exception ex)
      {
        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && Debugger != null)
          Debugger.Error($"Exception thrown", ex);
        throw;
      }
      finally
      {
        // Ends the member debugging begun above, whether the call succeeded or threw.
        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && Debugger != null)
          Debugger.StopMemberDebugging();
      }
    }

    /// <summary>
    /// Passes this service in so the printer can send jobs through it.
    /// </summary>
    private PrintNodePrinter ToPrinter(JSONPrintNodePrinter p)
    {
      return new PrintNodePrinter(p, this);
    }

  }
}
