using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Foundation.Currency;
using ItemCOUIEnablementCache = Connectivity.Request.Vault.Request.OffLine.Cache.ItemCOUIEnablementCache;


namespace Connectivity.Explorer.Document
{
    internal class ProjectGridState : AdvancedAnySearchGridState
    {
        public ProjectGridState()
            : base()
        {
            // Keys must match column names added in Reset. EntityType gets a custom sort and Name
            // a natural sort, so "File2" sorts before "File10".
            GridState.ColumnMetaData meta = new GridState.ColumnMetaData();
            meta.IsSortCustom = true;
            base.ColumnSetupInfo.Add("EntityType", meta);

            meta = new GridState.ColumnMetaData();
            meta.UseNaturalSort = true;
            base.ColumnSetupInfo.Add("Name", meta);

            // Specify the column that will be displayed in the content and preview text of the tool tip for each row.
            PreviewColumn = "Comment";
            // Tooltips show at most three lines of the Comment value.
            PreviewLineCount = 3;

            ManagedUpdate = true;
        }

        public override void Reset()
        {
            // The base reset runs first, so the column list and resize setting below replace
            // whatever it set.
            base.Reset();
            AutoColumnResize = true;

            // Set up column parameters.
            bool isManufacturing =  VaultConnectionManager.IsProductSupported(ConnectionManager.Instance.Connection, VaultConnectionManager.VaultProducts.Manufacturing);
            bool isWorkgroup = VaultConnectionManager.IsProductSupported(ConnectionManager.Instance.Connection, VaultConnectionManager.VaultProducts.Workgroup);
            
            // Executed synchronously here because its Result is read further down to decide the
            // category and compliance columns.
            var getClientService = new GetPropertyServiceSupportedFeatures(ConnectionManager.Instance.Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getClientService);

            // Clearing first keeps a repeated Reset from adding the same columns twice.
            this.Columns.Clear();
            this.Columns.Add("File!VaultStatus");
            this.Columns.Add("EntityIcon");
            this.Columns.Add("Name");
            this.Columns.Add("File!VaultStatusModifier");

            if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("File Lifecycle"))
            {
                this.Columns.Add("State");
            }

            if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions"))
            {
                this.Columns.Add("Revision");
            }

            // Vault Workgroup customers don't use vault designated user names
            // and don't care about check-in date
            if (!isWorkgroup)
            {
                // User Id of the file owner
                this.Columns.Add("CreateUserName");
                // Check-in date of the latest version
                this.Columns.Add("CheckInDate");
                // Check-in comment of the latest version
                this.Columns.Add("Comment");
            }

            // Let's add the category glyph to the grid in case the Vault supports categories.
            if (getClientService.Result.PropertyConfig.SupportsCategories)
            {
                this.Columns.Add("CategoryGlyph");
            }

            if (getClientService.Result.PropertyConfig.SupportsConstraints)
            {
                this.Columns.Add("Compliance");
            }

            // Needs both the Manufacturing product and item enablement. Either one alone adds no
            // column.
            if (isManufacturing && ItemCOUIEnablementCache.Instance.ItemEnabled)
            {
                this.Columns.Add("ItemLinked");
            }
            // Rows are grouped by EntityType, whose custom sort is set in the constructor.
            this.Groupings.Add("EntityType", true);
        }
    }
}
