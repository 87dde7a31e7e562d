// Stand-in for the UI control library: export of a grid view's shown rows to text or spreadsheet files.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.XtraExport
{
    public interface IExportProvider
    {
        string FileName { get; }
        void Write(IEnumerable<string[]> rows);
    }

    /// <summary>Writes rows as separated text.</summary>
    public class ExportTxtProvider : IExportProvider
    {
        public ExportTxtProvider(string fileName) { FileName = fileName; }
        public string FileName { get; }
        public string Separator { get; set; } = "\t";
        public bool QuoteData { get; set; }
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        string Cell(string s) => QuoteData ? "\"" + (s ?? "").Replace("\"", "\"\"") + "\"" : s ?? "";
        public void Write(IEnumerable<string[]> rows) => File.WriteAllLines(FileName, rows.Select(r => string.Join(Separator, r.Select(Cell))), Encoding);
    }

    /// <summary>Writes rows as a spreadsheet (an HTML table, which spreadsheet programs open).</summary>
    public class ExportXlsProvider : IExportProvider
    {
        public ExportXlsProvider(string fileName) { FileName = fileName; }
        public string FileName { get; }
        static string Esc(string s) => System.Net.WebUtility.HtmlEncode(s ?? "");
        /// <summary>
        /// This writes an HTML table whose first row becomes header cells. The DevExpress provider
        /// of this name writes a binary XLS workbook.
        /// </summary>
        public void Write(IEnumerable<string[]> rows)
        {
            var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body><table>\n");
            bool head = true;
            foreach (var r in rows)
            {
                var tag = head ? "th" : "td"; head = false;
                sb.Append("<tr>").Append(string.Concat(r.Select(c => $"<{tag}>{Esc(c)}</{tag}>"))).Append("</tr>\n");
            }
            sb.Append("</table></body></html>");
            File.WriteAllText(FileName, sb.ToString(), Encoding.UTF8);
        }
    }

    /// <summary>Export of one view through a provider.</summary>
    public class ExportLink
    {
        readonly DevExpress.XtraGrid.Views.Base.ColumnView view;
        readonly IExportProvider provider;
        public ExportLink(DevExpress.XtraGrid.Views.Base.ColumnView view, IExportProvider provider) { this.view = view; this.provider = provider; }
        public void ExportTo(bool closeFile) => provider.Write(view.ExportRows().ToList());
    }
}
