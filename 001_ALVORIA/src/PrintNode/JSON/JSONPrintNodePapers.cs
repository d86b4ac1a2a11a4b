/*
 * Maps a JSON object to typed properties and back, using a DataContract-aware serializer. The
 * object's keys are paper names, many of them German, and each value is an array of integers. Each
 * property is bound to exactly one key through its DataMember name, and the C# name only has to be
 * a legal identifier. No member is marked required and none has an initializer. A key missing from
 * the input therefore leaves its property null, so callers must check for null before reading any
 * list. The class has no logic and no state beyond its own properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace PrintNode.JSON
{
    /// <summary>
    /// DataContract makes serialization opt-in, so only members carrying DataMember are read or
    /// written. Every property here carries one, and a property added without it would be silently
    /// skipped in both directions.
    /// </summary>
    [DataContract]
    public class JSONPrintNodePapers
    {
        /// <summary>
        /// The Name string, not the property name, is the key looked up when reading and the key
        /// emitted when writing. The List&lt;int&gt; type means the value must be an array of whole
        /// numbers, and an element that is a string or has a fraction makes the read fail.
        /// </summary>
        [DataMember(Name = "A4")]
        public List<int> A4 { get; set; }

        /// <summary>
        /// A null list, such as a key that was absent when the object was read, has its own key
        /// written back out with a null value, because EmitDefaultValue is left at its default.
        /// </summary>
        [DataMember(Name = "Letter")]
        public List<int> Letter { get; set; }

        [DataMember(Name = "A3")]
        public List<int> A3 { get; set; }

        [DataMember(Name = "A5")]
        public List<int> A5 { get; set; }

        /// <summary>
        /// Parentheses are not legal in an identifier, so the property is B4JIS while the key keeps
        /// "(JIS)". Changing the Name string changes which input key fills this property.
        /// </summary>
        [DataMember(Name = "B4(JIS)")]
        public List<int> B4JIS { get; set; }

        [DataMember(Name = "B5(JIS)")]
        public List<int> B5JIS { get; set; }

        [DataMember(Name = "Executive")]
        public List<int> Executive { get; set; }

        [DataMember(Name = "Legal")]
        public List<int> Legal { get; set; }

        [DataMember(Name = "Statement")]
        public List<int> Statement { get; set; }

        [DataMember(Name = "Tabloid")]
        public List<int> Tabloid { get; set; }

        /// <summary>
        /// This key uses the multiplication sign "×", not the letter x, so input spelled "10x11"
        /// with a letter would not reach this property. The leading underscore exists only because
        /// an identifier cannot start with a digit.
        /// </summary>
        [DataMember(Name = "10×11")]
        public List<int> _1011 { get; set; }

        [DataMember(Name = "10×14")]
        public List<int> _1014 { get; set; }

        [DataMember(Name = "11×17")]
        public List<int> _1117 { get; set; }

        [DataMember(Name = "12×11")]
        public List<int> _1211 { get; set; }

        [DataMember(Name = "15×11")]
        public List<int> _1511 { get; set; }

        /// <summary>
        /// The slash in the key cannot appear in an identifier and is dropped. As with the "×"
        /// keys, the underscore covers the leading digit.
        /// </summary>
        [DataMember(Name = "63/4Umschlag")]
        public List<int> _634Umschlag { get; set; }

        [DataMember(Name = "9×11")]
        public List<int> _911 { get; set; }

        [DataMember(Name = "A2")]
        public List<int> A2 { get; set; }

        [DataMember(Name = "A3Extra")]
        public List<int> A3Extra { get; set; }

        [DataMember(Name = "A3ExtraQuer")]
        public List<int> A3ExtraQuer { get; set; }

        [DataMember(Name = "A3Gedreht")]
        public List<int> A3Gedreht { get; set; }

        [DataMember(Name = "A3Quer")]
        public List<int> A3Quer { get; set; }

        [DataMember(Name = "A4Extra")]
        public List<int> A4Extra { get; set; }

        [DataMember(Name = "A4Gedreht")]
        public List<int> A4Gedreht { get; set; }

        [DataMember(Name = "A4Klein")]
        public List<int> A4Klein { get; set; }

        [DataMember(Name = "A4Plus")]
        public List<int> A4Plus { get; set; }

        [DataMember(Name = "A4Quer")]
        public List<int> A4Quer { get; set; }

        [DataMember(Name = "A5Extra")]
        public List<int> A5Extra { get; set; }

        [DataMember(Name = "A5Gedreht")]
        public List<int> A5Gedreht { get; set; }

        [DataMember(Name = "A5Quer")]
        public List<int> A5Quer { get; set; }

        [DataMember(Name = "A6")]
        public List<int> A6 { get; set; }

        [DataMember(Name = "A6Gedreht")]
        public List<int> A6Gedreht { get; set; }

        [DataMember(Name = "B4(ISO)")]
        public List<int> B4ISO { get; set; }

        [DataMember(Name = "B4(JIS)Gedreht")]
        public List<int> B4JISGedreht { get; set; }

        [DataMember(Name = "B5(ISO)Extra")]
        public List<int> B5ISOExtra { get; set; }

        [DataMember(Name = "B5(JIS)Gedreht")]
        public List<int> B5JISGedreht { get; set; }

        [DataMember(Name = "B5(JIS)Quer")]
        public List<int> B5JISQuer { get; set; }

        [DataMember(Name = "B6(JIS)")]
        public List<int> B6JIS { get; set; }

        [DataMember(Name = "B6(JIS)Gedreht")]
        public List<int> B6JISGedreht { get; set; }

        /// <summary>
        /// Both the key and the identifier contain "ö" and "ß". The source file and the incoming
        /// JSON must keep these characters intact, for example by decoding as UTF-8, or the key
        /// will not match and the property stays null.
        /// </summary>
        [DataMember(Name = "BenutzerdefinierteGröße")]
        public List<int> BenutzerdefinierteGröße { get; set; }

        /// <summary>
        /// The hyphen in "C-Blatt" is dropped from the identifier only; the key still needs it.
        /// </summary>
        [DataMember(Name = "C-Blatt")]
        public List<int> CBlatt { get; set; }

        [DataMember(Name = "D-Blatt")]
        public List<int> DBlatt { get; set; }

        [DataMember(Name = "E-Blatt")]
        public List<int> EBlatt { get; set; }

        [DataMember(Name = "Folie")]
        public List<int> Folie { get; set; }

        [DataMember(Name = "GermanLegalEndlospapier")]
        public List<int> GermanLegalEndlospapier { get; set; }

        [DataMember(Name = "GermanStdEndlospapier")]
        public List<int> GermanStdEndlospapier { get; set; }

        /// <summary>
        /// The dot after "Jap" is part of the key and is dropped from the identifier, and the same
        /// pattern holds for every "Jap." entry below.
        /// </summary>
        [DataMember(Name = "Jap.Doppelpostkarte")]
        public List<int> JapDoppelpostkarte { get; set; }

        [DataMember(Name = "Jap.DoppelpostkarteGedreht")]
        public List<int> JapDoppelpostkarteGedreht { get; set; }

        [DataMember(Name = "Jap.Postkarte")]
        public List<int> JapPostkarte { get; set; }

        [DataMember(Name = "Jap.PostkarteGedreht")]
        public List<int> JapPostkarteGedreht { get; set; }

        /// <summary>
        /// Each "Gedreht" key is a separate member with its own list. Nothing in this class links
        /// it to the entry without that suffix, so filling one leaves the other untouched.
        /// </summary>
        [DataMember(Name = "Jap.UmschlagChou3")]
        public List<int> JapUmschlagChou3 { get; set; }

        [DataMember(Name = "Jap.UmschlagChou3Gedreht")]
        public List<int> JapUmschlagChou3Gedreht { get; set; }

        [DataMember(Name = "Jap.UmschlagChou4")]
        public List<int> JapUmschlagChou4 { get; set; }

        [DataMember(Name = "Jap.UmschlagChou4Gedreht")]
        public List<int> JapUmschlagChou4Gedreht { get; set; }

        [DataMember(Name = "Jap.UmschlagKaku2")]
        public List<int> JapUmschlagKaku2 { get; set; }

        [DataMember(Name = "Jap.UmschlagKaku2Gedreht")]
        public List<int> JapUmschlagKaku2Gedreht { get; set; }

        [DataMember(Name = "Jap.UmschlagKaku3")]
        public List<int> JapUmschlagKaku3 { get; set; }

        [DataMember(Name = "Jap.UmschlagKaku3Gedreht")]
        public List<int> JapUmschlagKaku3Gedreht { get; set; }

        [DataMember(Name = "Jap.UmschlagYou4")]
        public List<int> JapUmschlagYou4 { get; set; }

        [DataMember(Name = "Jap.UmschlagYou4Gedreht")]
        public List<int> JapUmschlagYou4Gedreht { get; set; }

        [DataMember(Name = "Ledger")]
        public List<int> Ledger { get; set; }

        [DataMember(Name = "LegalExtra")]
        public List<int> LegalExtra { get; set; }

        [DataMember(Name = "LetterExtra")]
        public List<int> LetterExtra { get; set; }

        /// <summary>
        /// "LetterExtraquer" uses a lower-case "q", unlike "LetterQuer" further down. The key must
        /// be kept exactly as written, because altering its case alters the key that is written
        /// out.
        /// </summary>
        [DataMember(Name = "LetterExtraquer")]
        public List<int> LetterExtraquer { get; set; }

        [DataMember(Name = "LetterGedreht")]
        public List<int> LetterGedreht { get; set; }

        [DataMember(Name = "LetterPlus")]
        public List<int> LetterPlus { get; set; }

        [DataMember(Name = "LetterQuer")]
        public List<int> LetterQuer { get; set; }

        [DataMember(Name = "Letterklein")]
        public List<int> Letterklein { get; set; }

        [DataMember(Name = "Notiz")]
        public List<int> Notiz { get; set; }

        /// <summary>
        /// The PRCUmschlag keys are listed 1, 10, 3 and so on, with 2 placed further down. Their
        /// position in the class has no bearing on matching, which goes by name alone.
        /// </summary>
        [DataMember(Name = "PRCUmschlag1")]
        public List<int> PRCUmschlag1 { get; set; }

        [DataMember(Name = "PRCUmschlag1Gedreht")]
        public List<int> PRCUmschlag1Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag10")]
        public List<int> PRCUmschlag10 { get; set; }

        [DataMember(Name = "PRCUmschlag3")]
        public List<int> PRCUmschlag3 { get; set; }

        [DataMember(Name = "PRCUmschlag3Gedreht")]
        public List<int> PRCUmschlag3Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag4")]
        public List<int> PRCUmschlag4 { get; set; }

        [DataMember(Name = "PRCUmschlag4Gedreht")]
        public List<int> PRCUmschlag4Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag5")]
        public List<int> PRCUmschlag5 { get; set; }

        [DataMember(Name = "PRCUmschlag5Gedreht")]
        public List<int> PRCUmschlag5Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag6")]
        public List<int> PRCUmschlag6 { get; set; }

        [DataMember(Name = "PRCUmschlag6Gedreht")]
        public List<int> PRCUmschlag6Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag7")]
        public List<int> PRCUmschlag7 { get; set; }

        [DataMember(Name = "PRCUmschlag7Gedreht")]
        public List<int> PRCUmschlag7Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag8")]
        public List<int> PRCUmschlag8 { get; set; }

        [DataMember(Name = "PRCUmschlag8Gedreht")]
        public List<int> PRCUmschlag8Gedreht { get; set; }

        [DataMember(Name = "PRCUmschlag9")]
        public List<int> PRCUmschlag9 { get; set; }

        [DataMember(Name = "PRCUmschlag9Gedreht")]
        public List<int> PRCUmschlag9Gedreht { get; set; }

        [DataMember(Name = "Quarto")]
        public List<int> Quarto { get; set; }

        [DataMember(Name = "SuperA")]
        public List<int> SuperA { get; set; }

        [DataMember(Name = "SuperB")]
        public List<int> SuperB { get; set; }

        [DataMember(Name = "USStandardendlospapier")]
        public List<int> USStandardendlospapier { get; set; }

        /// <summary>
        /// "Umschlag" on its own is a distinct key from every numbered or suffixed "Umschlag…"
        /// entry. Each one binds only to its exact spelling.
        /// </summary>
        [DataMember(Name = "Umschlag")]
        public List<int> Umschlag { get; set; }

        [DataMember(Name = "Umschlag10")]
        public List<int> Umschlag10 { get; set; }

        [DataMember(Name = "Umschlag11")]
        public List<int> Umschlag11 { get; set; }

        [DataMember(Name = "Umschlag12")]
        public List<int> Umschlag12 { get; set; }

        [DataMember(Name = "Umschlag14")]
        public List<int> Umschlag14 { get; set; }

        [DataMember(Name = "Umschlag9")]
        public List<int> Umschlag9 { get; set; }

        [DataMember(Name = "UmschlagB4")]
        public List<int> UmschlagB4 { get; set; }

        [DataMember(Name = "UmschlagB5")]
        public List<int> UmschlagB5 { get; set; }

        [DataMember(Name = "UmschlagB6")]
        public List<int> UmschlagB6 { get; set; }

        [DataMember(Name = "UmschlagC3")]
        public List<int> UmschlagC3 { get; set; }

        [DataMember(Name = "UmschlagC4")]
        public List<int> UmschlagC4 { get; set; }

        [DataMember(Name = "UmschlagC5")]
        public List<int> UmschlagC5 { get; set; }

        [DataMember(Name = "UmschlagC6")]
        public List<int> UmschlagC6 { get; set; }

        [DataMember(Name = "UmschlagC65")]
        public List<int> UmschlagC65 { get; set; }

        [DataMember(Name = "UmschlagDL")]
        public List<int> UmschlagDL { get; set; }

        [DataMember(Name = "UmschlagInvite")]
        public List<int> UmschlagInvite { get; set; }

        [DataMember(Name = "UmschlagMonarch")]
        public List<int> UmschlagMonarch { get; set; }

        /// <summary>
        /// Unlike the "×" keys above, this key and the NorthAmerica keys below use the ASCII letter
        /// "x". The two spellings are not interchangeable when matching input.
        /// </summary>
        [DataMember(Name = "105x235mm")]
        public List<int> _105x235mm { get; set; }

        [DataMember(Name = "NorthAmerica4x6")]
        public List<int> NorthAmerica4x6 { get; set; }

        [DataMember(Name = "NorthAmerica5x7")]
        public List<int> NorthAmerica5x7 { get; set; }

        [DataMember(Name = "NorthAmerica8x10")]
        public List<int> NorthAmerica8x10 { get; set; }

        /// <summary>
        /// The key begins with a digit, so the property takes a leading underscore, just as the "×"
        /// members do.
        /// </summary>
        [DataMember(Name = "16K")]
        public List<int> _16K { get; set; }

        [DataMember(Name = "PRC16K")]
        public List<int> PRC16K { get; set; }

        [DataMember(Name = "PRC32K")]
        public List<int> PRC32K { get; set; }

        /// <summary>
        /// This key combines parentheses with "ß". The identifier drops the parentheses but keeps
        /// the "ß", and the same encoding care applies as for BenutzerdefinierteGröße.
        /// </summary>
        [DataMember(Name = "PRC32K(groß)")]
        public List<int> PRC32KGroß { get; set; }

        [DataMember(Name = "PRC32K(groß)Gedreht")]
        public List<int> PRC32KGroßGedreht { get; set; }

        [DataMember(Name = "PRC32KGedreht")]
        public List<int> PRC32KGedreht { get; set; }

        [DataMember(Name = "PRCUmschlag2")]
        public List<int> PRCUmschlag2 { get; set; }

        [DataMember(Name = "PRCUmschlag2Gedreht")]
        public List<int> PRCUmschlag2Gedreht { get; set; }

        /// <summary>
        /// Reserved48 and Reserved49 are bound like every other member. Nothing in this class
        /// treats them differently, so their lists are read and written the same way.
        /// </summary>
        [DataMember(Name = "Reserved48")]
        public List<int> Reserved48 { get; set; }

        [DataMember(Name = "Reserved49")]
        public List<int> Reserved49 { get; set; }
    }
}
