namespace Connectivity.Explorer.Document
{
    #region CheckIn Commands

    #region CheckSumStates of Local and Vault File

    /// <summary>
    /// Result of comparing a local file with the vault file; the numeric values are fixed
    /// explicitly.
    /// </summary>
    public enum CheckSumStates
    {
        Older = 0, //0	Local file version is older than that of the vault file
        Latest = 1, //1	Local file has the same version as that of the vault file
        Newer = 2, //2	Local file version is newer than that of the vault file
        Intederminate = 3, //3	There is something wrong in querying the signature of the local file
        Missing = 4, //4	The local file is missing in folder or sub folder
        LongName = 5 //5	The Pathname is longer than supported.
    }

    #endregion CheckSumStates of Local and Vault File

    #endregion CheckIn Commands

    #region Create Folder Type Enum

    public enum CreateFolderType
    {
        /// <summary>
        /// Folders created through commands always use Inherit.
        /// </summary>
        Inherit = 0, // 0 That is why folders created thru commands always the FolderType of Inherit
        Normal, // 1 - Means the folder exists on the filestore
        Library // 2 - Only the Vault can populate this folder via the FolderFiles method
    }

    #endregion Create Folder Type Enum

}
