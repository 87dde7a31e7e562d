 
namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Command identifiers.
    /// </summary>
    public enum CommandId
    {
        ChangeCategory,
        CopyDesign,
        CheckIn,
        EditProperties,
        SynchronizeProperties,
        ChangeLifeCycleDef,
        ChangeLifeCycleState,
        ModifyAttachments,
        Move,
        MoveFolder,
        Rename,
        RenameFolder,
        Replace,
        ChangeRevisionScheme,
        ReviseRevision,
        // The property commands under the file command names: synchronizing properties, and
        // updating them from an edit.
        FILE_SYNCPROP = SynchronizeProperties,
        FILE_UPDATERT = EditProperties,
    }
}
