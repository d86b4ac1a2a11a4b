/*
 * Declares property-only payload classes, one pairing metadata with a list of version strings and
 * two wrapping a single deferred value. It also declares a WCF client whose Issue calls pass
 * straight to the channel that ClientBase opens.
 */
using System.Collections.Generic;

namespace NORVIRA
{
    public class SupportedSchemaVersions
    {
        public Metadata2 __metadata { get; set; }

        public List<string> results { get; set; }
    }

    public class TitleResource
    {
        public Deferred2 __deferred { get; set; }
    }

    public class Versions
    {
        public Deferred6 __deferred { get; set; }
    }
    public class WSTrustFeb2005ContractClient : System.ServiceModel.ClientBase<IWSTrustFeb2005Contract>, IWSTrustFeb2005Contract
    {

        public System.IAsyncResult BeginIssue(System.ServiceModel.Channels.Message request, System.AsyncCallback callback, object state)
        {
            return base.Channel.BeginIssue(request, callback, state);
        }

        /// <summary>
        /// The result from BeginIssue must be passed here to get the reply message.
        /// </summary>
        public System.ServiceModel.Channels.Message EndIssue(System.IAsyncResult asyncResult)
        {
            return base.Channel.EndIssue(asyncResult);
        }
    }
}
