/*
 * Creates links to the given entities inside a target folder, then selects and refreshes that
 * folder in the navigation tree. The link request runs inside an EntityCurrencyChangeDispatcher
 * scope, and the navigation update only happens after that scope is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Explorer.Foundation.Utils;

namespace Connectivity.Explorer.Document
{
    internal class CreateLinkCommand : ExplorerCommand
    {
        public CreateLinkCommand(Connectivity.Services.Document.Folder targetFolder, List<IEntity> entities)
        {
            TargetFolder = targetFolder;
            Entities = entities;
        }

        private Connectivity.Services.Document.Folder TargetFolder { get; set; }
        private List<IEntity> Entities { get; set; }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // The using scope covers only the link request, so the dispatcher is disposed before
            // the selection and refresh calls below.
            using (new EntityCurrencyChangeDispatcher())
                RequestWrapper.AddFolderLinksRequestWrapper(TargetFolder, Entities);

            // Despite links being created, the EntityCurrencyChangeDispatcher prevents an event from being
            // broadcast that would cause a refresh, so we call it manually:

            ExplorerApp.Application.ExplorerForm.NavigationControl.SetSelection(new DocFolder(TargetFolder), null);
            // The refresh runs after SetSelection, so it happens with the target folder already
            // selected.
            ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();

        }

        /// <summary>
        /// The command stays visible and enabled whatever the context or selection.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }
}
