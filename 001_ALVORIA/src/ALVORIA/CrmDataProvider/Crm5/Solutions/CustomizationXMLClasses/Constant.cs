namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// Names used when the customization XML gets new items.
    /// </summary>
    public static class Constant
    {
        public static class Prefix
        {
            /// <summary>The publisher prefix of the suite's web resources.</summary>
            public const string Default = "alvoria_";
        }

        public static class Product
        {
            /// <summary>The default 16x16 icon web resource.</summary>
            public const string Icon = "alvoria_icon16x16";
        }
    }
}
