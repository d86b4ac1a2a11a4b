using System;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.DummyPlugin
{
    /// <summary>
    /// A plug-in that does nothing: it is only registered and unregistered again to test the
    /// user's right to install plug-ins.
    /// </summary>
    public class DummyClass : IPlugin
    {
        public void Execute(IServiceProvider serviceProvider)
        {
        }
    }
}
