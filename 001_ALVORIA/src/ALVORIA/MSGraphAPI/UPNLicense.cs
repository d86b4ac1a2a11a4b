using System;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// The licences a cached directory user holds, counted in SkuLicense as team and other licences.
    /// </summary>
    [Flags]
    public enum UPNLicense
    {
        None = 0,
        TeamLicense = 1,
        OtherLicense = 2,
    }
}
