using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// TrashBinViewAllCommand - helper commands for attaching to the right click menu items in the navigation ares trash bin tree.
    /// </summary>
    public class TrashBinViewAllCommand : ExplorerCommand
    {
        /// <summary>
        /// Update the command state so that the command is hidden and disabled.
        /// </summary>
        /// <param name="context" type="ExplorerCommandContext">
        /// <para>The explorer command context.</para>
        /// </param>
        /// <param name="commandState" type="ExplorerCommand.CommandState">
        /// <para>The override state of the command.</para>
        /// </param>
        public override void OnUpdate(ExplorerCommandContext context,
                                                ref ExplorerCommand.CommandState commandState)
        {
            // The command is kept registered so menu items can attach to it, but it is always
            // hidden and disabled.
            commandState.Visible = false;
            commandState.Enabled = false;
        }
    }
}
