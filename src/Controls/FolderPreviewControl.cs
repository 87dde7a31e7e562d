/*
 * Folder preview pane that hosts one tab per page description registered for Folder and forwards
 * explorer members to the active tab's control. Activate syncs the tabs with the TabManager by
 * adding, removing and reordering pages, then populates the selected tab once for the current
 * folder. Deactivate clears those populated flags, so the next activation repopulates. The
 * description list, the description-to-control map and the populated flags are shared state keyed
 * by description, and the list must stay index-aligned with the tab pages. The selected tab index
 * is saved in the application preferences and restored when the tabs are first built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors.Filtering;


using Connectivity.Services.Document;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Foundation.Controls;
using Connectivity.Request.Foundation.Currency;

using Autodesk.DataManagement.Client.Framework.Forms;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Forms.Interfaces;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.Controls
{
    public class FolderPreviewControl : DevExpress.XtraEditors.XtraUserControl, IExplorerControl, IExplorerChild
    {
        #region User defined variables
        //Keys to store the last active tab in the application preferences
        private TabPageDescription m_activePageDesc;
        /// <summary>
        /// Folder last passed to Activate; it is null when the activated object is not a DocFolder,
        /// and then tab switches do not populate controls.
        /// </summary>
        private DocFolder m_activeFolder;
        /// <summary>
        /// Section and key in the application preferences under which the selected tab index is
        /// saved.
        /// </summary>
        private const string FOLDER_PREVIEW = "Folder Preview";
        private const string ACTIVE_TAB = "Active Tab";
        /// <summary>
        /// Set only when the control loads inside the main form; pages built later are then themed
        /// too.
        /// </summary>
        private bool m_updateTheme = false;

        #endregion

        public FolderPreviewControl()
        {
            InitializeComponent();
            this.Load += FolderPreviewControl_Load;
        }

        #region Local Event listeners

        private void FolderPreviewControl_Load( object sender, EventArgs e )
        {
            // Theming and the theme-change subscription apply only when the pane is hosted in the
            // application's main form.
            if( this.Form != Connectivity.Common.CommonApp.Instance?.MainForm )
            {
                return;
            }

            m_updateTheme = true;
            SetTheme( this, null );
            // The subscription re-themes the tab control each time the application theme changes.
            WinFormsTheme.Instance.OnApplyTheme += new EventHandler( this.SetTheme );
        }

        private void SetTheme( object sender, EventArgs e )
        {
            WinFormsTheme.Instance.ApplyThemeXtraTab( m_tabControl );
        }

        #endregion

        //Returns the active inner(tab) control
        public IExplorerControl ActiveExplorerControl
        {
            get
            {
                // Null until a tab has been selected, for example before the first Activate or
                // when no tab pages exist.
                if( m_activePageDesc == null )
                {
                    return null;
                }

                // Null when the active tab's control is not an IExplorerControl, such as a folder
                // properties page, so the forwarding members below also return null for it.
                return m_tabDescriptionToControlMap[m_activePageDesc] as IExplorerControl;
            }
        }

        #region IExplorerControl implementation

        //Returns the control itself (Base class which contains all the children controls)
        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Creates the tab pages if needed and activates the current tab for the given folder
        /// </summary>
        /// <param name="activatedObject">Activated object</param>
        public void Activate( IExplorerObject activatedObject )
        {
            // When no tab descriptions exist, nothing is shown or activated.
            if( !CreateTabPages() )
            {
                return;
            }
            this.Visible = true;

            m_activeFolder = activatedObject as DocFolder;
            // Populates the active tab only if it has not been populated since the last
            // Deactivate.
            ActiveTabControl();
        }

        /// <summary>
        /// Clears the populated state of all tabs and deactivates their controls
        /// </summary>
        public void Deactivate()
        {
            // Controls and tab pages are kept; only their populated state is reset and explorer
            // controls are deactivated.
            ClearPopulatedTabData();
        }

        public ExplorerSelectionSet SelectionSet
        {
            get 
            {
                if( this.ActiveExplorerControl == null )
                {
                    return null;
                }
                return this.ActiveExplorerControl.SelectionSet;
            }
        }


        public ISelectionProvider SelectionProvider 
        {
            get 
            {
                if( this.ActiveExplorerControl == null )
                {
                    return null;
                }
                return this.ActiveExplorerControl.SelectionProvider;
            }
        }

        /// <summary>
        /// Selection is not supported here; any callback is told false.
        /// </summary>
        public void SetSelection( IExplorerObject selection, SetSelectionCallback callback )
        {
            if( callback != null )
            {
                callback( false );
            }
        }

        public ICustomizer Customizer
        {
            get 
            {
                if( this.ActiveExplorerControl == null )
                {
                    return null;
                }
                return this.ActiveExplorerControl.Customizer;
            }
        }

        public CommandProviderSet CommandProviders
        {
            get 
            {
                if( this.ActiveExplorerControl == null )
                {
                    return null;
                }
                return this.ActiveExplorerControl.CommandProviders;
            }
        }

        #endregion

        #region IExplorerChild methods

        public ExplorerForm Form 
        {
            get;
            set;
        }

        #endregion

        private void OnTabControlSelectedPageChanged( object sender, DevExpress.XtraTab.TabPageChangedEventArgs e )
        {
            // Guards the index lookup while no descriptions are held.
            if( m_tabPageDescs.Count == 0 )
            {
                return;
            }

            // Relies on the description list being in the same order as the tab pages.
            m_activePageDesc = m_tabPageDescs[m_tabControl.SelectedTabPageIndex];
            // Saved on every selection change, so the next first build of the tabs restores this
            // index.
            Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Set( FOLDER_PREVIEW, ACTIVE_TAB, m_tabControl.SelectedTabPageIndex );

            // Without an activated folder, only the selection and the preference are updated, and
            // population waits for Activate.
            if( m_activeFolder != null )
            {
                ActiveTabControl();
            }
        }

        private void ActiveTabControl()
        {
            // Each tab is populated at most once per activation cycle; switching back to a tab
            // already visited does nothing.
            if( !IsPopulated( m_activePageDesc ) )
            {
                // A folder properties page (not an explorer control) gets the folder's view model.
                if( ActiveExplorerControl != null )
                    ActiveExplorerControl.Activate( m_activeFolder );
                else if( m_activeFolder != null && m_tabDescriptionToControlMap[m_activePageDesc] is FolderSecurityControl )
                {
                    ( (FolderSecurityControl)m_tabDescriptionToControlMap[m_activePageDesc] ).InitializeControl( new ViewModel.FolderProperties( m_activeFolder.Folder ) );
                    // Shown read-only, as the main pane's other properties tabs: Edit > Properties... changes the rights.
                    m_tabDescriptionToControlMap[m_activePageDesc].Enabled = false;
                }
                // Set even when neither branch ran, so a control of neither kind is not retried
                // until Deactivate.
                m_controlPopulated[m_activePageDesc] = true;
            }
        }

        private bool IsPopulated( TabPageDescription tabPageDesc )
        {
            if( m_controlPopulated.Count == 0 )
            {
                return false;
            }

            // A description with no entry counts as not populated.
            return m_controlPopulated.ContainsKey( tabPageDesc ) && m_controlPopulated[tabPageDesc];
        }

        private bool CreateTabPages()
        {
            // Called on every Activate, so tabs registered or dropped since the last call are
            // picked up here.
            List<TabPageDescription> newDescs = TabManager.GetTabPages( typeof( Folder ) );
            // do we need to initialize the tabs?
            if( m_tabDescriptionToControlMap.Count == 0 )
            {
                List<TabPageControl> newControls = CreateTabPageControls( newDescs );
                InitializeTabPageControls( newControls );

                m_tabControl.Visible = true;
                m_tabControl.SelectedPageChanged += this.OnTabControlSelectedPageChanged;

                // -1 is the default when nothing has been saved; a saved index beyond the tab
                // count falls back to the first tab, e.g. saved 4 with three tabs selects index 0.
                int activeTab = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get( FOLDER_PREVIEW, ACTIVE_TAB, -1 );
                if( activeTab >= 0 )
                {
                    if( activeTab > -1 && activeTab < m_tabControl.TabPages.Count )
                    {
                        m_tabControl.SelectedTabPageIndex = activeTab;
                    }
                    else
                    {
                        m_tabControl.SelectedTabPageIndex = 0;
                    }
                }
                if( m_tabControl.SelectedTabPageIndex >= 0 )
                {
                    // Seeds the active description; later changes arrive through
                    // OnTabControlSelectedPageChanged, which is attached above.
                    m_activePageDesc = m_tabPageDescs[m_tabControl.SelectedTabPageIndex];
                }
            }
            else    // we've been initialized already, scan for new tab pages to add
            {
                // A separate list is used because entries are removed from the map while the
                // removed set is being iterated.
                List<TabPageDescription> existingDescs = new List<TabPageDescription>( m_tabDescriptionToControlMap.Keys );
                IEnumerable<TabPageDescription> removedDescs = existingDescs.Except( newDescs );
                foreach( TabPageDescription removedDesc in removedDescs )
                {
                    TabPageControl removedControl = null;
                    m_tabDescriptionToControlMap.TryGetValue( removedDesc, out removedControl );

                    if( removedControl != null )
                    {
                        // Strangely, the XtraTabControl does not host the control, the XtraTabPage does
                        DevExpress.XtraTab.XtraTabPage parentPage = removedControl.Parent as DevExpress.XtraTab.XtraTabPage;
                        // Only tabs whose control still sits on a tab page are removed. Otherwise
                        // all their entries are kept. The entries go before the page, so the
                        // selection change its removal raises maps to the remaining tabs.
                        if( parentPage != null )
                        {
                            m_tabPageDescs.Remove( removedDesc );
                            m_tabDescriptionToControlMap.Remove( removedDesc );

                            m_tabControl.TabPages.Remove( parentPage );
                        }
                    }
                }

                // Compared against the snapshot taken before removals, so only descriptions that
                // are new since the last build are created.
                IEnumerable<TabPageDescription> addedDescs = newDescs.Except( existingDescs );
                List<TabPageControl> addedControls = CreateTabPageControls( addedDescs );
                InitializeTabPageControls( addedControls );
                // Only added pages need reordering; removals leave the remaining pages in their
                // order.
                if( addedDescs.Count() > 0 )
                {
                    AdjustTabPageOrder( newDescs );
                }
            }

            if( m_updateTheme )
            {
                // New pages get the same theming as those present at load.
                SetTheme( this, null );
            }

            // Activate goes on only when at least one tab description is held.
            if( m_tabPageDescs.Count > 0 )
            {
                return true;
            }
            return false;
        }

        private List<TabPageControl> CreateTabPageControls( IEnumerable<TabPageDescription> tabPageDescs )
        {
            if( tabPageDescs == null )
            {
                // A null sequence yields an empty list, which InitializeTabPageControls treats as
                // nothing to do.
                return new List<TabPageControl>();
            }

            List<TabPageControl> returnList = new List<TabPageControl>();
            foreach( TabPageDescription tabPageDesc in tabPageDescs )
            {
                TabPageControl newControl;

                // A failing description is logged and replaced by an error page, so the other tabs
                // are still built.
                try
                {
                    newControl = tabPageDesc.CreateInstance() as TabPageControl;
                }
                catch(Exception e)
                {
                    string errorMessage = string.Format( Resource.tabPageCreateErrorMessage, tabPageDesc.Id );

                    DataManagement.Common.Logging.Logger.LogError( errorMessage );
                    DataManagement.Common.Logging.Logger.LogError( e );

                    newControl = new ErrorTabPageControl( errorMessage );
                }

                // Strangely, the XtraTabControl does not host the control, the XtraTabPage does
                DevExpress.XtraTab.XtraTabPage newPage = new DevExpress.XtraTab.XtraTabPage();
                newControl.Dock = DockStyle.Fill;
                newPage.Text = newControl.Label;
                newPage.Controls.Add( newControl );
                newPage.Visible = true;

                // The page, description and control are added together, so the list index, page
                // index and map stay in step.
                m_tabControl.TabPages.Add( newPage );
                m_tabPageDescs.Add( tabPageDesc );
                m_tabDescriptionToControlMap[tabPageDesc] = newControl;
                returnList.Add( newControl );
            }

            return returnList;
        }

        private void InitializeTabPageControls( List<TabPageControl> tabPageControls )
        {
            if( tabPageControls == null || tabPageControls.Count == 0 )
            {
                return;
            }

            // Every known description is reset, not only the new ones, so adding a tab makes all
            // tabs repopulate on their next activation.
            foreach( TabPageDescription description in m_tabDescriptionToControlMap.Keys )
            {
                    //Initiate to false so that when active it will be populated
                    m_controlPopulated[description] = false;
            }
        }

        #region Helper methods

        //clear all the populated data flags, and deactivate child controls
        private void ClearPopulatedTabData()
        {
            foreach( TabPageDescription description in m_tabDescriptionToControlMap.Keys )
            {
                m_controlPopulated[description] = false;
            }

            // Pages that are explorer controls are deactivated; properties pages have nothing to drop.
            foreach( TabPageControl control in m_tabDescriptionToControlMap.Values )
            {
                ( control as IExplorerControl )?.Deactivate();
            }
        }

        //Utility method to adjust tab page order according to the order of tabpage description.
        private void AdjustTabPageOrder( List<TabPageDescription> tabPageDescs )
        {
            if( tabPageDescs == null || tabPageDescs.Count == 0 )
            {
                return;
            }
            //Remove the event listener so that the selected changed event will not be fired.

            m_tabControl.SelectedPageChanged -= this.OnTabControlSelectedPageChanged;

            // Drops all pages from the tab control; they are re-added below from their controls'
            // parents, in the given order.
            m_tabControl.Controls.Clear();
            m_tabPageDescs.Clear();

            int newActiveTabIndex = 0;
            for( int i = 0; i < tabPageDescs.Count; i++ )
            {
                TabPageDescription currentDesc = tabPageDescs[i];

                TabPageControl ctrl = null;
                m_tabDescriptionToControlMap.TryGetValue( currentDesc, out ctrl );

                // Descriptions without a control, or whose control is not on a tab page, are
                // skipped.
                if( ctrl != null )
                {
                    // Strangely, the XtraTabControl does not host the control, the XtraTabPage does
                    DevExpress.XtraTab.XtraTabPage newPage = ctrl.Parent as DevExpress.XtraTab.XtraTabPage;
                    if( newPage != null )
                    {
                        m_tabControl.TabPages.Add( newPage );
                        m_tabPageDescs.Add( currentDesc );

                        if( m_activePageDesc != null 
                            && m_tabDescriptionToControlMap.ContainsKey( m_activePageDesc ) 
                            && m_tabDescriptionToControlMap[m_activePageDesc] == ctrl )
                        {
                            // Keeps the previously active tab selected after reordering; if none
                            // matches, index 0 is used.
                            newActiveTabIndex = i;
                        }
                    }
                }
            }

            // Reattached before the index is set, so a resulting selection change updates the
            // active description and the saved preference.
            m_tabControl.SelectedPageChanged += this.OnTabControlSelectedPageChanged;
            m_tabControl.SelectedTabPageIndex = newActiveTabIndex;
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FolderPreviewControl ) );
            this.m_tabControl = new DevExpress.XtraTab.XtraTabControl();
            this.SuspendLayout();
            // 
            // m_tabControl
            // 
            resources.ApplyResources( this.m_tabControl, "m_tabControl" );
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedTabPageIndex = 0;
            // 
            // FolderPreviewControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add( this.m_tabControl );
            this.Name = "FolderPreviewControl";
            resources.ApplyResources( this, "$this" );
            this.ResumeLayout( false );
        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        //Created in the code behind for tabbed paging tool
        private DevExpress.XtraTab.XtraTabControl m_tabControl;

        // For 1:1 mapping between tab pages and child controls
        private Dictionary<TabPageDescription, TabPageControl> m_tabDescriptionToControlMap = new Dictionary<TabPageDescription, TabPageControl>();

        //Sorted tab page descriptions
        private List<TabPageDescription> m_tabPageDescs = new List<TabPageDescription>();

        //Flags for populated tab pages, initial all to be false, after active it will change to true.
        private Dictionary<TabPageDescription, bool> m_controlPopulated = new Dictionary<TabPageDescription, bool>();

        /// <summary>
        /// Page shown in place of a tab whose control failed to create. It displays the error
        /// message, and its IExplorerControl members do nothing, so activation and the forwarding
        /// properties still work on it.
        /// </summary>
        private class ErrorTabPageControl : TabPageControl, IExplorerControl
        {
            public ErrorTabPageControl( string message )
            {
                // Create a label and add it to the control
                System.Windows.Forms.Label errorLabel = new System.Windows.Forms.Label();
                errorLabel.TextAlign = ContentAlignment.MiddleCenter;
                errorLabel.Dock = DockStyle.Fill;
                errorLabel.Text = message;

                this.Controls.Add( errorLabel );
            }

            public override string Label
            {
                // The tab caption is the error dialog title rather than the failed page's own
                // label.
                get { return Resource.errorDlgTitle; }
            }

            #region IExplorerControl implementation

            public Control Control
            {
                get { return this; }
            }

            /// <summary>
            /// Doing nothing here means that selecting this tab just marks it populated.
            /// </summary>
            public void Activate( IExplorerObject activatedObject ) { }

            public void Deactivate() { }

            public ExplorerSelectionSet SelectionSet
            {
                get { return null; }
            }

            public ISelectionProvider SelectionProvider
            {
                get { return null; }
            }

            public void SetSelection( IExplorerObject selection, SetSelectionCallback callback ) { }

            public ICustomizer Customizer
            {
                get { return null; }
            }

            public CommandProviderSet CommandProviders
            {
                get { return null; }
            }

            #endregion
        }
    }
}
