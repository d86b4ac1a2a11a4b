namespace CrmDataProvider.GoogleCloudPrinting.GoogleCloud
{
    /// <summary>
    /// Element names of the stored token XML: a Tokens root holding one mail element per account.
    /// </summary>
    internal static class XmlNodeNames
    {
        public const string Tokens = "Tokens";
        public const string mail = "mail";
    }

    /// <summary>
    /// Attribute names of a mail element of the stored token XML.
    /// </summary>
    internal static class XmlNodeAttributeNames
    {
        public const string mail = "mail";
        public const string accessToken = "accessToken";
        public const string accessTokenExpiration = "accessTokenExpiration";
        public const string refreshToken = "refreshToken";
        public const string refreshTokenObtainedBy = "refreshTokenObtainedBy";
    }
}
