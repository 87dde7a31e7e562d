using System;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Attached Markup Event Args
    /// </summary>
    public class AttachedMarkupFileEventArgs : EventArgs
    {
        /// <summary>
        /// Specialized Constructor
        /// </summary>
        /// <param name="attachedFileVersion">the FileVersion of the attached markup file</param>
        /// <param name="shouldSelectAttachedMarkupFile">Should select the attached markup file in the Item list</param>
        public AttachedMarkupFileEventArgs(FileVersion attachedFileVersion, bool shouldSelectAttachedMarkupFile)
        {
            // Both values are stored exactly as passed, with no null check on the file version.
            AttachedFileVersion = attachedFileVersion;
            ShouldSelectAttachedMarkupFile = shouldSelectAttachedMarkupFile;
        }

        /// <summary>
        /// FileVersion of the attached markup file
        /// </summary>
        public FileVersion AttachedFileVersion
        {
            get;
            // The private setters fix both values at construction, so one handler cannot change
            // what a later handler reads.
            private set;
        }

        /// <summary>
        /// Whether the attached markup file should be selected in the main UI
        /// </summary>
        public bool ShouldSelectAttachedMarkupFile
        {
            get;
            private set;
        }
    }
}
