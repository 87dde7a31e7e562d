/*
 * Adds a shortcut to the shortcut manager for one selected folder, file or file version. OnUpdate
 * sets visibility by product edition and enables the command when exactly one folder, file or file
 * version is selected; the admin subclass also needs admin permission from the shortcut manager.
 * OnExecute turns the selection into a folder and an optional file, shows an error for a cloaked
 * item, and adds a shortcut that is marked distributed only for the admin subclass. The VB
 * subclass reverses the edition rule: it hides itself on Professional and Office and sets the
 * shared isVbCommand flag before calling the base OnUpdate.
 */
using System;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Command class that adds a shortcut for the selected object to the Shortcut Manager.
    /// </summary>
    [AssociatedObjectTypeAttribute(Type = typeof(FileExplorerObject))]
    [AssociatedObjectTypeAttribute(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectTypeAttribute(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class CreateShortcutCommand : ExplorerCommand
    {
        /// <summary>
        /// Only CreateShortcutVBCommand.OnUpdate sets this to true, just before it calls the base
        /// OnUpdate, so the base skips its edition check. Nothing resets it.
        /// </summary>
        protected bool isVbCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        public CreateShortcutCommand()
        {
            // Both derived classes run this base constructor, so the setting applies to the admin
            // and VB commands as well.
            this.UsesNavContainment = true;
        }

        /// <summary>
        /// Sets the command state (GRAYED/ENABLED/REMOVED)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="commandState"></param>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // A non-VB command (plain or admin) stays visible only on Professional or Office. On
            // other editions it is hidden and disabled.
            if (!isVbCommand && !Connectivity.Explorer.Framework.ExplorerApp.IsVaultProfessional && !Connectivity.Explorer.Framework.ExplorerApp.IsVaultOffice)
            {
                commandState.Visible = false;
                commandState.Enabled = false;
                return;
            }

            commandState.Visible = true;
            // With no selection set, or with zero or several objects, the method returns with
            // Visible true and Enabled left at the value it came in with.
            if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count != 1) return;

            IExplorerObject explorerObject = context.CurrentSelectionSet.GetSingleSelection();
            // CustomEntityExplorerObject is named in the class attributes but not here, so Enabled
            // is not set for it.
            if (explorerObject is DocFolder ||
                explorerObject is FileExplorerObject ||
                explorerObject is FileVersionExplorerObject)
            {
                // The admin subclass is enabled only when the shortcut manager reports admin
                // permission. The plain and VB commands are always enabled here.
                commandState.Enabled = this is CreateAdminShortcutCommand ? 
                    ExplorerApp.ShortcutMgr.HasAdminPermission : true;
            }
        }

        /// <summary>
        /// Executes the add shortcut control.
        /// </summary>
        /// <param name="context"></param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            Connectivity.Services.Document.Folder folder = null;
            Connectivity.Services.Document.File file = null;
            // With no single selection the method returns without a message and adds nothing.
            if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.GetSingleSelection() == null) return;
            IExplorerObject explorerObject = context.CurrentSelectionSet.GetSingleSelection();
            if (explorerObject is DocFolder)
            {
                folder = (explorerObject as DocFolder).Folder;
            }
            else if (explorerObject is FileExplorerObject || explorerObject is FileVersionExplorerObject)
            {
                // For a file or file version, this fills both the file and its parent folder
                // through out parameters. For a DocFolder, file stays null.
                Connectivity.Common.Utilities.GetSingleSelectedFileAndParentFolder(context, true, out file, out folder);
            }
            else
                return;

            // A cloaked file is checked before its folder, so the file error is shown first and
            // nothing is added.
            if (file != null && file.Cloaked == true)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.fileIsInaccessible, Resource.errorDlgTitle);
                return;
            }

            // Other object types return before this point; a missing folder adds nothing.
            if (folder == null) return;
            if (folder.Cloaked == true)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.folderIsInaccessible, Resource.errorDlgTitle);
                return;
            }

            // For a folder selection file is null, so the shortcut refers only to the folder. For
            // a file selection it pairs the parent folder with the file.
            Shortcut shortcut = new Shortcut(new DocFolder(folder), file != null ? new FileExplorerObject(file) : null);
            // Only the admin subclass marks the shortcut as distributed. The plain and VB commands
            // add ordinary shortcuts.
            shortcut.IsDistributed = this is CreateAdminShortcutCommand;
            ExplorerApp.ShortcutMgr.AddShortcutNode(shortcut);
        }
    }

    /// <summary>
    /// Command class that adds a shared shortcut for the selected object to the Shortcut Manager.
    /// </summary>
    [AssociatedObjectTypeAttribute(Type = typeof(FileExplorerObject))]
    [AssociatedObjectTypeAttribute(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectTypeAttribute(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class CreateAdminShortcutCommand : CreateShortcutCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CreateAdminShortcutCommand()
        {
        }
    }

    /// <summary>
    /// Command class that adds a shortcut for the selected object to the Shortcut Manager.
    /// </summary>
    [AssociatedObjectTypeAttribute(Type = typeof(FileExplorerObject))]
    [AssociatedObjectTypeAttribute(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectTypeAttribute(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class CreateShortcutVBCommand : CreateShortcutCommand
    {
        /// <summary>
        /// Sets the command state (GRAYED/ENABLED/REMOVED)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="commandState"></param>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // This is the reverse of the base rule: the VB command is hidden exactly on the
            // editions where the plain command is shown, so only one of the two appears.
            if (Connectivity.Explorer.Framework.ExplorerApp.IsVaultOffice || Connectivity.Explorer.Framework.ExplorerApp.IsVaultProfessional)
            {
                commandState.Visible = false;
                commandState.Enabled = false;
                return;
            }

            // This must be set before the base call, or the base edition check would hide the
            // command on these editions.
            isVbCommand = true;
            base.OnUpdate(context, ref commandState);
        }
    }
}
