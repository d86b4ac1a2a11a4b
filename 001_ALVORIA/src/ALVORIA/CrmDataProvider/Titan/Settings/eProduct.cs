namespace ALVORIA.CrmDataProvider.Titan.Settings
{
    /// <summary>
    /// The products that keep settings, licences and registry roots. Its names are used as
    /// registry key names (product + product type) and as settings keys in CRM.
    /// </summary>
    public enum eProduct
    {
        None = 0,
        DocumentsCorePack = 1,
        ActivityTools = 2,
        GroupCalendar = 3,
        PowerSearch = 4,
        AutoMerge = 5,
        Plugin = 10,
        SmartBar = 11,
        AttachmentExtractor = 13,
        Titan = 20,
        TitanTFM = 21,
        GlobalSettings = 22,
        PLATIN = 23,
        CTI4CRM = 24,
        RecordManager = 25,
        Docflow = 26,
        ManagedConnection = 27,
        SnippetCompiler = 28,
        MergeCenter = 29,
        IntelliCoder = 30,
        KanzleieBeweis = 31,
        KMDocEx = 32,
        FamousFour = 33,
        DocumentEingangsScan = 34,
        DigitalRegistratur = 35,
        DalCrmDataProviderUpdate = 36,
        Belegerkennung = 37,
        AQAB = 38,
        Internal = 97,
        Unknown = 99,
        Undefined = 100
    }

    /// <summary>
    /// The short names of the products (the capitals of the product name), used in rule names of
    /// the ribbon; same values as eProduct.
    /// </summary>
    public enum eProductAbbreviation
    {
        None = eProduct.None,
        DCP = eProduct.DocumentsCorePack,
        AT = eProduct.ActivityTools,
        GC = eProduct.GroupCalendar,
        PS = eProduct.PowerSearch,
        AM = eProduct.AutoMerge,
        Plugin = eProduct.Plugin,
        SB = eProduct.SmartBar,
        AE = eProduct.AttachmentExtractor,
        Titan = eProduct.Titan,
        TTFM = eProduct.TitanTFM,
        GS = eProduct.GlobalSettings,
        PLATIN = eProduct.PLATIN,
        CTI4CRM = eProduct.CTI4CRM,
        RM = eProduct.RecordManager,
        Docflow = eProduct.Docflow,
        MC = eProduct.ManagedConnection,
        SC = eProduct.SnippetCompiler,
        MergeCenter = eProduct.MergeCenter,
        IC = eProduct.IntelliCoder,
        KB = eProduct.KanzleieBeweis,
        KMDE = eProduct.KMDocEx,
        FF = eProduct.FamousFour,
        DES = eProduct.DocumentEingangsScan,
        DR = eProduct.DigitalRegistratur,
        DCDPU = eProduct.DalCrmDataProviderUpdate,
        Belegerkennung = eProduct.Belegerkennung,
        AQAB = eProduct.AQAB,
        Internal = eProduct.Internal,
        Unknown = eProduct.Unknown,
        Undefined = eProduct.Undefined
    }

    /// <summary>
    /// The display names of the products. Casts go both ways by value, so every product has the
    /// same value here as in eProduct; the entries after it name tools and editions only.
    /// </summary>
    public enum eProductDisplayName
    {
        None = eProduct.None,
        DocumentsCorePack = eProduct.DocumentsCorePack,
        ActivityTools = eProduct.ActivityTools,
        GroupCalendar = eProduct.GroupCalendar,
        PowerSearch = eProduct.PowerSearch,
        AutoMerge = eProduct.AutoMerge,
        Plugin = eProduct.Plugin,
        SmartBar = eProduct.SmartBar,
        AttachmentExtractor = eProduct.AttachmentExtractor,
        Titan = eProduct.Titan,
        TitanTFM = eProduct.TitanTFM,
        GlobalSettings = eProduct.GlobalSettings,
        PLATIN = eProduct.PLATIN,
        CTI4CRM = eProduct.CTI4CRM,
        RecordManager = eProduct.RecordManager,
        Docflow = eProduct.Docflow,
        ManagedConnection = eProduct.ManagedConnection,
        SnippetCompiler = eProduct.SnippetCompiler,
        MergeCenter = eProduct.MergeCenter,
        IntelliCoder = eProduct.IntelliCoder,
        KanzleieBeweis = eProduct.KanzleieBeweis,
        KMDocEx = eProduct.KMDocEx,
        FamousFour = eProduct.FamousFour,
        DocumentEingangsScan = eProduct.DocumentEingangsScan,
        DigitalRegistratur = eProduct.DigitalRegistratur,
        DalCrmDataProviderUpdate = eProduct.DalCrmDataProviderUpdate,
        Belegerkennung = eProduct.Belegerkennung,
        AQAB = eProduct.AQAB,
        Internal = eProduct.Internal,
        Unknown = eProduct.Unknown,
        Undefined = eProduct.Undefined,
        eBranding = 101,
        TitanPlugins = 102,
        TitanDevSetup = 103,
        TitanCustomSettings = 104,
        Tschamm = 105,
        TschammCustomSettings = 106,
        TschammDevSetup = 107,
        LicenseManager = 108,
        CrmServiceTool = 109,
        OrgIdAdvertisingConverter = 110
    }

    /// <summary>
    /// Where a product runs. The name is written into the settings records (alvoria_type) and
    /// ends the registry key of the product, so server and Server are two names.
    /// </summary>
    public enum eProductType
    {
        none = 0,
        server,
        Server,
        client,
        client2011,
        standAloneClient,
        solution,
        SharedService,
        TitanServerModule,
        Update,
        PRODUCTION,
        ProductEdition
    }

    /// <summary>
    /// The licence names a licence key starts with; each licensed product has its own.
    /// </summary>
    public enum eLicenseNames
    {
        FLX_BC_LMR,
        DocumentsCorePack,
        ActivityTools,
        GroupCalendar,
        PowerSearch,
        AutoMerge,
        SmartBar,
        AttachmentExtractor,
        Titan,
        TitanTFM,
        PLATIN,
        CTI4CRM,
        RecordManager,
        Docflow,
        SnippetCompiler,
        MergeCenter,
        IntelliCoder,
        KanzleieBeweis,
        KMDocEx,
        FamousFour,
        DocumentEingangsScan,
        DigitalRegistratur,
        DalCrmDataProviderUpdate,
        Belegerkennung,
        AQAB
    }
}
