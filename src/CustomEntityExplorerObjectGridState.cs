/*
 * Sets up the explorer grid columns for custom entity objects. The constructor stores per-column
 * metadata in ColumnSetupInfo: fixed-width glyph columns with their image lists, and a naturally
 * sorted Name column. Reset then builds the default visible column list. The customizable subclass
 * empties that list after the base Reset and lets subscribers of a static event fill it, keeping
 * automatic column resizing off.
 */
using System;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// An implementation of GridState for custom entity objects grid
    /// </summary>
    public class BaseCustomEntityGridState : GridState
    {
        /// <summary>
        /// Shared pixel width for every glyph column registered in the constructor; because it is a
        /// mutable static read at construction, changing it affects only states created afterwards.
        /// </summary>
        public static int ICON_COLUMN_WIDTH = 20;

        /// <summary>
        /// Trivial constructor.
        /// </summary>
        public BaseCustomEntityGridState()
        {
            PreviewLineCount = 3;

            // ColumnMetaData is a reference type stored in ColumnSetupInfo, so each column below
            // needs its own new instance; reusing one would make every column share the last
            // settings written.
            GridState.ColumnMetaData metaData = null;

            metaData = new GridState.ColumnMetaData();
            metaData.FixedWidth = BaseCustomEntityGridState.ICON_COLUMN_WIDTH;
            metaData.CanBeGrouped = false;
            metaData.CanBeFiltered = false;
            metaData.ExplorerImageList = new VaultStatusImageList();
            ColumnSetupInfo.Add("File!VaultStatus", metaData);

            metaData = new GridState.ColumnMetaData();
            metaData.FixedWidth = BaseCustomEntityGridState.ICON_COLUMN_WIDTH;
            metaData.CanBeGrouped = true;
            metaData.CanBeFiltered = true;
            // The entity icon column starts with an empty image list, and unlike the status,
            // category and state glyph columns it can be grouped and filtered.
            metaData.ExplorerImageList = new Connectivity.Explorer.Framework.ExplorerImageList();
            ColumnSetupInfo.Add("EntityIcon", metaData);

            metaData = new GridState.ColumnMetaData();
            metaData.FixedWidth = BaseCustomEntityGridState.ICON_COLUMN_WIDTH;
            metaData.CanBeGrouped = false;
            metaData.CanBeFiltered = false;
            // Category and state glyph columns share singleton image lists obtained through
            // Instance() instead of owning new ones.
            metaData.ExplorerImageList = Connectivity.ClientShared.Doc.Presentation.API.Utils.CategoryImageList.Instance();
            ColumnSetupInfo.Add("CategoryGlyph", metaData);

            metaData = new GridState.ColumnMetaData();
            metaData.FixedWidth = BaseCustomEntityGridState.ICON_COLUMN_WIDTH;
            metaData.CanBeGrouped = false;
            metaData.CanBeFiltered = false;
            metaData.ExplorerImageList = Connectivity.ClientShared.Doc.Presentation.API.Utils.LifeCycleStateImageList.Instance();
            ColumnSetupInfo.Add("StateGlyph", metaData);

            metaData = new GridState.ColumnMetaData();
            metaData.FixedWidth = BaseCustomEntityGridState.ICON_COLUMN_WIDTH;
            metaData.CanBeGrouped = true;
            metaData.CanBeFiltered = true;
            metaData.ExplorerImageList = new Connectivity.Explorer.Framework.ExplorerImageList();
            // Maps each compliance string to its image, so a cell whose value equals
            // ComplianceStrings.Compliant draws ComplianceImages.Compliant; seven pairs are
            // registered.
            metaData.ExplorerImageList.AddImage(ComplianceImages.Compliant, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.Compliant);
            metaData.ExplorerImageList.AddImage(ComplianceImages.NonCompliantFormat, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.NonCompliantFormat);
            metaData.ExplorerImageList.AddImage(ComplianceImages.NonCompliantWriteBack, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.NonCompliantWriteBack);
            metaData.ExplorerImageList.AddImage(ComplianceImages.NonCompliantWriteBackAndFormat, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.NonCompliantWriteBackAndFormat);
            metaData.ExplorerImageList.AddImage(ComplianceImages.Pending, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.CompliancePending);
            metaData.ExplorerImageList.AddImage(ComplianceImages.Error, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.ComplianceError);
            metaData.ExplorerImageList.AddImage(ComplianceImages.NotCalculated, Connectivity.Request.Document.Currency.PropertyValues.ComplianceStrings.NotCalculated);
            ColumnSetupInfo.Add("Compliance", metaData);

            metaData = new GridState.ColumnMetaData();
            // Name has no fixed width; it is sorted naturally and marked as custom-sorted.
            metaData.UseNaturalSort = true;
            metaData.IsSortCustom = true;
            ColumnSetupInfo.Add("Name", metaData);

            ManagedUpdate = true;
        }

        /// <summary>
        /// Default layout, in display order: vault status, entity icon, Name at 150 wide, State,
        /// category glyph, compliance.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Clearing after base.Reset keeps whatever columns the base added from being
            // duplicated by the Add calls below.
            this.Columns.Clear();

            GridState.GridColumnData colData = null;

            colData = this.Columns.Add("File!VaultStatus");
            colData = this.Columns.Add("EntityIcon");

            colData = this.Columns.Add("Name");
            colData.Width = 150;

            colData = this.Columns.Add("State");

            colData = this.Columns.Add("CategoryGlyph");

            colData = this.Columns.Add("Compliance");

            AutoColumnResize = true;
        }
    }

    /// <summary>
    /// An implementation of GridState for customer entity objects which is intended to be used in the file dialog - when explorer is programmatically hosted
    /// </summary>
    public class CustomEntityCustomizableGridState : BaseCustomEntityGridState
    {
        /// <summary>
        /// The base constructor runs first and registers the same column metadata; only automatic
        /// resizing differs.
        /// </summary>
        public CustomEntityCustomizableGridState()
        {
            AutoColumnResize = false;
        }

        /// <summary>
        /// Event used to manage resetting the grid from a plug-in location
        /// </summary>
        public static event EventHandler GridStateReset;

        /// <summary>
        /// The base Reset builds the default columns and this override discards them all, so the
        /// grid stays empty unless a GridStateReset handler adds columns; handlers get this state
        /// as sender and null event args.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.Columns.Clear();

            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException.
            if (null != GridStateReset)
            {
                GridStateReset(this, null);
            }
            // Set again because the base Reset turns automatic resizing on.
            AutoColumnResize = false;
        }
    }
}
