/*
 * Shows a list of auxiliary file objects in a read-only grid. The constructor builds the grid and
 * wraps it in a GridDriver. SetAuxFiles then rebuilds the grid contents: it sets a provider whose
 * property editor is this control, adds the objects, hides the "Pinned{Internal}" column,
 * renumbers the remaining columns and applies the state. The ActiveControlObject members hand out
 * parts of the same driver, and the IPropertyEditor members refuse every edit.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using DevExpress.XtraEditors;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Common.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This class is for displaying different objects in a grid control
	/// </summary>
	public class AuxFilesControl : System.Windows.Forms.UserControl, ActiveControlObject, IPropertyEditor
	{
        /// <summary>
        /// Built in InitializeComponent with m_auxFilesGridView as its main view; the Control
        /// property returns this grid rather than the user control itself.
        /// </summary>
        private DevExpress.XtraGrid.GridControl m_auxFilesGrid;
		private DevExpress.XtraGrid.Views.Grid.GridView m_auxFilesGridView;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The aux files to show
        /// </summary>
        private ArrayList m_auxFiles;

        /// <summary>
        /// Created in the constructor and reused by every SetAuxFiles call; CommandProviders,
        /// Customizer and GridDriver all read from it.
        /// </summary>
        private Connectivity.Explorer.Framework.GridDriver m_gridOptions;
        public const string SERVICE_NAME = "AuxFileForm"; 

		private PropertyProvider m_provider;

		ExplorerSelectionSet m_selectionSet;

		public AuxFilesControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Must follow InitializeComponent, because m_auxFilesGrid is still null until that
            // call creates it.
            m_gridOptions = new GridDriver(m_auxFilesGrid, SERVICE_NAME);
		}

        /// <summary>
        /// Replaces the stored list and rebuilds the whole data source on each call.
        /// </summary>
        public void SetAuxFiles(ArrayList auxFiles)
        {
            m_auxFiles = auxFiles;
            CreateDataSource();
        }

		private void CreateDataSource()
		{
            // The provider is read-only, which matches IsPropertyEditable and ValidatePropertyEdit
            // below, both of which return false.
            PinnedFileVersionObjectTypePropertyProvider provider = new PinnedFileVersionObjectTypePropertyProvider(null, true);
            provider.ReadOnly = true;
			
			// Let this control have the ability to edit properties in the grid
			provider.PropertyEditor = this;
			m_provider = provider;

            // The context is set before objects are added, and Apply runs only after the column
            // state has been adjusted.
            m_gridOptions.SetContext(m_provider, null, true);

            // Add the objects
            m_gridOptions.AddObjects(m_auxFiles);

			BaseDevExpressCustomizer baseDX = m_gridOptions.Customizer;

			// add the state info to the columns
			GridState.GridColumns columns = baseDX.State.Columns;

			// Hard code the pinned column to not appear
			bool found = false;
			// Only the first column with this key is hidden, because the loop breaks on the first
			// match; an Index of -1 marks a column as not shown.
			foreach( GridState.GridColumnData data in columns )
			{
				if ( data.PropertyKey == "Pinned{Internal}" )
				{
					data.Index = -1;
					found = true;
					break;
				}
			}

			if ( found )
			{
				// fix up the indexes now that we know the pinned is gone
				int cnt = 0;
				// Visible columns get consecutive indexes in collection order, and columns already
				// at -1 stay hidden. Example: Name 0, Pinned 1, Version 2 become Name 0, Pinned
				// -1, Version 1.
				foreach( GridState.GridColumnData data in columns )
				{
					if ( data.Index != -1 )
					{
						data.Index = cnt;
						cnt++;
					}
				}
			}

			// Pushes the adjusted column state and the added objects to the grid.
			m_gridOptions.Apply();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Connectivity.Explorer.Document.AuxFilesControl));
            this.m_auxFilesGrid = new DevExpress.XtraGrid.GridControl();
            this.m_auxFilesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.m_auxFilesGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_auxFilesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_auxFilesGrid
            // 
            resources.ApplyResources(this.m_auxFilesGrid, "m_auxFilesGrid");
            // 
            // m_auxFilesGrid.EmbeddedNavigator
            // 
            this.m_auxFilesGrid.EmbeddedNavigator.Name = "";
            this.m_auxFilesGrid.MainView = this.m_auxFilesGridView;
            this.m_auxFilesGrid.Name = "m_auxFilesGrid";
            this.m_auxFilesGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_auxFilesGridView});
            // 
            // m_auxFilesGridView
            // 
            this.m_auxFilesGridView.GridControl = this.m_auxFilesGrid;
            resources.ApplyResources(this.m_auxFilesGridView, "m_auxFilesGridView");
            this.m_auxFilesGridView.Name = "m_auxFilesGridView";
            this.m_auxFilesGridView.OptionsNavigation.UseTabKey = false;
            this.m_auxFilesGridView.OptionsSelection.MultiSelect = true;
            this.m_auxFilesGridView.OptionsView.ShowGroupedColumns = true;
            this.m_auxFilesGridView.OptionsView.ShowGroupPanel = false;
            // 
            // AuxFilesControl
            // 
            this.Controls.Add(this.m_auxFilesGrid);
            this.Name = "AuxFilesControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_auxFilesGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_auxFilesGridView)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region ActiveControlObject Members

		public Connectivity.Explorer.Framework.CommandProviderSet CommandProviders
		{
            get
            {
                return m_gridOptions.DefaultProviderSet;
            }
		}

		public Control Control
		{
            get
            {
                return m_auxFilesGrid;
            }
		}

		public ICustomizer Customizer
		{
            get
            {
                return m_gridOptions.Customizer;
            }
		}
		public ExplorerSelectionSet SelectionSet
		{
			get
            {
                return m_selectionSet;
            }
		}

		#endregion

		#region IPropertyEditor Members

        public void InitializePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, BaseEdit editor)
		{
		}
        /// <summary>
        /// Always false, so no cell in this grid can be edited.
        /// </summary>
        public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
		{
			return false;
		}
        public bool ValidatePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object editValue, ref string errorText)
		{
			return false;
		}
        public void UpdateDisplayValue(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, ref object editValue)
		{
		}

		#endregion

        /// <summary>
        /// Exposes the same driver that the ActiveControlObject members use.
        /// </summary>
        public GridDriver GridDriver
        {
            get
            {
                return m_gridOptions;
            }
        }
	}
}
