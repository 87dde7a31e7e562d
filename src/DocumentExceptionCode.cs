namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Document-User specific error codes.
    /// </summary>
    public enum DocumentExceptionCode
    {
        RestoreRestriction = 100,   // can't restore object
        /// <summary>
        /// Numbered 101, one after RestoreRestriction.
        /// </summary>
        CheckoutFileResctriction,  // can't checkout object.
    }
}
