/*
 * Decides how file entities look and behave in a relationship grid. Entities with an unsuppressed
 * restriction from the EntityRestrictionManager are drawn in red and get the restriction message
 * as their tooltip. Cloaked files and design visualization files have their check box locked and
 * start unchecked. Configuration factories, configuration members and design substitutes get short
 * image codes, while the supported views and relationship features are fixed.
 */
using System;
using System.Linq;
using System.Drawing;

using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Services.Document;
using Connectivity.Services.Document.Common;
using Connectivity.Common.Utils;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
    public class SimpleFileLookAndFeelCustomizer : IEntityLookAndFeelCustomizer
    {
        /// <summary>
        /// A single instance with all features enabled is shared by every customizer and returned
        /// from GetSupportedRelationshipFeatures.
        /// </summary>
        private static RelationshipFeatures s_supportedRelationshipFeatures = new RelationshipFeatures(ERelationshipFeatures.All);

        protected EntityRestrictionManager m_restrictionManager;

        public SimpleFileLookAndFeelCustomizer(EntityRestrictionManager restrictionManager)
        {
            m_restrictionManager = restrictionManager;
        }

        // Implements ILookAndFeelCustomizer
        public virtual void CustomizeAppearance(IEntity entity, bool isFileFocused, AppearanceObject appearance, RelationshipGridColumn column)
        {
            // A suppressed restriction, or no restriction at all, leaves the appearance as the
            // grid set it.
            EntityRestrictionManager.EntityRestriction restriction = m_restrictionManager.GetRestriction(entity);
            if (restriction != null && restriction.Suppressed == false)
            {
                appearance.ForeColor = Color.Red;
            }
        }
        
        public virtual string GetToolTip(IEntity entity)
        {
            EntityRestrictionManager.EntityRestriction restriction = m_restrictionManager.GetRestriction(entity);
            if (restriction != null && restriction.Suppressed == false)
            {
                return restriction.RestrictionMessage;
            }

            return string.Empty;
        }

        /// <summary>
        /// Locked exactly when GetInitialCheckState returns false, so such files stay unchecked;
        /// entities that are not file versions are never locked and start checked.
        /// </summary>
        public virtual bool IsCheckStateLocked(IEntity entity)
        {
            var file = entity as Connectivity.Services.Document.FileVersion;
            if (file != null)
            {
                if (file.File.Cloaked || IsDesignVisualization(entity))

                    return true;
            }
            return false;
        }

        public virtual bool GetInitialCheckState(IEntity entity)
        {
            var file = entity as Connectivity.Services.Document.FileVersion;
            if (file != null)
            {
                if (file.File.Cloaked || IsDesignVisualization(entity))
                    return false;
            }
            return true;
        }

        public virtual bool IsDesignVisualization(IEntity entity)
        {
            var file = entity as Connectivity.Services.Document.FileVersion;
            return (file != null && file.FileClass == Autodesk.Connectivity.WebServices.FileClassification.DesignVisualization);
        }

        /// <summary>
        /// Returns null for entities that are not file versions and for any other classification.
        /// Example: a ConfigurationMember whose name Path.IsAssembly accepts gives "CMA", otherwise
        /// "CMP"; a DesignSubstitute gives "DS" whatever its name.
        /// </summary>
        public virtual String GetImageCode(IEntity entity)
        {
            string imageLetters = null;
            var file = entity as Connectivity.Services.Document.FileVersion;

            if (file != null)
            {
                bool bIsAssembly = Path.IsAssembly(file.Name);

                if (file.FileClass == Autodesk.Connectivity.WebServices.FileClassification.ConfigurationFactory)
                    imageLetters = (bIsAssembly ? "CFA" : "CFP");

                else if (file.FileClass == Autodesk.Connectivity.WebServices.FileClassification.ConfigurationMember)
                    imageLetters = (bIsAssembly ? "CMA" : "CMP");

                else if (file.FileClass == Autodesk.Connectivity.WebServices.FileClassification.DesignSubstitute)
                    imageLetters = "DS";
            }

            return imageLetters;
        }

        public virtual EViewOptions GetSupportedViewOptions()
        {
            // Details, large and small icons are offered, with SelectedByDefault also set.
            return EViewOptions.Details | EViewOptions.LargeIcon | EViewOptions.SelectedByDefault | EViewOptions.SmallIcon;
        }

        #region ILookAndFeelCustomizer Members

        /// <summary>
        /// Stored for callers to set and read; nothing in this class uses it.
        /// </summary>
        public bool IsThemed { get; set; }

        public virtual RelationshipFeatures GetSupportedRelationshipFeatures()
        {
            return s_supportedRelationshipFeatures;
        }

        #endregion ILookAndFeelCustomizer Members
    }
}
