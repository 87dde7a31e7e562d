using DevExpress.Utils;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Decides how a relationship grid shows each entity: its colours and font, tooltip (a
    /// warning), whether its box starts checked and may change, and which relationship features
    /// the dialog offers.
    /// </summary>
    public interface IEntityLookAndFeelCustomizer
    {
        bool IsThemed { get; set; }

        RelationshipFeatures GetSupportedRelationshipFeatures();

        void CustomizeAppearance(IEntity entity, bool isFileFocused, AppearanceObject appearance, RelationshipGridColumn column);

        /// <summary>
        /// The warning shown for the entity; empty when it has none.
        /// </summary>
        string GetToolTip(IEntity entity);

        bool IsCheckStateLocked(IEntity entity);

        bool GetInitialCheckState(IEntity entity);

        bool IsDesignVisualization(IEntity entity);

        string GetImageCode(IEntity entity);
    }

    internal static class EntityLookAndFeelCustomizerExtensions
    {
        /// <summary>
        /// The views a customizer supports; customizers that do not say (only the simple file
        /// customizer does) get details with icons.
        /// </summary>
        public static EViewOptions GetSupportedViewOptions(this IEntityLookAndFeelCustomizer customizer)
        {
            SimpleFileLookAndFeelCustomizer simple = customizer as SimpleFileLookAndFeelCustomizer;
            if (simple != null)
                return simple.GetSupportedViewOptions();
            return EViewOptions.Details | EViewOptions.Icon;
        }
    }
}
