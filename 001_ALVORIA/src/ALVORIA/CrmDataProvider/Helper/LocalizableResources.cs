namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// The localizable texts ucSPAppAccess shows. Their resources are not in the repository: each
    /// text is a placeholder made from its own name.
    /// </summary>
    internal static class LocalizableResources
    {
        internal const string lrvConnectSP = "lrvConnectSP";
        internal const string lrvInvalidSPDestination = "lrvInvalidSPDestination";
        internal const string lrvMissingToConnectToCRM = "lrvMissingToConnectToCRM";
        internal const string lrvPleaseVerify = "lrvPleaseVerify";
        internal const string lrvSPPleaseEnterValidUri = "lrvSPPleaseEnterValidUri";
        internal const string lrvSPPleaseFirstConnectSP = "lrvSPPleaseFirstConnectSP";
        internal const string lrvUnableToEvaluateSPSite = "lrvUnableToEvaluateSPSite";
        internal const string lrvValidationError = "lrvValidationError";
    }
}
