/*
 * Adds explorer commands for custom entities: one creates a new entity of the selected type, and
 * the others pin a shortcut to a custom entity type or to a single custom entity. In each command,
 * OnUpdate decides visibility and enablement from the current selection, and OnExecute acts on
 * that same selection. Creation is first offered to the registered ICustomEntityHandler, and the
 * built-in dialog runs only when the handler declines. The admin shortcut command reuses the
 * shortcut logic unchanged. The base class checks its runtime type so that admin shortcuts are
 * marked distributed and need admin permission to be enabled.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using Connectivity.Proxies.Foundation;
using Connectivity.Request.Common;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Runtime;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Creates a custom entity of the subtype represented by the selected type master node in the
    /// navigation pane.
    /// </summary>
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
    public class CreateCustomEntityCommand : ExplorerCommand
    {

        public override void OnExecute(ExplorerCommandContext context)
        {
            base.OnExecute(context);

            ExplorerSelectionSet selection = context.NavSelectionSet;
            // Only the first object of the navigation selection is used, and a null or empty
            // selection does nothing.
            if (selection == null || selection.Objects == null || selection.Objects.Count < 1) return;

            CustomEntityMaster customEntityMaster = selection.Objects[0] as CustomEntityMaster;
            // Any selected object that is not a type master exits silently without creating
            // anything.
            if (customEntityMaster == null) return;

            ICustomEntityHandler handler = Common.CommonApp.Instance.Services.Get<ICustomEntityHandler>();
            // The handler is keyed by the subtype's system name; when it reports the command as
            // handled, the built-in dialog is skipped entirely.
            bool bIsHandled = handler.AddCustomEntityCommand(customEntityMaster.CustomEntitySubtype.SystemName, context);
            if (bIsHandled == true) return;

            // The view model carries the created entity out of the dialog, and NewCustomEntity is
            // read from it only after an OK result.
            AddCustomEntity viewmodel = new AddCustomEntity(customEntityMaster.CustomEntitySubtype);
            using (AddCustomEntityForm form = new AddCustomEntityForm(viewmodel))
            {
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    //Update the UI only if we are still viewing the same entity type
                    CustomEntityMasterControl customEntityControl = ExplorerApp.Application.ExplorerForm.ViewControl as CustomEntityMasterControl;
                    // The current view must be a CustomEntityMasterControl whose subtype id equals
                    // the one the dialog was opened for. If the user has moved elsewhere, the new
                    // entity is not pushed into the change list.
                    if (customEntityControl != null &&
                        customEntityControl.CustomEntitySubtype.SubtypeId == customEntityMaster.CustomEntitySubtype.SubtypeId)
                    {
                        context.ChangeList.OnAddition(viewmodel.NewCustomEntity, null);
                    }
                }
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            base.OnUpdate(context, ref commandState);

            ExplorerSelectionSet selection = context.NavSelectionSet;
            if (selection == null) return;

            // State is only ever raised to visible and enabled here, for a single selected type
            // master; otherwise it stays as base.OnUpdate left it.
            CustomEntityMaster customEntityMaster = selection.GetSingleSelection() as CustomEntityMaster;
            if (customEntityMaster != null)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }
    }

    ///<summary>Base class for creating custom entity shortcuts.</summary>
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
    public class CreateCustomEntityShortcutCommand : ExplorerCommand
    {
        /// <inheritdoc />
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                ShortcutMgr.Shortcut shortcut = null;
                var selectionItem = context.CurrentSelectionSet.GetSingleSelection();

                // Nothing happens unless exactly one object yields a single selection.
                if (selectionItem == null) return;

                // A type master gets a shortcut to the tree node itself. An entity gets a shortcut
                // that pairs a master instance for its class with the entity object.
                if (selectionItem is CustomEntityMaster)
                {
                    shortcut = new ShortcutMgr.Shortcut(selectionItem as IExplorerTreenode, null);
                }
                else if (selectionItem is CustomEntityExplorerObject)
                {
                    var selectedItem = selectionItem as CustomEntityExplorerObject;
                    EntityClass entityClass;
                    CustomEntityMaster customEntityType;
                    // For a cloaked entity, the subtype is fetched by entity class id only to name
                    // it in the error message, and no shortcut is created.
                    if (selectedItem != null && selectedItem.CustomEntity.IsCloaked)
                    {
                        GetCustomEntitySubtypeByEntityClassId request =
                            new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection,
                                                                      selectedItem.CustomEntity.EntityClassId);
                        Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                        CustomEntitySubtype customEntitySubtype = request.Result;
                        string message = String.Format(Resource.customEntityIsInaccessible, customEntitySubtype.DisplayName);
                        Library.ShowError(message, Resource.errorDlgTitle);
                        return;
                    }
                    // The entity class comes from the connection's configuration manager. The type
                    // cache then builds the master node that becomes the shortcut's parent.
                    entityClass =
                        ConnectionManager.Instance.Connection.ConfigurationManager.GetEntityClass(selectedItem.
                                                                                                      CustomEntity.
                                                                                                      EntityClassId);
                    customEntityType = CustomEntityTypeCache.Instance.CreateCustomEntityMasterInstance(entityClass);

                    shortcut = new ShortcutMgr.Shortcut(customEntityType, selectionItem);
                }

                // IsDistributed is true only when this instance is the admin subclass, so one
                // OnExecute serves both commands.
                shortcut.IsDistributed = this is CreateCustomEntityAdminShortcutCommand;
                ExplorerApp.ShortcutMgr.AddShortcutNode(shortcut);
            }
            catch (Exception ex)
            {
                // Any failure, including the subtype request or shortcut creation, is shown as an
                // error dialog rather than propagated.
                Library.ShowError(ex);
            }
        }

        /// <inheritdoc />
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // A non-empty selection that is mixed, or whose first object is neither an entity nor
            // a type master, leaves the state untouched. A null or empty selection falls through.
            if (context.CurrentSelectionSet != null
                && context.CurrentSelectionSet.Objects.Count > 0)
            {
                if (!context.CurrentSelectionSet.IsHomogenous()
                    || (!((context.CurrentSelectionSet.Objects[0] is CustomEntityExplorerObject)
                            || (context.CurrentSelectionSet.Objects[0] is CustomEntityMaster)))
                    )
                    return;
            }

            commandState.Visible = true;

            // Enabling needs exactly one selected object. With two selected entities the command
            // is visible but stays disabled.
            if ((context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count != 1))
                return;

            var selectedItem = context.CurrentSelectionSet.GetSingleSelection();
            if (selectedItem is CustomEntityMaster
                || selectedItem is CustomEntityExplorerObject)
            {
                commandState.Visible = true;
                // Plain shortcuts are always enabled here, while the admin subclass is enabled
                // only when the shortcut manager reports admin permission.
                commandState.Enabled = !(this is CreateCustomEntityAdminShortcutCommand) || ExplorerApp.ShortcutMgr.HasAdminPermission;
            }
        }
    }

    ///<summary>Command for creating an Administrator Custom Entity Shortcut shortcut.</summary>
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
    public class CreateCustomEntityAdminShortcutCommand : CreateCustomEntityShortcutCommand
    {
    }
}
