/*
 * Lists the CRM organizations visible through the global discovery service and turns a chosen one
 * into a saved per-organization connection. Organizations reuses the discovery connection saved in
 * InitParameters, or creates one, obtains its token and writes it back. It then sends an
 * authenticated request to the discovery query and parses the JSON reply into
 * GlobalDiscoOrganizationResponse. GetAdalForOrganization loads the saved discovery connection as
 * an AdalDesktop, points it at the organization's URL and region, reissues it, checks it with
 * WhoAmI and returns it serialized.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using Microsoft.Crm.Sdk.Messages;
using System.Text;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
  public class GlobalDiscovery
  {
    public static string GetAdalForOrganization(string inS2SGlobalDisco, string inUrl, string inUrlName, Type inOverrideSaveType = null, string inAppAccessUserName = null)
    {
      Uri urlObj = new Uri(inUrl);
      string regionCode = urlObj.Authority.Substring(inUrlName.Length)
        .Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
        .First();

      AdalDesktop orgS2S = AdalDesktop.Load(inS2SGlobalDisco);
      orgS2S.ResourceAddress = inUrl;
      orgS2S.CrmRegion = regionCode;
      // Reissues only after the address and region are set, so the new token targets the
      // organization.
      orgS2S.ReIssue(inUrl);
      // WhoAmI makes a bad connection fail here rather than on first use.
      orgS2S.OrganizationWebProxyClient.Execute(new WhoAmIRequest());
      return orgS2S.SaveConnection(inOverrideSaveType);
    }

    public static string GetAdalForOrganization(string inS2SGlobalDisco, OrganizationGlobalDetail target)
    {
      return GetAdalForOrganization(inS2SGlobalDisco, target.Url, target.UrlName);
    }

    public static GlobalDiscoOrganizationResponse Organizations(InitParameters inIP = null, string inSrvUri = null)
    {
      // An explicit inSrvUri wins, then CrmDiscoveryName, else an empty string.
      string crmDiscoveyUriString = inSrvUri ?? inIP?.CrmDiscoveryName ?? string.Empty;

      AdalGlobalDisco adal = null;
      if (string.IsNullOrWhiteSpace(inIP?.Server2ServerConnectionDisco))
      {
        adal = new AdalGlobalDisco(crmDiscoveyUriString);
        // Reading the token forces authentication before the connection is saved.
        _ = adal.BearerToken;
        if (inIP != null)
        {
          inIP.Server2ServerConnectionDisco = adal.SaveConnection();
          // Marks the parameters as changed so the caller knows the new connection string needs
          // keeping.
          inIP.OverridenHasChanged = true;
        }
      }
      else
        adal = AdalGlobalDisco.Load(inIP.Server2ServerConnectionDisco, inSrvUri ?? inIP?.CrmDiscoveryName);

      string body = string.Empty;
      HttpWebRequest request = adal.CreateAuthenticatedWebRequest(new Uri(adal.DiscoveryQuery));
      try
      {
        using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
        {
          Encoding encode = null;
          // Decodes with the declared charset when there is one; otherwise the reader detects the
          // encoding from a byte order mark, defaulting to UTF-8.
          if (!string.IsNullOrWhiteSpace(response.CharacterSet))
          {
            encode = Encoding.GetEncoding(response.CharacterSet);
            if (encode != null)
              using (StreamReader reader = new StreamReader(response.GetResponseStream(), encode))
              {
                body = reader.ReadToEnd();
              }
            else
              using (StreamReader reader = new StreamReader(response.GetResponseStream(), true))
              {
                body = reader.ReadToEnd();
              }
          }
          else
          {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), true))
            {
              body = reader.ReadToEnd();
            }
          }

          return (GlobalDiscoOrganizationResponse)body;
        }
      }
      catch (WebException webEx)
      {
        // With no response, for example on a connection failure, the original exception is
        // rethrown; otherwise the server's error body becomes the message of a new exception.
        if (webEx.Response == null)
          throw;
        using (var webResponse = webEx.Response)
        {
          var httpResponse = (HttpWebResponse)webResponse;
          using (var s = webResponse.GetResponseStream())
          using (var sr = new StreamReader(s))
            throw new Exception(sr.ReadToEnd(), webEx);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }

  [DataContract]
  public class GlobalDiscoOrganizationResponse
  {
#region Serializer stuff
    static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(GlobalDiscoOrganizationResponse));
    /// <summary>
    /// Explicit cast from raw JSON, read as UTF-8 through one shared serializer.
    /// </summary>
    public static explicit operator GlobalDiscoOrganizationResponse(string inRaw)
    {
      return (GlobalDiscoOrganizationResponse)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inRaw)));
    }
#endregion

    [DataMember(Name="@odata.context")]
    public string odata_context { get; set; }
    
    [DataMember(Name = "value")]
    private List<OrganizationGlobalDetail> _organizations {get;set;}

    /// <summary>
    /// Sorted by FriendlyName anew on each read.
    /// </summary>
    public IEnumerable<OrganizationGlobalDetail> Organizations { get { return _organizations.OrderBy(x => x.FriendlyName); } }
  }
}
