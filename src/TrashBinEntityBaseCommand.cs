/*
 * Base for trash bin commands that act on selected entities. Subclasses convert each selected item
 * through ConvertToExplorerObject, and the command is shown and enabled only inside the trash bin
 * when every selected item converts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ExplorerCommand;

namespace Connectivity.Explorer.Document
{
    public abstract class TrashBinEntityBaseCommand : TrashBinBaseCommand
    {
        protected abstract IExplorerObject ConvertToExplorerObject(Object entity);

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Outside the trash bin the command is hidden; its Enabled value is left as it was.
            if (DeleteUtil.IsItTrashBin(context) == false)
            {
                commandState.Visible = false;
                return;
            }

            ValidateSelections(context, ref commandState);
        }

        protected bool ValidateSelections(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Both flags start false, so each early return leaves the command hidden and disabled.
            commandState.Visible = false;
            commandState.Enabled = false;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet == null || selectionSet.Objects.Count == 0)
                return false;

            List<IExplorerObject> selectedObjects = GetSelectedObjects(selectionSet);
            if (selectedObjects == null || selectedObjects.Count == 0)
                return false;

            commandState.Visible = true;
            commandState.Enabled = true;
            return true;
        }

        protected virtual List<IExplorerObject> GetSelectedObjects(ExplorerSelectionSet curSelectionSet)
        {
            ArrayList curSelections = curSelectionSet.Objects;
            List<IExplorerObject> selectedObjects = new List<IExplorerObject>();

            for (int i = 0; i < curSelections.Count; i++)
            {
                IExplorerObject node = ConvertToExplorerObject(curSelections[i]);
                // One item that fails to convert discards the whole selection, which disables the
                // command.
                if (node == null)
                    return null;

                selectedObjects.Add(node);
            }

            return selectedObjects;
        }
    }
}
