using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace PrintIx
{
    /// <summary>
    /// The client credentials token of a PrintIxService: fetched on first use, dropped by DropExpiredToken once
    /// it has expired, so the next AccessToken fetches a new one.
    /// </summary>
    public class PrintixAuth
    {
        public string AuthEndpoint { get { return "https://auth.printix.net/oauth/token"; } }

        private readonly PrintIxService service;
        private readonly string clientId;
        private readonly string clientSecret;
        private TokenReply token;
        private DateTime expires;

        public PrintixAuth(PrintIxService inService, string inClientId, string inClientSecret)
        {
            service = inService;
            clientId = inClientId;
            clientSecret = inClientSecret;
        }

        /// <summary>
        /// Drops the token when it has expired.
        /// </summary>
        public void DropExpiredToken()
        {
            if (token != null && DateTime.UtcNow >= expires)
                token = null;
        }

        public string AccessToken
        {
            get
            {
                if (token == null)
                {
                    var body = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "grant_type", "client_credentials" },
                        { "client_id", clientId },
                        { "client_secret", clientSecret }
                    });
                    var reply = PrintIxService._httpClient.PostAsync(AuthEndpoint, body).Result;
                    reply.EnsureSuccessStatusCode();
                    using (Stream s = reply.Content.ReadAsStreamAsync().Result)
                        token = (TokenReply)new DataContractJsonSerializer(typeof(TokenReply)).ReadObject(s);
                    expires = DateTime.UtcNow.AddSeconds(token.ExpiresIn);
                }
                return token.AccessToken;
            }
        }

        [DataContract]
        private class TokenReply
        {
            [DataMember(Name = "access_token")]
            public string AccessToken { get; set; }

            [DataMember(Name = "expires_in")]
            public int ExpiresIn { get; set; }
        }
    }
}
