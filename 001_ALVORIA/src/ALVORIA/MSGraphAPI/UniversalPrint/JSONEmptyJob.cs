using ALVORIA.MSGraphAPI;
using ALVORIA.MSGraphAPI.UniversalPrint;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.UI.WebControls;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    /// <summary>The values of a print job's orientation (printOrientationTypes).</summary>
    public static class OrientationType
    {
        public const string Portrait = "portrait";
        public const string Landscape = "landscape";
    }

	// SchemaClassPath="ALVORIA.MSGraphAPI.UniversalPrint" Name="PrintJob"	//{
	//	"feedOrientation": ["long-edge", "short-edge"],
	//	"pageRanges": [{
	//		"ranges": "string"
	//	}],
	//	"quality": ["normal", "draft", "high"],
	//	"dpi": 600,
	//	"orientation": ["portrait", "landscape", "reverse-portrait", "reverse-landscape"],
	//	"copies": 0,
	//	"duplexMode": "string",
	//	"colorMode": "string",
	//	"inputBin": "string",
	//	"outputBin": "string",
	//	"mediaSize": ["na_arch-a_12x18in", "na_arch-b_12x24in", "na_arch-c_28x28in", "iso_a0_841x1189mm", "iso_a1_594x841mm", "iso_a2_420x594mm", "iso_a3_297x420mm",
	//	  "iso_a4_210x297mm", "iso_a5_148x210mm", "iso_a6_105x148mm", "iso_b0_1000x1414mm", "iso_b1_707x1000mm", "iso_b2_500x707mm", "iso_c0_917x1297mm", "iso_c1_648x917mm",
	//	  "iso_c2_458x648mm", "iso_c3_324x458mm", "iso_c4_229x324mm", "iso_c5_162x229mm"
	//	],
	//	"margins": {
	//		"top": 0,
	//		"bottom": 0,
	//		"left": 0,
	//		"right": 0
	//	},
	//	"mediaType": ["stationery", "photographic-glossy", "single-sided", "photographic-high-gloss", "double-sided", 
	//		"photographic-gloss", "stationery-premium", "stationery-heavyweight", "stationery-letterhead", "photographic-semi-gloss", 
	//		"photographic-satin", "photographic-matte", "photographic-inkjet-matte", "stationery-inkjet", "envelope", "photographic", 
	//		"transparency-film", "stationery-cardstock", "stationery-coated", "disc", "stationery-lightweight", "photographic-film", "labels", "continuous", "stationery-fine"
	//	],
	//	"finishings": [
	//		"badge-front", "badge-rear", "bale", "bind-edge-bottom", "bind-edge-left", "bind-edge-right", "bind-edge-top",
	//		"bind-gbc-left", "bind-gbc-short-edge", "bind-rings-left", "bind-rings-right", "bind-rings-short-edge",
	//		"bind-tape-long-edge", "bind-tape-short-edge", "bind-tape-x1-left", "bind-tape-x1-top", "bind-tape-x2-left", 
	//		"bind-tape-x2-top", "bind-wire-bottom", "bind-wire-left", "bind-wire-right", "bind-wire-top", "boxed", "coat",
	//		"coat-binding-long-edge", "coat-binding-short-edge", "coat-body", "coat-cover", "coat-dust", "coat-edges",
	//		"coat-protective", "coat-uv", "cover-back", "coat-wrinkle", "cover-back", "cover-front", "cover-front-back",
	//		"deliver", "eyelets", "fan", "fine-art-folding", "fold", "fold-accordion", "fold-accordion-inward",
	//		"fold-accordion-outward", "fold-double", "fold-double-gate", "fold-half", "fold-z", "gather", "jog",
	//		"jog-edge-left", "jog-edge-top", "laminate", "laminate-body", "laminate-cover", "laminate-edges",
	//		"laminate-glossy", "laminate-uv", "order-fold", "order-signature", "perfect-bind", "perfect-bind-long-edge",
	//		"perfect-bind-short-edge", "punch", "punch-long-edge", "punch-quad-left", "punch-quad-left-long-edge", 
	//		"punch-quad-left-short-edge", "punch-quad-right", "punch-quad-bottom", "punch-quad-long-edge", 
	//		"punch-quad-right-long-edge", "punch-quad-right-short-edge", "punch-quad-bottom-long-edge", "punch-quad-bottom-short-edge", 
	//		"punch-quad-short-edge", "punch-quad-top", "punch-quad-top-long-edge", "punch-quad-top-short-edge", "punch-quint-left", 
	//		"punch-quint-right", "punch-quint-bottom", "punch-quint-long-edge", "punch-quint-right-long-edge", "punch-quint-right-short-edge",
	//		"punch-quint-bottom-long-edge", "punch-quint-bottom-short-edge", "punch-quint-short-edge", "punch-quint-top", 
	//		"punch-quint-top-long-edge", "punch-quint-top-short-edge", "punch-short-edge", "punch-top-left", "punch-top-right", 
	//		"punch-bottom-right", "punch-bottom-left", "punch-top-right-long-edge", "punch-top-right-short-edge", "punch-bottom-right-long-edge", 
	//		"punch-bottom-right-short-edge", "punch-top-left-long-edge", "punch-top-left-short-edge", "punch-bottom-left-long-edge", 
	//		"punch-bottom-left-short-edge", "punch-triple-left", "punch-triple-right", "punch-triple-bottom", "punch-triple-long-edge", 
	//		"punch-triple-right-long-edge", "punch-triple-right-short-edge", "punch-triple-bottom-long-edge", "punch-triple-bottom-short-edge", 
	//		"punch-triple-short-edge", "punch-triple-top", "punch-triple-top-long-edge", "punch-triple-top-short-edge", 
	//		"punch-dual-left", "punch-dual-right", "punch-dual-bottom", "punch-dual-long-edge", "punch-dual-right-long-edge", 
	//		"punch-dual-right-short-edge", "punch-dual-bottom-long-edge", "punch-dual-bottom-short-edge", 
	//		"punch-dual-short-edge", "punch-dual-top", "punch-dual-top-long-edge", "punch-dual-top-short-edge", 
	//		"saddle-stitch", "scrap-folding", "shrink-wrap", "staple", "staple-dual-bottom", "staple-dual-left",
	//		"staple-dual-right", "staple-dual-top", "staple-top-left", "staple-bottom-left", "staple-top-right",
	//		"staple-bottom-right", "stitch-edge", "stitch-long-edge", "stitch-short-edge", "strap", "tab",
	//		"trim", "trim-after-documents", "trim-after-copies", "trim-after-job", "trim-after-pages"
	//	],
	//	"pagesPerSheet": 0,
	//	"multipageLayout": ["up-left", "up-right", "down-left", "down-right", "right-up", "right-down", "left-up", "left-down"
	//	],
	//	"collate": true,
	//	"scaling": ["none", "fit", "fill", "auto", "print"
	//	],
	//	"fitPdfToPage": true
	//}
	[DataContract]
	public class JSONEmptyJob
	{
		// Properties
		// A sequence of orientations for media when feeding.
		// See feedOrientationTypes.
		[DataMember]
		public string feedOrientation { get; set; }

		// A sequence of page ranges to indicate pages to print.
		[DataMember]
		public List<PrinterPageRange> pageRanges { get; set; }

		// Cued print quality.
		// See printQualityTypes.
		[DataMember]
		public string quality { get; set; }

		// Dots-per-inch on media.
		[DataMember]
		public int dpi { get; set; } = 600;

		// Orientation of the media when being printed.
		// See printOrientationTypes.
		[DataMember]
		public string orientation { get; set; }

		// Number of copies to print.
		[DataMember]
		public int copies { get; set; } = 1;

		// Mode for duplex (two-sided) printing.
		// See printDuplexMode.
		[DataMember]
		public string duplexMode { get; set; }

		// Mode for color printing.
		// See printColorMode.
		[DataMember]
		public string colorMode { get; set; }

		// Input bin for media.
		[DataMember]
		public string inputBin { get; set; }

		// Output bin for media.
		[DataMember]
		public string outputBin { get; set; }

		// Cued media size.
		// See printMediaSize.
		[DataMember]
		public string mediaSize { get; set; }

		// Margin to take into account when printing on media.
		[DataMember]
		public Margin margin { get; set; }

		// Cued media type.
		// See printMediaType.
		[DataMember]
		public string mediaType { get; set; }

		// Sequence of finishings to be done on the output document or documents.
		// See printFinishings.
		[DataMember]
		public List<string> finishings { get; set; }

		// Number of pages of a source document to print on a single sheet of media.
		[DataMember]
		public int pagesPerSheet { get; set; } = 1;

		// Layout of pages on the sheet when printing multiple pages of a source document
		// on a single sheet of media (N-up printing).
		// See printMultipageLayout.
		[DataMember]
		public string multipageLayout { get; set; }

		// If true, each copy will be printed in its entirety before the next copy begins.
		// If false, all copies of the first source document page will be printed, then all copies of the second page, etc.
		[DataMember]
		public bool collate { get; set; }

		// The amount of scaling to apply to the source document when printing it on the destination media.
		// See printDocumentScaling.
		[DataMember]
		public string scaling { get; set; }

		// If true, PDF data being printed should be scaled to fit the printable area of the currently selected print media.
		[DataMember]
		public bool fitPdfToPage { get; set; }

		/// <summary>
		/// One serializer is shared by every instance, so it is built once per type load rather
		/// than per call. Changing the set of data members requires no change here, since the
		/// contract is read from the type.
		/// </summary>
		public static DataContractJsonSerializer dcjs = new DataContractJsonSerializer(typeof(JSONEmptyJob));

		/// <summary>
		/// Returns the JSON as an open stream rewound to position zero, ready to be read or posted
		/// as a request body. The caller owns the stream and must dispose it.
		/// </summary>
		public System.IO.MemoryStream ToJsonStreamUTF8()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			dcjs.WriteObject(ms, this);
			// The decoded string is discarded, so this line has no effect on the returned stream.
			// Removing it would not change what the caller receives.
			Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Position);
			// WriteObject leaves the position at the end of the written bytes, so without this
			// seek a reader would see an empty stream.
			ms.Seek(0, System.IO.SeekOrigin.Begin);
			return ms;
		}

		/// <summary>
		/// Produces the same JSON as ToJsonStreamUTF8, but as a string, and disposes the buffer
		/// before returning.
		/// </summary>
		public string ToJsonStringUTF8()
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				dcjs.WriteObject(ms, this);
				// After WriteObject the position equals the number of bytes written, so it serves
				// as the length to decode. Default property values such as dpi 600, copies 1 and
				// pagesPerSheet 1 are written unless overwritten, and null strings and lists are
				// written as JSON null.
				return Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Position);
			}
		}
	}
}
