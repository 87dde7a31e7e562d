namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Which access control list decides what is displayed for an object.
    /// </summary>
    public enum DisplayACL
    {
        ObjectBasedACL = 0, // Based on the object itself;
        SystemACL = 1, // System folder, such as server view or RECYCLE BIN
        OverrideACL = 2, // as if the user had admin privilege, primarily used 
                         // to query relations by the app.  This allows the caller
                         // to obtaining the datafile information using checkout privilege.
    }
}
