/*
 * Defines a command that is shown but never enabled, and whose execute handler does nothing.
 */
using Connectivity.Explorer.Framework;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Connectivity.Request.Foundation.Requests;
using Connectivity.ClientShared.Doc.Presentation.API;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Services.Job;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    public class DeleteCustomEntityMasterCommand : ExplorerCommand
    {
        
        public DeleteCustomEntityMasterCommand()
        {
        }

        /// <summary>
        /// The body is empty, so running the command has no effect; OnUpdate keeps it disabled.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)  
        {
        
        }

        /// <summary>
        /// Unlike the other delete command, this one does not call base.OnUpdate, so only the two
        /// flags below are set.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = false;
        }
    }

}
