/*
 * Lets the user arrange a data card as named tabs, each holding an ordered list of properties,
 * picked from a pool of available properties shown in a shared list box.
 * FillAllAvailableProperties supplies the pool map. On Load the CardLayout property is turned into
 * tab pages, and on OK the pages are read back into a new CardLayout. Properties move between the
 * pool list and the list box of the selected tab, and the pool list is rebuilt on each tab change
 * so it shows only properties not on that tab. The last tab page acts as a trigger: selecting it
 * inserts a new tab before it. Tabs can be reordered by dragging, renamed by double-clicking the
 * header and closed, and leaving with changes asks before discarding them.
 */
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Connectivity.ClientShared.Doc.API;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Admin
{
    public partial class DataCardAdminDialog : XtraExplorerDialog
    {
        #region Class Definition

        /// <summary>
        /// Pool of available properties keyed by property key. LoadCardLayout uses it to drop
        /// layout keys that are no longer present, and FillPropertyListBox rebuilds the pool list
        /// from its values.
        /// </summary>
        private Dictionary<string, DataCardProperty> m_allPropDefKeyMap = new Dictionary<string, DataCardProperty>();
        /// <summary>
        /// Layout in effect when the dialog loaded. Reset and FormClosing compare the current pages
        /// against it through IsSameCardLayout to decide whether to prompt.
        /// </summary>
        private CardLayout m_initialCardlayout = new CardLayout();
        private enum MovingDirection { Up, Down }
        /// <summary>
        /// Set while DragOver swaps two pages, so a DragOver raised during the swap returns at once
        /// instead of moving pages again.
        /// </summary>
        private bool m_lockDragOver;        
        /// <summary>
        /// Set while Move Up or Move Down removes and reinserts an item, so the tab list boxes'
        /// SelectedIndexChanged handler skips recomputing button states on the passing selections.
        /// </summary>
        private bool m_selectionUpdate;

        /// <summary>
        /// Input and output of the dialog: read on Load to build the tabs, and replaced by a layout
        /// built from the pages when OK is clicked.
        /// </summary>
        public CardLayout CardLayout { get; set; }        

        // Methods

        public DataCardAdminDialog()
        {
            // Theming comes after InitializeComponent because the form and the tab control it
            // styles must exist first.
            this.InitializeComponent();

            WinFormsTheme.Instance.ApplyThemeToForm(this);
            WinFormsTheme.Instance.ApplyThemeXtraTab(this.m_dataCardPropertiesTabControl);
        }

        //Public Methods

        public void FillAllAvailableProperties(Dictionary<string, DataCardProperty> allPropDefKeyMap)
        {
            // Should be called before the dialog loads, because LoadCardLayout keeps only layout
            // keys found in this map and drops the rest.
            m_allPropDefKeyMap = allPropDefKeyMap;
            this.FillPropertyListBox();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Inserts at Count - 1 so the trigger page stays last; e.g. with pages [A, +] the new page
        /// lands at index 1, giving [A, New, +]. BeginUpdate and EndUpdate batch the insert, the
        /// list box creation and the selection change.
        /// </summary>
        private XtraTabPage CreateNewPropertiesPage()
        {
            this.m_dataCardPropertiesTabControl.BeginUpdate();

            //Create new page            
            XtraTabPage newPage = new XtraTabPage();

            //insert new page as the second last page
            this.m_dataCardPropertiesTabControl.TabPages.Insert(this.m_dataCardPropertiesTabControl.TabPages.Count - 1, newPage);

            //add listbox to new page
            this.AddListboxtoTabPage(newPage);

            //make new page active
            this.m_dataCardPropertiesTabControl.SelectedTabPage = newPage;

            this.m_dataCardPropertiesTabControl.EndUpdate();

            return newPage;
        }

        /// <summary>
        /// Add is enabled only while at least one pool item is selected.
        /// </summary>
        private void DetermineAddButtonState()
        {
            //Determine to enable or disable add button.
            this.m_addButton.Enabled = this.m_propertiesListBox.SelectedItems.Count == 0 ? false : true;
        }

        private void DetermineMoveUpMoveDownAndRemoveButtonState()
        {
            // The selected page may have no list box, such as the trigger page; the buttons then
            // keep their current state.
            ListBoxControl usedpropertiesListBox = this.GetPropListBox(this.m_dataCardPropertiesTabControl.SelectedTabPage);
            if (usedpropertiesListBox == null) { return; }

            this.m_MoveDownButton.Enabled = this.IsSelectedItemMoveable(usedpropertiesListBox, MovingDirection.Down);
            this.m_MoveUpButton.Enabled = this.IsSelectedItemMoveable(usedpropertiesListBox, MovingDirection.Up);
            this.m_RemoveButton.Enabled = usedpropertiesListBox.SelectedItems.Count == 0 ? false : true;            
        }

        /// <summary>
        /// A move is allowed only with exactly one selected item that is not already at the end it
        /// would move toward; e.g. in a three-item list with index 2 selected, Down is false and Up
        /// is true.
        /// </summary>
        private bool IsSelectedItemMoveable(ListBoxControl listbox, MovingDirection dir)
        {

            bool blnResult = true;

            if (listbox.SelectedItems.Count > 1 || listbox.SelectedItems.Count < 1)
            {
                return false;
            }

            switch (dir)
            {
                case MovingDirection.Up:
                    if (listbox.SelectedIndex == 0)
                    {
                        blnResult = false;
                    }
                    break;

                case MovingDirection.Down:
                    if (listbox.SelectedIndex == listbox.Items.Count - 1)
                    {
                        blnResult = false;
                    }
                    break;
            }
            return blnResult;
        }

        /// <summary>
        /// Refills the pool list with every property in the map; callers then remove the properties
        /// already on the selected tab. The designer sets an ascending sort order on this list, so
        /// insertion order does not set display order.
        /// </summary>
        private void FillPropertyListBox()
        {
            this.m_propertiesListBox.BeginUpdate();
            this.m_propertiesListBox.Items.Clear();

            foreach (DataCardProperty propDef in this.m_allPropDefKeyMap.Values)
            {
                this.m_propertiesListBox.Items.Add(propDef);
            }
            this.m_propertiesListBox.EndUpdate();
        }

        /// <summary>
        /// Removal matches items by the objects themselves; this works because both lists hold the
        /// same DataCardProperty instances taken from the map.
        /// </summary>
        private void RemoveUsedPropertyFromPropertyListBox(ListBoxControl lbUsedProperty)
        {
            this.m_propertiesListBox.BeginUpdate();
            foreach (DataCardProperty property in lbUsedProperty.Items)
            {
                this.m_propertiesListBox.Items.Remove(property);
            }
            this.m_propertiesListBox.EndUpdate();
        }

        private void LoadCardLayout(CardLayout cardLayout)
        {
            // Removes every page except the last one, which is kept as the trigger page that new
            // tabs are inserted before.
            while (this.m_dataCardPropertiesTabControl.TabPages.Count > 1)
            {
                this.m_dataCardPropertiesTabControl.TabPages.RemoveAt(0);
            }

            // Each tab layout becomes a page appended before the trigger page, so the saved tab
            // order is kept.
            for (int i = 0; i < cardLayout.Tabs.Count; i++)
            {
                XtraTabPage tabPage;
                TabLayout tabLayout = cardLayout.Tabs[i];

                //Create page
                tabPage = this.CreateNewPropertiesPage();

                //Get properties defined in Layout and check to make sure they are still valid
                List<DataCardProperty> propDefList = new List<DataCardProperty>();                

                tabPage.Text = tabLayout.Caption;

                // Keys missing from the map are skipped without notice, so properties that no
                // longer exist fall out of the loaded layout.
                foreach (var propDefKey in tabLayout.Properties)
                {
                    if (this.m_allPropDefKeyMap.ContainsKey(propDefKey))
                    {
                        propDefList.Add(this.m_allPropDefKeyMap[propDefKey]);
                    }
                }
                //Add Listbox to Page
                this.AddPropertyListBoxtoTabPage(tabPage, propDefList);
            }
        }

        /// <summary>
        /// Reads the pages left to right into a new layout. A page without a list box, such as the
        /// trigger page, is skipped, so only content tabs are saved. Each property is stored by its
        /// SystemName.
        /// </summary>
        private CardLayout GetCardLayout()
        {
            CardLayout cardLayout = new CardLayout();
            foreach (XtraTabPage tabPage in this.m_dataCardPropertiesTabControl.TabPages)
            {
                TabLayout tabLayout = new TabLayout();
                tabLayout.Caption = tabPage.Text;

                ListBoxControl propsListBox = this.GetPropListBox(tabPage);
                if (propsListBox != null)
                {
                    foreach (DataCardProperty propDef in propsListBox.Items)
                    {
                        tabLayout.Properties.Add(propDef.SystemName);
                    }
                    cardLayout.Tabs.Add(tabLayout);
                }
            }
            return cardLayout;
        }

        /// <summary>
        /// A content page holds its list box as its first control. Any failure, such as a page with
        /// no controls or a first control of another type, yields null, which callers treat as no
        /// list box.
        /// </summary>
        private ListBoxControl GetPropListBox(XtraTabPage page)
        {
            try
            {
                return (ListBoxControl)page.Controls[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gives a new page a list box that fills the page's client area and is half an item
        /// taller; e.g. a client height of 200 with ItemHeight 16 gives 208. It gets the same
        /// double-click handler as the designer list box, and its selection changes refresh the
        /// move and remove buttons.
        /// </summary>
        private void AddListboxtoTabPage(XtraTabPage tabPage)
        {
            //Create new ListBoxControl
            ListBoxControl propertyListBox = new ListBoxControl();
            tabPage.Controls.Add(propertyListBox);
            propertyListBox.Top = 0;
            propertyListBox.Left = 0;
            propertyListBox.Width = this.m_dataCardPropertiesTabControl.PageClientBounds.Width;
            propertyListBox.Height = this.m_dataCardPropertiesTabControl.PageClientBounds.Height + propertyListBox.ItemHeight / 2;
            propertyListBox.SelectionMode = SelectionMode.MultiExtended;
            propertyListBox.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
            propertyListBox.MouseDoubleClick += this.m_tabPropertiesListBox_MouseDoubleClick;
        }

        /// <summary>
        /// Moves the selected pool items to the end of the tab's list box, in selection order, then
        /// clears the pool selection. The selection is copied first because removing items from the
        /// pool changes SelectedItems during the loop.
        /// </summary>
        private void AddPropertyListBoxtoTabPage(XtraTabPage tab)
        {
            ListBoxControl lbUsedProperty = this.GetPropListBox(tab);
            if (lbUsedProperty == null) { return; }

            lbUsedProperty.BeginUpdate();
            this.m_propertiesListBox.BeginUpdate();

            foreach (var selectedItem in GetSelectedPermissions(this.m_propertiesListBox))
            {
                lbUsedProperty.Items.Add(selectedItem);
                this.m_propertiesListBox.Items.Remove(selectedItem);
            }

            //Deselect itmes in Listbox            
            this.m_propertiesListBox.UnSelectAll();

            lbUsedProperty.EndUpdate();
            this.m_propertiesListBox.EndUpdate();
        }

        /// <summary>
        /// Used when loading a layout: appends the given properties in list order, removes each
        /// from the pool, then clears the tab list's selection.
        /// </summary>
        private void AddPropertyListBoxtoTabPage(XtraTabPage tab, List<DataCardProperty> listProperties)
        {
            ListBoxControl lbUsedProperty = this.GetPropListBox(tab);
            if (lbUsedProperty == null) { return; }

            lbUsedProperty.BeginUpdate();
            this.m_propertiesListBox.BeginUpdate();

            foreach (DataCardProperty property in listProperties)
            {
                lbUsedProperty.Items.Add(property);
                this.m_propertiesListBox.Items.Remove(property);
            }

            lbUsedProperty.EndUpdate();
            this.m_propertiesListBox.EndUpdate();

            //Deselect itmes in Listbox            
            lbUsedProperty.UnSelectAll();            
        }

        /// <summary>
        /// Returns properties from the tab to the pool: only the selected ones when
        /// removedSelectedOnly is true, or all of them when false, as when a tab is closed. A page
        /// without a list box is left untouched.
        /// </summary>
        private void RemovePropertyFromTabPage(XtraTabPage tab, bool removedSelectedOnly)
        {
            ListBoxControl lbUsedProperty = this.GetPropListBox(tab);
            if (lbUsedProperty != null)
            {
                this.m_propertiesListBox.BeginUpdate();
                lbUsedProperty.BeginUpdate();

                if (removedSelectedOnly)
                {
                    foreach (var selectedItem in GetSelectedPermissions(lbUsedProperty))
                    {
                        lbUsedProperty.Items.Remove(selectedItem);
                        this.m_propertiesListBox.Items.Add(selectedItem);
                    }
                }
                else
                {
                    //Remove all
                    while (lbUsedProperty.Items.Count > 0)
                    {
                        var item = lbUsedProperty.Items[0];
                        this.m_propertiesListBox.Items.Add(item);
                        lbUsedProperty.Items.RemoveAt(0);
                    }
                }

                //Deselect itmes in Listbox
                lbUsedProperty.UnSelectAll();

                this.m_propertiesListBox.EndUpdate();
                lbUsedProperty.EndUpdate();
            }
        }

        /// <summary>
        /// Copies the selection into a new list so callers can add and remove items in the same
        /// lists while iterating over it.
        /// </summary>
        private IEnumerable<object> GetSelectedPermissions(ListBoxControl listBoxControl)
        {
            // return new List of selected permissions            
            return new List<object>(listBoxControl.SelectedItems);
        }

        #endregion

        #region Event Handling

        private void m_propertiesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            DetermineAddButtonState();
        }

        /// <summary>
        /// Moves the selected item one place up by removing it and reinserting it at index minus
        /// one, then reselecting it; e.g. an item at index 2 ends at index 1. Nothing happens at
        /// index 0 or with no selection (-1).
        /// </summary>
        private void m_MoveUpButton_Click(object sender, EventArgs e)
        {
            ListBoxControl usedpropertiesListBox = this.GetPropListBox(this.m_dataCardPropertiesTabControl.SelectedTabPage);
            if (usedpropertiesListBox == null) { return; }

            // get selected index
            int nIndex = usedpropertiesListBox.SelectedIndex;

            if (nIndex != -1 && nIndex != 0)
            {
                // Suppresses button updates during the remove and insert; the later SelectedIndex
                // assignment runs outside the flag, so button states are recomputed for the final
                // position.
                this.m_selectionUpdate = true;
                // copy then delete, so there won't be any selection weirdness
                object item = usedpropertiesListBox.SelectedItem;

                usedpropertiesListBox.Items.RemoveAt(nIndex);
                usedpropertiesListBox.Items.Insert(nIndex - 1, item);
                this.m_selectionUpdate = false;
                // set selected index to newly added item
                usedpropertiesListBox.SelectedIndex = nIndex - 1;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Mirror of Move Up: reinserts the item at index plus one; e.g. in a four-item list, index
        /// 1 moves to 2, while index 3, the last one, stays put.
        /// </summary>
        private void m_MoveDownButton_Click(object sender, EventArgs e)
        {
            ListBoxControl usedpropertiesListBox = this.GetPropListBox(this.m_dataCardPropertiesTabControl.SelectedTabPage);
            if (usedpropertiesListBox == null) { return; }

            // get selected index
            int nIndex = usedpropertiesListBox.SelectedIndex;

            if (nIndex != -1 && nIndex != usedpropertiesListBox.Items.Count - 1)
            {
                this.m_selectionUpdate = true;
                // copy then delete, so there won't be any selection weirdness
                object item = usedpropertiesListBox.SelectedItem;

                usedpropertiesListBox.Items.RemoveAt(nIndex);
                usedpropertiesListBox.Items.Insert(nIndex + 1, item);
                this.m_selectionUpdate = false;
                // set selected index to newly added item
                usedpropertiesListBox.SelectedIndex = nIndex + 1;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// The OK button's designer DialogResult is OK, so FormClosing skips the discard prompt
        /// after the new layout has been stored here.
        /// </summary>
        private void m_OkButton_Click(object sender, EventArgs e)
        {
            this.CardLayout = this.GetCardLayout();
            this.Close();
        }

        /// <summary>
        /// Prompts only when the current pages differ from the initial layout. On Yes, the pages
        /// are rebuilt from it and the button states are recomputed.
        /// </summary>
        private void m_resetButton_Click(object sender, EventArgs e)
        {
            CardLayout layout = this.GetCardLayout();

            if (!DataCardOptionsManager.Instance.IsSameCardLayout(m_initialCardlayout, layout))
            {
                if (Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.datacardDiscardChanges, Resource.dataCardDlgTitle, ButtonConfiguration.YesNo) == DialogResult.Yes)
                {
                    this.LoadCardLayout(this.m_initialCardlayout);
                    this.DetermineAddButtonState();
                    this.DetermineMoveUpMoveDownAndRemoveButtonState();
                }
            }
        }

        private void m_addButton_Click(object sender, EventArgs e)
        {
            this.AddPropertyListBoxtoTabPage(this.m_dataCardPropertiesTabControl.SelectedTabPage);
        }

        private void m_RemoveButton_Click(object sender, EventArgs e)
        {
            this.RemovePropertyFromTabPage(this.m_dataCardPropertiesTabControl.SelectedTabPage, true);
        }

        /// <summary>
        /// Keeps the incoming layout as the reference for change checks, then builds the pages from
        /// it.
        /// </summary>
        private void DataCardAdminDialog_Load(object sender, EventArgs e)
        {
            this.m_initialCardlayout = this.CardLayout;
            this.LoadCardLayout(this.CardLayout);
            this.m_propertiesListBox.UnSelectAll();
            this.DetermineAddButtonState();
            this.DetermineMoveUpMoveDownAndRemoveButtonState();

            // Two pages means one content tab plus the trigger page, so the close button is hidden
            // to keep at least one content tab.
            if (this.m_dataCardPropertiesTabControl.TabPages.Count == 2)
            {
                this.m_dataCardPropertiesTabControl.TabPages[0].ShowCloseButton = DevExpress.Utils.DefaultBoolean.False;
            }
        }

        private void m_HelpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        #endregion

        /// <summary>
        /// Selecting the trigger page is cancelled and a new tab is created instead. Its caption
        /// comes from the newPageTitle format with the content-tab count; e.g. with [A, B, +] the
        /// count becomes 4 after insertion, so 3 is passed. Going from one content tab to two shows
        /// the first tab's close button again.
        /// </summary>
        private void m_dataCardPropertiesTabControl_SelectedPageChanging(object sender, TabPageChangingEventArgs e)
        {
            //User clicked on add-button again
            if (e.Page == this.m_dataCardPropertiesTabControl.TabPages[this.m_dataCardPropertiesTabControl.TabPages.Count - 1])
            {
                if (this.m_dataCardPropertiesTabControl.TabPages.Count == 2)
                {
                    this.m_dataCardPropertiesTabControl.TabPages[0].ShowCloseButton = DevExpress.Utils.DefaultBoolean.True;
                }
                e.Cancel = true;
                XtraTabPage page = this.CreateNewPropertiesPage();

                page.Text = string.Format(Resource.newPageTitle, this.m_dataCardPropertiesTabControl.TabPages.Count - 1);
                this.DetermineMoveUpMoveDownAndRemoveButtonState();
                return;
            }

            // Any other page change rebuilds the pool so it lists only properties not already on
            // the page being selected.
            ListBoxControl lbUsedProperty = this.GetPropListBox(e.Page);

            this.FillPropertyListBox();
            this.RemoveUsedPropertyFromPropertyListBox(lbUsedProperty);
        }

        #region PropertiesList listboxes

        /// <summary>
        /// Handler for the list boxes created on new pages.
        /// </summary>
        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_selectionUpdate)
            {
                return;
            }
            this.DetermineMoveUpMoveDownAndRemoveButtonState();
        }

        private Rectangle m_dragRect;
        /// <summary>
        /// Centres a rectangle of the system drag size on the point; a later move outside it starts
        /// a tab drag. E.g. with a 4 by 4 drag size at (100, 50), the rectangle starts at (98, 48).
        /// </summary>
        private void CalcRectDragBox(int x, int y)
        {
            Size dragSize = SystemInformation.DragSize;

            // Calculate a rectangle around the mouse pointer used to detect the start of a drag.
            m_dragRect = new Rectangle(new Point(x - (dragSize.Width / 2), y - (dragSize.Height / 2)), dragSize);
        }

        /// <summary>
        /// Records where a left press began so MouseMove can tell a drag from a click.
        /// </summary>
        private void m_dataCardPropertiesTabControl_MouseDown(object sender, MouseEventArgs e)
        {
            CalcRectDragBox(e.X, e.Y);            
        }        

        /// <summary>
        /// Starts dragging the selected page once the left button leaves the rectangle set on
        /// MouseDown. DoDragDrop blocks until the drag ends, after which the rectangle is centred
        /// on the point of this move.
        /// </summary>
        private void m_dataCardPropertiesTabControl_MouseMove(object sender, MouseEventArgs e)
        {
            // First make sure the left mouse button is pressed.
            if (e.Button != MouseButtons.Left) { return; }

            // See if we have the Rectangle defined
            if (m_dragRect == Rectangle.Empty || m_dragRect.Contains(e.X, e.Y)) { return; }

            // Show the user that a drag operation is happening.
            Invalidate();

            // Get the tabcontrol that called this method.
            XtraTabControl thisTabControl = (XtraTabControl)sender;

            // Start the drag-and-drop operation with the selected tab page.
            DragDropEffects dde1 = DoDragDrop(thisTabControl.SelectedTabPage, DragDropEffects.Move);

            // Since the drag has ended, reset the drag rectangle.
            CalcRectDragBox(e.X, e.Y);
            Invalidate();
        }        

        /// <summary>
        /// While a page is dragged over another header, swaps the two pages once the pointer is far
        /// enough into the target. The trigger page is never a swap target, and data of another
        /// type shows the no-drop effect.
        /// </summary>
        private void m_dataCardPropertiesTabControl_DragOver(object sender, DragEventArgs e)
        {
            if (m_lockDragOver) { return; }

            // Get the tabcontrol that called this method.
            XtraTabControl thisTabControl = (XtraTabControl)sender;

            //Get the tab page under the mouse pointer
            XtraTabHitInfo hitInfo = thisTabControl.CalcHitInfo(thisTabControl.PointToClient(new Point(e.X, e.Y)));

            if (hitInfo.Page == null)
            {
                return;
            }

            XtraTabPage overTabPage = hitInfo.Page;

            // Make sure the dragged data is a tabpage.
            if (true == e.Data.GetDataPresent(typeof(XtraTabPage)))
            {
                // Indicate we should be moving tabpage.
                e.Effect = DragDropEffects.Move;

                // Get the tabpage being dragged.
                XtraTabPage draggedTabPage = (XtraTabPage)e.Data.GetData(typeof(XtraTabPage));

                // Get the index of the tabpage being dragged
                int draggedTabPageIndex = this.m_dataCardPropertiesTabControl.TabPages.IndexOf(draggedTabPage);

                // Get the index of the tabpage.
                int overTabPageIndex = this.m_dataCardPropertiesTabControl.TabPages.IndexOf(overTabPage);

                // Check the new tab is not the last tab
                if (overTabPageIndex == this.m_dataCardPropertiesTabControl.TabPages.Count - 1)
                {
                    return;
                }

                // Check to see if the dragged tab node index is different than the one
                // it is being dragged over.
                if (draggedTabPageIndex != overTabPageIndex)
                {
                    this.m_lockDragOver = true;

                    // Save a references to the tab pages
                    XtraTabPage tab1 = thisTabControl.TabPages[draggedTabPageIndex];
                    XtraTabPage tab2 = thisTabControl.TabPages[overTabPageIndex];

                    //Get Rectangles of tab pages
                    BaseTabControlViewInfo info = ((IXtraTab)thisTabControl).ViewInfo;
                    Rectangle tabRect1 = info.HeaderInfo.AllPages[draggedTabPageIndex].Bounds;
                    Rectangle tabRect2 = info.HeaderInfo.AllPages[overTabPageIndex].Bounds;

                    int mouseX = hitInfo.HitPoint.X;

                    // Threshold example: dragging right from a page whose left edge is 0 over a
                    // target 60 wide, the swap waits until the mouse X reaches 60. This keeps the
                    // pages from swapping back and forth while the pointer stays on the boundary.
                    if (draggedTabPageIndex < overTabPageIndex) //From left to right
                    {
                        if (mouseX < tabRect1.Left + tabRect2.Width)
                        {
                            this.m_lockDragOver = false;
                            return;
                        }
                    }
                    else //From right to left
                    {
                        if (mouseX > tabRect1.Right - tabRect2.Width)
                        {
                            this.m_lockDragOver = false;
                            return;
                        }
                    }

                    // Moves each page to the other's index, swapping them, then keeps the dragged
                    // page selected.
                    thisTabControl.TabPages.Move(overTabPageIndex, tab1);
                    thisTabControl.TabPages.Move(draggedTabPageIndex, tab2);

                    //Activate old page                    
                    thisTabControl.SelectedTabPage = tab1;
                    this.m_lockDragOver = false;
                }
            }
            else
            {
                // The dragged data is not a tabpage.
                e.Effect = DragDropEffects.None;
            }
        }

        #region Closing Tabs

        /// <summary>
        /// Asks for confirmation first; if only one content tab remains, the request is then
        /// ignored.
        /// </summary>
        private void m_dataCardPropertiesTabControl_CloseButtonClick(object sender, EventArgs e)
        {
            if (Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.confirmDeleteTab, Resource.dataCardDlgTitle, ButtonConfiguration.YesNo) == DialogResult.Yes)
            {
                if (this.m_dataCardPropertiesTabControl.TabPages.Count == 2)
                {
                    return;     //one page is a predefined page...can not delete this page
                }

                ClosePageButtonEventArgs arg = (ClosePageButtonEventArgs)e;
                XtraTabPage deletedPage = (XtraTabPage)arg.Page;
                // The closed tab's properties go back to the pool before the page is removed.
                this.RemovePropertyFromTabPage(deletedPage, false);

                // The page to the left of the closed one is selected, or the first page when the
                // closed one was first.
                int deletedPageIdx = this.m_dataCardPropertiesTabControl.TabPages.IndexOf(deletedPage);
                int activePageIdx = deletedPageIdx - 1;
                if (activePageIdx < 0)
                {
                    activePageIdx = 0;
                }
                this.m_dataCardPropertiesTabControl.SelectedTabPage = this.m_dataCardPropertiesTabControl.TabPages[activePageIdx];
                this.m_dataCardPropertiesTabControl.TabPages.Remove(deletedPage);

                // Rebuild the available list for the page now shown, whether or not the selection changed.
                this.FillPropertyListBox();
                this.RemoveUsedPropertyFromPropertyListBox(this.GetPropListBox(this.m_dataCardPropertiesTabControl.SelectedTabPage));

                // With only one content tab left, its close button is hidden so it cannot be
                // closed.
                if (this.m_dataCardPropertiesTabControl.TabPages.Count == 2)
                {
                    this.m_dataCardPropertiesTabControl.SelectedTabPage.ShowCloseButton = DevExpress.Utils.DefaultBoolean.False;
                }
            }
        }

        #endregion

        #region Rename Tabpages

        /// <summary>
        /// A double-click on a header lays a TextEdit over it, converting the header bounds from
        /// tab-control to form coordinates, so the caption can be edited in place.
        /// </summary>
        private void m_dataCardPropertiesTabControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            XtraTabHitInfo hitInfo = m_dataCardPropertiesTabControl.CalcHitInfo(m_dataCardPropertiesTabControl.PointToClient(Control.MousePosition));
            if (hitInfo != null && hitInfo.Page != null)
            {
                // AcceptButton is cleared so Enter does not click OK while the caption is being
                // edited; textEdit_Leave restores it.
                this.AcceptButton = null;
                TextEdit textEditor = new TextEdit();

                BaseTabControlViewInfo info = ((IXtraTab)m_dataCardPropertiesTabControl).ViewInfo;

                Point p = new Point(info.HeaderInfo.AllPages[hitInfo.Page].Bounds.Left, info.HeaderInfo.AllPages[hitInfo.Page].Bounds.Top);
                p = this.m_dataCardPropertiesTabControl.PointToScreen(p);

                p = this.PointToClient(p);

                textEditor.Top = p.Y;
                textEditor.Left = p.X;

                textEditor.Width = info.HeaderInfo.AllPages[hitInfo.Page].Bounds.Width - 1;
                textEditor.Height = info.HeaderInfo.AllPages[hitInfo.Page].Bounds.Height - 1;
                textEditor.EnterMoveNextControl = true;

                textEditor.Parent = this;
                textEditor.Text = hitInfo.Page.Text;
                textEditor.Show();
                textEditor.BringToFront();
                textEditor.Focus();
                textEditor.Leave += new EventHandler(textEdit_Leave);

                // The page is kept in Tag so the Leave handler knows which caption to change.
                textEditor.Tag = (XtraTabPage)hitInfo.Page;
            }
        }

        /// <summary>
        /// Commits the edited text as the page caption when the editor loses focus, unhooks itself,
        /// hides the editor and restores OK as the AcceptButton.
        /// </summary>
        void textEdit_Leave(object sender, EventArgs e)
        {
            TextEdit tempTextEdit = (TextEdit)sender;
            tempTextEdit.Leave -= new EventHandler(textEdit_Leave);

            //Change caption...
            ((XtraTabPage)tempTextEdit.Tag).Text = tempTextEdit.Text;
            tempTextEdit.Hide();
            this.AcceptButton = m_okButton;
        }

        #endregion

        /// <summary>
        /// Sizes each page's list box to the page client area plus half an item, matching
        /// AddListboxtoTabPage. The loop returns at the first page that has no list box.
        /// </summary>
        private void DataCardAdminDialog_Resize(object sender, EventArgs e)
        {
            foreach (XtraTabPage eachPage in this.m_dataCardPropertiesTabControl.TabPages)
            {
                //Makes bigger, if user makes the dialog higher
                try
                {
                    ListBoxControl usedpropertiesListBox = this.GetPropListBox(eachPage);
                    if (usedpropertiesListBox == null) { return; }

                    usedpropertiesListBox.Top = 0;
                    usedpropertiesListBox.Left = 0;
                    usedpropertiesListBox.Width = this.m_dataCardPropertiesTabControl.PageClientBounds.Width;
                    usedpropertiesListBox.Height = this.m_dataCardPropertiesTabControl.PageClientBounds.Height + usedpropertiesListBox.ItemHeight / 2;
                }
                catch (Exception)
                {
                    //Ignore whole thing, if Listbox does not exist, skip
                }
            }
        }

        /// <summary>
        /// Closing by any route other than OK, such as Cancel, Escape or the window's close box,
        /// compares the pages with the initial layout and cancels the close unless the user
        /// confirms discarding the changes.
        /// </summary>
        private void DataCardAdminDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                CardLayout layout = this.GetCardLayout();

                if (!DataCardOptionsManager.Instance.IsSameCardLayout(m_initialCardlayout, layout))
                {
                    if (Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.datacardDiscardChanges, Resource.dataCardDlgTitle, ButtonConfiguration.YesNo) != DialogResult.Yes)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// A double-click acts like Add, but only while Add is enabled and the pointer is over an
        /// item, i.e. the index is non-negative.
        /// </summary>
        private void m_propertiesListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.m_addButton.Enabled)
            {
                // holds the index of the current item
                int nIndex = this.m_propertiesListBox.IndexFromPoint(this.m_propertiesListBox.PointToClient(Control.MousePosition));
                if (nIndex >= 0)
                {
                    this.m_addButton_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// The same for a tab's list box and Remove; the sender gives the list box that was
        /// clicked, while Remove itself acts on the selected tab's list box.
        /// </summary>
        private void m_tabPropertiesListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.m_RemoveButton.Enabled)
            {
                ListBoxControl lbUsedPropertyReference = (ListBoxControl)sender;
                // holds the index of the current item
                int nIndex = lbUsedPropertyReference.IndexFromPoint(lbUsedPropertyReference.PointToClient(Control.MousePosition));
                if (nIndex >= 0)
                {
                    this.m_RemoveButton_Click(sender, e);
                }
            }
        }

        #endregion
    }
}
