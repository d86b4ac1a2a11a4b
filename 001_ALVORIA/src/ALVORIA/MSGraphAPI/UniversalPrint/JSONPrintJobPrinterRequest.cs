using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
	// SchemaClassPath="ALVORIA.MSGraphAPI.UniversalPrint" Name="PrintJobPrinterRequest"	//{
	//	"configuration": {
	//		"feedOrientation": ["long-edge", ...],
	//		"pageRanges": [
	//			{
	//				"ranges": "string"
	//			}
	//		],
	//		"quality": ["normal", "draft", "high"],
	//		"dpi": 600,
	//		"orientation": ["portrait", "landscape", "reverse-portrait", "reverse-landscape"],
	//		"copies": 0,
	//		"duplexMode": "string",
	//		"colorMode": "string",
	//		"inputBin": "string",
	//		"outputBin": "string",
	//		"mediaSize": ["na_arch-a_12x18in", "na_arch-b_12x24in", "na_arch-c_28x28in", "iso_a0_841x1189mm", "iso_a1_594x841mm", "iso_a2_420x594mm", "iso_a3_297x420mm",
	//			"iso_a4_210x297mm", "iso_a5_148x210mm", "iso_a6_105x148mm", "iso_b0_1000x1414mm", "iso_b1_707x1000mm", "iso_b2_500x707mm", "iso_c0_917x1297mm", "iso_c1_648x917mm",
	//			"iso_c2_458x648mm", "iso_c3_324x458mm", "iso_c4_229x324mm", "iso_c5_162x229mm"
	//		],
	//		"margins": {
	//			"top": 0, "bottom": 0, "left": 0, "right": 0
	//		},
	//		"mediaType": ["stationery", "photographic-glossy", "single-sided", "photographic-high-gloss", "double-sided", 
	//			"photographic-gloss", "stationery-premium", "stationery-heavyweight", "stationery-letterhead", "photographic-semi-gloss", 
	//			"photographic-satin", "photographic-matte", "photographic-inkjet-matte", "stationery-inkjet", "envelope", "photographic", 
	//			"transparency-film", "stationery-cardstock", "stationery-coated", "disc", "stationery-lightweight", "photographic-film", "labels", "continuous", "stationery-fine"
	//		],
	//		"finishings": ["badge-front", "badge-rear", "bale", "bind-edge-bottom", "bind-edge-left", "bind-edge-right", "bind-edge-top", "bind-gbc-left", "bind-gbc-short-edge", 
	//			"bind-rings-left", "bind-rings-right", "bind-rings-short-edge", "bind-tape-long-edge", "bind-tape-short-edge", "bind-tape-x1-left", "bind-tape-x1-top", "bind-tape-x2-left", 
	//			"bind-tape-x2-top", "bind-wire-bottom", "bind-wire-left", "bind-wire-right", "bind-wire-top", "boxed", "coat", "coat-binding-long-edge", "coat-binding-short-edge", "coat-body", "coat-cover", 
	//			"coat-dust", "coat-edges", "coat-protective", "coat-uv", "cover-back", "coat-wrinkle", "cover-back", "cover-front", "cover-front-back", "deliver", "eyelets", "fan", "fine-art-folding", 
	//			"fold", "fold-accordion", "fold-accordion-inward", "fold-accordion-outward", "fold-double", "fold-double-gate", "fold-half", "fold-z", "gather", "jog", "jog-edge-left", "jog-edge-top", 
	//			"laminate", "laminate-body", "laminate-cover", "laminate-edges", "laminate-glossy", "laminate-uv", "order-fold", "order-signature", "perfect-bind", "perfect-bind-long-edge", 
	//			"perfect-bind-short-edge", "punch", "punch-long-edge", "punch-quad-left", "punch-quad-left-long-edge", "punch-quad-left-short-edge", "punch-quad-right", "punch-quad-bottom", 
	//			"punch-quad-long-edge", "punch-quad-right-long-edge", "punch-quad-right-short-edge", "punch-quad-bottom-long-edge", "punch-quad-bottom-short-edge", "punch-quad-short-edge", 
	//			"punch-quad-top", "punch-quad-top-long-edge", "punch-quad-top-short-edge", "punch-quint-left", "punch-quint-right", "punch-quint-bottom", "punch-quint-long-edge", 
	//			"punch-quint-right-long-edge", "punch-quint-right-short-edge", "punch-quint-bottom-long-edge", "punch-quint-bottom-short-edge", "punch-quint-short-edge", "punch-quint-top", 
	//			"punch-quint-top-long-edge", "punch-quint-top-short-edge", "punch-short-edge", "punch-top-left", "punch-top-right", "punch-bottom-right", "punch-bottom-left", "punch-top-right-long-edge", 
	//			"punch-top-right-short-edge", "punch-bottom-right-long-edge", "punch-bottom-right-short-edge", "punch-top-left-long-edge", 
	//			"punch-top-left-short-edge", "punch-bottom-left-long-edge", "punch-bottom-left-short-edge", "punch-triple-left", "punch-triple-right", 
	//			"punch-triple-bottom", "punch-triple-long-edge", "punch-triple-right-long-edge", "punch-triple-right-short-edge", 
	//			"punch-triple-bottom-long-edge", "punch-triple-bottom-short-edge", "punch-triple-short-edge", "punch-triple-top", 
	//			"punch-triple-top-long-edge", "punch-triple-top-short-edge", "punch-dual-left", "punch-dual-right", "punch-dual-bottom", 
	//			"punch-dual-long-edge", "punch-dual-right-long-edge", "punch-dual-right-short-edge", "punch-dual-bottom-long-edge", 
	//			"punch-dual-bottom-short-edge", "punch-dual-short-edge", "punch-dual-top", "punch-dual-top-long-edge", "punch-dual-top-short-edge", 
	//			"saddle-stitch", "scrap-folding", "shrink-wrap", "staple", "staple-dual-bottom", "staple-dual-left", "staple-dual-right", "staple-dual-top", 
	//			"staple-top-left", "staple-bottom-left", "staple-top-right", "staple-bottom-right", "stitch-edge", "stitch-long-edge", "stitch-short-edge", 
	//			"strap", "tab", "trim", "trim-after-documents", "trim-after-copies", "trim-after-job", "trim-after-pages"
	//		],
	//		"pagesPerSheet": 0,
	//		"multipageLayout": ["up-left", "up-right", "down-left", "down-right", "right-up", "right-down", "left-up", "left-down"],
	//		"collate": true,
	//		"impressions": 0,
	//		"scaling": ["none", "fit", "fill", "auto", "print"],
	//		"fitPdfToPage": true
	//	}
	//}
	[DataContract]
	public class JSONPrintJobPrinterRequest : JSONSerializable
	{
		/// <summary>
		/// The serializer is built from this exact type, so the JSON holds only the configuration
		/// member. A derived class that adds members would not serialize them through this getter
		/// without overriding it. A new serializer is created on each access, so repeated
		/// serialization rebuilds the type contract every time. The request body sent to the
		/// service is the configuration object wrapped under a "configuration" key, as in the
		/// schema above. Fields left null in ConfigurationPrinter are still emitted as JSON null,
		/// because the data contract does not omit default values.
		/// </summary>
		protected override DataContractJsonSerializer _jss
		{
			get
			{
				return new DataContractJsonSerializer(typeof(JSONPrintJobPrinterRequest));
			}
		}

		// Properties
		[DataMember]
		public ConfigurationPrinter configuration { get; set; }
	}
}
