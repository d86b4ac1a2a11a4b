/*
 * Wraps a System.Drawing.Printing.PrinterSettings as an ALVORIAPrinter and describes that printer
 * as a list of PrinterCapability entries. The constructor uses the printer name as unique name,
 * display name and id, and keeps the settings and the member debugger. On the first read, the
 * Capabilities getter passes both to PDFCapabilities, copies the result into the base list and
 * caches it. PDFCapabilities builds each entry through AttachCapabilites. Hardware lists are read
 * only when real settings were given, and each sits in its own try block, so one failing query
 * drops only its own entry. Debug output is written only when Debugger.DebuggingIsActive and a
 * debugger object exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing.Printing;
using ALVORIA.CrmDataProvider.PerfectCoding;
using static PdfPrintingNet.PdfPrint;

namespace ALVORIA.CrmDataProvider.Printing.PDFPrint
{
   public partial class PDFPrinter : ALVORIAPrinter
   {
        #region Enums
        /// <summary>
        /// The member names are used as text: Monochrome's name becomes the default value of the
        /// PrintInColor entry.
        /// </summary>
        public enum eColorMode
        {
            Monochrome,
            Color
        };

        /// <summary>
        /// Type argument for the Collate entry, whose default is the text "Disabled".
        /// </summary>
        public enum BoolParameter
        {
            Disabled,
            Enabled,
        }

        /// <summary>
        /// Type argument for the Orientation entry, whose default is the text "Portrait".
        /// </summary>
        public enum eOrientation
        {
            Portrait,
            Landscape
        };
        #endregion

        /// <summary>
        /// PDFCapabilities writes its capability names as literals rather than using these
        /// constants, so editing a constant here does not rename the entries it produces.
        /// </summary>
        public const string CapabilitesColorMode = "PrintInColor";
        public const string CapabilitesCopies = "Copies";
        public const string CapabilitesPaperSize = "DefaultPaperSize";
        public const string DescPaperSize = "Paper size";
        public const string CapabilitesOrientation = "Orientation";
        public const string CapabilitesDescOrientation = "Page orientation";

        #region Private Members
        /// <summary>
        /// Source of the capability list; it stays null when the constructor got null, and
        /// PDFCapabilities then uses a new PrinterSettings instead.
        /// </summary>
        protected PrinterSettings settings;
        /// <summary>
        /// The member debugger from construction, passed on to PDFCapabilities; null when debugging
        /// was inactive at that time.
        /// </summary>
        private IDebugger _iDebug;
        /// <summary>
        /// Set once the capability list has been built and never cleared, so later changes to
        /// settings do not show in Capabilities.
        /// </summary>
        bool _capac = false;
        #endregion

        /// <summary>
        /// Scope name passed to StartMemberDebugging in the constructor.
        /// </summary>
        private const string DbgScpe = "PDFPrinter::ctor";

        /// <summary>
        /// Chained by the public constructor; being private, it prevents construction without a
        /// settings argument.
        /// </summary>
        private PDFPrinter()
        {
        }

        #region Overrides
        [MethodName(@"PDFPrinter::ctor")]
        public PDFPrinter(PrinterSettings inSettings) : this()
        {
            // A debugger exists only when debugging is active; every later use checks both
            // conditions, because either can be false.
            IDebugger _md = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging(DbgScpe, null) : null;

            try
            {
                if(Debugger.DebuggingIsActive && _md != null)
                    _md.Information(@"Starting PDFPrinter");

               
                // With null settings the names, id and settings all stay unset, and Capabilities
                // later falls back to default printer settings.
                if (inSettings != null)
                {
                    this.UniqueName = inSettings.PrinterName;
                    this.DisplayName = inSettings.PrinterName;
                    this.Id = inSettings.PrinterName;
                    this.settings = inSettings;
                }

                // Kept so the lazily built capability list can log through the same debugger.
                _iDebug = _md;

                if(Debugger.DebuggingIsActive && _md != null)
                    _md.Information(@"Finished PDFPrinter");
            }
            catch (Exception _ex)
            {
                // Logs the outer exception, then walks the InnerException chain from outermost to
                // innermost, and records the outer one as LastException.
                if (Debugger.DebuggingIsActive && _md != null)
                {
                    _md.Error(_ex);
                    Exception _inner = _ex.InnerException;
                    while (_inner != null)
                    {
                        _md.InnerError(_inner);
                        _inner = _inner.InnerException;
                    }
                    _md.LastException = _ex;
                }

                // Rethrows only when ThrowOnException is set; otherwise the object stays usable
                // with whichever fields were assigned before the failure.
                if (Debugger.ThrowOnException)
                    throw _ex;

                if(Debugger.DebuggingIsActive && _md != null)
                    _md.Information(@"Finished PDFPrinter with errors");
            }
            finally
            {
                // Runs on success, on a swallowed error and on a rethrow alike.
                if (Debugger.DebuggingIsActive && _md != null)
                    _md.StopMemberDebugging();
            }
        }

       /// <summary>
       /// Lazily built: the first read replaces the base list with a fresh one filled from
       /// PDFCapabilities, and later reads return that same list.
       /// </summary>
       public override List<PrinterCapability> Capabilities
       { 
            get
            { 
                if (!_capac)
                {
                    base.Capabilities = new List<PrinterCapability>();
                    foreach (PrinterCapability _cap in PDFCapabilities(settings,_iDebug))
                    {
                        base.Capabilities.Add(_cap);
                    }
                    // Set only after the copy loop finishes, so if PDFCapabilities throws, the
                    // next read tries again.
                    _capac = true;
                }

                   return base.Capabilities;
            }
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Both arguments may be null. Entries come out in a fixed order, and null return values
        /// from AttachCapabilites for Collate, Copies or PrinterName are still added.
        /// </summary>
        public static List<PrinterCapability> PDFCapabilities(PrinterSettings inDefaultSettings, IDebugger debug)
        {
                List<PrinterCapability> _result = new List<PrinterCapability>();

                //Color mode
                eColorMode _cm = eColorMode.Monochrome;
                // Color and duplex flags start true, so when no settings are given both entries
                // are always included.
                bool _cs1 = true, _cs2 =true;

                PrinterSettings _settings = null;

                if(inDefaultSettings != null)
                {
                    _settings = inDefaultSettings;
                    // Cleared before the query so that if SupportsColor throws, color is reported
                    // as unsupported and its entry is left out.
                    _cs1 = false;
                    try
                    {
                        _cs1 = _settings.SupportsColor;
                    }
                    catch {  }

                    

                    //Duplex mode
                    _cs2 = _settings.CanDuplex;
                }
                else
                { 
                    // A new PrinterSettings refers to the system default printer, so Duplex,
                    // Collate and Copies below then come from that printer.
                    _settings = new PrinterSettings();
                }

                if(Debugger.DebuggingIsActive && debug != null)
                    debug.Information(@"Calculating color capability");

                // For a printer where SupportsColor is true, this adds PrintInColor with value
                // true and default "Monochrome".
                if (_cs1)
                {
                    _result.Add(AttachCapabilites<eColorMode>(@"PrintInColor",
                                                                @"DefaultSetting",
                                                                _cs1,
                                                                _cm.ToString(),
                                                                String.Empty,
                                                                @"Default printer capability"));
                }

                if (_cs2)
                {
                    // The value is the printer's current Duplex setting and the default is the
                    // text "Default".
                    _result.Add(AttachCapabilites<Duplex>(@"Duplex",
                                                            @"DefaultSetting",
                                                            _settings.Duplex,
                                                            Duplex.Default.ToString(),
                                                            String.Empty,
                                                            @"Duplexing"));
                }

                //Collate
                PrinterCapability _ct = AttachCapabilites<BoolParameter>(@"Collate",
                                                            @"DefaultSetting",
                                                            _settings.Collate,
                                                            BoolParameter.Disabled.ToString(),
                                                            String.Empty,
                                                            @"Collate");
                // Collate is always added, with the current Collate flag as value and "Disabled"
                // as default.
                _result.Add(_ct);

                //Copies
                _ct = AttachCapabilites<short>(@"Copies",
                                                                    @"DefaultSetting",
                                                                    _settings.Copies,
                                                                    null,
                                                                    null,
                                                                    String.Empty);
                // Copies carries the current copy count, no default, and an emptied SelectionType.
                if (_ct != null)
                    _ct.SelectionType = String.Empty;
                _result.Add(_ct);

                //PrinterName
                _ct = AttachCapabilites<String>(@"PrinterName",
                                                @"ReadOnly",
                                                null,
                                                null,
                                                null,
                                                @"PrinterName");
                // PrinterName is marked ReadOnly, carries no value, and gets the display name
                // "Printer name".
                if (_ct != null)
                {
                    _ct.SelectionType = String.Empty;
                    _ct.DisplayName = "Printer name";
                }
                _result.Add(_ct);


                //PrintRange
                _result.Add(AttachCapabilites<RangeTypes>(@"PrintRange",
                                                            @"DefaultSetting",
                                                            null,
                                                            RangeTypes.AllPages.ToString(),
                                                            String.Empty,
                                                            @"PrintRange"));
                

                if (Debugger.DebuggingIsActive && debug != null)
                    debug.Information(@"Calculating hardware capability");

                // Paper sizes, paper sources and resolutions are queried only for settings passed
                // in by the caller, never for the fallback instance.
                if (inDefaultSettings != null)
                {
                    try
                    {
                        //Paper Sizes
                        string _ppDef = String.Empty;
                        try
                        {
                            // The right-hand side is built in full before the += assignment, so
                            // any exception leaves _ppDef empty instead of partly filled. Example
                            // format: "A4|9|1169|827|A4" (Kind|RawKind|Height|Width|PaperName).
                            _ppDef += _settings.DefaultPageSettings.PaperSize.Kind + "|" +
                                      _settings.DefaultPageSettings.PaperSize.RawKind + "|" +
                                      _settings.DefaultPageSettings.PaperSize.Height + "|" +
                                      _settings.DefaultPageSettings.PaperSize.Width + "|" +
                                      _settings.DefaultPageSettings.PaperSize.PaperName;
                        }
                        catch { }
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information(@"Default paper size(" + _ppDef);

                        // The value is the printer's whole PaperSizes collection, and its default
                        // is the pipe-joined text built above.
                        _result.Add(AttachCapabilites<PrinterSettings.PaperSizeCollection>(@"DefaultPaperSize",
                                                            @"DefaultSetting",
                                                            _settings.PaperSizes,
                                                            _ppDef,
                                                            @"TargetPrinter",
                                                            @"Default paper size"));
                    }
                    catch 
                    {}

                    try
                    {
                        //Paper Sources
                        string _psDef = String.Empty;

                        try
                        {
                            // Built as Kind|RawKind|SourceName; an exception leaves it empty for
                            // the same reason as the paper size text.
                            _psDef += _settings.DefaultPageSettings.PaperSource.Kind + "|" +
                                      _settings.DefaultPageSettings.PaperSource.RawKind + "|" +
                                      _settings.DefaultPageSettings.PaperSource.SourceName;
                        }
                        catch { }
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information(@"Default verticaling paper Sources(" + _psDef);

                        // The value is the printer's whole PaperSources collection, with the same
                        // TargetPrinter selection type.
                        _result.Add(AttachCapabilites<PrinterSettings.PaperSourceCollection>(@"DefaultPaperSource",
                                                            @"DefaultSetting",
                                                            _settings.PaperSources,
                                                            _psDef,
                                                            @"TargetPrinter",
                                                            @"Default paper source") );
                    }
                    catch 
                    {}

                    try
                    {
                        //Printer Resolutions
                        string _prDef = String.Empty;
                        try
                        {
                            // Built as Kind|X|Y from the default resolution, for example
                            // "High|600|600".
                            _prDef += _settings.DefaultPageSettings.PrinterResolution.Kind.ToString() + "|" +
                                      _settings.DefaultPageSettings.PrinterResolution.X + "|" +
                                      _settings.DefaultPageSettings.PrinterResolution.Y;
                        }
                        catch { }
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information(@"Default Printer Resolution(" + _prDef);

                        // The value is the printer's whole PrinterResolutions collection; it is
                        // left out if the collection query throws.
                        _result.Add(AttachCapabilites<PrinterSettings.PrinterResolutionCollection>(@"PrinterResolution",
                                                            @"DefaultSetting",
                                                            _settings.PrinterResolutions,
                                                            _prDef,
                                                            @"TargetPrinter",
                                                            @"Default Printer Resolution") );
                    }
                    catch 
                    {}
                }


                //ScaleMode
                string _smDef = ScaleTypes.ScaleToFit.ToString();

                    // ScaleMode and Orientation take no value from the settings, only fixed
                    // defaults: ScaleToFit and Portrait.
                    _result.Add(AttachCapabilites<ScaleTypes>(@"ScaleMode",
                                                            @"DefaultSetting",
                                                            null,
                                                            _smDef,
                                                            String.Empty,
                                                            @"ScaleMode"));

                //Orientation
                    
                _result.Add(AttachCapabilites<eOrientation>(@"Orientation",
                                                            @"DefaultSetting",
                                                            null,
                                                            eOrientation.Portrait.ToString(),
                                                            String.Empty,
                                                            @"Orientation"));

            // Order: color, duplex, collate, copies, name, range, hardware lists, scale, orientation. Color
            // and duplex may be absent.
            return _result;
        }
        #endregion

    }

}
