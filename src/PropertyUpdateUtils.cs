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
