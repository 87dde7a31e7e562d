/*
 * Enables the properties command only when one entity is selected and a properties service is
 * registered for that entity's server entity class id. On execute, it forwards the context to the
 * service cached during the last update.
 */
using System;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.Services;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    public class PropertiesCommand : ExplorerCommand
    {
        /// <summary>
        /// Cached by OnUpdate when it finds a service, so OnExecute depends on OnUpdate having run
        /// for the current selection first.
        /// </summary>
        private IPropertiesCommandService m_service;

        public override void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet == null || selectionSet.Objects.Count < 1)
                return;

            if (m_service != null)
                m_service.OnExecute(context);
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = false;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            if (selectionSet == null || selectionSet.Objects.Count != 1)
                return;

            IExplorerObject BaseExplorerObj = context.CurrentSelectionSet.Objects[0] as IExplorerObject;

            IEntity Ent = BaseExplorerObj.ContainedObject as IEntity;
            if (Ent == null)
                return;

            // Services are looked up by entity class id; a class with no registered service leaves
            // the command disabled.
            IPropertiesCommandService service = CommonApp.Instance.Services.Get<IPropertiesCommandService, string>(Ent.ServerEntityClassId);

            if (service == null)
                return;

            commandState.Enabled = true;
            m_service = service;
        }
    }
}
