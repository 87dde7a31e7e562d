/*
 * String keys, one for each dialog's relationship options preference, covering the get, check-out,
 * check-in and undo-check-out dialogs and the category, state, revision and property-sync dialogs.
 */
namespace Connectivity.Explorer.Document
{
    public static class RelationshipOptionsPerferenceCategory
    {
        /// <summary>
        /// The four file-transfer dialog keys are internal, usable only inside this assembly; the
        /// rest are public.
        /// </summary>
        internal const string GetCheckoutDialog = "GetCheckout Dialog RelationshipOptions";
        internal const string CheckOutDialog = "CheckOut Dialog RelationshipOptions";
        internal const string CheckInDialog = "CheckIn Dialog RelationshipOptions";
        internal const string UndoCheckOutDialog = "UndoCheckOut Dialog RelationshipOptions";
        /// <summary>
        /// Public const values are copied into calling assemblies at compile time, so changing a
        /// value here takes effect there only after those callers are rebuilt; two keys sharing one
        /// text would also read the same preference.
        /// </summary>
        public const string ChangeFileCategoryDialog = "ChangeCategory Dialog RelationshipOptions";
        public const string ChangeCustomObjectCategoryDialog = "ChangeCustEntCategory Dialog RelationshipOptions";
        public const string ChangeFolderCategoryDialog = "ChangeFolderCategory Dialog RelationshipOptions";
        public const string ChangeCustomObjectStateDialog = "ChangeState Dialog RelationshipOptions";
        public const string ChangeFileStateDialog = "ChangeFileState Dialog RelationshipOptions";
        public const string ChangeItemStateDialog = "ChangeItemState Dialog RelationshipOptions";
        public const string ChangeFolderStateDialog = "ChangeFolderState Dialog RelationshipOptions";
        public const string ChangeFileRevisionDialog = "ChangeFileRevision Dialog RelationshipOptions";
        public const string ChangeItemRevisionDialog = "ChangeItemRevision Dialog RelationshipOptions";
        public const string SyncPropertiesDialog = "SynchronizeProperties Dialog RelationshipOptions";
        public const string ChangeItemCategoryDialog = "ChangeItemCategory Dialog RelationshipOptions";
    }
}
