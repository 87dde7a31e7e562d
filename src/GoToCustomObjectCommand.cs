/*
 * Navigates the explorer to a single selected custom entity. OnUpdate forces both command flags to
 * false, then sets them to true only when exactly one object is selected and it is a
 * CustomEntityExplorerObject. For a cloaked entity, OnExecute looks up the entity's subtype only
 * to name it in an error. For any other entity, it resolves the entity class into a
 * CustomEntityMaster, wraps it with the selected object in a Shortcut, and selects that shortcut.
 */
using System;
using Connectivity.Explorer.Framework;
using Autodesk.Connectivity.Extensibility.Framework;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.Server;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Configurations;

using Connectivity.Request.Foundation.Requests;
using Connectivity.Common;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
    public class GoToCustomObjectCommand : ExplorerCommand
    {
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                Shortcut shortcut = null;

                IExplorerObject selObj = context.CurrentSelectionSet.GetSingleSelection();

                if (selObj == null)
                {
                    return;
                }
                if (selObj is CustomEntityExplorerObject)
                {
                    CustomEntityExplorerObject customObject = selObj as CustomEntityExplorerObject;

                    // A cloaked entity is not navigated to. Its subtype is fetched by entity class
                    // id only so that its display name can be placed into the inaccessible-entity
                    // message.
                    if (customObject != null && customObject.CustomEntity.IsCloaked)
                    {
                        GetCustomEntitySubtypeByEntityClassId customEntitySubtypeByEntityClassId = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, customObject.CustomEntity.EntityClassId);
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(customEntitySubtypeByEntityClassId);

                        // The request's Result is read right after Execute returns, and it
                        // supplies the display name used in the message below.
                        CustomEntitySubtype customEntitySubtypeMaster = customEntitySubtypeByEntityClassId.Result;

                        string errorMessage = string.Format(Resource.customEntityIsInaccessible, customEntitySubtypeMaster.DisplayName);
                        Library.ShowError(errorMessage, Resource.errorDlgTitle);
                        return;
                    }

                    // The entity class looked up by id is turned into a master instance through
                    // the type cache. The shortcut pairs that master with the selected explorer
                    // object.
                    EntityClass entityClass = ConnectionManager.Instance.Connection.ConfigurationManager.GetEntityClass(customObject.CustomEntity.EntityClassId);

                    CustomEntityMaster customEntityMaster = CustomEntityTypeCache.Instance.CreateCustomEntityMasterInstance(entityClass);

                    shortcut = new Shortcut(customEntityMaster, selObj);

                    shortcut.Select(null, false);

                }
            }
            catch (Exception e)
            {
                Library.ShowError(e);
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Both flags start false, so every early return leaves the command hidden and
            // disabled. This covers a null selection, an empty selection, and a multi-object
            // selection.
            commandState.Enabled = false;
            commandState.Visible = false;

            if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count != 1)
            {
                return;
            }

            IExplorerObject selObj = context.CurrentSelectionSet.GetSingleSelection();
            CustomEntityExplorerObject entity = selObj as CustomEntityExplorerObject;

            // A selected object of any other type makes the as-cast return null, so both flags
            // stay false.
            if (entity != null)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }
    }
}
