/*
 * Wraps a file explorer object as a trash bin entry, inheriting forwarding and equality from
 * TrashBinObject and exposing the wrapped object's service-level File.
 */
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;

using Files = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    class TrashBinFile : TrashBinObject
    {
        readonly Connectivity.Explorer.Document.FileExplorerObject m_fileObject;

        internal TrashBinFile(FileExplorerObject fileObject)
            : base(fileObject)
        {
            m_fileObject = fileObject;
        }

        internal Connectivity.Services.Document.File File
        {
            get { return m_fileObject.File; }
        }
    }
}
