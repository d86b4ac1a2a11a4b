using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NORVIRA
{
    /// <summary>
    /// The WS-Trust (February 2005) issue operation, in the asynchronous Begin/End form that
    /// WSTrustFeb2005ContractClient calls.
    /// </summary>
    [ServiceContract]
    public interface IWSTrustFeb2005Contract
    {
        [OperationContract(AsyncPattern = true, Action = "http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue", ReplyAction = "http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue")]
        IAsyncResult BeginIssue(Message request, AsyncCallback callback, object state);

        Message EndIssue(IAsyncResult asyncResult);
    }
}
