namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// Turns the error that a failed admin consent hands back into the message kept in place of the token.
    /// </summary>
    public static class AwanMessage
    {
        public static string GetMessage(string inConsentError)
        {
            return string.IsNullOrWhiteSpace(inConsentError) ? "The admin consent failed." : "The admin consent failed: " + inConsentError;
        }
    }
}
