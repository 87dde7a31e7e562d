/*
 * Declares two overloads by which a move operation asks a provider to check application
 * restrictions. One takes plugin operation nodes with their extension-handler parents; the other
 * takes a map from each file to its dependent nodes. Both take the restrictions list by ref.
 */
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using System.Collections;
using System.Collections.Generic;

namespace Connectivity.Explorer.Document
{
    public interface IMoveProvider
    {
        bool CheckApplicationRestrictions(List<Connectivity.Explorer.Document.PluginOperationNode> opNodes, Dictionary<MoveContext, Connectivity.Explorer.Document.PluginOperationNode> extHandlerParentOpNodes, ref ArrayList restrictions);
        bool CheckApplicationRestrictions(Dictionary<File, List<Connectivity.Explorer.Document.PluginOperationNode>> parentToDeps, ref ArrayList restrictions);
    }
}
