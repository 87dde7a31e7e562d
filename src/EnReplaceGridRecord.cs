/*
 * Extends a grid row for replacing a file. It keeps the original file together with a chosen
 * replacement file and folder. When a replacement file is set, the new full name takes that file's
 * extension instead of the old one.
 */
using System.IO;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Window;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;

using VDF = Autodesk.DataManagement.Client.Framework;
using VDFV = Autodesk.DataManagement.Client.Framework.Vault;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    public class EnReplaceGridRecord : EnGridRecord
    {
        File m_oldFile = null;
        File m_newFile = null;
        Folder m_newFolder = null;

        public Connectivity.Services.Document.File OriginalFile
        {
            get
            {
                return m_oldFile;
            }
        }

        /// <summary>
        /// Example: NewName "Plate" with NewFile named "Plate.iam" gives "Plate.iam"; with no
        /// NewFile the old name's extension is used, and an empty NewName gives "".
        /// </summary>
        public override string FullNewName
        {
            get
            {
                if (NewName.Length == 0)
                {
                    return string.Empty;
                }

                if (m_newFile != null)
                {
                    return NewName + Path.GetExtension(m_newFile.Name);
                }

                return base.FullNewName;
            }
        }

        public File NewFile
        {
            get
            {
                return m_newFile;
            }
            set
            {
                // This assigns the field directly, so unlike the base class's setters it raises no
                // PropertyChanged.
                m_newFile = value;
            }
        }

        public Folder NewFolder
        {
            get
            {
                return m_newFolder;
            }
            set
            {
                m_newFolder = value;
            }
        }

        public EnReplaceGridRecord(string oldName, string newName, File file)
            : base(oldName, newName, false, false)
        {
            m_oldFile = file;
        }
    }
}
