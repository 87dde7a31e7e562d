/*
 * Handles drag-and-drop onto a custom entity in the explorer. It decides whether dropped vault
 * objects may be moved or linked to that entity, then carries the drop out. RegisterDropHandler
 * installs a factory, so each CustomEntityExplorerObject gets a handler bound to it. CanDrop reads
 * the "VaultDataFormat" payload and works out the allowed effects; OnDrop repeats that check,
 * gathers the dropped entities, and either shows a Move/Link/Cancel popup or runs a command
 * directly. CreateLinksCommand adds the entities as links of the target and marks the target and
 * entities for refresh, while MoveLinksCommand runs CreateLinksCommand first, then deletes the
 * entities' existing links and reports them as removed from their old parents.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Connectivity.Explorer;
using Connectivity.Explorer.Framework;
using Connectivity.Common; using Connectivity.Request.Foundation.Currency;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Common.Vault;
using Connectivity.Services.Document.Common;
using static Connectivity.Services.Document.Folders;
using Connectivity.Request.Document.Request.Links;
using Connectivity.Common;
using Connectivity.Request.Document.Request;
using Connectivity.Request.Document.Request.Links;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Runtime;
using Connectivity.Request.Vault;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// One instance serves one target custom entity, held in m_customEntity; apart from HostControl
    /// it keeps no other state.
    /// </summary>
    public class CustomEntityDropHandler : IXtraExplorerDropHandler
    {
        private CustomEntityExplorerObject m_customEntity;

        public static void RegisterDropHandler()
        {
            // Replaces whatever factory was assigned to the static GetDropHandler before, so the
            // explorer builds a CustomEntityDropHandler bound to the custom entity being dropped
            // onto.
            CustomEntityExplorerObject.GetDropHandler = createDropHandler;
        }

        private static IExplorerDropHandler createDropHandler(CustomEntityExplorerObject customObj)
        {
            return new CustomEntityDropHandler(customObj);
        }

        #region IXtraExplorerDropHandler Members

        /// <summary>
        /// Used only as the Form of the temporary BarManager that OnDrop creates for its popup
        /// menu.
        /// </summary>
        public Control HostControl { get; set; }

        #endregion

        #region IExplorerDropHandler Members

        public CustomEntityDropHandler(CustomEntityExplorerObject customEntity)
        {
            m_customEntity = customEntity;
        }

        /// <summary>
        /// Returns the effect to use now and, through allAvailableEffects, every allowed effect.
        /// Without a VaultDataFormat payload both are None, and dropping the target onto itself
        /// also gives None. Move starts out allowed alongside Link but is cleared if any dropped
        /// entity has no LinkInfo. Example: with two selected entities, one with LinkInfo and one
        /// without, only Link remains and Link is returned; if both have LinkInfo, Move is returned
        /// unless Alt is held.
        /// </summary>
        public DragDropEffects CanDrop(IDataObject data, out DragDropEffects allAvailableEffects)
        {
            VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;
            if (format != null)
            {
                allAvailableEffects = DragDropEffects.Move | DragDropEffects.Link;

                // check for a source of self-drag!
                CustomEntityExplorerObject source = format.Source as CustomEntityExplorerObject;
                if ((source != null) && source.Equals(m_customEntity))
                {
                    allAvailableEffects = DragDropEffects.None;
                    return DragDropEffects.None;
                }

                if (format.Selections != null)
                {
                    foreach (IExplorerObject obj in format.Selections)
                    {
                        CustomEntityExplorerObject objCustom = obj as CustomEntityExplorerObject;
                        IEntity entity = obj.ContainedObject as IEntity;

                        // A selection equal to the target blocks the whole drop, even when the
                        // other selections would be valid.
                        if ((objCustom != null) && objCustom.Equals(m_customEntity))
                        {
                            allAvailableEffects = DragDropEffects.None;
                            return DragDropEffects.None;
                        }

                        // One entity without link info is enough to clear Move for the whole drop;
                        // Link stays allowed.
                        if ((entity != null) && (entity.LinkInfo == null))
                            allAvailableEffects = allAvailableEffects & ~DragDropEffects.Move;
                    }
                }
                else
                {
                    // With no selection list the drag source itself is the dropped item, so it
                    // must carry a contained object or nothing can be dropped.
                    if (format.Source == null || format.Source.ContainedObject == null)
                    {
                        allAvailableEffects = DragDropEffects.None;
                        return DragDropEffects.None;
                    }

                    if (format.Source != null)
                    {
                        IEntity entity = format.Source.ContainedObject as IEntity;
                        if ((entity != null) && (entity.LinkInfo == null))
                        {
                            allAvailableEffects = allAvailableEffects & ~DragDropEffects.Move;
                        }
                    }
                }

                // Holding Alt turns a drop that could move into a link; Link is also the result
                // whenever Move was cleared.
                if (((allAvailableEffects & DragDropEffects.Move) == DragDropEffects.Move) && ((Control.ModifierKeys & Keys.Alt) != Keys.Alt))
                {
                    return DragDropEffects.Move;
                }
                else
                {
                    return DragDropEffects.Link;
                }
            }
            else
            {
                allAvailableEffects = DragDropEffects.None;
                return DragDropEffects.None;
            }
        }

        /// <summary>
        /// Runs the full overload with no selection container and showmenu false, so the drop is
        /// carried out directly according to dropEffect; this overload returns false in every case.
        /// </summary>
        public bool OnDrop(IDataObject data, DragDropEffects dropEffect)
        {
            var mso = false;
            OnDrop(data, dropEffect, null, ref mso);
            return false;
        }

        /// <summary>
        /// Re-runs CanDrop to get the allowed effects, so a drop that CanDrop refuses does nothing
        /// and returns false. Returns true once the menu was shown or a command ran.
        /// </summary>
        public bool OnDrop(IDataObject data, DragDropEffects dropEffect, ExplorerSelectionContainer container, ref bool showmenu)
        {
            DragDropEffects availableEffects;
            CanDrop(data, out availableEffects);
            if (availableEffects == DragDropEffects.None)
            {
                return false;
            }

            VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;

            if (format == null)
            {
                return false;
            }

            // Entities come from the selections when there are any, otherwise from the drag
            // source; an object whose contained object is not an IEntity is added as null, and
            // MoveLinksCommand's notification loop skips such entries.
            List<IEntity> Entities = new List<IEntity>();

            if (format.Selections != null)
            {
                foreach (IExplorerObject selection in format.Selections)
                {
                    Entities.Add(selection.ContainedObject as IEntity);
                }
            }
            else if (format.Source != null && format.Source.ContainedObject != null)
            {
                Entities.Add(format.Source.ContainedObject as IEntity);
            }

            // showmenu lets the caller ask the user to choose instead of acting on dropEffect; the
            // menu offers only the effects that CanDrop allowed.
            if (showmenu)
            {
                //create a dummy bar manager, since we don't have access to the host control's one that this menu belongs to
                DevExpress.XtraBars.BarManager manager = new DevExpress.XtraBars.BarManager();
                manager.Form = HostControl;

                using (ExplorerContextMenu menu = new ExplorerContextMenu(new CommandManager(manager)))
                {
                    if ((availableEffects & DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        menu.AddCommand(Resource.MoveMenuItem, false, new MoveLinksCommand(m_customEntity, Entities));
                    }

                    if ((availableEffects & DragDropEffects.Link) == DragDropEffects.Link)
                    {
                        menu.AddCommand(Resource.AddLinkMenuCaption, false, new CreateLinksCommand(m_customEntity, Entities));
                    }

                    // The cancel entry is a CreateLinksCommand with a null list, whose OnExecute
                    // returns at once, so choosing it changes nothing.
                    menu.AddCommand(Resource.cancelMenuItem, false, new CreateLinksCommand(m_customEntity, null));

                    //display the context menu on the mouse point
                    menu.ShowPopup(Cursor.Position);
                }
            }
            else if ((dropEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                // Without a menu, a Move bit in dropEffect selects a move; any other effect
                // creates links.
                MoveLinksCommand command = new MoveLinksCommand(m_customEntity, Entities);
                command.Execute();
            }
            else
            {
                CreateLinksCommand command = new CreateLinksCommand(m_customEntity, Entities);
                command.Execute();
            }
            return true;
        }
        #endregion
    };

    /// <summary>
    /// Moves entities onto the target: new links are created first, the entities' existing links
    /// are deleted afterwards, and each entity is then reported to the change list as removed from
    /// its old parent.
    /// </summary>
    class MoveLinksCommand : ExplorerCommand
    {
        private CustomEntityExplorerObject m_customObject;
        private List<IEntity> m_entities;

        public MoveLinksCommand(CustomEntityExplorerObject customObject, List<IEntity> entities)
        {
            m_customObject = customObject;
            m_entities = entities;
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // A null list makes the command do nothing.
            if (m_entities == null)
                return;

            CreateLinksCommand createLinkCommand = new CreateLinksCommand(m_customObject, m_entities);
            createLinkCommand.Execute();

            // The delete request is built from the same entity list and runs through the shared
            // request executor on the current vault connection.
            DeleteLinks deleteLinksRequest = new DeleteLinks(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, m_entities);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(deleteLinksRequest);

            // The service maps each entity, and its LinkInfo.Parent, back to the explorer objects
            // shown for them, so the explorer can drop the entry from its old location; entities
            // with no explorer object are not reported.
            var service = ExplorerApp.Instance.Services.Get<Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService>();

            // notify the move to system
            foreach (IEntity entity in m_entities)
            {
                if (entity == null)
                    continue;

                IExplorerObject oldObject = service.GetExplorerObject(entity);
                IExplorerObject oldParentObject = null;
                if (entity.LinkInfo != null && entity.LinkInfo.Parent != null)
                    oldParentObject = service.GetExplorerObject(entity.LinkInfo.Parent);

                // remove the objects!
                if (oldObject != null)
                    context.ChangeList.OnRemoval(oldObject, oldParentObject);
            }

        }

        /// <summary>
        /// Always visible and enabled; which commands are offered was already decided from
        /// CanDrop's result.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }

    /// <summary>
    /// Adds the entities as links under the target custom entity and marks the target and the
    /// entities for update.
    /// </summary>
    class CreateLinksCommand : ExplorerCommand
    {
        private CustomEntityExplorerObject m_customObject;
        private List<IEntity> m_entities;

        public CreateLinksCommand(CustomEntityExplorerObject customObject, List<IEntity> entities)
        {
            m_customObject = customObject;
            m_entities = entities;
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // A null list, as used by the popup's cancel entry, returns before any request is
            // sent.
            if (m_entities == null)
                return;

            RequestWrapper.AddCustomEntityLinksRequestWrapper(m_customObject.CustomEntity, m_entities);

            // Marks the target custom entity in the change list so its view is refreshed after the
            // links are added.
            m_customObject.CustomEntity.AddToUpdateList(context.ChangeList, true);

            // although we likely won't have conflicts, this might happen due to weird conditions
            // so for every entity in the "will-be" list, let's mark for update..
            foreach (var entity in m_entities)
            {
                // Only entities that are also explorer objects can be marked for update; the
                // others are skipped.
                var explorerObject = entity as IExplorerObject;
                if (explorerObject != null)
                    context.ChangeList.OnUpdate(explorerObject, false);
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }
}
