namespace ALVORIA.CrmDataProvider.ListMenuControl
{
    /// <summary>
    /// The Windows mouse messages ListMenuItem.PreFilterMessage tells apart.
    /// </summary>
    internal enum Msgs
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
    }
}
