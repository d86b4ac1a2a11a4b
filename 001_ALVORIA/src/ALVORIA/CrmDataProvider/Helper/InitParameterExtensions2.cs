/*
 * Builds the CRM server URL for an InitParameters instance and can force a host that carries the
 * organisation name as its first label. The base URL is the discovery name for Live connections;
 * for other connection types it is the authority of the managed connection's current service
 * endpoint. Debug tracing runs only while debugging is active. Any exception is logged with its
 * whole inner chain, and the method then returns null.
 */
namespace ALVORIA.CrmDataProvider.Helper
{
  using System;
  
  using Microsoft.Xrm.Sdk.Client;
  using ALVORIA.CrmDataProvider.PerfectCoding;
  
  public static class InitParameterExtensions2
  {
    [MethodName("AccessibleCrmServerNameWithOrganisationOverrideWithCrossCheck")]
    public static string AccessibleCrmServerNameWithOrganisationOverrideWithCrossCheck(this InitParameters inIP, bool inForceIFD)
    {
      
  IDebugger memberDebugger = null;
          if (Debugger.DebuggingIsActive)
            memberDebugger = Debugger.UserDebugger.StartMemberDebugging();
          else
            memberDebugger= null;
        try
        {
            if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.Information("  ForceIFD: " + inForceIFD.ToString());
            if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.Information("    ConnectionType: " + inIP.CrmConnectionType + " DiscoveryName: " + inIP.CrmDiscoveryName + " OrganisationName: " + inIP.OrganisationName + " VolatileServerName: " + inIP.VolatileServerName + " IsCrmOffline: " + InitParameters.IsCrmOffline.ToString());
            
            string sURL=string.Empty;
            ManagedConnection connection = ManagedConnection.Instance;
            string CrmURL=inIP.CrmDiscoveryName;
            
            if (inIP.CrmConnectionType != Definitions.eCrmConnectionType.crmLive)
              CrmURL = (connection.CrmCommunicator.GetBaseProvider() as OrganizationServiceProxy).ServiceConfiguration.CurrentServiceEndpoint.ListenUri.GetLeftPart(UriPartial.Authority);
            
            if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.Information("    CrmURL: " + CrmURL);

            // When IFD is not forced, the precomputed AccessibleCrmServerNameWithOrganisation is
            // returned unchanged.
            if (inForceIFD)
            {
              string sAppend=string.Empty;
              string appW=inIP.OrganisationName;
              sAppend=string.Empty;
              // If the host already contains the organisation name as its first label or a later
              // dot-separated label, the name is cleared so it is not prefixed a second time. The
              // comparison lowercases both the URL and the organisation name.
              if (CrmURL.ToLower().Like(("*//" + appW + ".*").ToLower()) || CrmURL.ToLower().Like(("*." + appW + ".*").ToLower()))
                appW=string.Empty;

              if (string.IsNullOrEmpty(inIP.VolatileServerName))
              {
                if (InitParameters.IsCrmOffline)
                  sURL=CrmURL.TrimEnd('/');
                else
                  sURL=CrmURL.Replace("//","//" + (string.IsNullOrEmpty(appW) ? string.Empty : appW + ".")).TrimEnd('/') + sAppend;
              }
              else
              {
                // A volatile server name replaces the computed host entirely, but only when
                // online.
                if (InitParameters.IsCrmOffline)
                  sURL=CrmURL.TrimEnd('/');
                else
                  sURL=inIP.VolatileServerName.TrimEnd('/') + sAppend;
              }
            }
            else
              sURL=inIP.AccessibleCrmServerNameWithOrganisation;
            
            if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.Information("    url: " + sURL);
            return sURL;
        }
        catch (Exception ex)
        {
          if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.Error(ex);
          Exception ex2=ex.InnerException;
          // Each inner exception is logged in turn until the chain ends.
          while (ex2 != null)
          {
            if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.InnerError(ex2);
            ex2=ex2.InnerException;
          }
          if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.LastException=ex;
          if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.Information("  error in Extension member used!");
          return null;
        }
        finally
        {
          // The finally block ends member debugging on both the return path and the error path.
          if (Debugger.DebuggingIsActive && memberDebugger != null) memberDebugger.StopMemberDebugging();
        }
    }
  }
}
