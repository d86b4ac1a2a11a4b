namespace ALVORIA.CrmDataProvider.Printing
{
    /// <summary>
    /// The back-end a printer configuration prints through; stored by name in the
    /// ALVORIAPrinterType node of the configuration XML.
    /// </summary>
    public enum ePrinterType
    {
        localPDF,
        googleCloud,
        cloudPrint,
        printix,
        universalPrint,
        printnode
    }

    /// <summary>
    /// File extensions (without the dot) a print job accepts.
    /// </summary>
    public enum ValidPrintingMimeType
    {
        pdf,
        doc,
        docx,
        html,
        jpg,
        bmp,
        png
    }
}
