/*
 * Rename provider contract: it is prepared with a target operation node and processes a parent
 * node against its child dependencies, returning a bool.
 */
using System.Collections.Generic;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    public interface IRenameProvider
    {
        void PrepareToProcessParent(PluginOperationNode targetNode);
        bool ProcessParentChildren(PluginOperationNode parentNode, List<FileVersion.Dependency> allChildren);
    }
}
