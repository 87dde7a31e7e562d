namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// How strongly a restriction affects an operation, from none to warning.
    /// </summary>
    public enum RestrictionType
    {
        None,
        /// <summary>provide information to the user...</summary>
        /// <comment>the user can decide whether to proceed.</comment>
        Information,
        /// <summary>Tells the user they can not preform the action or are exposing him to risk...</summary>
        /// <comment>the user should stop now...</comment>
        Warning,
        // The reasons a file version cannot be purged, as the server's purge restriction codes
        // give them (PurgeRestriction casts its Code to this type): the latest version, a parent
        // that uses it, a label on it and a link to it keep their code's number.
        NoRestriction = None,
        PurgeActiveVersionRestriction = 1,
        PurgeParentRestriction = 2,
        PurgeStateRestriction = 5,
        PurgeLinkedItemRestriction = 6,
        PurgeAttachedItemRestriction = 7,
        PurgeCheckOutRestriction = 8
    }
}
