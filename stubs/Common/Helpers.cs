// Stand-in for the shared client helpers: strings, local file system, fonts, checksums, mail, reflection, COM storage, request events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Connectivity.Request.Common.Services;

namespace Connectivity.Common
{
    public enum PropagateType { None = 0, Append = 1, Overwrite = 2 }

    /// <summary>The command that shows or hides the shared views panel.</summary>
    public static class SharedViewsVisibilityCommand
    {
        public const string DockPanelId = "SharedViews.DockPanel";
    }

    public static class StringUtils
    {
        public static bool IsNullOrEmpty(string s) => string.IsNullOrEmpty(s);
    }

    /// <summary>Local file system operations used by the client.</summary>
    public static class FileSystemRequest
    {
        private static readonly string[] s_viewable = { ".dwf", ".dwfx", ".pdf", ".txt", ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".xml", ".htm", ".html", ".rtf" };

        public static DirectoryInfo CreateLocalDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>A new directory of the given name under the user's temporary folder.</summary>
        public static DirectoryInfo GetTemporaryDirectory(string name)
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), name ?? Guid.NewGuid().ToString("N"));
            return Directory.CreateDirectory(path);
        }

        public static void DeleteLocalDirectory(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;
            foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories)) File.SetAttributes(f, FileAttributes.Normal);
            Directory.Delete(path, true);
        }

        public static void DeleteLocalDirectory(DirectoryInfo dir) => DeleteLocalDirectory(dir?.FullName);

        public static void DeleteLocalFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        public static void DeleteLocalFile(FileInfo file) => DeleteLocalFile(file?.FullName);

        public static void CopyLocalFile(string source, string target, bool overwrite)
        {
            string dir = System.IO.Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            if (overwrite && File.Exists(target)) File.SetAttributes(target, FileAttributes.Normal);
            File.Copy(source, target, overwrite);
        }

        public static void SetFileAttributes(string path, FileAttributes attributes) => File.SetAttributes(path, attributes);

        public static void SetLastWriteTime(string path, DateTime time) => File.SetLastWriteTime(path, time);

        /// <summary>True when the file exists and cannot be opened for the given access.</summary>
        public static bool IsFileLocked(string path, FileAccess access)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
            try { using (new FileStream(path, FileMode.Open, access, FileShare.None)) return false; }
            catch (UnauthorizedAccessException) { return (File.GetAttributes(path) & FileAttributes.ReadOnly) == 0; }
            catch (IOException) { return true; }
        }

        /// <summary>Whether the built-in viewer can show a file of this name.</summary>
        public static bool IsFileViewable(string fileName) =>
            !string.IsNullOrEmpty(fileName) && s_viewable.Contains(System.IO.Path.GetExtension(fileName).ToLowerInvariant());

        public static int CalcChecksum(string path) => Checksum.CalcCRC32(path);

        /// <summary>The file name with the first occurrence of oldText (any case) replaced by newText.</summary>
        public static string ReplaceString(string fileName, string oldText, string newText) => ReplaceString(fileName, oldText, newText, false);

        /// <summary>As above, searching the name without its extension first; for a visualization file ("name.ext.dwf") only the part before both extensions is changed.</summary>
        public static string ReplaceString(string fileName, string oldText, string newText, bool isVisualization)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(oldText)) return fileName;
            newText = newText ?? string.Empty;
            string stem = System.IO.Path.GetFileNameWithoutExtension(fileName);
            if (isVisualization) stem = System.IO.Path.GetFileNameWithoutExtension(stem);
            int i = stem.IndexOf(oldText, StringComparison.OrdinalIgnoreCase);
            if (i < 0 && !isVisualization) i = fileName.IndexOf(oldText, StringComparison.OrdinalIgnoreCase);
            return i < 0 ? fileName : fileName.Substring(0, i) + newText + fileName.Substring(i + oldText.Length);
        }
    }

    public static class FontUtils
    {
        public static Font CreateDerivativeFont(Font font, FontStyle style) => new Font(font ?? Control.DefaultFont, style);
        public static Font CreateDerivativeFont(Font font, float size) => new Font((font ?? Control.DefaultFont).FontFamily, size, (font ?? Control.DefaultFont).Style);
    }

    public static class SystemFonts
    {
        public static Font IconTitleFont => System.Drawing.SystemFonts.IconTitleFont ?? Control.DefaultFont;
        public static Font DefaultFont => System.Drawing.SystemFonts.DefaultFont ?? Control.DefaultFont;
    }

    public static partial class Utilities
    {
        private static readonly string[] s_visualization = { ".dwf", ".dwfx" };

        /// <summary>Whether the file name carries a visualization file extension.</summary>
        public static bool CheckForVisualizationFileExtension(string fileName) =>
            !string.IsNullOrEmpty(fileName) && s_visualization.Contains(System.IO.Path.GetExtension(fileName).ToLowerInvariant());

        /// <summary>Path of a new, empty temporary directory.</summary>
        public static string GetTemporaryDirName() => FileSystemRequest.GetTemporaryDirectory(Guid.NewGuid().ToString("N")).FullName;
    }

    /// <summary>CRC-32 (IEEE) of a file's bytes.</summary>
    public static class Checksum
    {
        private static readonly uint[] s_table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static int CalcCRC32(string path)
        {
            using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) return CalcCRC32(s);
        }

        public static int CalcCRC32(Stream stream)
        {
            uint crc = 0xFFFFFFFFu;
            var buffer = new byte[81920];
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                for (int i = 0; i < n; i++) crc = s_table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }

        public static int CalcCRC32(byte[] bytes) { using (var m = new MemoryStream(bytes ?? new byte[0])) return CalcCRC32(m); }
    }

    /// <summary>The desktop's opener as Linux desktops start it: `xdg-open target` (found on PATH), not waited on; a missing opener throws as Process.Start does.</summary>
    public static class DesktopOpener
    {
        public static void Open(string target) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + target.Replace("\"", "\\\"") + "\"") { UseShellExecute = false })?.Dispose();
    }

    /// <summary>Sends files by mail: a new message in the user's mail program with the files attached (Simple MAPI), or a mailto: link where that is missing; without a mail program the user is told.</summary>
    public static class Mapi
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage { public int reserved; public string subject; public string noteText; public string messageType; public string dateReceived; public string conversationID; public int flags; public IntPtr originator; public int recipCount; public IntPtr recips; public int fileCount; public IntPtr files; }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc { public int reserved; public int flags; public int position = -1; public string path; public string name; public IntPtr type; }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        private const int MAPI_LOGON_UI = 0x1, MAPI_DIALOG = 0x8;

        public static bool SendFiles(IEnumerable<string> files)
        {
            var list = (files ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrEmpty(f)).ToList();
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr block = Marshal.AllocHGlobal(size * Math.Max(1, list.Count));
            try
            {
                for (int i = 0; i < list.Count; i++)
                    Marshal.StructureToPtr(new MapiFileDesc { path = list[i], name = System.IO.Path.GetFileName(list[i]) }, block + i * size, false);
                var msg = new MapiMessage { fileCount = list.Count, files = list.Count > 0 ? block : IntPtr.Zero };
                try { return MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, MAPI_DIALOG | MAPI_LOGON_UI, 0) == 0; }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
                {
                    string body = Uri.EscapeDataString(string.Join(Environment.NewLine, list));
                    try { DesktopOpener.Open("mailto:?body=" + body); return true; }
                    catch (Exception start) when (start is System.ComponentModel.Win32Exception || start is InvalidOperationException)
                    {
                        // No mail program at all: the user is told, with the files to attach by hand.
                        CommonMessageBox.Show("No mail program could be reached to send the files (" + start.Message + ")." + Environment.NewLine
                            + "The files are:" + Environment.NewLine + string.Join(Environment.NewLine, list), "Send", ButtonType.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
            }
            finally
            {
                for (int i = 0; i < list.Count; i++) Marshal.DestroyStructure(block + i * size, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(block);
            }
        }

        public static bool SendFiles(string[] files) => SendFiles((IEnumerable<string>)files);
    }

    public static class ReflectionHelper
    {
        /// <summary>Sets the named public property of the object, converting the value to the property's type.</summary>
        public static bool SetPropertyValue(object target, string propertyName, object value)
        {
            if (target == null || string.IsNullOrEmpty(propertyName)) return false;
            PropertyInfo p = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (p == null || !p.CanWrite) return false;
            Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            object v = value == null || t.IsInstanceOfType(value) ? value : t.IsEnum ? Enum.Parse(t, value.ToString()) : Convert.ChangeType(value, t);
            p.SetValue(target, v, null);
            return true;
        }

        public static object GetPropertyValue(object target, string propertyName) =>
            target?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(target, null);
    }

    /// <summary>Structured storage (compound file) access through ole32.</summary>
    public static class PInvoke
    {
        [Flags]
        public enum STGM : int
        {
            DIRECT = 0x00000000, TRANSACTED = 0x00010000, SIMPLE = 0x08000000,
            READ = 0x00000000, WRITE = 0x00000001, READWRITE = 0x00000002,
            SHARE_DENY_NONE = 0x00000040, SHARE_DENY_READ = 0x00000030, SHARE_DENY_WRITE = 0x00000020, SHARE_EXCLUSIVE = 0x00000010,
            PRIORITY = 0x00040000, DELETEONRELEASE = 0x04000000, NOSCRATCH = 0x00100000,
            CREATE = 0x00001000, CONVERT = 0x00020000, FAILIFTHERE = 0x00000000, NOSNAPSHOT = 0x00200000, DIRECT_SWMR = 0x00400000,
        }

        [ComImport, Guid("0000000d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumSTATSTG
        {
            [PreserveSig] int Next(uint celt, [MarshalAs(UnmanagedType.LPArray), Out] System.Runtime.InteropServices.ComTypes.STATSTG[] rgelt, out uint pceltFetched);
            void Skip(uint celt);
            void Reset();
            [return: MarshalAs(UnmanagedType.Interface)] IEnumSTATSTG Clone();
        }

        [ComImport, Guid("0000000b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IStorage
        {
            [return: MarshalAs(UnmanagedType.Interface)] IStream CreateStream([In, MarshalAs(UnmanagedType.BStr)] string pwcsName, [In, MarshalAs(UnmanagedType.U4)] STGM grfMode, [In, MarshalAs(UnmanagedType.U4)] int reserved1, [In, MarshalAs(UnmanagedType.U4)] int reserved2);
            [return: MarshalAs(UnmanagedType.Interface)] IStream OpenStream([In, MarshalAs(UnmanagedType.BStr)] string pwcsName, IntPtr reserved1, [In, MarshalAs(UnmanagedType.U4)] STGM grfMode, [In, MarshalAs(UnmanagedType.U4)] int reserved2);
            [return: MarshalAs(UnmanagedType.Interface)] IStorage CreateStorage([In, MarshalAs(UnmanagedType.BStr)] string pwcsName, [In, MarshalAs(UnmanagedType.U4)] STGM grfMode, [In, MarshalAs(UnmanagedType.U4)] int reserved1, [In, MarshalAs(UnmanagedType.U4)] int reserved2);
            [return: MarshalAs(UnmanagedType.Interface)] IStorage OpenStorage([In, MarshalAs(UnmanagedType.BStr)] string pwcsName, IntPtr pstgPriority, [In, MarshalAs(UnmanagedType.U4)] STGM grfMode, IntPtr snbExclude, [In, MarshalAs(UnmanagedType.U4)] int reserved);
            void CopyTo(int ciidExclude, [In, MarshalAs(UnmanagedType.LPArray)] Guid[] pIIDExclude, IntPtr snbExclude, [In, MarshalAs(UnmanagedType.Interface)] IStorage stgDest);
            void MoveElementTo([In, MarshalAs(UnmanagedType.BStr)] string pwcsName, [In, MarshalAs(UnmanagedType.Interface)] IStorage stgDest, [In, MarshalAs(UnmanagedType.BStr)] string pwcsNewName, [In, MarshalAs(UnmanagedType.U4)] int grfFlags);
            void Commit(int grfCommitFlags);
            void Revert();
            void EnumElements([In, MarshalAs(UnmanagedType.U4)] int reserved1, IntPtr reserved2, [In, MarshalAs(UnmanagedType.U4)] int reserved3, [MarshalAs(UnmanagedType.Interface)] out IEnumSTATSTG ppVal);
            void DestroyElement([In, MarshalAs(UnmanagedType.BStr)] string pwcsName);
            void RenameElement([In, MarshalAs(UnmanagedType.BStr)] string pwcsOldName, [In, MarshalAs(UnmanagedType.BStr)] string pwcsNewName);
            void SetElementTimes([In, MarshalAs(UnmanagedType.BStr)] string pwcsName, [In] System.Runtime.InteropServices.ComTypes.FILETIME pctime, [In] System.Runtime.InteropServices.ComTypes.FILETIME patime, [In] System.Runtime.InteropServices.ComTypes.FILETIME pmtime);
            void SetClass([In] ref Guid clsid);
            void SetStateBits(int grfStateBits, int grfMask);
            void Stat([Out] out System.Runtime.InteropServices.ComTypes.STATSTG pStatStg, int grfStatFlag);
        }

        [ComImport, Guid("0000000a-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ILockBytes
        {
            void ReadAt([In, MarshalAs(UnmanagedType.U8)] long ulOffset, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, [In, MarshalAs(UnmanagedType.U4)] int cb, [Out, MarshalAs(UnmanagedType.LPArray)] int[] pcbRead);
            void WriteAt([In, MarshalAs(UnmanagedType.U8)] long ulOffset, IntPtr pv, [In, MarshalAs(UnmanagedType.U4)] int cb, [Out, MarshalAs(UnmanagedType.LPArray)] int[] pcbWritten);
            void Flush();
            void SetSize([In, MarshalAs(UnmanagedType.U8)] long cb);
            void LockRegion([In, MarshalAs(UnmanagedType.U8)] long libOffset, [In, MarshalAs(UnmanagedType.U8)] long cb, [In, MarshalAs(UnmanagedType.U4)] int dwLockType);
            void UnlockRegion([In, MarshalAs(UnmanagedType.U8)] long libOffset, [In, MarshalAs(UnmanagedType.U8)] long cb, [In, MarshalAs(UnmanagedType.U4)] int dwLockType);
            void Stat([Out] out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, [In, MarshalAs(UnmanagedType.U4)] int grfStatFlag);
        }

        [DllImport("ole32.DLL")] public static extern int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string wcsName);
        [DllImport("ole32.DLL")] public static extern int StgIsStorageILockBytes(ILockBytes plkbyt);
        [DllImport("ole32.DLL")] public static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string wcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, int reserved, out IStorage ppstgOpen);
        [DllImport("ole32.DLL")] public static extern int StgOpenStorageOnILockBytes(ILockBytes plkbyt, IStorage pStgPriority, STGM grfMode, IntPtr snbEnclude, int reserved, out IStorage ppstgOpen);
        [DllImport("ole32.DLL")] public static extern int CreateILockBytesOnHGlobal(IntPtr hGlobal, [MarshalAs(UnmanagedType.Bool)] bool fDeleteOnRelease, out ILockBytes ppLkbyt);
        [DllImport("ole32.DLL")] public static extern int StgCreateDocfileOnILockBytes(ILockBytes plkbyt, STGM grfMode, int reserved, out IStorage ppstgOpen);
    }

    /// <summary>Passes the request layer's currency changes on to the client; while a change lock is held they are kept and passed on when the last lock is released.</summary>
    public class CommonRequestEventsManager
    {
        private readonly List<RequestCurrencyChangeListEventArgs> m_pending = new List<RequestCurrencyChangeListEventArgs>();
        private int m_locks;

        public static CommonRequestEventsManager Instance { get; } = new CommonRequestEventsManager();

        public static event EventHandler<RequestCurrencyChangeListEventArgs> RequestCurrencyChanges;

        /// <summary>Raised by the request layer after a request changed client state.</summary>
        public static void RaiseRequestCurrencyChanges(object sender, RequestCurrencyChangeListEventArgs e)
        {
            lock (Instance.m_pending)
            {
                if (Instance.m_locks > 0) { Instance.m_pending.Add(e); return; }
            }
            RequestCurrencyChanges?.Invoke(sender, e);
        }

        public IDisposable CreateCurrencyChangeLock()
        {
            lock (m_pending) m_locks++;
            return new ChangeLock(this);
        }

        private void Release()
        {
            List<RequestCurrencyChangeListEventArgs> flush = null;
            lock (m_pending)
            {
                if (--m_locks == 0 && m_pending.Count > 0) { flush = new List<RequestCurrencyChangeListEventArgs>(m_pending); m_pending.Clear(); }
            }
            if (flush != null) foreach (var e in flush) RequestCurrencyChanges?.Invoke(this, e);
        }

        private sealed class ChangeLock : IDisposable
        {
            private CommonRequestEventsManager m_owner;
            public ChangeLock(CommonRequestEventsManager owner) { m_owner = owner; }
            public void Dispose() { m_owner?.Release(); m_owner = null; }
        }
    }
}

namespace Connectivity.Common.ImageManager
{
    /// <summary>One image of an assembly's image set, under its id.</summary>
    public class ResourceMap<T>
    {
        public ResourceMap(T id, Image image) { Id = id; Image = image; }
        public T Id { get; }
        public Image Image { get; }
    }
}
