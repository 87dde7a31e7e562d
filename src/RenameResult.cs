/*
 * Records the outcome of renaming one file and turns it into a line of text for the results
 * display. The subclass replaces that text with a message supplied by the caller and always counts
 * as failed.
 */
using System.IO;

namespace Connectivity.Explorer.Document
{
    public class RenameResult
    {
        private string m_oldFileName;
        private string m_newFileName;
        private bool m_success;

        public RenameResult(string oldName, string newName, bool success)
        {
            m_oldFileName = oldName;
            m_newFileName = newName;
            m_success = success;
        }

        public bool Success
        {
            get { return m_success; }
        }

        public virtual string Message
        {
            get {
                // Both messages use only the file names, not full paths, and end with a carriage
                // return and line feed so results can be joined one per line.
                if (Success)
                    return string.Format(Resource.renameRenamed, StripOffPath(OldFileName), StripOffPath(NewFileName)) + "\r\n"; 
                else // failed
                    return string.Format(Resource.renameRenameError, StripOffPath(OldFileName), StripOffPath(NewFileName)) + "\r\n"; 
            }
        }

        public string OldFileName
        {
            get { return m_oldFileName; }
        }

        public string NewFileName
        {
            get { return m_newFileName; }
        }

        protected static string StripOffPath(string fullPathName)
        {
            // Everything after the last directory separator is kept, so "C:\dir\a.dwg" on Windows
            // gives "a.dwg". With no separator, LastIndexOf gives -1 and stripPos is 0, so the
            // input comes back unchanged.
            int stripPos = fullPathName.LastIndexOf(Path.DirectorySeparatorChar) + 1;
            if (stripPos <= 0)
            {
                return fullPathName;
            }

            return fullPathName.Substring(stripPos);
        }

    }

    public class UpdateMemberNameRenameResult : RenameResult
    {
        string m_message;

        /// <summary>
        /// Passing false to the base keeps Success false, whatever the message says.
        /// </summary>
        public UpdateMemberNameRenameResult(string oldName, string newName, string message)
            : base(oldName, newName, false)
        {
            m_message = message;
        }

        public override string Message
        {
            get { 
                return m_message + "\r\n";
            }
        }
    }
}
