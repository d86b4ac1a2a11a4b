// Stand-in for the hidden constant texts of DPRessourceController (the base name of its resources and
// the message of its failed cast). The real texts are hidden; each stand-in is a placeholder made from
// its own name, nothing is decoded.
namespace ALVORIA.CrmDataProvider.Helper
{
    public static class å28
    {
        public const string å17 = "å17";
        public const string å20 = "å20";
    }
}
