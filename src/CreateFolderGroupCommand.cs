namespace Connectivity.Explorer.Document {
    using Connectivity.Explorer.Framework;
    using Connectivity.Common;
    using System;
    using Connectivity.Explorer.Document.ViewModel;
    using Connectivity.Application.VaultBase;

    /// <summary>
    /// Chooses the kind of folder to create from the selected folder: a library folder inside a
    /// library folder, and a normal folder otherwise.
    /// </summary>
    [NavEnvironment(Type = typeof(DocFolder))]
    public class CreateFolderGroupCommand : ExplorerCommand {
        public override void OnExecute(ExplorerCommandContext context) {
            base.OnExecute(context);

            //Make sure DocFolder is selected in current context.
            DocFolder selectedDocFolder = AddFolder.GetSelectedDocFolder(context.NavSelectionSet);
            // Does nothing when no DocFolder is selected, which is why OnUpdate can leave the
            // command enabled.
            if (selectedDocFolder == null) {
                return;
            }

            //If the selected folder is library folder, then create a new library folder;
            //Otherwise, create a new normal folder.
            if ( selectedDocFolder.Folder.IsLibrary )
            {
                new CreateLibraryFolderCommand().Execute();
            } else {
                new CreateNormalFolderCommand().Execute();
            }
        }


        /// <summary>
        /// With no connection, Visible is left as it was. With a connection, it follows the
        /// connected state.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState) {
            //We only want the action to be enabled always failure handling is in the OnExecute
            commandState.Enabled = true;
            if (ConnectionManager.Instance.Connection != null) {
                commandState.Visible = ConnectionManager.Instance.Connection.IsConnected;
            }
        }
    }

    [NavEnvironment(Type = typeof(DocFolder))]
    public class CreateNormalFolderCommand : CreateFolderCommand {
        public CreateNormalFolderCommand() : base() { }
        public CreateNormalFolderCommand(string param) : base(param) { }
    }

    [NavEnvironment(Type = typeof(DocFolder))]
    public class CreateLibraryFolderCommand : CreateFolderCommand {
        /// <summary>
        /// Same as the base command, except that the folder type to create is set to Library.
        /// </summary>
        public CreateLibraryFolderCommand() {
            m_createType = FolderTypeToCreate.Library;
        }

        public CreateLibraryFolderCommand(string param) : base(param) {
            m_createType = FolderTypeToCreate.Library;
        }
    }
}
