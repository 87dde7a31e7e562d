/*
 * Shows the custom entities of one entity class in a paged DevExpress grid. The constructor builds
 * a GridDriver around the designer grid and wires the pager, drag and drop, theming and grid
 * events. Activate binds the control to a CustomEntityMaster, subscribes to application events and
 * calls Populate(true), which chooses the customizer context and asks the pager for the first
 * page; the pager then calls back into LoadPage, which searches and records each result in
 * m_masterObjectsTable. While that first page loads, SetSelection calls are cached and replayed
 * from FirstPageLoaded. OnDataChange patches the grid in place and reapplies it, and Deactivate
 * removes the subscriptions Activate made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.FrameworkImages;
using Connectivity.Request.Common;
using Connectivity.Request.Foundation.Requests;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Connectivity.Request.Foundation.Currency;
using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    public partial class CustomEntityMasterControl : UserControl, IExplorerControl, IExplorerDataProvider, Connectivity.Explorer.Framework.GridPageController.IGridPageLoader
    {
        /// <summary>
        /// Shared selection container: the grid driver writes into it, and the SelectionSet and
        /// SelectionProvider properties hand it out, so all three see the same selections.
        /// </summary>
        private ExplorerSelectionContainer m_customEntitySelectionSet =  new ExplorerSelectionContainer();
        private Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass m_entityClass;
        /// <summary>
        /// Set only by Activate; Populate, LoadPage and OnViewStyleChanged build their
        /// LocationContext from it, so it must be set before a full reload.
        /// </summary>
        private CustomEntityMaster m_customEntityMaster;
        private GridDriver m_customEntityGridOptions;
        /// <summary>
        /// Parameters of the active quick-find search, or null when there is none; LoadPage copies
        /// them into each page search.
        /// </summary>
        private SearchParameters m_quickFindSearchParams = null;
        private Connectivity.Explorer.Framework.GridPageController m_pager = new Connectivity.Explorer.Framework.GridPageController();
        private Connectivity.Explorer.Framework.ObjectCountStatusBarManager m_objectCountStatusManager = null;
        /// <summary>
        /// Explorer objects seen so far, keyed by entity id. Populate(true) clears it; LoadPage and
        /// OnDataChange fill and update it.
        /// </summary>
        private Dictionary<long, CustomEntityExplorerObject> m_masterObjectsTable = new  Dictionary<long, CustomEntityExplorerObject>();
        private CustomEntityDataModel m_dataModel;
        private Connectivity.Explorer.Framework.QuickFindManager m_quickFindManager = new Connectivity.Explorer.Framework.QuickFindManager();
        private Connectivity.Explorer.Framework.TitleBarFilterControl m_titleBarFilter = new Connectivity.Explorer.Framework.TitleBarFilterControl();
        /// <summary>
        /// Snapshot of the focused object, taken by Populate and restored by PopulateComplete once
        /// the grid is refilled.
        /// </summary>
        private CustomEntityExplorerObject m_focusedItem = null;
		/// <summary>
		/// Snapshot of the other selected objects, with the focused one removed; PopulateComplete
		/// reselects them after a reload.
		/// </summary>
		private ArrayList m_selectedItems = null;
        /// <summary>
        /// Lazily filled by ExplorerObjectType.
        /// </summary>
        private Type m_explorerObjectType = null;
        /// <summary>
        /// Lazily filled by the CustomEntitySubtype getter; it stays null while the server returns
        /// no subtype.
        /// </summary>
        private Connectivity.Request.Foundation.Currency.CustomEntitySubtype m_subType = null;
        /// <summary>
        /// Set in DragOver from the right mouse button and passed by reference to the drop handler,
        /// which may change it.
        /// </summary>
        private bool m_showMenu = false;
        /// <summary>
        /// True from the moment Populate(true) starts the first page load until FirstPageLoaded or
        /// PageLoadCancelled runs; while true, SetSelection only caches its request.
        /// </summary>
        private bool m_loadingFirstPage = false;
        /// <summary>
        /// Only the most recent selection request is kept; a later SetSelection during loading
        /// overwrites it.
        /// </summary>
        private IExplorerObject m_cachedSelection = null;
        private SetSelectionCallback m_cachedSetSelectionCallback = null;

        /// <summary>
        /// Creates only the designer child controls, with no grid driver and no event wiring.
        /// </summary>
        private CustomEntityMasterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The entity class decides the subtype, the explorer object type and the grid service
        /// name.
        /// </summary>
        public CustomEntityMasterControl(EntityClass entityClass)
        {
            InitializeComponent();
            m_customEntitySelectionSet.DefaultType = typeof(CustomEntityExplorerObject);

            // Save off entity class
            m_entityClass = entityClass;
                                     
            // Grid Options
            m_customEntityGridOptions = new GridDriver(m_customEntityMasterGrid, ServiceName);
            m_customEntityGridOptions.TypeAheadEnabled = true;
            // If the subtype cannot be found, construction stops here, leaving the grid without a
            // Tag, pager or handlers; Populate later reports that the class has been removed.
            if (CustomEntitySubtype == null) return;

            // Add Options to Grid Control
            m_customEntityMasterGrid.Tag = m_customEntityGridOptions;

            m_customEntityGridOptions.SelectionSet = m_customEntitySelectionSet ;
            m_customEntityGridOptions.UpdateDockedPropertiesGrid = true;
            if (m_customEntityGridOptions.Customizer != null)
            {
                // Adds sorting and filtering to whatever default capabilities the customizer
                // already has.
                m_customEntityGridOptions.Customizer.DefaultCapabilities |=  Capability.AllowSort |  Capability.AllowFilter;
            }
            
            
            m_customEntityGridOptions.DeleteRequested += new EventHandler(m_customEntityGridOptions_DeleteRequested);
            m_customEntityGridOptions.FocusChanged += new GridDriver.FocusChangedHandler(m_customEntityGridOptions_FocusChanged);
            // Double-clicking a row does not run the default command.
            m_customEntityGridOptions.ExecuteDefaultCommandOnDblClk = false;

            // Load sets up the quick-find manager; PopulateComplete does the same if it runs
            // first.
            Load += new EventHandler(CustomEntityMasterControl_Load);

            // add pager
            m_pager.Initialize(m_customEntityGridOptions, this, m_messageBar);
            // The pager drives the grid driver, calls back into this control's LoadPage and shows
            // messages in the message bar.
            m_gridPagerControl.Initialize(m_pager);

            // Cancelled and first-page events clear m_loadingFirstPage and handle any selection
            // request cached while loading.
            m_pager.PageLoadCancelled += new EventHandler<Framework.GridPageController.PageCancelledEventArgs>(m_pager_PageLoadCancelled);
            m_pager.FirstPageLoaded += new EventHandler<Framework.GridPageController.PageLoadedEventArgs>(m_pager_FirstPageLoaded);

            
            // Fires after the grid has been filled, when focus and selection are restored.
            m_customEntityGridOptions.PopulateComplete += new EventHandler(m_customEntityGridOptions_PopulateComplete);

            // connect drag & drop handlers
            m_customEntityMasterGrid.DragDrop += new DragEventHandler(m_customEntityMasterGrid_DragDrop);
            m_customEntityMasterGrid.DragOver += new DragEventHandler(m_customEntityMasterGrid_DragOver);
            m_customEntityMasterGrid.DragLeave += new EventHandler(m_customEntityMasterGrid_DragLeave);
            m_messageBar.Click += new EventHandler(m_messageBar_Click);

            // Applies the current theme now and again on every later theme change.
            SetTheme(this, null); // set initial set of themes
            WinFormsTheme.Instance.OnApplyTheme += SetTheme;

        }

        /// <summary>
        /// Modern UI is used only with the default theme; the theme is then applied to the grid.
        /// </summary>
        void SetTheme(object sender, EventArgs e)
        {
            // Customize the grid which overrides the theme
            m_customEntityGridOptions.UseModernUI = WinFormsTheme.Instance.IsDefault;
            WinFormsTheme.Instance.ApplyTheme(m_customEntityMasterGrid);
            
        }

        /// <summary>
        /// The bar may not have room for a long message, so a click shows the full text in a
        /// dialog.
        /// </summary>
        void m_messageBar_Click(object sender, EventArgs e)
        {
            Library.ShowMessage(m_messageBar.Message, ExplorerApp.Application.Title,
                ButtonConfiguration.OK);
        }

        /// <summary>
        /// Returns the explorer object in the grid row under a client point, with its row handle.
        /// </summary>
        private IExplorerObject getObjectFromPoint(Point pt, out int rowHandle)
        {
            IExplorerObject explorerObject = null;
            // int.MinValue means no usable row: either the main view is not a GridView or the hit
            // is on a group row.
            rowHandle = int.MinValue;

            DevExpress.XtraGrid.Views.Grid.GridView view = m_customEntityMasterGrid.MainView as DevExpress.XtraGrid.Views.Grid.GridView;

            if (view != null)
            {
                GridHitInfo hit = view.CalcHitInfo(pt);
                // Group rows hold no explorer object, so they are not drop targets.
                if( !view.IsGroupRow( hit.RowHandle ) )
                {
                    rowHandle = hit.RowHandle;
                    explorerObject = m_customEntityGridOptions.GetRowExplorerObject(rowHandle);
                }
            }

            return explorerObject;
        }

        private void m_customEntityMasterGrid_DragOver(object sender, DragEventArgs e)
        {
            // Stored for DragDrop, which passes it to the drop handler.
            m_showMenu = ((e.KeyState & 2) > 0); // right mouse button

            // Drag coordinates are in screen space, while CalcHitInfo expects grid client
            // coordinates.
            Point pt = m_customEntityMasterGrid.PointToClient(new Point(e.X, e.Y));
            int rowHandle;
            CustomEntityExplorerObject o = getObjectFromPoint(pt, out rowHandle) as CustomEntityExplorerObject;

            if (o != null)
            {
                DragDropEffects allowedEffects = DragDropEffects.None;
                // The row object's drop handler decides which effect, if any, the dragged data
                // allows.
                e.Effect = o.DropHandler.CanDrop(e.Data, out allowedEffects);
            }

            // A row that accepts the drop is highlighted as the override selection; otherwise
            // int.MinValue clears the highlight.
            if (e.Effect != DragDropEffects.None)
            {
                m_customEntityGridOptions.SetOverrideSelection(rowHandle);
            }
            else
            {
                m_customEntityGridOptions.SetOverrideSelection(int.MinValue);
            }
        }

        /// <summary>
        /// Hands dropped data to the drop handler of the row under the pointer; drops outside a
        /// custom entity row are ignored.
        /// </summary>
        private void m_customEntityMasterGrid_DragDrop(object sender, DragEventArgs e)
        {
            Point pt = m_customEntityMasterGrid.PointToClient(new Point(e.X, e.Y));
            int rowHandle;
            CustomEntityExplorerObject o = getObjectFromPoint(pt, out rowHandle) as CustomEntityExplorerObject;
            if (o == null)
                return;

            try
            {
                // Clears the drag highlight before the handler runs, so it is gone even if the
                // handler fails.
                m_customEntityGridOptions.ResetOverrideSelection(); 
                o.DropHandler.OnDrop(e.Data, e.Effect, null, ref m_showMenu);

            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog rather than escaping from the drag event.
                Library.ShowError(ex);
            }
        }

        private void m_customEntityMasterGrid_DragLeave(object sender, System.EventArgs e)
        {
            // Clears the highlight when the pointer leaves the grid during a drag.
            m_customEntityGridOptions.ResetOverrideSelection(); ;
        }

        /// <summary>
        /// A delete request from the grid runs DeleteCustomEntityCommand only when the
        /// "CustomEntity.Delete" command is configured and not overridden to Disabled.
        /// </summary>
        void m_customEntityGridOptions_DeleteRequested(object sender, EventArgs e)
        {
            Connectivity.Explorer.Framework.CommandConfiguration.Command customDeleteCommand = 
                ((Connectivity.Explorer.Framework.ApplicationClass)VaultExplorerAppBase.Instance).CommandConfiguration.FindCommand("CustomEntity.Delete");
            if (customDeleteCommand != null && customDeleteCommand.Override != Connectivity.Explorer.Framework.CommandConfiguration.Command.EOverrideStyle.Disabled)
            {
                DeleteCustomEntityCommand deleteCommand = new DeleteCustomEntityCommand();
                deleteCommand.Execute();
            }
        }

        private void m_customEntityGridOptions_FocusChanged(GridDriver sender, object focusedObject)
        {
        }

        /// <summary>
        /// Clears the cached selection and the loading flag so SetSelection goes straight to the
        /// grid again, and stops the grid population.
        /// </summary>
        private void m_pager_PageLoadCancelled(object sender, Connectivity.Explorer.Framework.GridPageController.PageCancelledEventArgs e)
        {
            m_cachedSelection = null;
            m_cachedSetSelectionCallback = null;
            
            m_loadingFirstPage = false;
            
            m_customEntityGridOptions.CancelPopulate();

            // Only a failed load with error code "303" is shown here, in the message bar, and
            // marked handled; other cancellations stay unhandled for the pager.
            if ((e.Reason == Connectivity.Explorer.Framework.GridPageController.PageCancelledReason.LoadPageFailed) && 
                (Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetErrorCode(e.Exception) == "303")) // cancelled with user canceling due to search locking
            {
                m_messageBar.Message = Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(e.Exception);
                m_messageBar.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.Error);
                e.Handled = true;

                m_messageBar.Show();
            }
        }

        /// <summary>
        /// Replays a selection request that arrived while the first page was loading.
        /// </summary>
        private void m_pager_FirstPageLoaded(object sender, Connectivity.Explorer.Framework.GridPageController.PageLoadedEventArgs e)
        {
            // The cache and flag are cleared before calling SetSelection; otherwise SetSelection
            // would see m_loadingFirstPage still true and cache the request again.
            IExplorerObject cachedSelection = m_cachedSelection;
            SetSelectionCallback cachedSetSelectionCallback = m_cachedSetSelectionCallback;
           
            m_cachedSelection = null;
            m_cachedSetSelectionCallback = null;

            m_loadingFirstPage = false;

            // was there something to set from the file selection event notification
            if (cachedSelection != null)
            {
                ((IExplorerControl)this).SetSelection(cachedSelection, cachedSetSelectionCallback);
            }
        }

        /// <summary>
        /// Runs after the grid is filled. It restores the focused row, scrolling it into view, then
        /// reselects the other snapshot rows, with matching done by master id because the objects
        /// may have been replaced.
        /// </summary>
        private void m_customEntityGridOptions_PopulateComplete(object sender, EventArgs e)
        {
            if (m_focusedItem != null)
            {
                m_customEntityMasterGridView.BeginSelection();

                // set focus
                int handle = GetExplorerObjectRowFromMasterId(m_focusedItem);
                // Skipped when the object is no longer in the grid.
                if (handle != int.MinValue)
                {
                    m_customEntityMasterGridView.SelectRow(handle);
                    m_customEntityMasterGridView.MakeRowVisible(handle, false);
                }

                m_customEntityMasterGridView.EndSelection();
            }

            if (m_selectedItems != null && m_selectedItems.Count > 0)
            {
                m_customEntityMasterGridView.BeginSelection();
                foreach (CustomEntityExplorerObject customEntity in m_selectedItems)
                {
                    int handle = GetExplorerObjectRowFromMasterId(customEntity);
                    if (handle != int.MinValue)
                    {
                        m_customEntityMasterGridView.SelectRow(handle);
                    }
                }
                m_customEntityMasterGridView.EndSelection();
            }

            // Covers the case where the grid is populated before Load has run.
            if (!m_quickFindManager.Initialized)
            {
                InitializeQuickSearchMananger();
            }

            // Feeds the current selections back through ProcessChanges so that selection listeners
            // match the refilled grid.
            if (m_customEntitySelectionSet.Selections.Count > 0)
            {
                ArrayList objects = new ArrayList(m_customEntitySelectionSet.Selections);
                m_customEntitySelectionSet.ProcessChanges(objects);
            }
            // Tells the quick-find manager that the page load for its search has finished.
            m_quickFindManager.SearchCompleted();
        }

        /// <summary>
        /// Sets up quick find when the control is loaded.
        /// </summary>
        private void CustomEntityMasterControl_Load( object sender, EventArgs e )
        {
            InitializeQuickSearchMananger();
        }

        /// <summary>
        /// Idempotent thanks to the Initialized guard, since both Load and PopulateComplete call
        /// it.
        /// </summary>
        private void InitializeQuickSearchMananger()
        {
            if( m_quickFindManager.Initialized )
                return;
        
            // The explorer type's property provider is handed to the quick-find manager; the
            // simple property list is passed empty.
            PropertyProvider pp = ExplorerApp.PropertyManager.GetProviderCache(ExplorerObjectType );
            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> simpleProps = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            m_quickFindManager.Options.AllowedPropDefEntityClass = "ITEM";
            // Reads m_subType directly: Load and the pager are hooked only after the constructor
            // has fetched a non-null subtype.
            m_quickFindManager.Initialize(m_titleBar, m_messageBar, string.Format(
                Resource.customEntityMasterControlSearchbarText, m_subType.PluralDisplayName), ExplorerObjectType, pp, simpleProps);
            m_quickFindManager.SearchStarted += new EventHandler<Connectivity.Explorer.Framework.SearchEventArgs>(m_quickFindManager_SearchStarted);
            m_quickFindManager.SearchCancelled += new EventHandler<EventArgs>(m_quickFindManager_SearchCancelled);
            // The filter control is placed in the middle of the title bar, and Populate keeps it
            // in step with the customizer state.
            m_titleBar.InsertControl(m_titleBarFilter, TitleBar.EControlLocation.Center);
        }

        /// <summary>
        /// Dropping the search parameters and reloading brings back the unfiltered list.
        /// </summary>
        private void m_quickFindManager_SearchCancelled(object sender, EventArgs e)
        {
            m_quickFindSearchParams = null;
            Populate(true);
        }

        /// <summary>
        /// Stores the new parameters for LoadPage and reloads from the first page.
        /// </summary>
        private void m_quickFindManager_SearchStarted(object sender, Connectivity.Explorer.Framework.SearchEventArgs e)
        {
            m_quickFindSearchParams = e.SearchParameters;
            Populate(true);
        }

        /// <summary>
        /// Name of the grid driver and the fallback customizer context; for a subtype whose
        /// SystemName is X it is "CustomEntity X Grid". Reading it may send the subtype request.
        /// </summary>
        private string ServiceName
        {
            get
            {
                return "CustomEntity " + ((m_entityClass == null || CustomEntitySubtype == null) ? string.Empty : CustomEntitySubtype.SystemName) + " Grid";
            }
        }

        private ViewStyleManager ViewStyleManager
        {
            get { return Connectivity.Explorer.Framework.ExplorerApp.ViewStyleManager; }
        }

        /// <summary>
        /// Resolved once per control from the shared type cache, then reused.
        /// </summary>
        private Type ExplorerObjectType
        {
            get
            {
                if (m_explorerObjectType == null)
                {
                    m_explorerObjectType = CustomEntityTypeCache.Instance.GetCachedCustomEntityExplorerObjectType(m_entityClass);
                }
                return m_explorerObjectType;
            }
        }

        /// <summary>
        /// Fetched from the server on first use. A null result is not stored, so every access while
        /// it is null sends the request again.
        /// </summary>
        public Connectivity.Request.Foundation.Currency.CustomEntitySubtype CustomEntitySubtype
        {
            get
            {
                if (m_subType == null)
                {
                    GetCustomEntitySubtypeByEntityClassId request = new GetCustomEntitySubtypeByEntityClassId(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, m_entityClass.Id);
                    Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_subType = request.Result;
                }
                return m_subType;
            }
        }

        /// <summary>
        /// Refills the grid. With refresh true it clears m_masterObjectsTable, picks the customizer
        /// context and starts a first-page load through the pager; with false it only reapplies the
        /// grid driver's current objects.
        /// </summary>
        public void Populate(bool refresh)
        {
            try
            {
                // A subtype that can no longer be found means the entity class has been removed,
                // so only a message is shown.
                if (CustomEntitySubtype == null)
                {
                    Library.ShowMessage(string.Format(Resource.HasBeenRemoved, m_entityClass.DisplayName), string.Empty, ButtonConfiguration.OK);
                    return;
                }

                m_customEntityMasterGridView.BeginUpdate();

				// The focused object and the other selections are saved here so PopulateComplete
				// can restore them after the grid is refilled.
				m_focusedItem = m_customEntitySelectionSet.ActiveSelection as CustomEntityExplorerObject;
                m_selectedItems = m_customEntitySelectionSet.Selections.Clone() as ArrayList;

                if (m_focusedItem != null)
                    m_selectedItems.Remove(m_focusedItem);

                // The image list is empty only on the first call, so the title bar image function
                // is set once; the delegate reads the subtype each time it runs.
                if (m_ImageList.Images.Count == 0)
                {
                    m_ImageList.Images.Add(FrameworkImages.GetImage(FrameworkImages.ImageIds16.CustomEntity));
                    m_titleBar.ImageFunc = delegate { return CustomEntitySubtype.GetImage(16, 16); };
                }

                if (refresh)
                {
                    m_masterObjectsTable.Clear();
                    LocationContext location = new LocationContext(m_customEntityMaster);
                    // The context is chosen in this order: a view style saved for this location,
                    // then the active group's default style when that group belongs to this
                    // explorer type, and otherwise ServiceName.
                    ViewStyleManager.ViewStyleDefinition view = ViewStyleManager.GetLocationStyle(location.URI);
                    if (view != null)
                    {
                        m_customEntityGridOptions.Customizer.Context = view.ContextName;
                    }
                    else if ((ViewStyleManager.ActiveGroup != null) && 
                             (ViewStyleManager.ActiveGroup.TypeName == ExplorerObjectType.FullName))
                    {
                        m_customEntityGridOptions.Customizer.Context = ViewStyleManager.ActiveGroup.DefaultStyle.ContextName;
                    }
                    else
                    {
                        m_customEntityGridOptions.Customizer.Context = ServiceName; 
                    }

                    PropertyProvider pp = ExplorerApp.PropertyManager.GetProviderCache(ExplorerObjectType);
                    // Set before the load starts, so SetSelection calls made during loading are
                    // cached.
                    m_loadingFirstPage = true;
                    m_pager.LoadFirstPage(pp, null, true);
                }
                else
                    m_customEntityGridOptions.Apply();
            }
            catch (Exception exception)
            {
                // Errors are shown in a dialog; EndUpdate still runs in the finally block.
                Library.ShowError(exception);
            }
            finally
            {
                m_customEntityMasterGridView.EndUpdate();
            }

           // Runs after any caught exception too, but not after the early return for a removed
           // subtype.
           m_titleBarFilter.SetFilter(Customizer.State);
        }

        #region IExplorerControl Members
        /// <summary>
        /// The control itself is what the explorer hosts.
        /// </summary>
        public Control Control
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// A full reload under a wait cursor on the explorer form.
        /// </summary>
        void IExplorerControl.Refresh()
        {
            using (new ControlCursorChanger(Cursors.WaitCursor, ExplorerApp.Application.ExplorerForm))
            {
                Populate(true);
            }
        }

        /// <summary>
        /// Binds the control to a new CustomEntityMaster and reloads. Each call adds three event
        /// subscriptions that only Deactivate removes, so calls must alternate with Deactivate or
        /// the handlers run more than once.
        /// </summary>
        public void Activate(IExplorerObject activatedObject)
        {
            // Save off current User Defined Object
            m_customEntityMaster = activatedObject as CustomEntityMaster;

            // update the new user defined object command
            UpdateNewCustomEntityCommandDisplayStringsAndImages();

            // Any message left from the previous location is hidden.
            if (m_messageBar.Visible)
                m_messageBar.Hide();

            // set x so the quickfind mangager knows which entity id to limit searches to
            m_quickFindManager.Options.LocationContext = new LocationContext(m_customEntityMaster);
            // also the title bar text
            m_titleBar.Title = m_customEntityMaster.DisplayName;

            // allow dragging of fields
            m_customEntityGridOptions.EnableDragDrop(m_customEntityMaster, null);

            // Kept so DataModels and DataModel can return it, and so Deactivate can clear it.
            m_dataModel = CustomEntityDataModel.Instance;

            // The status bar manager is created on the first activation and reused after that.
            if (m_objectCountStatusManager == null)
            {
                m_objectCountStatusManager = new Framework.ObjectCountStatusBarManager(ExplorerApp.Application.ExplorerForm.ExplorerStatusBar, m_customEntityGridOptions, m_pager);
                m_objectCountStatusManager.ObjectTypeName = CustomEntitySubtype.PluralDisplayName;
            }

            m_objectCountStatusManager.Activate();

            // update the quick fin manager with view definition associated with new object type
            PropertyProvider pp = ExplorerApp.PropertyManager.GetProviderCache(ExplorerObjectType);
            m_quickFindManager.ResetViewProperties(pp);
            m_quickFindManager.ClearSearchCriteria();
            m_quickFindSearchParams = null;

            Populate(true);
            ExplorerApp.Application.DataChange += new EventHandler<DataChangeEventArgs>(OnDataChange);
            ExplorerApp.Application.ExplorerForm.ViewStyleChanged += new EventHandler<ViewStyleChangedEventArgs>(OnViewStyleChanged);
            m_customEntityGridOptions.Customizer.ServerFilterChanged += new GridState.ServerFilterChangedEventHandler(OnServerFilterChanged);
        }

        /// <summary>
        /// Updates the two New commands with the subtype's display name, system name and 16-pixel
        /// image; only "CustomEntity.New" gets a caption.
        /// </summary>
        private void UpdateNewCustomEntityCommandDisplayStringsAndImages()
        {
            string typeDisplayName = m_customEntityMaster.CustomEntitySubtype.DisplayName;
            string caption = string.Format(Resource.newCustomEntityCaption, typeDisplayName);
            string toolTip = String.Format(Resource.newCustomEntityHint, typeDisplayName);
            string systemNameCat = m_customEntityMaster.CustomEntitySubtype.SystemName;
            System.Drawing.Image imageSmall = m_customEntityMaster.CustomEntitySubtype.GetImage(16, 16);

            ExplorerApp.Application.ExplorerForm.CommandManager.UpdateBarItem("CustomEntity.NewButton", toolTip, null, imageSmall, systemNameCat);
            ExplorerApp.Application.ExplorerForm.CommandManager.UpdateBarItem("CustomEntity.New", toolTip, caption, imageSmall, systemNameCat);
        }

        /// <summary>
		/// this loops over the grid objects to find a row with a matching custom entity object,
		/// matching is done using EntityMasterId for part conformity check
        /// </summary>
        private int GetExplorerObjectRowFromMasterId(CustomEntityExplorerObject obj)
        {
            // Scans from row 0 until GetRowExplorerObject returns null, so it assumes row handles
            // are contiguous. With three rows and a match in row 2 it returns 2; with no match it
            // reads row 3 as null and returns int.MinValue.
            int result = int.MinValue;
            int i = 0;
            while (true)
            {
                // The cast throws if a row holds an object that is not a custom entity.
                CustomEntityExplorerObject custEntityExpObj = (CustomEntityExplorerObject)m_customEntityGridOptions.GetRowExplorerObject(i);
                if (custEntityExpObj == null)
                    break;
                else
                {
                    if (custEntityExpObj.CustomEntity.EntityMasterId == obj.CustomEntity.EntityMasterId)
                    {
                        result = i;
                        break;
                    }
                    ++i;
                }
            }
            return result;
        }

        /// <summary>
        /// Reloads when this location has no saved view style, or when its style is among those
        /// changed; nothing happens before the first Activate.
        /// </summary>
        private void OnViewStyleChanged(object sender, ViewStyleChangedEventArgs e)
        {
            if (m_customEntityMaster != null)
            {
                LocationContext location = new LocationContext(m_customEntityMaster);
                ViewStyleManager.ViewStyleDefinition view = ViewStyleManager.GetLocationStyle(location.URI);

                if (view == null || e.ChangedViews.Contains(view))
                {
                    Populate(true);
                }
            }
        }

        /// <summary>
        /// Server filters go into every LoadPage search, so a change needs a full reload.
        /// </summary>
        protected void OnServerFilterChanged(GridState grid)
        {
            Populate(true);
        }

        /// <summary>
        /// Applies explorer changes to the grid in place instead of reloading. Additions and
        /// removals count only when they have no LinkInfo; updates count only for this entity
        /// class.
        /// </summary>
        private void OnDataChange(object sender, DataChangeEventArgs e)
        {
            bool needsRefresh = false;
            List<CustomEntityExplorerObject> additions = new List<CustomEntityExplorerObject>(e.ChangeList.Additions.Count);
            foreach (ExplorerChangeList.AddContext context in e.ChangeList.Additions)
            {
                CustomEntityExplorerObject customEntityObject = context.Object as CustomEntityExplorerObject; ;

                if (customEntityObject != null && customEntityObject.CustomEntity.LinkInfo == null)
                {
                    // Dictionary.Add throws if the id is already in the table, for example when
                    // LoadPage already stored the object.
                    m_masterObjectsTable.Add(customEntityObject.CustomEntity.Id, customEntityObject);
                    additions.Add(customEntityObject);
                }
            }

            List<CustomEntityExplorerObject> removals = new List<CustomEntityExplorerObject>(e.ChangeList.Removals.Count);
            foreach (ExplorerChangeList.RemoveContext context in e.ChangeList.Removals)
            {
                CustomEntityExplorerObject customEntityObject = context.Object as CustomEntityExplorerObject;

                if (customEntityObject != null && customEntityObject.CustomEntity.LinkInfo == null)
                {
                    m_masterObjectsTable.Remove(customEntityObject.CustomEntity.Id);
                    removals.Add(customEntityObject);
                }
            }

            foreach (ExplorerChangeList.UpdateContext context in e.ChangeList.Updates)
            {
                CustomEntityExplorerObject customEntityObject = context.Object as CustomEntityExplorerObject;

                // make sure the object is in the same file bucket folder
                if (customEntityObject != null && customEntityObject.CustomEntity.EntityClassId == m_entityClass.Id)
                {
                    // An update to an object already in the table replaces the grid object in
                    // place; an unknown object is treated as an addition.
                    if (m_masterObjectsTable.ContainsKey(customEntityObject.CustomEntity.EntityIterationId))
                    {
                        CustomEntityExplorerObject oldUDOMaster = m_masterObjectsTable[customEntityObject.CustomEntity.EntityIterationId];
                        m_masterObjectsTable[customEntityObject.CustomEntity.EntityIterationId] = customEntityObject;

                        // update the object
                        m_customEntityGridOptions.UpdateObject(customEntityObject);
                        needsRefresh = true;
                    }
                    else
                    {
                        m_masterObjectsTable.Add(customEntityObject.CustomEntity.EntityIterationId, customEntityObject);
                        additions.Add(customEntityObject);
                    }
                }
            }

            if (additions.Count > 0)
            {
                m_customEntityGridOptions.AddObjects(additions);
                needsRefresh = true;
            }

            if (removals.Count > 0)
            {
                // All removals are done inside one LockSelection/UnlockSelection pair.
                m_customEntityGridOptions.LockSelection();

                foreach (CustomEntityExplorerObject customEntityObject in removals)
                {
                    m_customEntityGridOptions.DeleteObject(customEntityObject);
                    needsRefresh = true;
                }

                m_customEntityGridOptions.UnlockSelection();
            }

            // Populate(false) reapplies the grid without contacting the server.
            if (needsRefresh)
                Populate(false);
        }

        /// <summary>
        /// Called when this explorer control should be deactivated
        /// </summary>
        public void Deactivate()
        {
            // Clears and drops the shared data model, resets its singleton, removes the handlers
            // Activate added and empties the selection set.
            if (m_dataModel != null)
                m_dataModel.Clear();

            m_objectCountStatusManager.Deactivate();

            m_dataModel = null;
            CustomEntityDataModel.ClearInstance();

            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            ExplorerApp.Application.DataChange -= new EventHandler<DataChangeEventArgs>(OnDataChange);
            ExplorerApp.Application.ExplorerForm.ViewStyleChanged -= new EventHandler<ViewStyleChangedEventArgs>(OnViewStyleChanged);
            m_customEntityGridOptions.Customizer.ServerFilterChanged -= new GridState.ServerFilterChangedEventHandler(OnServerFilterChanged);
            m_customEntitySelectionSet.Clear();
        }

        /// <summary>
        /// The selection set for this explorer control
        /// </summary>
        public ExplorerSelectionSet SelectionSet
        {
            get { return m_customEntitySelectionSet; }
        }

        /// <summary>
        /// The selection provider for this explorer control
        /// </summary>
        public ISelectionProvider SelectionProvider
        {
            get { return m_customEntitySelectionSet; }
        }

        /// <summary>
        /// Sets up the selected object for the explorer control
        /// </summary>
        public void SetSelection(IExplorerObject selection, SetSelectionCallback callback)
        {
            // if we are still loading the page, we just set the selection to the 
            // driver, and when we are done loading the selection gets sert
            if (m_loadingFirstPage)
            {
                // While the first page loads, only the request is stored; FirstPageLoaded replays
                // it and PageLoadCancelled drops it.
                m_cachedSelection = selection;
                m_cachedSetSelectionCallback = callback;
                return;
            }

            // A custom entity that is not in the grid yet, such as one outside the loaded page, is
            // added and applied first so it can be selected; other object types go to the driver
            // unchanged.
            if (!m_customEntityGridOptions.ContainsObject(selection))
            {
                if (selection is CustomEntityExplorerObject)
                {
                    ArrayList additions = new ArrayList();
                    additions.Add(selection);
                    m_customEntityGridOptions.AddObjects(additions);
                    m_customEntityGridOptions.Apply();
                }
            }
            m_customEntityGridOptions.SetSelection(selection, callback);
        }

        /// <summary>
        /// The customizer for the control
        /// </summary>
        public ICustomizer Customizer
        {
            get { return m_customEntityGridOptions.Customizer; }
        }

        /// <summary>
        /// The command providers for each property in the control
        /// </summary>
        public CommandProviderSet CommandProviders
        {
            get
            {
                return m_customEntityGridOptions.DefaultProviderSet;
            }
        }

        #endregion

        #region IGridPageLoader Members
        /// <summary>
        /// Called by the pager for each page. It builds the search from a copy of the quick-find
        /// parameters, or empty ones, limits it to the current master's location, adds the server
        /// filters and runs it through the explorer type's search provider.
        /// </summary>
        public IList<IExplorerObject> LoadPage(Framework.GridPageController.PageContext context, out string resultBookmark, out int totalRowCount, out IndexingStatus indexingStatus, out int numRestrictedObjects)
        {
            SearchParameters search;
            if (m_quickFindSearchParams != null)
            {
                search = new Framework.SearchParameters(m_quickFindSearchParams);
            }
            else
            {
                search = new SearchParameters();
            }

            // m_customEntityMaster must have been set by Activate before a page is loaded.
            search.Locations.Add(new LocationContext(m_customEntityMaster));

            // For performance reasons (search on disk - not database), the user and admin server filters
            // are merged into a single location filter condition and applied to the current folder.
            if (m_customEntityGridOptions.Customizer.State.ServerFilters.Count > 0)
            {
                search.AddConditions(m_customEntityGridOptions.Customizer.State.ServerFilters, false);
            }

            SearchData data = new SearchData(search, null);
            PropertyProvider pp = ExplorerApp.PropertyManager.GetProviderCache(ExplorerObjectType);

            // The bookmark, total count, indexing status and restricted count come straight from
            // the search provider to the pager.
            IList<IExplorerObject> customEntityMasterList = pp.SearchProvider.Search(data, context, out resultBookmark, out totalRowCount, out indexingStatus, out numRestrictedObjects);

            // Note: it is very important to add these to the master objects table first since
            // the query result will be cached with the list of user defined objects. Now the
            // handling of fields can be done from the cached results.
            foreach (CustomEntityExplorerObject customEntity in customEntityMasterList)
            {
                // The indexer overwrites any entry with the same id, so loading the same object
                // again does not throw.
                m_masterObjectsTable[customEntity.CustomEntity.Id] = customEntity;
            }

            return customEntityMasterList;
        }
        #endregion

        #region IExplorerDataProvider Members
        /// <summary>
        /// Always a one-element array, holding null before Activate and after Deactivate.
        /// </summary>
        public IExplorerDataModel[] DataModels()
        {
            return new IExplorerDataModel[] { m_dataModel };
        }

        /// <summary>
        /// Only the model's exact runtime type matches; any other type returns null.
        /// </summary>
        public IExplorerDataModel DataModel(Type dataModelType)
        {
            if (dataModelType == m_dataModel.GetType())
                return m_dataModel;
            return null;
        }
        #endregion
    }
}
