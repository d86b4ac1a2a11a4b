using System;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Marks a discovery run that refreshes the organisations of the loaded profile rather than a
    /// click of the user, so the preset server-to-server token is kept.
    /// </summary>
    public class DiscoveryRefreshEventArgs : EventArgs
    {
    }
}
