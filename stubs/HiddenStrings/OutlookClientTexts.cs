// Stand-in for the hidden constant texts of the CRM Outlook client check (CrmOutlookService: its
// registry key, value names, mutex name format and message). The real texts are hidden; each
// stand-in is a placeholder made from its own name, nothing is decoded.
namespace ALVORIA.CrmDataProvider.Helper
{
    public static class å1d
    {
        public const string å03 = "å03";
        public const string å0e = "å0e";
        public const string å25 = "å25";
        public const string å29 = "å29";
        public const string å30 = "å30";
        public const string å4d = "å4d";
    }
}
