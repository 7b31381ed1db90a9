// Stand-in for the Office interop types (Microsoft.Office.Interop.Excel, Word, PowerPoint),
// which no package registry serves. OkuLink's attachment editor declares fields of these types
// and never uses them, so only the types are here.
namespace Microsoft.Office.Interop.Excel
{
    public interface Application { }
    public interface Workbooks { }
    public interface Workbook { }
}

namespace Microsoft.Office.Interop.Word
{
    public interface Application { }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Application { }
    public interface Presentations { }
}
