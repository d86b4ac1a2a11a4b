/*
 * Describes a printer's capabilities with one typed property per capability. Each property carries
 * a PrinterCapabilities attribute that gives a label and, on many, a selection type and a data
 * type. MediaSize, PageOrientation, PageRange and the input tray and output bin collections
 * implement ITicketProvider and turn a chosen SimpleOption into ticket text.
 */
namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
	public class PrinterCDD10
	{
		[PrinterCapabilities("Copies", DataType = "ParameterDef")]
		public Copies copies
		{
			get;
			set;
		}

		[PrinterCapabilities("Supported Content Type")]
		public SupportedContentTypeCollection supported_content_type
		{
			get;
			set;
		}

		/// <summary>
		/// The second argument "option" matches the option list property that MediaSize and
		/// PageOrientation expose.
		/// </summary>
		[PrinterCapabilities("Color", "option", SelectionType = "psk:PickOne", DataType = "Feature")]
		public ColorPrinter color
		{
			get;
			set;
		}

		[PrinterCapabilities("Collation")]
		public Collate collate
		{
			get;
			set;
		}

		[PrinterCapabilities("Media Size", "option", SelectionType = "psk:PickOne", DataType = "Feature")]
		public MediaSize media_size
		{
			get;
			set;
		}

		[PrinterCapabilities("Page orientation", "option", SelectionType = "psk:PickOne", DataType = "Feature")]
		public PageOrientation page_orientation
		{
			get;
			set;
		}

		[PrinterCapabilities("DPI", "option", SelectionType = "psk:PickOne", DataType = "Feature")]
		public Dpi dpi
		{
			get;
			set;
		}

		[PrinterCapabilities("Duplex", "option", SelectionType = "psk:PickOne", DataType = "Feature")]
		public Duplex duplex
		{
			get;
			set;
		}

		/// <summary>
		/// The labels "Input Tray" and "Output Bin" are also the keys that the two collections'
		/// ToTicket writes.
		/// </summary>
		[PrinterCapabilities("Input Tray", SelectionType = "psk:PickOne", DataType = "Feature")]
		public InputTrayUnitCollection InputTrayUnit
		{
			get;
			set;
		}

		[PrinterCapabilities("Output Bin", SelectionType = "psk:PickOne", DataType = "Feature")]
		public OutputBinUnitCollection OutputBinUnit
		{
			get;
			set;
		}

		/// <summary>
		/// PageRange.ToTicket returns null, whatever range is chosen.
		/// </summary>
		[PrinterCapabilities("Range", "defaultRange", DataType = "ParameterDefString")]
		public PageRange PageRange
		{
			get;
			set;
		}

		[PrinterCapabilities("Reverse order", SelectionType = "psk:PickOne", DataType = "Feature")]
		public ReverseOrder ReverseOrder
		{
			get;
			set;
		}
	}
}
