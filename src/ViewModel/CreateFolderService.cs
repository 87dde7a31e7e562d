using System.Windows.Forms;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Creates a folder through the create-folder dialog.
    /// </summary>
    public class CreateFolderService : ICreateFolderService
    {
        public DocFolder CreateFolder(DocFolder parentFolder, FolderTypeToCreate folderType, string title, string defaultName)
        {
            if (!AddFolder.IsValidCreationContext(parentFolder, folderType))
                return null;

            AddFolder model = new AddFolder(parentFolder, folderType);
            using (CreateFolderForm dlg = new CreateFolderForm(model.CreatingLibrary))
            {
                if (!string.IsNullOrEmpty(title))
                    dlg.Text = title;
                dlg.Folder = defaultName ?? string.Empty;

                // The dialog itself refuses empty names and names with forbidden characters.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return null;

                return model.Create(dlg.Folder);
            }
        }
    }
}
