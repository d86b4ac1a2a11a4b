/*
 * Holds a process-wide set of handlers that can each supply a fresh IOrganizationService, and
 * invokes them on request. Adding and removing handlers swaps the shared multicast delegate with a
 * compare-and-swap loop, so concurrent add and remove calls keep each other's changes. Invocation
 * returns null when no handler is registered.
 */
namespace AMPlugin
{
    public static class EventWrapper
    {
        public delegate Microsoft.Xrm.Sdk.IOrganizationService RefreshOrganizationService();

        private static RefreshOrganizationService __refreshOrganizationService;

        public static event RefreshOrganizationService OnRefreshOrganizationService
        {
            add
            {
                RefreshOrganizationService current, expected;
                current = __refreshOrganizationService;
                do
                {
                    expected = current;
                    var updated = (RefreshOrganizationService)System.Delegate.Combine(expected, value);
                    // CompareExchange writes updated only if the field still equals expected.
                    // Otherwise it returns the newer value, and the loop retries against that
                    // value.
                    current = System.Threading.Interlocked.CompareExchange(ref __refreshOrganizationService, updated, expected);
                } while (current != expected);
            }
            remove
            {
                RefreshOrganizationService current, expected;
                current = __refreshOrganizationService;
                do
                {
                    expected = current;
                    var updated = (RefreshOrganizationService)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref __refreshOrganizationService, updated, expected);
                } while (current != expected);
            }
        }

        public static Microsoft.Xrm.Sdk.IOrganizationService InvokeOnRefreshOrganizationService()
        {
            if (__refreshOrganizationService != null)
            {
                // With several handlers, all of them run and the result of the last one is
                // returned.
                return __refreshOrganizationService();
            }
            return null;
        }
    }
}
