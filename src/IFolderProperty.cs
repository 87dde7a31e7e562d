using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A tab of the folder properties dialog. TabManager holds these tabs under
    /// typeof(IFolderProperty); the dialog hands each the folder's properties, asks whether it
    /// shows, whether the dialog may close, and has it commit on OK.
    /// </summary>
    public interface IFolderProperty
    {
        bool Visible { get; }

        bool ValidateToDismiss { get; }

        void InitializeControl(FolderProperties folderPropertiesViewModel);

        void UpdateInformation(ref bool isOk);
    }
}
