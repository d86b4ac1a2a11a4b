using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using NORVIRA;

namespace ALVORIA.CrmDataProvider.SPHelper
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WSTrustFeb2005ContractClient : System.ServiceModel.ClientBase<IWSTrustFeb2005Contract>, IWSTrustFeb2005Contract
    {
        #region "IWSTrustFeb2005Contract operation wrappers for asynch methods only"

        public System.IAsyncResult BeginIssue(System.ServiceModel.Channels.Message request, System.AsyncCallback callback, object state)
        {
            return Channel.BeginIssue(request, callback, state);
        }

        public System.ServiceModel.Channels.Message EndIssue(System.IAsyncResult asyncResult)
        {
            return Channel.EndIssue(asyncResult);
        }
        #endregion
    }
}
