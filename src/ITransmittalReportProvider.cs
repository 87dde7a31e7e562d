/*
 * Transmittal report contract: it maps a document file to a path, and exports explorer objects
 * with sources, action, destination and counts to a report file path.
 */
using Connectivity.Explorer.Foundation;
using System.Collections.Generic;
using System.IO;

namespace Connectivity.Explorer.Document
{
    public interface ITransmittalReportProvider
    {
        string GetFilePath(Connectivity.Services.Document.File file);

        string Export(List<Connectivity.Explorer.Framework.IExplorerObject> explorerObjects, List<string> sources, string action, string destination, string filesCountAndSize, string exportToFilePath);
    }
}
