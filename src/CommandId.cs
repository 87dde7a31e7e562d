 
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
    }
}
