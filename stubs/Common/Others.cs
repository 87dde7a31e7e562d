// Stand-in for the small shared libraries: DWF merging and watermarks, logging, the local viewer, the browser (CefSharp, plain), the DWF viewer control, SVF watermark types, Connectivity.Utilities.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

namespace DWFMerger
{
    /// <summary>Watermark placement and size used when DWF files are merged or viewed.</summary>
    public class DWFWatermark
    {
        public enum Location { TL, TR, BL, BR, Center, Repeat, LocationMiddleCenter = Center }
        public enum Size { Small, Medium, Large, SizeSmall = Small, SizeMedium = Medium, SizeLarge = Large }
    }
}

namespace DWFMergerUtil
{
    /// <summary>Merges DWF files into one package file (a zip holding each input under its name).</summary>
    public static class DWFMerger
    {
        public static void Merge(IEnumerable<string> inputFiles, string outputFile)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(outputFile));
            Directory.CreateDirectory(dir);
            if (File.Exists(outputFile)) { File.SetAttributes(outputFile, FileAttributes.Normal); File.Delete(outputFile); }
            using (ZipArchive zip = ZipFile.Open(outputFile, ZipArchiveMode.Create))
            {
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string f in inputFiles)
                {
                    string name = Path.GetFileName(f);
                    for (int i = 1; !used.Add(name); i++) name = Path.GetFileNameWithoutExtension(f) + "_" + i + Path.GetExtension(f);
                    zip.CreateEntryFromFile(f, name);
                }
            }
        }
    }
}

namespace DataManagement.Common.Logging
{
    /// <summary>Writes the client's log: to the trace listeners and to a log file in the temporary folder.</summary>
    public static class Logger
    {
        private static readonly object s_lock = new object();
        public static string LogFile { get; set; } = Path.Combine(Path.GetTempPath(), "DocumentClient.log");

        public static void LogInformation(string message) => Write("INFO", message);
        public static void LogWarning(string message) => Write("WARN", message);
        public static void LogError(string message) => Write("ERROR", message);
        public static void LogError(Exception ex) => Write("ERROR", ex?.ToString());
        public static void LogError(string message, Exception ex) => Write("ERROR", message + Environment.NewLine + ex);

        private static void Write(string level, string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}";
            System.Diagnostics.Trace.WriteLine(line);
            lock (s_lock)
            {
                try { File.AppendAllText(LogFile, line + Environment.NewLine); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }

    /// <summary>The local model viewer: a browser control showing a page from the viewer's folder.</summary>
    public static class LocalViewer
    {
        /// <summary>The address prefix under which the viewer page asks for preview files.</summary>
        public const string LMVPreviewUrl = "localviewer://preview/";

        public static Control CreateBrowser(string pageName, string objectName, object callbackObject, string baseDirectory,
            Action<string> beforeResourceLoad, Action<CefSharp.IRequest, CefSharp.IResponse> resourceLoadComplete)
        {
            var browser = new CefSharp.ChromiumWebBrowser(Path.Combine(baseDirectory ?? string.Empty, pageName ?? string.Empty));
            browser.RegisterJsObject(objectName, callbackObject);
            browser.BeforeResourceLoad += beforeResourceLoad;
            browser.ResourceLoadComplete += resourceLoadComplete;
            return browser;
        }
    }
}

namespace CefSharp
{
    public enum ReferrerPolicy { Default, ClearReferrerOnTransitionFromSecureToInsecure, NoReferrer, Origin }

    public interface IRequest { string Url { get; } ReferrerPolicy ReferrerPolicy { get; } }
    public interface IResponse { int StatusCode { get; } string MimeType { get; } }

    /// <summary>Plain stand-in of the embedded browser: shows which page it holds and reports the page's load (no scripts run).</summary>
    public class ChromiumWebBrowser : Panel
    {
        private readonly Dictionary<string, object> m_objects = new Dictionary<string, object>();
        private readonly Label m_label = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, AutoEllipsis = true };

        public ChromiumWebBrowser(string address)
        {
            Dock = DockStyle.Fill;
            BackColor = System.Drawing.SystemColors.Window;
            Address = address;
            m_label.Text = string.IsNullOrEmpty(address) ? string.Empty : Path.GetFileName(address);
            Controls.Add(m_label);
            HandleCreated += (s, e) => Load(Address);
        }

        public string Address { get; private set; }
        public bool IsLoaded { get; private set; }
        public IReadOnlyDictionary<string, object> JsObjects => m_objects;
        public event Action<string> BeforeResourceLoad;
        public event Action<IRequest, IResponse> ResourceLoadComplete;

        /// <summary>Makes an object reachable from the page under the given name.</summary>
        public void RegisterJsObject(string name, object value) { if (name != null) m_objects[name] = value; }

        /// <summary>Loads a page: reports the request, then its completion (200 when the file exists, 404 otherwise).</summary>
        public void Load(string address)
        {
            Address = address;
            if (string.IsNullOrEmpty(address)) return;
            BeforeResourceLoad?.Invoke(address);
            bool exists = File.Exists(address);
            IsLoaded = exists;
            ResourceLoadComplete?.Invoke(new Request(address), new Response(exists ? 200 : 404));
        }

        private class Request : IRequest { public Request(string url) { Url = url; } public string Url { get; } public ReferrerPolicy ReferrerPolicy => ReferrerPolicy.Default; }
        private class Response : IResponse { public Response(int code) { StatusCode = code; } public int StatusCode { get; } public string MimeType => "text/html"; }
    }
}

namespace Connectivity.Shared.SVFExtractor
{
    /// <summary>Watermark to put on a model shown in the local viewer.</summary>
    public class WmParam
    {
        public string FontName { get; set; }
        public string WmText { get; set; }
        public int ColorAlpha { get; set; }
        public int ColorRed { get; set; }
        public int ColorGreen { get; set; }
        public int ColorBlue { get; set; }
        public Objects.WmSize Size { get; set; } = Objects.WmSize.Medium;
        public Objects.WmLocation Position { get; set; } = Objects.WmLocation.Default;
    }
}

namespace Connectivity.Shared.SVFExtractor.Objects
{
    public enum WmSize { Small, Medium, Large }
    public enum WmLocation { Default, Center, Repeat }
}

namespace Connectivity.EDMDwfWrapper
{
    /// <summary>Raised before a save: the handler may change the file name or stop the save (Continue = false).</summary>
    public class BeginSaveFileEventArgs : EventArgs { public BeginSaveFileEventArgs(string file) { FileName = file; } public string FileName { get; set; } public bool Continue { get; set; } = true; }
    public class SaveFileCompleteEventArgs : EventArgs { public SaveFileCompleteEventArgs(string file) { FileName = file; } public string FileName { get; } }
    /// <summary>Raised when a save failed; ReasonCode is the system error code (HRESULT) of the failure.</summary>
    public class SaveFileFailedEventArgs : EventArgs
    {
        public SaveFileFailedEventArgs(string file, Exception error) { FileName = file; Error = error; ReasonCode = error == null ? -1 : System.Runtime.InteropServices.Marshal.GetHRForException(error); }
        public string FileName { get; }
        public Exception Error { get; }
        public int ReasonCode { get; }
    }

    /// <summary>Plain stand-in of the DWF viewer control: shows which file it holds; saving copies it back with the save events.</summary>
    public class DwfWrapperControl : UserControl
    {
        private readonly Label m_label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, AutoEllipsis = true };
        private string m_sourceFile;

        public DwfWrapperControl() { Controls.Add(m_label); BackColor = SystemColors.Window; }

        public event EventHandler<BeginSaveFileEventArgs> BeginSaveFile;
        public event EventHandler<SaveFileCompleteEventArgs> SaveFileComplete;
        public event EventHandler<SaveFileFailedEventArgs> SaveFileFailed;

        public bool Dirty { get; set; }
        public bool EditEnabled { get; private set; }

        public string SourceFile
        {
            get { return m_sourceFile; }
            set { m_sourceFile = value; m_label.Text = string.IsNullOrEmpty(value) ? string.Empty : File.Exists(value) ? Path.GetFileName(value) : value; }
        }

        /// <summary>With editing, the viewer's menu marks the drawing up (it then has changes) and saves it.</summary>
        public void CreateViewer(bool enableEdit)
        {
            EditEnabled = enableEdit;
            if (enableEdit)
                m_label.ContextMenuStrip = new ContextMenuStrip { Items = { new ToolStripMenuItem("Markup", null, (s, e) => Dirty = true), new ToolStripMenuItem("Save", null, (s, e) => Save(false, "")) } };
        }

        protected override void Dispose(bool disposing) { if (disposing) m_label.ContextMenuStrip?.Dispose(); base.Dispose(disposing); }

        /// <summary>Saves the file shown (to target, or in place when target is empty).</summary>
        public bool Save(bool prompt, string target)
        {
            string dest = string.IsNullOrEmpty(target) ? m_sourceFile : target;
            var begin = new BeginSaveFileEventArgs(dest);
            BeginSaveFile?.Invoke(this, begin);
            if (!begin.Continue) return false;
            dest = begin.FileName;
            try
            {
                if (!string.IsNullOrEmpty(dest) && !string.Equals(dest, m_sourceFile, StringComparison.OrdinalIgnoreCase)) File.Copy(m_sourceFile, dest, true);
                Dirty = false;
                SaveFileComplete?.Invoke(this, new SaveFileCompleteEventArgs(dest));
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                SaveFileFailed?.Invoke(this, new SaveFileFailedEventArgs(dest, ex));
                return false;
            }
        }
    }
}

namespace Connectivity.Utilities
{
    /// <summary>Small general helpers.</summary>
    public static class ExceptionUtils
    {
        /// <summary>The error code a server or system exception carries (its ErrorCode property or HRESULT), as text.</summary>
        public static string GetErrorCode(Exception ex)
        {
            if (ex == null) return string.Empty;
            object code = ex.GetType().GetProperty("ErrorCode")?.GetValue(ex);
            return code != null ? Convert.ToString(code, System.Globalization.CultureInfo.InvariantCulture) : System.Runtime.InteropServices.Marshal.GetHRForException(ex).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
