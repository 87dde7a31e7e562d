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
        Warning
    }
}
