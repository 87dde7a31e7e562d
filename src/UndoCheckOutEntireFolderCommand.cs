/*
 * Folder variant of the undo check-out command: the constructor sets LoadFolder, and OnUpdate acts
 * only when the navigation selection holds a single DocFolder, then shows the command and enables
 * it when that selection has exactly one object and it is a Folder; otherwise the incoming command
 * state is left untouched.
 */
using Connectivity.Common;
using Connectivity.Services.Document;
using Connectivity.Proxies;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Controls;

namespace Connectivity.Explorer.Document
{
    public class UndoCheckOutEntireFolderCommand : UndoCheckOutCommand
    {
        public UndoCheckOutEntireFolderCommand() : base()
        {
            this.LoadFolder = true;
        }

        public override void OnUpdate( ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState )
        {
            //---
            //	This should only be enabled when a folder is the primary selected item in the explorer
            //---

            if (context.NavSelectionSet == null ||
                context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) == null)
				return;

            commandState.Visible = true;
            ExplorerSelectionSet navSelectionSet = context.NavSelectionSet;
            if (navSelectionSet != null && navSelectionSet.Objects.Count == 1)
            {
                commandState.Enabled = (navSelectionSet.Objects[0] is Folder);
            }
        }
    }
}
