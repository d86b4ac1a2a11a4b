/*
 * Enumerations for form customization settings. Most pair a placeholder first member, which has no
 * Description, with members whose Description attribute holds a text form: "0" to "2" for the
 * window modes and "true" or "false" for the boolean-like types. ClientTypes and LicenseTypes are
 * bit flags combined with OR. The two script enums sit in a nested FormCustomizer namespace.
 */
using System;
using System.ComponentModel;

namespace ALVORIA.CrmDataProvider.FormCustomizer.SupportingItems
{
    namespace FormCustomizer
    {
        #region Miniscript
        public enum JScriptType
        {
            onload,
            onsave
        }

        public enum InsertionMode
        {
            Overwrite,
            InsertBefore,
            InsertAfter
        }
        #endregion
    }

    public enum WindowMode
    {
        Undefined,
        [Description("0")]
        Window,
        [Description("1")]
        ModalDialog,
        [Description("2")]
        ModelessDialog
    }

    public enum AvailableOfflineType
    {
        None,
        [Description("true")]
        True,
        [Description("false")]
        False
    }

    public enum IsProfileType
    {
        None,
        [Description("true")]
        True,
        [Description("false")]
        False
    }

    public enum ConfigurationBoolean
    {
        Undefined,
        [Description("true")]
        True,
        [Description("false")]
        False
    }

    public enum ShowGroupsType
    {
        None,
        [Description("true")]
        True,
        [Description("false")]
        False
    }

    [Flags]
    public enum ClientTypes
    {
        //Since the parser does not support specifiying 0 as the only value in the xml we need a none flag as well...
        Undefined = -1,
        None = 0,
        Outlook = 1,
        OutlookLaptopClient = 2,
        OutlookWorkstationClient = 4,
        Web = 8,
        /// <summary>
        /// All is 1|2|4|8 = 15. Undefined, at -1, has every bit set, so masking it with any flag
        /// gives that flag back, as -1 &amp; 8 = 8.
        /// </summary>
        All = (Outlook | OutlookLaptopClient | OutlookWorkstationClient | Web)
    }

    [Flags]
    public enum LicenseTypes
    {
        None = 0,
        Professional = 1,
        SmallBusiness = 2,
        /// <summary>
        /// All is 1|2 = 3, so it covers both license bits.
        /// </summary>
        All = Professional | SmallBusiness
    }
}
