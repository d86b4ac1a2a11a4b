/*
 * Wraps one printer reported by the remote print service and sends PDF jobs to it. Print posts a
 * base64 PDF job through the owning service's call path and reads the status from a response
 * callback. Capabilities are translated once, on first access, from the printer's JSON capability
 * block into the base class list. Paper sizes are matched against those known to the local system.
 */
using PrintNode.JSON;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Printing;
using ALVORIA.CrmDataProvider.Printing.PDFPrint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrintNode
{
  public class PrintNodePrinter : ALVORIAPrinter
  {
    /// <summary>
    /// UniqueName and Id both hold the remote printer id as text, which is the key the service
    /// indexer matches on; settings start from the local default printer settings.
    /// </summary>
    public PrintNodePrinter(JSONPrintNodePrinter inPrinter, PrintNodeService inService)
    {
      this.PrintNodePrinterObject = inPrinter;
      this.PrintNodeService = inService;
      this.UniqueName = inPrinter.Id.ToString();
      this.DisplayName = inPrinter.Name;
      this.Id = inPrinter.Id.ToString();
      settings = new System.Drawing.Printing.PrinterSettings();
    }

    public override string Name => DisplayName;

    /// <summary>
    /// Default job options used by Print when no options argument is given.
    /// </summary>
    public JSONPrintNodeOptions Options
    {
      get => options;
      set => options = value;
    }

    /// <summary>
    /// Returns true only when a response reported 201 Created. The callback records each response's
    /// status, so across retries the last one counts, and any other status below 400 gives false.
    /// If every attempt fails, DoCallService throws instead of returning. The whole stream buffer
    /// is encoded, whatever its Position.
    /// </summary>
    public bool Print(MemoryStream inPDFContent, JSONPrintNodeOptions options = null, string inJobtitle = "AMDocument")
    {
      var job = new JSONPrintNodeJob();
      job.PrinterId = this.PrintNodePrinterObject.Id;
      job.ContentType = JSONPrintNodeJob.eContentType.pdf_base64;
      job.Content = System.Convert.ToBase64String(inPDFContent.ToArray());
      job.Options = options ?? Options;
      System.Net.HttpStatusCode statusCode = System.Net.HttpStatusCode.BadRequest;

      // The empty call string targets the endpoint's base path; the response body is ignored and
      // only the captured status matters.
      PrintNodeService.DoCallService<string>("", null, System.Net.Http.HttpMethod.Post, job.ToJsonStreamUTF8(), null, null, (res) =>
      {
        statusCode = res.StatusCode;
      });

      return statusCode == System.Net.HttpStatusCode.Created;
    }

    public override List<PrinterCapability> Capabilities
    {
      get
      {
        // The flag stops later reads from rebuilding, so the list reflects the printer record as
        // it was on first access.
        if (!capabilitiesReady)
        {
          base.Capabilities = new List<PrinterCapability>();
          foreach (var c in PrintNodeCapabilities(Debugger, this))
            base.Capabilities.Add(c);
          capabilitiesReady = true;
        }
        return base.Capabilities;
      }
    }

    /// <summary>
    /// Builds entries in a fixed order: color, copies, duplex, DPI, bins, paper. Each entry is
    /// added only when the printer reports that feature, and an empty list comes back when the
    /// printer or its capabilities are missing.
    /// </summary>
    internal static List<PrinterCapability> PrintNodeCapabilities(IDebugger Debugger, PrintNodePrinter _this)
    {
      List<PrinterCapability> ret = new List<PrinterCapability>();
      var c = _this.PrintNodePrinterObject;
      if (c?.Capabilities == null)
        return ret;

      #region 1: Color
      if (c.Capabilities.Color)
        ret.Add(AttachCapabilites<PDFPrinter.eColorMode>("COLOR", "SELECT", true, PDFPrinter.eColorMode.Color.ToString(), string.Empty, "ORDER_COLOR"));
      #endregion 1: Color

      #region 2: Copies
      if (c.Capabilities.Copies > 1)
      {
        // Copies is added only when more than one copy is supported, and its selection type is
        // cleared.
        var cpy = AttachCapabilites<short>("COPIES", "SELECT", c.Capabilities.Copies, null, null, string.Empty);
        if (cpy != null)
          cpy.SelectionType = "";
        ret.Add(cpy);
      }
      #endregion 2: Copies

      #region 3: Duplex
      if (c.Capabilities.Duplex)
        ret.Add(AttachCapabilites<System.Drawing.Printing.Duplex>("DUPLEX", "SELECT", c.Capabilities.Duplex, System.Drawing.Printing.Duplex.Default.ToString(), string.Empty, "ORDER_DUPLEX"));
      #endregion 3: Duplex

      // The first reported DPI value becomes the default selection; bins follow the same rule.
      if (c.Capabilities.Dpis.Count > 0)
        ret.Add(AttachCapabilites<List<string>>("DPIS", "SELECT", c.Capabilities.Dpis, c.Capabilities.Dpis.First().ToString(), string.Empty, "DPIS"));

      if (c.Capabilities.Bins.Count > 0)
        ret.Add(AttachCapabilites<List<string>>("BINS", "SELECT", c.Capabilities.Bins, c.Capabilities.Bins.First().ToString(), string.Empty, "BINS"));

      if (c.Capabilities.Papers != null)
      {
        // The default paper is read from the local default printer as
        // Kind|RawKind|Height|Width|PaperName; if reading it throws, the default stays "Letter".
        var ud = new System.Drawing.Printing.PrinterSettings();
        var dps = "Letter";
        try
        {
          dps = ud.DefaultPageSettings.PaperSize.Kind.ToString() + "|" + ud.DefaultPageSettings.PaperSize.RawKind + "|" + ud.DefaultPageSettings.PaperSize.Height + "|" + ud.DefaultPageSettings.PaperSize.Width + "|" + ud.DefaultPageSettings.PaperSize.PaperName;
        }
        catch { }

        var availPapers = new List<string>();
        // Every public instance property of the papers type counts unless its name contains
        // PreferredPSize or MaxPSize (case-insensitive). Its name is added only when its value is
        // a non-empty List<int>.
        var paperProps =
          typeof(JSONPrintNodePapers).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
          .Where(pi =>
            !pi.Name.ToLower().Contains("PreferredPSize".ToLower())
            && !pi.Name.ToLower().Contains("MaxPSize".ToLower()));
        foreach (var prop in paperProps)
        {
          var dimList = prop.GetValue(c.Capabilities.Papers) as List<int>;
          if (dimList != null)
            if ((dimList?.Count ?? 0) > 0)
              availPapers.Add(prop.Name);
        }
        // Keeps local sizes whose PaperName equals one of those property names; if none match, the
        // fixed list below is used, so the PAPER entry always has choices.
        var ps = ud.PaperSizes.Cast<System.Drawing.Printing.PaperSize>().Where(p=> availPapers.Contains(p.PaperName));
        if (ps.Count() == 0)
          ps = new List<System.Drawing.Printing.PaperSize>()
          {
            new System.Drawing.Printing.PaperSize("A4",1169,1654)
            { PaperName="A4", RawKind= (int)System.Drawing.Printing.PaperKind.A4},
            new System.Drawing.Printing.PaperSize("A5",827, 1169)
            { PaperName="A5", RawKind= (int)System.Drawing.Printing.PaperKind.A5},
            new System.Drawing.Printing.PaperSize("A6",583,827)
            { PaperName="A6", RawKind= (int)System.Drawing.Printing.PaperKind.A6},
            new System.Drawing.Printing.PaperSize("Legal",850,1400)
            { PaperName="Legal", RawKind= (int)System.Drawing.Printing.PaperKind.Legal},
            new System.Drawing.Printing.PaperSize("Letter",1100,1700)
            { PaperName="Letter", RawKind= (int)System.Drawing.Printing.PaperKind.Letter},
            new System.Drawing.Printing.PaperSize("Folio",850,1400)
            { PaperName="Folio", RawKind= (int)System.Drawing.Printing.PaperKind.Folio},
            new System.Drawing.Printing.PaperSize("FanFold",550,850)
            { PaperName="FanFold", RawKind= (int)System.Drawing.Printing.PaperKind.USStandardFanfold},
            new System.Drawing.Printing.PaperSize("Tabloid",725, 1050)
            { PaperName="Tabloid", RawKind = (int)System.Drawing.Printing.PaperKind.Tabloid},
          };
 
        ret.Add(AttachCapabilites<System.Drawing.Printing.PrinterSettings.PaperSizeCollection>("PAPER", "SELECT", ps, dps, "==", "ORDER_PSIZE"));
      }

      return ret;
    }

    public enum ePrintNodeDuplex
    {
      NONE = 0,
      SHORT_EDGE = 1,
      LONG_EDGE = 2,
    }

    private PrintNodeService PrintNodeService;
    /// <summary>
    /// Remote printer record; its Id addresses print jobs and its Capabilities feed the capability
    /// list.
    /// </summary>
    JSONPrintNodePrinter PrintNodePrinterObject;
    private IDebugger Debugger;
    protected System.Drawing.Printing.PrinterSettings settings;
    bool capabilitiesReady;
    JSONPrintNodeOptions options = new JSONPrintNodeOptions();
  }
}
