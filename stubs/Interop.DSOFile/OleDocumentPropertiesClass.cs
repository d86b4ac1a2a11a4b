// Stand-in for the DSOFile COM interop (Windows-only OLE property reader, not served on NuGet): the
// members the template library calls. It reads no OLE property sets: Open refuses, so a .dot template
// ends with that message, as it would on a machine without the COM server.
using System;

namespace Interop.DSOFile
{
    public enum dsoFileOpenOptions
    {
        dsoOptionOpenReadOnlyIfNoWriteAccess = 4,
    }

    public class OleDocumentPropertiesClass
    {
        public bool IsReadOnly { get { return true; } }

        public CustomProperties CustomProperties { get { throw new InvalidOperationException("No document is open."); } }

        public SummaryProperties SummaryProperties { get { throw new InvalidOperationException("No document is open."); } }

        public void Open(string sfilename, bool readOnly, dsoFileOpenOptions options)
        {
            throw new NotSupportedException("OLE document properties cannot be read on this machine: " + sfilename);
        }

        public void Close(bool saveBeforeClose)
        {
        }
    }

    public class CustomProperties
    {
        public CustomProperty this[object index] { get { throw new InvalidOperationException("No document is open."); } }
    }

    public class CustomProperty
    {
        public object Value { get; set; }
    }

    public class SummaryProperties
    {
        public string Manager { get; set; }
        public string Keywords { get; set; }
        public string Comments { get; set; }
        public string Company { get; set; }
        public string Category { get; set; }
        public string Subject { get; set; }
    }
}
