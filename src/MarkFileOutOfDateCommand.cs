/*
 * Delegates OnExecute and OnUpdate for file and file-version selections to a MarkFileCommandHelper
 * built with true. Its one difference from MarkFileCurrentCommand is that the other passes false.
 */
using Connectivity.Application.VaultBase;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Connectivity.Foundation;
using Connectivity.Services.Document;
using System;
using Autodesk.Connectivity.WebServices;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    public class MarkFileOutOfDateCommand : ExplorerCommand
    {
        /// <summary>
        /// A single static helper serves every instance of this command, so any state it keeps is
        /// shared across them.
        /// </summary>
        private static MarkFileCommandHelper s_markFileCommandHelper = new MarkFileCommandHelper(true);

        public MarkFileOutOfDateCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            s_markFileCommandHelper.OnExecute(context);
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            s_markFileCommandHelper.OnUpdate(context, ref commandState);
        }
    }
}
