/*
 * Checks that the first selected object is a DocFolder and, if so, runs a new
 * FolderPropertiesCommand. Any other selection type throws an ArgumentException.
 */
using System;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.Commands;

namespace Connectivity.Explorer.Document.Services
{
    public class FolderPropertiesCommandService : IPropertiesCommandService
    {
        public void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet selSet = context.CurrentSelectionSet;
            if (selSet.Objects[0] is DocFolder)
            {
                // The command is executed without being given the context.
                FolderPropertiesCommand cmd = new FolderPropertiesCommand();
                cmd.Execute();
            }
            else
            {
                throw new ArgumentException("Selection must be DocFolder.");
            }
        }
    }   
}
