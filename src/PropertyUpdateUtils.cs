using System;
using System.Collections.Generic;
using System.Linq;

using Connectivity.Services.Document;
using Connectivity.Request.Foundation;

using Connectivity.Request.Foundation.Currency;

using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;


namespace Connectivity.Explorer.Document
{
    public class PropertyUpdateUtils
    {
        public static string FormatGuidString(string inGuid)
        {
            // A null or empty string throws here. The input is checked only for a leading brace,
            // so "abc}" becomes "{abc}}".
            if (inGuid.Substring(0, 1) != "{")
                return "{" + inGuid + "}";
            else
                return inGuid;
        }

        public static bool ValidPropertyName(string propName)
        {
            bool bRet = false;

            // Empty or all-whitespace names are rejected; a null name throws.
            if (propName.Trim().Length == 0)
                return bRet;

            char[] invalidCharacters;
            List<char> lstChar = new List<char>();

            // Control characters 0 to 31 are rejected, apart from tab, line feed and carriage
            // return. Characters from 127 up are not checked.
            for (int i = 0; i < 32; i++) //<32 are control characters
            {
                if ((i != (int)'\t') && (i != (int)'\n') && (i != (int)'\r')) //let tab, newline, carriage return  through
                    lstChar.Add(Convert.ToChar(i));
            }
            invalidCharacters = lstChar.ToArray();

            if (propName.IndexOfAny(invalidCharacters) == -1)
                bRet = true;

            return bRet;
        }

        // The first eight bytes of every OLE compound (structured storage) file.
        private static readonly byte[] t_compoundFileSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// True when the file is an OLE compound document (its header holds the compound file
        /// signature); false for any other file and for a file that cannot be read.
        /// </summary>
        public static bool IsCompoundFile(string fullPath)
        {
            try
            {
                byte[] header = new byte[t_compoundFileSignature.Length];
                using (System.IO.FileStream stream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    if (stream.Read(header, 0, header.Length) != header.Length)
                        return false;
                }
                return header.SequenceEqual(t_compoundFileSignature);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return false;
            }
        }

        [System.Runtime.InteropServices.DllImport("ole32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int StgOpenStorageEx(string pwcsName, Modes grfMode, STGFMT stgfmt, int grfAttrs, IntPtr pStgOptions,
            IntPtr reserved2, ref Guid riid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out object ppObjectOpen);

        /// <summary>
        /// Opens the compound document for reading and writing, alone, and returns its property
        /// set storage; throws with the system's error when it cannot be opened. Hand it to
        /// ReleasePropertySetStorage when done, which writes and closes the file.
        /// </summary>
        internal static IPropertySetStorage GetPropertySetStorage(string fullPath)
        {
            Guid iidPropertySetStorage = typeof(IPropertySetStorage).GUID;
            object storage;
            int hr = StgOpenStorageEx(fullPath, Modes.STGM_READWRITE | Modes.STGM_SHARE_EXCLUSIVE, STGFMT.STGFMT_STORAGE, 0,
                IntPtr.Zero, IntPtr.Zero, ref iidPropertySetStorage, out storage);
            if (hr != 0)
                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
            return (IPropertySetStorage)storage;
        }

        /// <summary>
        /// Lets go of the property set storage from GetPropertySetStorage, which closes the file.
        /// </summary>
        internal static void ReleasePropertySetStorage(IPropertySetStorage propSetStg)
        {
            if (propSetStg != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(propSetStg);
        }
    }

    /// <summary>
    /// Summary description for PropertySetIds.
    /// </summary>
    public class PropertySetIds
    {
        public static string SummaryProprtySetId = "{f29f85e0-4ff9-1068-ab91-08002b27b3d9}";
        public static string DocSummaryProprtySetId = "{d5cdd502-2e9c-101b-9397-08002b2cf9ae}";
        public static string UserProprtySetId = "{d5cdd505-2e9c-101b-9397-08002b2cf9ae}";
        public static string DwgHesderProprtySetId = "{b725f130-47ef-101a-a5f1-02608c9eebac}";
    }
   
    /// <summary>
    /// Class to hold file and its local  working directory
    /// </summary>
    public class FilePathLocalPathPair
    {
        #region MemberFields
        FilePath m_filePath;
        string m_localPath;
        string m_physicalPath;
        FileVersion m_originalFileVersion;
        #endregion
        #region Constructors
        public FilePathLocalPathPair(FilePath filePath, string localPath)
        {
            m_filePath = filePath;
            m_localPath = localPath;
            // Joins with '/', for example folder "$/Designs" and file "A.ipt" give
            // "$/Designs/A.ipt".
            m_physicalPath = m_filePath.Folder.FullName + System.IO.Path.AltDirectorySeparatorChar + m_filePath.File.Name;
            // A clone is stored so OriginalFileVersion keeps the state it had at construction.
            m_originalFileVersion = (FileVersion)filePath.File.FileVersion.Clone();
        }
        #endregion
        #region Properties
        public FilePath FilePathObject
        {
            get
            {
                return m_filePath;
            }
        }

        public string LocalPath
        {
            get
            {
                return m_localPath;
            }
        }

        public string Path
        {
            get
            {
                return m_physicalPath;
            }
        }
        public FileVersion OriginalFileVersion
        {
            get
            {
                return m_originalFileVersion;
            }
        }
        #endregion
    }
}
