namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Which related files have their state reset around a rename.
    /// </summary>
    public enum PluginStateChangeAction
    {
        None, // Not Determined; Default.
        ResetParents, // Walk to all parents to reset code state before rename
        ResetChildren, // Check-up all children to reset all code state after a rename
        PromoteDocAction, DemoteDocAction
    }
}
