namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// Logical names of the CRM fields that User.CrmMapping fills from a directory user.
    /// </summary>
    public static class CrmEnums
    {
        public static class User
        {
            public const string bm_position = "bm_position";
            public const string bm_rufnummer = "bm_rufnummer";
            public const string bm_curimso = "bm_curimso";
            public const string bm_mutterfirma = "bm_mutterfirma";
            public const string bm_plz = "bm_plz";
            public const string bm_licensename = "bm_licensename";
            public const string bm_teammember_dueto = "bm_teammember_dueto";
            public const string bm_teamusage = "bm_teamusage";
        }
    }
}
