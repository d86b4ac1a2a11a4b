/*
 * Resolves a host name or address string through DNS and returns the first address found, or null
 * if the lookup yields none.
 */
using System.Net;

namespace ALVORIA.CrmDataProvider.NetworkIO
{
    public class NetworkTools
    {
        public static IPAddress GetIPOfName(string name)
        {
            IPHostEntry hostList = Dns.GetHostEntry(name);
            if (hostList.AddressList.GetUpperBound(0) != -1)
            {
                return IPAddress.Parse(hostList.AddressList[0].ToString());
            }
            return null;
        }
    }
}
