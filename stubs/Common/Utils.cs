// Stand-in for the shared client utilities (Connectivity.Common.Utils): cursor and enabled-state changers, path helpers, DWF merging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Common.Utils
{
    /// <summary>Shows the given cursor application-wide until disposed.</summary>
    public sealed class CurrentCursorChanger : IDisposable
    {
        private readonly Cursor m_previous;
        private bool m_disposed;

        public CurrentCursorChanger(Cursor cursor)
        {
            m_previous = Cursor.Current;
            Cursor.Current = cursor;
            System.Windows.Forms.Application.UseWaitCursor = cursor == Cursors.WaitCursor;
        }

        public void Dispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            System.Windows.Forms.Application.UseWaitCursor = false;
            Cursor.Current = m_previous ?? Cursors.Default;
        }
    }

    /// <summary>Shows the given cursor over one control until disposed.</summary>
    public sealed class ControlCursorChanger : IDisposable
    {
        private readonly Control m_control;
        private readonly Cursor m_previous;

        public ControlCursorChanger(Cursor cursor, Control control)
        {
            m_control = control;
            if (m_control != null) { m_previous = m_control.Cursor; m_control.Cursor = cursor; }
            Cursor.Current = cursor;
        }

        public void Dispose()
        {
            if (m_control != null && !m_control.IsDisposed) m_control.Cursor = m_previous;
            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>Disables a set of controls and later gives each back the enabled state it had.</summary>
    public class ControlsEnabledChanger
    {
        private readonly Control[] m_controls;
        private readonly Dictionary<Control, bool> m_saved = new Dictionary<Control, bool>();

        public ControlsEnabledChanger(params Control[] controls) { m_controls = controls ?? new Control[0]; }
        public ControlsEnabledChanger(IEnumerable<Control> controls) : this(controls?.ToArray()) { }

        public void SetControlsEnabledProperty(bool enabled)
        {
            foreach (Control c in m_controls.Where(c => c != null))
            {
                if (!m_saved.ContainsKey(c)) m_saved[c] = c.Enabled;
                c.Enabled = enabled;
            }
        }

        public void ResetControlsEnabledProperty()
        {
            foreach (var kv in m_saved) if (!kv.Key.IsDisposed) kv.Key.Enabled = kv.Value;
            m_saved.Clear();
        }
    }

    /// <summary>File name helpers.</summary>
    public static class Path
    {
        public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
        public static readonly char AltDirectorySeparatorChar = System.IO.Path.AltDirectorySeparatorChar;

        /// <summary>Whether the name ends with the extension (with or without its dot, any case).</summary>
        public static bool HasExtension(string fileName, string extension)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(extension)) return false;
            string ext = extension.StartsWith(".") ? extension : "." + extension;
            return fileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the name ends with any of the extensions.</summary>
        public static bool HasExtension(string fileName, params string[] extensions) => HasExtension(fileName, (IEnumerable<string>)extensions);
        public static bool HasExtension(string fileName, IEnumerable<string> extensions) =>
            extensions != null && extensions.Any(e => HasExtension(fileName, e));

        public static string GetFileExtensionWithoutDot(string fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName ?? string.Empty);
            return ext.StartsWith(".") ? ext.Substring(1) : ext;
        }

        /// <summary>Whether the file is an assembly (a design made of parts).</summary>
        public static bool IsAssembly(string fileName) => HasExtension(fileName, ".iam") || HasExtension(fileName, ".asm") || HasExtension(fileName, ".sldasm");

        public static string Combine(params string[] parts) => System.IO.Path.Combine(parts);
        public static string GetExtension(string path) => System.IO.Path.GetExtension(path);
        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);
        public static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);
        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);
    }

    /// <summary>The watermark types under the names the client uses.</summary>
    public class DWFWatermark : DWFMerger.DWFWatermark { }

    public static class DWFUtils
    {
        /// <summary>Supplies the watermark to put on a file version when it is viewed or merged; null means none.</summary>
        public static Func<Connectivity.Services.Document.FileVersion, Connectivity.Services.Document.WMParameters> WatermarkInfoDelegate;

        /// <summary>Packs the input DWF files (paths or objects with a path) into one package file at outputFile.</summary>
        public static void MergeDWFFiles(IEnumerable inputFiles, string outputFile, bool overwriteInputs)
        {
            var paths = new List<string>();
            foreach (object o in inputFiles ?? new object[0])
            {
                string p = o as string ?? o?.GetType().GetProperty("FileName")?.GetValue(o) as string ?? o?.GetType().GetProperty("Path")?.GetValue(o) as string;
                if (!string.IsNullOrEmpty(p)) paths.Add(p);
            }
            DWFMergerUtil.DWFMerger.Merge(paths, outputFile);
        }
    }
}

namespace Connectivity.IO
{
    /// <summary>Path helpers of the client (the same rules as System.IO.Path).</summary>
    public static class Path
    {
        public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
        public static readonly char AltDirectorySeparatorChar = System.IO.Path.AltDirectorySeparatorChar;
        public static string GetExtension(string path) => System.IO.Path.GetExtension(path);
        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);
        public static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);
        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);
        public static string Combine(params string[] parts) => System.IO.Path.Combine(parts);
        public static string ChangeExtension(string path, string extension) => System.IO.Path.ChangeExtension(path, extension);
    }
}
