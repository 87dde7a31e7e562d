/*
 * Builds the relationship features the file grid uses for undo checkout, starting from a fixed set
 * of flags and dropping link support when the view model given at construction does not allow it;
 * the restriction manager goes to the base class.
 */
using Autodesk.Connectivity.WebServices;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Customizes the look & feel of the different views of the FileRelationshipGrid
    /// </summary>
    public class UndoCheckOutFileLookAndFeelCustomizer : CheckInForm.FileLookAndFeelCustomizer
    {
        /// <summary>
        /// Read on every call to GetSupportedRelationshipFeatures, so the flags reflect the view
        /// model at that moment.
        /// </summary>
        private Connectivity.Explorer.Document.ViewModel.UndoCheckOut m_viewModel;

        public UndoCheckOutFileLookAndFeelCustomizer(ViewModel.UndoCheckOut viewModel, EntityRestrictionManager restrictionManager)
            :base(restrictionManager)
        {
            this.m_viewModel = viewModel;
        }

        public override RelationshipFeatures GetSupportedRelationshipFeatures()
        {
            // Inside the parentheses & binds tighter than |, so the two mask flags are intersected
            // first and RefreshView is then added to the result.
            ERelationshipFeatures implicitFeatures = ERelationshipFeatures.IncludeDependants |
                                                     ERelationshipFeatures.IncludeParents |
                                                     ERelationshipFeatures.SupportsLinks |
                                                     ERelationshipFeatures.ShowVisualizationFiles |
                                                     (ERelationshipFeatures.MaskSupportsCollapsingVisualizationFileLinks &
                                                      ERelationshipFeatures.MaskCollapseVisualizationFileLinks | ERelationshipFeatures.RefreshView);

            // Links stay only when both flags are true; one false flag is enough to remove them.
            bool supportLinks = m_viewModel.IsLinkContainerBased && m_viewModel.SupportsLinks;

            if (!supportLinks)
            {
                // Clears only the SupportsLinks bit and leaves every other flag as set above.
                implicitFeatures &= ~ERelationshipFeatures.SupportsLinks;
            }

            return new RelationshipFeatures(implicitFeatures);
        }
    }
}
