namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    /// <summary>
    /// A capability that writes its own cloud print ticket fragment for the chosen option.
    /// </summary>
    public interface ITicketProvider
    {
        string ToTicket(SimpleOption actualValue);
    }
}
