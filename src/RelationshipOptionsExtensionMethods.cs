/*
 * Turns RelationshipOptions flags into the parent and child FileAssociationTypeEnum values that
 * association requests take, and offers Test, an any-of-these-flags check on the same enum.
 */
using Connectivity.Services.Document;
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    public static class RelationshipOptionsExtensionMethods
    {
        public static void ConvertToFileAssocType(this RelationshipOptions relationshipOptions, out FileAssociationTypeEnum parentAssocType, out FileAssociationTypeEnum childAssocType)
        {
            // Both outputs start at None, so any flag that is not set leaves its side at None.
            parentAssocType = FileAssociationTypeEnum.None;
            childAssocType = FileAssociationTypeEnum.None;

            bool includeParents = relationshipOptions.HasFlag(RelationshipOptions.IncludeParents);
            bool includeAttachments = relationshipOptions.HasFlag(RelationshipOptions.IncludeAttachments);
            bool includeDependents = relationshipOptions.HasFlag(RelationshipOptions.IncludeDependents);

            if (includeParents)
                parentAssocType = FileAssociationTypeEnum.All;

            // The child type is chosen by priority: both flags give All, only IncludeDependents
            // gives FileToFile, only IncludeAttachments gives FileToLink, and neither leaves None.
            if (includeAttachments && includeDependents)
            {
                childAssocType = FileAssociationTypeEnum.All;
                return;
            }
            if (includeDependents)
            {
                childAssocType = FileAssociationTypeEnum.FileToFile;
                return;
            }
            if (includeAttachments)
            {
                childAssocType = FileAssociationTypeEnum.FileToLink;
            }
        }

        /// <summary>
        /// True when any of the given flags is set, whereas HasFlag needs all of them; with only
        /// IncludeParents set, Test(IncludeParents | IncludeDependents) is true, and flags of zero
        /// always give false.
        /// </summary>
        public static bool Test(this RelationshipOptions relationshipOptions, RelationshipOptions flags)
        {
            return (relationshipOptions & flags) != 0;
        }
    }
}
