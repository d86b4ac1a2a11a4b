/*
 * Lets a class expose an OnWriteLine event typed by EventLogTracer.WriteLineDelegate.
 */
namespace ALVORIA.CrmDataProvider.Helper
{
    public interface IEventLogger
    {
        event EventLogTracer.WriteLineDelegate OnWriteLine;
    }
}
