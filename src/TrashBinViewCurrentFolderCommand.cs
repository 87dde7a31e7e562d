using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// TrashBinViewCurrentFolderCommand - Show current folder for selected item
    /// </summary>
    public class TrashBinViewCurrentFolderCommand : ExplorerCommand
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
            // The command is both hidden and disabled, so it can never be invoked from a menu,
            // whatever the selection.
            commandState.Visible = false;
            commandState.Enabled = false;
        }
    }
}
