namespace AMPlugin
{
    /// <summary>
    /// Lets a host register a callback that returns a fresh organization service when the current
    /// one needs replacing.
    /// </summary>
    public static class EventWrapper
    {
        public delegate Microsoft.Xrm.Sdk.IOrganizationService RefreshOrganizationService();

        private static RefreshOrganizationService __refreshOrganizationService;

        public static event RefreshOrganizationService OnRefreshOrganizationService
        {
            add
            {
                RefreshOrganizationService handler, handler2;
                handler = __refreshOrganizationService;
                // Lock-free update: the combined delegate is stored only if no other thread
                // changed the field in the meantime, otherwise the loop retries with the newer
                // value.
                do
                {
                    handler2 = handler;
                    var handler3 = (RefreshOrganizationService)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref __refreshOrganizationService, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                RefreshOrganizationService handler, handler2;
                handler = __refreshOrganizationService;
                do
                {
                    handler2 = handler;
                    var handler3 = (RefreshOrganizationService)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref __refreshOrganizationService, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// With several handlers attached, only the last handler's return value is returned.
        /// Returns null when nothing is subscribed.
        /// </summary>
        public static Microsoft.Xrm.Sdk.IOrganizationService InvokeOnRefreshOrganizationService()
        {
            // Reading the field and then invoking it can race with a concurrent remove; copying it
            // to a local first would avoid that window.
            if (__refreshOrganizationService != null)
            {
                return __refreshOrganizationService();
            }
            return null;
        }
    }
}
