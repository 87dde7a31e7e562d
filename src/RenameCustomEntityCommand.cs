/*
 * Renames a custom entity. It looks up the entity's subtype by class id, then opens a modal rename
 * form. If the user confirms, the entity returned by the form is added to the explorer's change
 * list.
 */
using System;

using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Common;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Foundation;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
     [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
     public class RenameCustomEntityCommand : ExplorerCommand
    {
        public override void OnExecute(ExplorerCommandContext context)
        {
            if (context.CurrentSelectionSet == null || 
                context.CurrentSelectionSet.Objects == null ||
                context.CurrentSelectionSet.Objects.Count < 1) return;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            // A selection that is not a custom entity ends the command without a message.
            CustomEntityExplorerObject item = selectionSet.GetSingleSelection() as CustomEntityExplorerObject;
            if (item == null) return;

            GetCustomEntitySubtypeByEntityClassId getEntityClass = new GetCustomEntitySubtypeByEntityClassId(
                ConnectionManager.Instance.Connection, item.CustomEntity.EntityClassId);
            // The request runs synchronously, so Result is read only after Execute returns.
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getEntityClass);
            CustomEntitySubtype subtype = getEntityClass.Result;

            using (RenameCustomEntityForm form = new RenameCustomEntityForm(item, subtype))
            {
                // Only OK pushes the new entity into the change list; the using block disposes the
                // form either way.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    form.NewEntity.AddToUpdateList(context.ChangeList, true);
                }
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            // The item always stays visible, but it is disabled when no single object is selected
            // or when that object is a CustomEntityMaster.
            if (selectionSet == null || selectionSet.Objects.Count != 1 || selectionSet.Objects[0] is CustomEntityMaster)
            {
                commandState.Visible = true;
                commandState.Enabled = false;
                return;
            }
            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }
}
