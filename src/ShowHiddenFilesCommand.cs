/*
 * Toggles the global hidden-file visibility setting between Hidden and Normal. After each change
 * FolderViewControl's data is cleared, so the folder view does not keep showing results built
 * under the old setting. OnUpdate shows the command checked while the setting is Hidden.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This command has the user to decide whether files with the hidden attribute
    /// would be displayed in the File View windows or not.
    /// </summary>
    public class ShowHiddenFilesCommand : ExplorerCommand
    {
        public ShowHiddenFilesCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            Connectivity.Services.Document.File.Attributes hiddenFilesVis = HiddenFilesVisibility.Setting;

            // Only Hidden switches to Normal; any other value, Normal included, switches to
            // Hidden.
            if (hiddenFilesVis == Connectivity.Services.Document.File.Attributes.Hidden)
            {
                HiddenFilesVisibility.Setting = Connectivity.Services.Document.File.Attributes.Normal;
            }
            else
            {
                HiddenFilesVisibility.Setting = Connectivity.Services.Document.File.Attributes.Hidden;
            }

            FolderViewControl.ClearData();
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // With no navigation selection, the command state is left exactly as it was passed in.
            if (null == context.NavSelectionSet)
            {
                return;
            }

            commandState.Visible = true;
            commandState.Enabled = true;
            commandState.Checked = HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Hidden;
        }
    }
}
