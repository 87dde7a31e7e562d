// Stand-in for the client request layer: revision table requests (Connectivity.Request.Document.Request.ExtensionHandler.UpdateRevisionBlock), and the drawing application's revision table handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Request.Document.Request.ExtensionHandler.UpdateRevisionBlock
{
    /// <summary>The revision-block context of the file's type: null when no handler is registered (not supported).</summary>
    public class GetUpdateRevisionBlockContext : RequestBase<UpdateRevisionBlockContext>
    {
        readonly FileVersion m_fv;
        public GetUpdateRevisionBlockContext(Connection connection, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override UpdateRevisionBlockContext Run()
        {
            var handler = ExtensionHandlers.Find<IUpdateRevisionBlockExtensionHandler>(m_fv?.Name);
            return handler == null ? null : new UpdateRevisionBlockContext(handler);
        }
    }

    public class CanUpdateRevisionBlock : RequestBase<bool>
    {
        readonly UpdateRevisionBlockContext m_context; readonly FileVersion m_fv;
        public CanUpdateRevisionBlock(Connection connection, UpdateRevisionBlockContext context, FileVersion fileVersion) { m_context = context; m_fv = fileVersion; }
        protected override bool Run() => m_context?.Handler != null && m_context.Handler.CanUpdateRevisionBlock(m_fv);
    }

    public class UpdateRevisionBlock : RequestBase<bool>
    {
        readonly UpdateRevisionBlockContext m_context; readonly IUpdateRTParameterProvider m_parameters;
        public UpdateRevisionBlock(Connection connection, UpdateRevisionBlockContext context, IUpdateRTParameterProvider parameterProvider) { m_context = context; m_parameters = parameterProvider; }
        protected override bool Run()
        {
            if (m_context?.Handler == null) throw UpdateRTInnerException.CreateNotSupportedException();
            return m_context.Handler.UpdateRevisionBlock(m_parameters);
        }
    }
}

namespace Connectivity.Request.Document.Currency.ExtensionHandler
{
    /// <summary>
    /// The drawing application's revision table handler, a plain stand-in: a drawing's revision table is its text from a
    /// "[Revision Table]" line on, a tab-separated header line and one line a row. The update reads the checked-out copy's table,
    /// asks the plug-in for the rows the vault gives (none when it is up to date) and writes them back into that copy.
    /// </summary>
    public class DrawingRevisionTableHandler : IUpdateRevisionBlockExtensionHandler
    {
        public const string Marker = "[Revision Table]";

        public bool CanUpdateRevisionBlock(FileVersion fileVersion) => fileVersion != null;

        public bool UpdateRevisionBlock(IUpdateRTParameterProvider parameterProvider)
        {
            Stubs.Server.FileRec rec = Stubs.Server.ServerStore.Instance.GetFile(parameterProvider.FileVersion.MasterId);
            string path = rec.CheckedOutLocalPath != null && Directory.Exists(rec.CheckedOutLocalPath) ? Path.Combine(rec.CheckedOutLocalPath, rec.Latest.Name) : rec.CheckedOutLocalPath;
            if (!rec.CheckedOut || !System.IO.File.Exists(path)) return false;
            List<string> lines = System.IO.File.ReadAllLines(path).ToList();
            int at = lines.IndexOf(Marker);
            List<string> headers = at >= 0 && at + 1 < lines.Count ? lines[at + 1].Split('\t').ToList() : new List<string>();
            var rows = at < 0 ? new List<Tuple<Dictionary<string, string>, bool>>() : lines.Skip(at + 2).Select(l => l.Split('\t'))
                .Select(cells => Tuple.Create(headers.Select((h, i) => new { h, v = i < cells.Length ? cells[i] : string.Empty }).ToDictionary(c => c.h, c => c.v), true)).ToList();
            UpdateRTParameter data = parameterProvider.GetData(headers, rows);
            if (data == null) return true;
            if (at >= 0) lines.RemoveRange(at, lines.Count - at);
            lines.Add(Marker);
            lines.Add(string.Join("\t", data.ColumnHeaders));
            lines.AddRange(data.Rows.Select(r => string.Join("\t", data.ColumnHeaders.Select(h => r.Item1.TryGetValue(h, out string v) ? v : string.Empty))));
            System.IO.File.WriteAllLines(path, lines);
            return true;
        }
    }
}
