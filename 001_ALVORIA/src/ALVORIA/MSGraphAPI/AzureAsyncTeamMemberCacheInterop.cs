/*
 * Talks to a remote team-member cache service for one tenant. BuildCache sends a GET with the
 * tenant id and a fire-and-forget flag and parses the reply. GetCache loads the tenant's cache
 * blob through a shared static ABSRestManager. Both format the tenant Guid in hyphenated D form.
 */
using AzureFunctions;
using ALVORIA.BlobManagement;
using System;
using System.IO;
using System.Net;

namespace ALVORIA.MSGraphAPI
{
    public class AzureAsyncTeamMemberCacheInterop
    {

        private static readonly Uri aztmacbeUri = new Uri("https://teammember-cache.example/api/AzureAsyncTeamMemberCacheBuilder");

        /// <summary>
        /// Relies on static initializers running in textual order: aztmacbeUri is declared above,
        /// so it is set before this manager is built.
        /// </summary>
        private static readonly ABSRestManager absManagerALVORIA= new ABSRestManager(aztmacbeUri);


        public static JSONGraphCacheResponse BuildCache(Guid inTenantId, bool inFireAndForget, out string errMessage)
        {

            WebResponse webResponse = null;
            JSONGraphCacheResponse roRes = null;
            errMessage = string.Empty;
            try
            {
                WebClient wc = new WebClient();


                // The bool renders as True or False in the query string.
                string url = String.Format("https://teammember-cache.example/api/AzureAsyncTeamMemberCacheBuilder?tenantId={0}&fireAndForget={1}&code={2}", inTenantId.ToString("D"), inFireAndForget, "AzureFunctionAuthCode");
                string roIn = wc.DownloadString(url);

                JSONGraphCacheResponse graphResponse = (JSONGraphCacheResponse)roIn;
                // A reply carrying an error becomes an exception, which the general catch below
                // copies into errMessage before rethrowing.
                if (!string.IsNullOrWhiteSpace(graphResponse.error))
                    throw new Exception(graphResponse.error);

                return roRes = graphResponse;
            }
            catch (WebException e)
            {
                WebResponse test = e.Response;
                webResponse = test;
                if (webResponse != null)
                {
                    using (webResponse)
                    {
                        var httpResponse = (System.Net.HttpWebResponse)webResponse;
                        using (var stream = webResponse.GetResponseStream())
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            // Keeps the server's raw error body; since errMessage is an out
                            // parameter, the caller's variable holds it even though the exception
                            // is rethrown.
                            errMessage = reader.ReadToEnd();
                        }
                    }
                }

                throw;
            }
            catch (Exception ee)
            {
                errMessage = ee?.Message ?? "AzureAsyncTeamMemberCacheInterop.BuildCache: Unknown Error";
                throw;
            }

        }

        public static AFTeamMemberCacheItem GetCache(Guid inTenantId)
        {

            try
            {
                // The blob name is the tenant Guid followed directly by CacheTeamMemberMap.json,
                // with no separator.
                return AFTeamMemberCacheItem.Load(new MemoryStream(absManagerALVORIA.GetBlob(inTenantId.ToString("D") + "CacheTeamMemberMap.json")), true);
            }
            catch (Exception ee)
            {
                throw ee;
            }

            
        }
        
    }
}
