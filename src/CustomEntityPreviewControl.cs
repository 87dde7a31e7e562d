/*
 * Hosts the preview tabs for a selected custom entity. Activate builds the tab pages from the
 * TabManager descriptors that match the entity's subtype, or reconciles existing pages with them,
 * and then fills only the selected tab. m_tabPageDescs mirrors the tab control's page order, so
 * SelectedTabPageIndex indexes it directly. m_tabDescriptionToControlMap owns each descriptor's
 * hosted control, and m_controlPopulated records which tabs were filled for the current entity.
 * Deactivate resets those flags, so tabs refill lazily on the next activation. The selected tab
 * index is saved to application preferences and restored when the pages are first created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraTab;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using TabPageDescription = Connectivity.Explorer.Document.TabPageDescription;
using IExplorerControl = Connectivity.Explorer.Framework.IExplorerControl;
using IExplorerControlHelpContextProvider = Connectivity.Explorer.Framework.IExplorerControlHelpContextProvider;
using IExplorerChild = Connectivity.Explorer.Framework.IExplorerChild;
using IExplorerObject = Connectivity.Explorer.Framework.IExplorerObject;
using SetSelectionCallback = Connectivity.Explorer.Framework.SetSelectionCallback;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using DevExpress.XtraEditors;
using Connectivity.Explorer.Base;

namespace Connectivity.Explorer.Document
{
	public partial class CustomEntityPreviewControl : DevExpress.XtraEditors.XtraUserControl, IExplorerControl, IExplorerControlHelpContextProvider, IExplorerChild
	{
	    /// <summary>
	    /// Descriptor of the selected tab. ActiveTabControl and ActiveCustomEntityTabControl index
	    /// the map with it, so it must be a key of m_tabDescriptionToControlMap whenever they are
	    /// read.
	    /// </summary>
	    private TabPageDescription m_activePageDesc;
        private readonly Dictionary<TabPageDescription, TabPageControl> m_tabDescriptionToControlMap = new Dictionary<TabPageDescription, TabPageControl>();
        private readonly List<TabPageDescription> m_tabPageDescs = new List<TabPageDescription>();
        /// <summary>
        /// Per-tab flag telling ActivateTabControl whether the tab already holds data for the
        /// current entity. A missing key counts as not populated.
        /// </summary>
        private readonly Dictionary<TabPageDescription, bool> m_controlPopulated = new Dictionary<TabPageDescription, bool>();
        private PopupMessageBarThemed m_messageBar;
	    /// <summary>
	    /// Section and value names under which the selected tab index is stored in the application
	    /// preferences.
	    /// </summary>
	    private const string CUSTOMENTITY_PREVIEW = "Folder Preview";
	    private const string ACTIVE_TAB = "Active Tab";
        private CustomEntityExplorerObject m_selectedCustomEntity;
        /// <summary>
        /// Set only when the control sits on the main form. CreateTabPageControls then reapplies
        /// the theme so newly added pages are styled too.
        /// </summary>
        private bool m_updateTheme;

		#region Constructors
		public CustomEntityPreviewControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
			this.Load += CustomEntityPreviewControl_Load;

            // The message bar starts hidden. With ResizeParent false it does not resize this
            // control, so ShowPopupMessageBar and HidePopupMessageBar shrink and grow the tab
            // control by the bar's height themselves.
            m_messageBar = new PopupMessageBarThemed(this);
            // Image
            m_messageBar.Image = Connectivity.Explorer.Framework.FrameworkImages.GetImage(Connectivity.Explorer.Framework.FrameworkImages.ImageIds16.Information);
            // Message
            m_messageBar.Message = Resource.permissionsCloakedObjectsShort;
            // Clicking the bar repeats the short cloaked-objects text in a modal message box.
            m_messageBar.Click += m_messageBar_Click;
            m_messageBar.ResizeParent = false;
            m_messageBar.Hide();
        }

	    private void CustomEntityPreviewControl_Load(object sender, EventArgs e)
	    {
			// Theming is applied once now and again on every later OnApplyTheme event, but only
			// when this control belongs to the application's main form.
			if (Form == CommonApp.Instance?.MainForm)
			{
				m_updateTheme = true;
				SetTheme(this, null);
			    WinFormsTheme.Instance.OnApplyTheme += SetTheme;
			}
		}
		#endregion


		#region Properties

		public CustomEntityExplorerObject CustomEntity
		{
			get { return m_selectedCustomEntity; }
		}
		#endregion

		#region Methods

		#region IExplorerControl Members

        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        public void Activate(IExplorerObject activatedObject)
        {
            // The tab set is rebuilt for the entity's subtype on every activation. The selected
            // tab is filled only when at least one page exists.
            m_selectedCustomEntity = activatedObject as CustomEntityExplorerObject;
            if (CreateTabPages())
            {
                ActivateTabControl();
            }
        }

		public void Deactivate()
        {
            m_selectedCustomEntity = null;
            // The entity is dropped and every tab is marked unpopulated, so the next Activate
            // refills the selected tab instead of showing the previous entity's data.
            ClearPopulatedTabData();
        }


        public ExplorerSelectionSet SelectionSet
        {
            // Selection comes from the active tab, and is null when that tab is not an explorer
            // control.
            get { return ActiveTabControl?.SelectionSet; }
        }

        public Connectivity.Explorer.Framework.ISelectionProvider SelectionProvider
        {
            get { return null; }
        }

        public void SetSelection(IExplorerObject selection, SetSelectionCallback callback)
        {

            // Selecting an object inside this control is never supported, so any callback is told
            // false at once.
            if (callback != null)
            {
                callback(false);
            }
        }

        public Connectivity.Explorer.Framework.ICustomizer Customizer
        {
            get { return null; }
        }

        public CommandProviderSet CommandProviders
        {
            get { return null; }
        }

        public string HelpContext
        {
            get { return "UDO-JAM todo"; }
        }
        #endregion

        private void m_tabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            // The event can fire before any descriptors are recorded, when m_tabPageDescs cannot
            // be indexed yet.
            if (m_tabPageDescs.Count == 0)
            {
                return;
            }
            // The position in the tab control equals the position in m_tabPageDescs because pages
            // and descriptors are always appended and rebuilt together.
            m_activePageDesc = m_tabPageDescs[m_tabControl.SelectedTabPageIndex];
            Library.ApplicationPreferences.Set(CUSTOMENTITY_PREVIEW, ACTIVE_TAB, m_tabControl.SelectedTabPageIndex);
            // Without a selected entity only the choice is recorded; the tab is filled on the next
            // Activate.
            if (m_selectedCustomEntity != null)
            {
                ActivateTabControl();
            }
        }

	    private void m_messageBar_Click(object sender, EventArgs e)
	    {
	        Library.ShowMessage(Resource.permissionsCloakedObjectsShort, ExplorerApp.Application.Title, ButtonConfiguration.OK);
	    }

		public IExplorerControl ActiveTabControl
        {
            get { return m_tabDescriptionToControlMap[m_activePageDesc] as IExplorerControl; }
        }

        public ICustomEntityCloakedControl ActiveCustomEntityTabControl
        {
            get { return m_tabDescriptionToControlMap[m_activePageDesc] as ICustomEntityCloakedControl; }
        }

		public ExplorerForm Form { get; set; }

        #region tab pages
        private bool CreateTabPages()
        {
            // Starts from every tab registered for the custom entity type. The filter below keeps
            // the default tabs, whose SubType is null, plus the tabs registered for this entity's
            // subtype.
            var tabDescriptors = TabManager.GetTabPages(typeof(Connectivity.Services.Document.CustomEntity));

            // change the existing way of overriding the view, 
            // this is to keep also the default tab of CE,
            // instead of hiding it
            bool hideDefaultTabs = false;
            Framework.ICommandExtensionTabHost tabHost;
            // A subtype listed in the host's HiddenEntityTypes loses the default tabs. For
            // example, with descriptors for null and "X", an entity of subtype "X" keeps both, but
            // keeps only the "X" tab when "X" is hidden.
            if (TabManager.TabHosts.TryGetValue("Custom Entity", out tabHost))
            {
                if(tabHost.HiddenEntityTypes != null &&
                    tabHost.HiddenEntityTypes.Contains(m_selectedCustomEntity.SubTypeName))
                {
                    hideDefaultTabs = true;
                }
            }

            var query = from n in tabDescriptors
                        where (!hideDefaultTabs && n.SubType == null) || n.SubType == m_selectedCustomEntity.SubTypeName
                        select n;
            tabDescriptors = query.ToList();

            // if the control hasn't been created do it.
            if (m_tabDescriptionToControlMap.Count == 0)
            {
                var tabPageControlsToInitialize = CreateTabPageControls(tabDescriptors);
                InitializeTabPageControls(tabPageControlsToInitialize);

                m_tabControl.Visible = true;

                m_tabControl.SelectedPageChanged += m_tabControl_SelectedPageChanged;

                // With no stored value (-1) the designer's selected index is kept. A stored index
                // outside the current page count falls back to the first tab.
                int activeTab = Library.ApplicationPreferences.Get(CUSTOMENTITY_PREVIEW, ACTIVE_TAB, -1);
                if (activeTab >= 0)
                {
                    if (activeTab > -1 && activeTab < m_tabControl.TabPages.Count)
                    {
                        m_tabControl.SelectedTabPageIndex = activeTab;
                    }
                    else
                    {
                        m_tabControl.SelectedTabPageIndex = 0;
                    }
                }

                // A negative index means no page is selected, and m_activePageDesc is then left
                // unset.
                if (m_tabControl.SelectedTabPageIndex >= 0)
                {
                    m_activePageDesc = m_tabPageDescs[m_tabControl.SelectedTabPageIndex];
                }
            }
            else
            {
                // the controls exist, just create the delta differences between the existing and incoming
                var existingDescriptors = new List<TabPageDescription>(m_tabDescriptionToControlMap.Keys);
                var removeTabDescs = existingDescriptors.Except(tabDescriptors);

                // remove the tabs that are no longer needed
                foreach (var removeTabDesc in removeTabDescs)
                {
                    TabPageControl controlToRemove = null;
                    m_tabDescriptionToControlMap.TryGetValue(removeTabDesc, out controlToRemove);
                    if (controlToRemove != null)
                    {
                        // A control is removed only if it is still hosted in a tab page. The
                        // descriptor list, the tab control and the map are updated together to
                        // keep their indexes aligned.
                        var removeTabPage = controlToRemove.Parent as XtraTabPage;
                        if (removeTabPage != null)
                        {
                            m_tabPageDescs.Remove(removeTabDesc);
                            m_tabControl.TabPages.Remove(removeTabPage);
                            m_tabDescriptionToControlMap.Remove(removeTabDesc);
                        }
                    }
                }

                

                // Except is lazy and runs again for Count below. Both runs give the same set
                // because existingDescriptors is a fixed copy.
                IEnumerable<TabPageDescription> addTabDescs = tabDescriptors.Except(existingDescriptors);

                var tabPageControlsToInitialize = CreateTabPageControls(addTabDescs);
                InitializeTabPageControls(tabPageControlsToInitialize);

                // we need to adjust the order.
                if (addTabDescs.Count() > 0)
                {
                    // New pages were appended at the end by CreateTabPageControls, so the pages
                    // are reordered to follow the descriptor order. Removals alone keep the
                    // remaining order and need no reordering.
                    AdjustTabPageOrder(tabDescriptors);
                }
            }

            // True when at least one tab page exists, which lets Activate go on to fill the
            // selected tab.
            if (m_tabPageDescs.Count > 0)
            {
                return true;
            }

            return false;
        }

        private void InitializeTabPageControls(List<TabPageControl> tabPageControls)
        {
            // No new controls means nothing to reset. Otherwise every tab, not just the new ones,
            // is marked unpopulated and is refilled on its next activation.
            if (tabPageControls == null || tabPageControls.Count == 0)
            {
                return;
            }
            foreach (TabPageDescription tabPageDesc in m_tabDescriptionToControlMap.Keys)
            {
                m_controlPopulated[tabPageDesc] = false;
            }
        }

        /// <summary>
        /// Once the contents of the <example>m_tabDescriptionToControlMap</example> are set
        /// create the tab pages and it's accompanying controls
        /// </summary>
        /// <param name="tabPageDescs"></param>
        /// <returns></returns>
        private List<TabPageControl> CreateTabPageControls(IEnumerable<TabPageDescription> tabPageDescs)
        {
            // A null sequence yields an empty list, which InitializeTabPageControls then ignores.
            if (tabPageDescs == null)
            {
                return new List<TabPageControl>();
            }

            List<TabPageControl> tabPageControls = new List<TabPageControl>();
            foreach (TabPageDescription tabPageDesc in tabPageDescs)
            {
                var xtraTabPage = new DevExpress.XtraTab.XtraTabPage();
                // Each descriptor creates a new control, which is docked into its own XtraTabPage
                // and titled with the control's Label.
                TabPageControl tabPageControl = tabPageDesc.CreateInstance() as TabPageControl;
                tabPageControl.Dock = DockStyle.Fill;
                xtraTabPage.Text = tabPageControl.Label;
                xtraTabPage.Controls.Add(tabPageControl);

                xtraTabPage.Visible = true;
                // The page, its descriptor and its map entry are added in the same step, which
                // keeps SelectedTabPageIndex usable as an index into m_tabPageDescs.
                m_tabControl.TabPages.Add(xtraTabPage);
                m_tabPageDescs.Add(tabPageDesc);
                m_tabDescriptionToControlMap[tabPageDesc] = tabPageControl;
                tabPageControls.Add(tabPageControl);

                // Tabs that report property changes can show or hide the cloaked-objects bar
                // through tabControl_PropertyChanged.
                var inotifypropchanged = tabPageControl as INotifyPropertyChanged;
                if (inotifypropchanged != null)
                {
                    inotifypropchanged.PropertyChanged += tabControl_PropertyChanged;
                }
                
            }
            if (m_updateTheme)
            {
                SetTheme(this, null);
            }

            return tabPageControls;
        }

        private void SetTheme(object sender, EventArgs e)
        {
            // The current WinForms theme is applied to the tab control and its pages.
            WinFormsTheme.Instance.ApplyThemeXtraTab(m_tabControl);
        }

        /// <summary>
        /// A basic switch on which tab is canned tabbed page order is different then the 
        /// existing tabbed page order
        /// </summary>
        /// <param name="tabPageDescs">Pass in the same number of tab pages,
        /// though the order maybe different</param>
        private void AdjustTabPageOrder(List<TabPageDescription> tabPageDescs)
        {
            if (tabPageDescs == null || tabPageDescs.Count == 0)
            {
                return;
            }

            // reset the switch incase there is a change within the same count
            m_tabControl.SelectedPageChanged -= m_tabControl_SelectedPageChanged;

            // this shouldn't be here but going into the chore of walking the tabpage and tabcontrolarrays
            // for small performance hit is unecessary.
            m_tabControl.Controls.Clear();
            m_tabPageDescs.Clear();

		    // Index of the page that was active before the rebuild, or 0 when none matches. For
		    // example, with Security active and the new order General, Custom, Security, it
		    // becomes 2.
		    int tabToInsert = 0;
            for (int index = 0 ; index < tabPageDescs.Count ; index++ )
            {
                TabPageDescription tabPageDesc = tabPageDescs[index];
                TabPageControl tabPageControl = null;
                m_tabDescriptionToControlMap.TryGetValue(tabPageDesc, out tabPageControl);
                if (tabPageControl != null)
                {
                    var xtraTabPage = tabPageControl.Parent as DevExpress.XtraTab.XtraTabPage;
                    if (xtraTabPage != null)
                    {
                        m_tabControl.TabPages.Add(xtraTabPage);
                        m_tabPageDescs.Add(tabPageDesc);
                        if (m_activePageDesc != null &&
                            m_tabDescriptionToControlMap.ContainsKey(m_activePageDesc) &&
                            m_tabDescriptionToControlMap[m_activePageDesc] == tabPageControl)
                        {
                            tabToInsert = index;
                        }
                    }
                }
            }

            // The handler is attached again before the index is set, so a change of selection
            // updates m_activePageDesc, saves the preference and fills the tab.
            m_tabControl.SelectedPageChanged += m_tabControl_SelectedPageChanged;
            m_tabControl.SelectedTabPageIndex = tabToInsert;
        }

        private void ActivateTabControl()
        {
            // Each tab is filled at most once per entity, and the flag is reset by Deactivate or
            // by InitializeTabPageControls.
            if (IsPopulated(m_activePageDesc) == false)
            {
                // The custom object's properties pages (not explorer controls) get its view model.
                if (ActiveTabControl != null)
                    ActiveTabControl.Activate(m_selectedCustomEntity);
                else if (m_selectedCustomEntity != null)
                {
                    // Tabs that are not explorer controls get a properties view model, built from
                    // the entity and the entity class looked up by its EntityClassId. The general
                    // and security tabs each receive the same view model.
                    var provider = new CustomEntityObjectTypePropertyProvider(FoundationRequestWrapper.GetEntityClass(m_selectedCustomEntity.CustomEntity.EntityClassId), typeof(CustomEntityExplorerObject));
                    var viewModel = new Connectivity.Explorer.Document.ViewModel.CustomEntityProperties(m_selectedCustomEntity, provider);
                    (m_tabDescriptionToControlMap[m_activePageDesc] as CustomEntityGeneralTabControl)?.InitializeControl(viewModel);
                    (m_tabDescriptionToControlMap[m_activePageDesc] as CustomEntitySecurityControl)?.InitializeControl(viewModel);
                    // Shown read-only, as the main pane's other properties tabs: Edit > Properties... changes the rights.
                    if (m_tabDescriptionToControlMap[m_activePageDesc] is CustomEntitySecurityControl)
                        m_tabDescriptionToControlMap[m_activePageDesc].Enabled = false;
                }
                // The flag is set even when no entity was selected, so the tab is not retried
                // until the flags are reset.
                m_controlPopulated[m_activePageDesc] = true;
            }

            // The bar reflects only the active tab: switching to a tab without cloaked entities
            // hides it again.
            if (ActiveCustomEntityTabControl != null && ActiveCustomEntityTabControl.HasCloakedEntities)
            {
                ShowPopupMessageBar();
            }
            else
            {
                HidePopupMessageBar();
            }
        }

        private bool IsPopulated(TabPageDescription tabPageDesc)
        {
            // An empty dictionary, or a descriptor that was never recorded, counts as not
            // populated.
            if (m_controlPopulated.Count == 0)
            {
                return false;
            }

            return m_controlPopulated.ContainsKey(tabPageDesc) && m_controlPopulated[tabPageDesc];
        }

        private void ClearPopulatedTabData()
        {
            // Properties pages are only flagged here, and they get a fresh view model on their
            // next activation.
            foreach (var item in m_tabDescriptionToControlMap.Keys)
            {
                m_controlPopulated[item] = false;
            }

            // Pages that are explorer controls are deactivated; properties pages have nothing to drop.
            foreach (TabPageControl item in m_tabDescriptionToControlMap.Values)
            {
                (item as IExplorerControl)?.Deactivate();
            }
        }

        private void ShowPopupMessageBar()
        {
            // The height change happens only on an actual visibility change, so repeated calls do
            // not shrink the tab control further. For example, a 24-pixel bar turns a 300-pixel
            // tab control into 276, and hiding the bar restores 300.
            if (m_messageBar != null && m_messageBar.Visible == false)
            {
                m_messageBar.Show();
                // shorten the space of the bottom tab control by the message bar height
                m_tabControl.Height -= m_messageBar.Height;
            }
        }

        private void HidePopupMessageBar()
        {
            if (m_messageBar != null && m_messageBar.Visible == true)
            {
                m_messageBar.Hide();
                m_tabControl.Height += m_messageBar.Height;
            }
        }

        private void tabControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a CustomEntityCloaked notification can show the bar. Any other property name
            // takes the else branch and hides the bar.
            if (e.PropertyName == "CustomEntityCloaked" && ActiveCustomEntityTabControl != null &&
                ActiveCustomEntityTabControl.HasCloakedEntities)
            {
                ShowPopupMessageBar();
            }
            else
            {
                HidePopupMessageBar();
            }
        }
        #endregion
		#endregion
	}
}
