using System;
using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Connectivity.Common.Utils;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Defines properties for file previewer.
    /// </summary>
    internal class FilePreviewer
    {
        /// <summary>
        /// The previewer CLSID.
        /// </summary>
        Guid m_guid = Guid.Empty;

        /// <summary>
        /// The previewer title.
        /// </summary>
        string m_title = string.Empty;

        /// <summary>
        /// The previewer preferences name.
        /// </summary>
        string m_preferencesName = string.Empty;

        /// <summary>
        /// The previewer category.
        /// </summary>
        string m_category = string.Empty;

        /// <summary>
        /// Indicates whether the previewer is implemented by Windows shell extension.
        /// </summary>
        bool m_shellEx;

        /// <summary>
        /// Indicates whether the previewer is implemented by Office web extension.
        /// </summary>
        bool m_webEx;

        /// <summary>
        /// Indicates whether the previewer is in the checked state.
        /// </summary>
        bool m_checked;

        /// <summary>
        /// The file extensions.
        /// </summary>
        string[] m_exts;

        /// <summary>
        /// Initializes a new instance of the Connectivity.Explorer.Document.FilePreviewer class.
        /// </summary>
        /// <param name="guid">The previewer CLSID.</param>
        /// <param name="title">The previewer title.</param>
        /// <param name="shellEx">Indicates whether the previewer is implemented by Windows shell extension.</param>
        /// <param name="webEx">Indicates whether the previewer is implemented by Office web extension.</param>
        /// <param name="category">The previewer category</param>
        /// <param name="preferencesName">The previewer preferences name.</param>
        /// <param name="exts">The file extensions.</param>
        public FilePreviewer(Guid guid, string title, bool shellEx, bool webEx, string category, string preferencesName, string[] exts)
        {
            // Arguments are stored as given; exts may be null, in which case HasExtension reports
            // false for every extension.
            m_guid             = guid;
            m_title            = title;

            m_shellEx          = shellEx;
            m_webEx            = webEx;

            m_category         = category;
            m_preferencesName  = preferencesName;

            m_exts             = exts;
        }

        /// <summary>
        /// Check whether the previewer supports special extension.
        /// </summary>
        /// <param name="ext">The extension to check.</param>
        /// <returns>If the previewer supports the extension, return true; otherwise, return false.</returns>
        public bool HasExtension(string ext)
        {
            // A previewer built without an extension list matches nothing, so GetActivePreviewer
            // skips it.
            if (m_exts == null)
            {
                return false;
            }
            else
            {
                return Connectivity.Common.Utils.Path.HasExtension(ext, m_exts);
            }
        }

        /// <summary>
        /// Get the application preferences service.
        /// </summary>
        static IApplicationPreferencesService AppPreferences
        {
            get
            {
                return (Library.ApplicationPreferences);
            }
        }

        // The read-only properties.
        /// <summary>
        /// Gets the CLSID of the previewer.
        /// </summary>
        public Guid CLSID
        {
            get
            {
                return m_guid;
            }
        }

        /// <summary>
        /// Gets the title of the previewr.
        /// </summary>
        public string Title
        {
            get
            {
                return m_title;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the previewer is implemented by Windows shell extension.
        /// </summary>
        public bool IsShellEx
        {
            get
            {
                return m_shellEx;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the previewer is implemented by office web extension.
        /// </summary>
        public bool IsWebEx
        {
            get
            {
                return m_webEx;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the previewer displayed.
        /// </summary>
        public bool DisplayPreviewer
        {
            get
            {
                // The stored preference wins; m_checked is only the fallback returned when no
                // value has been saved under this category and name.
                return AppPreferences.Get(m_category, m_preferencesName, m_checked);
            }
            set
            {
                // Only the preference store is written here; m_checked is left unchanged, so
                // Checked and DisplayPreviewer can disagree after a set.
                AppPreferences.Set(
                    m_category, m_preferencesName, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the previewer should be displayed when the application starts.
        /// </summary>
        public bool Checked
        {
            get
            {
                return m_checked;
            }
            set
            {
                m_checked = value;
            }
        }

        internal string PreferencesName
        {
            get
            {
                return m_preferencesName;
            }
        }
    }

    /// <summary>
    /// Builds the list of preview handlers once, at first use of Instance, from registry lookups;
    /// the list is not refreshed when software is installed or removed later.
    /// </summary>
    internal class FilePreviewerManager
    {
        // The CLSID of SHELL extention which is defined by Microsoft Office 2007.
        private const string SHELLEXCLSID       = @"8895B1C6-B41F-4C1C-A562-0D564250836F"; 
      
        /// The SHELLEX name format in the registry.
        private const string SHELLEXNAME        = @".{0}\ShellEx\{1:B}";
      
        /// The word file extension.
        private const string WORDEXT            = "docx";

        /// The excel file extension.
        private const string EXCELEXT           = "xlsx";

        /// The powerpoint file extension.
        private const string PPTEXT             = "pptx";

        /// The PDF file extension.
        private const string PDFEXT             = "pdf";

        /// The XPS file extension.
        private const string XPSEXT             = "xps";

        /// The DWF file extension.
        private const string DWFEXT             = "dwf";

        /// The Word preview handler preferences name.
        private const string WORDPREFNAME       = "Word";

        /// The Excel preview handler preferences name.
        private const string EXCELPREFNAME      = "Excel";

        /// The PowerPoint preview handler preferences name.
        private const string PPTPREFNAME        = "PPT";

        /// The PDF preview handler preferences name.
        private const string PDFPREFNAME        = "PDF";
        private const string XPSPREFNAME        = "XPS";
        private const string CSVPREFNAME        = "CSV";
        private const string ZIPPREFNAME        = "ZIP";
        private const string MSGPREFNAME        = "MSG";

        /// The DWF preview handler preferences name.
        private const string DWFPREFNAME        = "DWF";

        /// The application path registry key.
        private const string APPPATHREGKEY      = @"Software\Microsoft\Windows\CurrentVersion\App Paths";

        /// The preview handlers key.
        private const string PREVIEWHANDLERSKEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\PreviewHandlers";

        /// The Word executive file name.
        private const string WORDEXE            = "winword.exe";

        /// The Excel executive file name.
        private const string EXCELEXE           = "excel.exe";

        /// The PowerPoint executive file name.
        private const string PPTEXE             = "powerpnt.exe";

        /// The backslash separator.
        private const string DOUBLEBACKLASH     = @"\";

        // The preferences category.
        internal const string CATEGORY   = "Display Previewer Options";

        // The FilePreviewerManager instance.
        static FilePreviewerManager m_manager;

        // The file previewer list.
        List<FilePreviewer> m_previewers = new List<FilePreviewer>();

        /// <summary>
        /// -1 marks that no master id has been set yet.
        /// </summary>
        public long CurrentPreviewMasterId
        {
            get;
            set;
        } = -1;

        /// <summary>
        /// Initializes a new instance of the FilePreviewerManager class.
        /// </summary>
        FilePreviewerManager()
        {
            // Registry probing runs here, so the first access to Instance pays for it and any
            // handler installed afterwards is not seen until restart.
            CreateInstalledPreviewer();

        }

        /// <summary>
        /// Gets the preview handler list installed.
        /// </summary>
        public List<FilePreviewer> InstalledPreviewers
        {
            get
            {
                return m_previewers;
            }
        }

        /// <summary>
        /// Get the active previewer.
        /// </summary>
        /// <param name="ext">The extension of the file.</param>
        /// <returns>If a available previewer is found, return it; otherwise, return null.</returns>
        public FilePreviewer GetActivePreviewer(String ext)
        {
            FilePreviewer filePreviewer = null;
            // List order decides ties: the first previewer whose extensions include ext is
            // returned, so the order of the Add calls in CreateInstalledPreviewer matters.
            foreach (FilePreviewer p in InstalledPreviewers)
            {
                if (p.HasExtension(ext))
                {
                    filePreviewer = p;
                    break;
                }
            }

            return filePreviewer;
        }

        /// <summary>
        /// Gets a instance of the FilePreviewerManager class.
        /// </summary>
        public static FilePreviewerManager Instance
        {
            get
            {
                // Lazy creation without locking; two threads reaching this together could each
                // build a manager, so first access is expected from one thread.
                if (m_manager == null)
                {
                    m_manager = new FilePreviewerManager();
                }

                return m_manager;
            }
        }

        /// <summary>
        /// Check whether Vault Pro forms supports the file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>If the form supports the file, return true; otherwise, return false.</returns>
        public static bool Support(String fileName)
        {
            return Connectivity.Common.Utils.Path.HasExtension(fileName,
                ".xls", ".xlsb", ".xlsx", 
                ".xltx", ".csv", 
                ".pot", ".potx", ".pps", 
                ".ppsx", ".ppt", ".pptx", 
                ".doc", ".docx", 
                ".dot", ".dotx", 
                ".rtf", 
                ".pdf", 
                ".xps", ".zip", 
                ".msg");
        }

        /// <summary>
        /// Check whether the extension of file is implemented by DWF.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>If extension is DWF extension return true; otherwise, return false.</returns>
        public static bool IsDWF(String fileName)
        {
            return Connectivity.Common.Utils.Path.HasExtension(fileName, ".dwf", ".dwfx");
        }

        /// <summary>
        /// Check whether the extension of the file is implemented by PDF.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>If the extension is PDF extension return true; otherwise, return false.</returns>
        public static bool IsPDF(String fileName)
        {
            return Connectivity.Common.Utils.Path.HasExtension(fileName, ".pdf");
        }

        /// <summary>
        /// Check whether the PDF previewer is enabled.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns></returns>
        public static bool IsEnabledPDFHandler(String fileName)
        {
            // The file name is passed where an extension is expected; this relies on
            // Path.HasExtension accepting either. Any previewer matching the file counts, not only
            // a PDF one.
            FilePreviewer activePreviewer = Instance.GetActivePreviewer(fileName);
            if (activePreviewer != null && activePreviewer.DisplayPreviewer)
            {
                //PDF Previewer is enabled.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the major version of the application from the registry
        /// based on a specified key.
        /// </summary>
        /// <param name="key">The registry key which the app miner version will be retrieved from.</param>
        /// <returns>The version number of the app if it is found, 0 otherwise.</returns>
        int GetMajorVersion(string key)
        {
            // 0 is returned for a null or empty key, a missing App Paths entry, a missing file or
            // any exception, so callers cannot tell these cases apart.
            int major = 0;
            try
            {
                string filePath = string.Empty;
                if (string.IsNullOrEmpty(key))
                {
                    return major;
                }

                // The per-user App Paths entry is read first; the machine-wide entry is consulted
                // only when the user entry yields no path.
                RegistryKey reg = Registry.CurrentUser;

                reg = reg.OpenSubKey(APPPATHREGKEY + DOUBLEBACKLASH + key, false);
                if (reg != null)
                {
                    // The default value of the App Paths key holds the executable path; a key
                    // without a default value throws here and ends in the catch, giving 0.
                    filePath = reg.GetValue(string.Empty).ToString();
                }
                // try to query from LocalMachine if it is not found
                reg = Registry.LocalMachine;
                if (string.IsNullOrEmpty(filePath))
                {
                    reg = reg.OpenSubKey(APPPATHREGKEY + DOUBLEBACKLASH + key, false);
                    if (reg != null)
                    {
                        filePath = reg.GetValue(string.Empty).ToString();
                    }
                }

                if (reg != null)
                {
                    reg.Close();
                }

                // The version is read from the executable's file resource, e.g. a file version of
                // 11.0.x yields 11.
                if (File.Exists(filePath))
                {
                    
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(filePath);
                    major = info.FileMajorPart;
                }
            }
            catch
            {
                // Any registry or file access failure is treated as "not installed".
                major = 0;
            }

            return major;
        }

        /// <summary>
        /// Get the CLSID of the previewer.
        /// </summary>
        /// <param name="ext">The file extension.</param>
        /// <returns>The previewer CLSID.</returns>
        Guid GetClsid(string ext)
        {
            Guid id = Guid.Empty;

            // Builds a key like ".docx\ShellEx\{8895B1C6-...}" under HKEY_CLASSES_ROOT; the "B"
            // format wraps the GUID in braces as the registry stores it.
            using (RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(string.Format(SHELLEXNAME, ext, new Guid(SHELLEXCLSID))))
            {
                if (regKey != null)
                {
                    object clsid = regKey.GetValue(String.Empty);
                    // A missing or unparsable value leaves id as Guid.Empty, which callers read as
                    // "no shell preview handler registered".
                    if (clsid != null)
                        Guid.TryParse(clsid.ToString(), out id);
                }
            }

            return id;
        }

        /// <summary>
        /// Create the previewers installed on the client and add them to file preview list.
        /// </summary>
        private void CreateInstalledPreviewer()
        {
            // Create DWF Previewer.
            Guid guid     = new Guid(@"C8BAF476-BC90-46ED-AB88-C1C066784DF2");
            // The DWF previewer is always added first with a fixed CLSID, without any registry
            // check, so .dwf and .dwfx always resolve to it.
            string[] exts = new string[]{".dwf", ".dwfx"};
            m_previewers.Add(new FilePreviewer(guid, Resource.dwfPreviewHandlerTitle, 
             true, false, CATEGORY, DWFPREFNAME, exts));

            // Create Word previewer.
            guid = GetClsid(WORDEXT);
            // With no shell handler registered for .docx, the Word previewer is added only when
            // winword.exe reports major version 11; it then uses the web extension path with an
            // empty CLSID and covers only the older extensions.
            if (Guid.Empty.Equals(guid))
            {
                //It indicates Word 2003 is installed.
                if (GetMajorVersion(WORDEXE) == 11)  
                {
                    exts = new string[] {".doc", ".dot", ".rtf"};
                    m_previewers.Add(new FilePreviewer(guid, Resource.word2003PreviewHandlerTitle,
                        false, true, CATEGORY, WORDPREFNAME, exts));
                }
            }
            else
            {
                exts = new string[] { ".doc", ".docx", ".dot", ".dotx", ".rtf" };
                m_previewers.Add(new FilePreviewer(guid, Resource.word2007PreviewHandlerTitle,
                    true, false, CATEGORY, WORDPREFNAME, exts));
            }

            // Create Excel previewer.
            guid = GetClsid(EXCELEXT);
            // Records whether any Excel previewer was added; the CSV previewer further down
            // depends on it.
            bool isInstalled = false;
            if (Guid.Empty.Equals(guid))
            {
                //It indicates Excel 2003 is installed.
                if (GetMajorVersion(EXCELEXE) == 11)
                {
                    exts = new string[] { ".xls" };
                    m_previewers.Add(new FilePreviewer(guid, Resource.excel2003PreviewHandlerTitle,
                        false, true, CATEGORY, EXCELPREFNAME, exts));
                    isInstalled = true;
                }
            }
            else
            {
                // With a registered handler, the newer format extensions are covered as well as
                // .xls.
                exts = new string[] { ".xls", ".xlsb", ".xlsx", ".xltx" };
                m_previewers.Add(new FilePreviewer(guid, Resource.excel2007PreviewHandlerTitle,
                    true, false, CATEGORY, EXCELPREFNAME, exts));
                isInstalled = true;
            }

            // Create PowerPoint previewer.
            guid = GetClsid(PPTEXT);
            // Same rule as Word: no .pptx handler means a previewer is added only for a version 11
            // powerpnt.exe.
            if (Guid.Empty.Equals(guid))
            {
                //It indicates PowerPoint 2003 is installed.
                if (GetMajorVersion(PPTEXE) == 11) 
                {
                    exts = new string[] { ".pot", ".pps", ".ppt" };
                    m_previewers.Add(new FilePreviewer(guid, Resource.ppt2003PreviewHandlerTitle,
                        false, true, CATEGORY, PPTPREFNAME, exts));
                }
            } 
            else
            {
                exts = new string[] { ".pot", ".potx", ".pps", ".ppsx", ".ppt", ".pptx" };
                m_previewers.Add(new FilePreviewer(guid, Resource.ppt2007PreviewHandlerTitle,
                    true, false, CATEGORY, PPTPREFNAME, exts));
            }

            // MSG preview handler.
            exts = new string[] {".msg"};
            // MSG and ZIP previewers are always added with an empty CLSID and neither shell nor
            // web extension flag set.
            m_previewers.Add(new FilePreviewer(Guid.Empty, Resource.msgPreviewHandlerTitle,
                    false, false, CATEGORY, MSGPREFNAME, exts));

            // Create PDF Previewer.
            guid = GetClsid(PDFEXT);
            // PDF and XPS previewers are added only when a shell handler is registered for that
            // extension; otherwise files of these types get no previewer from this list.
            if (!Guid.Empty.Equals(guid))
            {
                exts = new string[] {".pdf"};
                m_previewers.Add(new FilePreviewer(guid, Resource.pdfPreviewHandlerTitle,
                    true, false, CATEGORY, PDFPREFNAME, exts));
            }

            guid = GetClsid(XPSEXT);
            if (!Guid.Empty.Equals(guid))
            {
                exts = new string[] {".xps"};
                m_previewers.Add(new FilePreviewer(guid, Resource.xpsPreviewHandlerTitle, 
                    true, false, CATEGORY, XPSPREFNAME, exts));
            }

            // CSV preview is offered only when an Excel previewer of either kind was added above.
            if (isInstalled)
            {
                exts = new string[]{".csv"};
                m_previewers.Add(new FilePreviewer(Guid.Empty, Resource.csvPreviewHandlerTitle,
                    false, true, CATEGORY, CSVPREFNAME, exts));
            }

            // ZIP preview handler.
            exts = new string[] {".zip"};
            m_previewers.Add(new FilePreviewer(Guid.Empty, Resource.zipPreviewHandlerTitle,
                    false, false, CATEGORY, ZIPPREFNAME, exts));
        }
    }
}
