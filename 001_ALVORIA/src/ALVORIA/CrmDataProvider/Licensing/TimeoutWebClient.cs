using System;
using System.Net;

namespace ALVORIA.CrmDataProvider.Licensing
{
    /// <summary>
    /// WebClient whose requests give up after the given number of milliseconds.
    /// </summary>
    public class TimeoutWebClient : WebClient
    {
        private readonly int timeout;

        public TimeoutWebClient(int inTimeoutMilliseconds)
        {
            timeout = inTimeoutMilliseconds;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = timeout;
            }
            return request;
        }
    }
}
