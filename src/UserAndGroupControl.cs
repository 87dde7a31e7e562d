/*
 * Shows an access-control list in a DevExpress grid, with one row per Ace paired with the user or
 * group it refers to. Callers set DataSource, call InitializeControl, then call Populate. Populate
 * first loads all users and groups into an Id-keyed cache through HasPermission, and only Aces
 * whose GroupUserId is in that cache become rows. The add button opens a picker seeded with the
 * current rows, and the remove button deletes the selected rows; both raise OnACEListChanged with
 * the added and removed Aces. Permission edits raise OnPermissionChanged, and selection changes
 * refill m_selectedAceWrapper before raising OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Explorer.User;
using Connectivity.Request.Foundation.Currency;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document
{
    public partial class UserAndGroupControl : UserControl
    {
        /// <summary>
        /// ACEListChanged raises this only when the added list or the removed list has at least one
        /// entry.
        /// </summary>
        public delegate void ACEListChangedEventHandler(object sender, AceListChangedEventArgs args);
        public event ACEListChangedEventHandler OnACEListChanged;
        /// <summary>
        /// Raised after m_selectedAceWrapper has been rebuilt, so handlers can read SelectedAce or
        /// SelectedAceWrappers directly.
        /// </summary>
        public event SelectionChanged OnSelectionChanged;
        public delegate void SelectionChanged(object sender, EventArgs args);
        /// <summary>
        /// Created in HasPermission when the cache is empty, then handed to the AddUsersForm dialog
        /// in AddUsersOrGroups.
        /// </summary>
        private User.ViewModel.AdminViewModel m_adminViewModel;
        /// <summary>
        /// Cache of every user and group, keyed by Id. A non-empty cache is what tells
        /// HasPermission an earlier load succeeded. GetAceWrappers uses it to drop Aces for unknown
        /// ids.
        /// </summary>
        Dictionary<long, IAccessObject> m_allGroupUsersList = new Dictionary<long, IAccessObject>();

        /// <summary>
        /// Raw list stored by the DataSource setter. Only Populate reads it, so assigning
        /// DataSource does not change the grid until Populate runs.
        /// </summary>
        List<Ace> m_aceList = new List<Ace>();
        /// <summary>
        /// Gets the selected Ace object in the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Ace> SelectedAce
        {
            get
            {
                // A fresh list is built on each call, so callers that change it do not alter the
                // control's selection.
                List<Ace> list = new List<Ace>();

                if (m_selectedAceWrapper.Count > 0)
                {
                    list.AddRange(m_selectedAceWrapper.ConvertAll(delegate (AceWrapper ace) { return ace.AceValue; }));
                }

                return list;
            }
        }

        /// <summary>
        /// Sets collection of <see cref="Ace"/> objects as the data source for the grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Ace> DataSource
        {
            get
            {
                // Reads the grid's rows, not the list that was assigned. The result therefore
                // includes adds and removes, and leaves out Aces dropped because their user or
                // group is not in the cache.
                return m_dataSource.ConvertAll(delegate(AceWrapper ace) { return ace.AceValue;});
            }
            set
            {
                // Only stores the reference; wrapping and binding happen in Populate.
                m_aceList = value;
            }
        }

        /// <summary>
        /// Gets selected AceWrappers
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<AceWrapper> SelectedAceWrappers
        {
            // Returns the live list itself, which is cleared and refilled on every grid selection
            // change.
            get { return m_selectedAceWrapper; }
        }

        /// <summary>
        /// Filled only by OnGridView_SelectionChanged, and that handler is attached in
        /// InitializeControl.
        /// </summary>
        List<AceWrapper> m_selectedAceWrapper = new List<AceWrapper>();
        /// <summary>
        /// The list bound to the grid. Populate replaces it; add, remove and UpdateDataSource
        /// change it in place. RefreshGrid then makes the grid reread it.
        /// </summary>
        List<AceWrapper> m_dataSource = new List<AceWrapper>();

        /// <summary>
        /// When true, m_securityGridView_CustomDrawEmptyForeground skips drawing the empty-grid
        /// message.
        /// </summary>
        private bool m_susspendString = false;

        /// <summary>
        /// Gets or set whether show the empty string when datasource is empty
        /// </summary>
        public bool SusspendEmptyString
        {
            get { return m_susspendString;}
            set { m_susspendString = value; }
        }

        /// <summary>
        /// Instantiate the control.
        /// </summary>
        public UserAndGroupControl()
        {
            // Must run first, because the toolbar buttons that receive images below are created
            // there.
            InitializeComponent();
            m_toolStrip.Renderer = new DisabledBorderRender();
            this.m_addButton.Image = DocImages.GetImage(DocImages.ImageIds16.Add);
            this.m_removeButton.Image = DocImages.GetImage(DocImages.ImageIds16.Remove);
            this.m_copyButton.Image = DocImages.GetImage(DocImages.ImageIds16.Copy);
        }

        /// <summary>
        /// Initialize needed grid ui element
        /// </summary>
        public void InitializeControl()
        {
            //Set Columns
            this.m_groupUserIcon.FieldName = "ImageToUse";
            // These field names bind columns to row-object properties by string, so renaming a
            // property on the row type breaks the column silently.
            this.m_groupUserName.FieldName = "Name";
            this.m_ColumnRead.FieldName = "Read";
            this.m_ColumnModify.FieldName = "Modify";
            this.m_ColumnDelete.FieldName = "Delete";
            this.m_ColumnDownload.FieldName = "Download";

            //Edit of ACE Fields
            m_riACLEditor = new RepositoryItemComboBox();
            m_riACLEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // The order matters: OnEditorDropdownDrawItem treats index 2, the Blank entry, as the
            // one to draw in italics.
            m_riACLEditor.Items.AddRange(new object[] {Resource.accessPermission_Allow, Resource.accessPermission_Deny, Resource.accessPermission_Blank});
            m_riACLEditor.DropDownRows = 3;
            m_riACLEditor.HotTrackItems = true;
            // Allows a cell to hold no value at all, alongside the three listed entries.
            m_riACLEditor.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            m_riACLEditor.DrawItem += new ListBoxDrawItemEventHandler(OnEditorDropdownDrawItem);
            // Commits each pick immediately and raises OnPermissionChanged, without waiting for
            // the cell to lose focus.
            m_riACLEditor.EditValueChanged += OnRepositoryItemComboBox_EditValueChanged;
            // A single editor instance, registered with the grid, is shared by all four permission
            // columns.
            m_accessListGrid.RepositoryItems.Add(m_riACLEditor);
            this.m_ColumnRead.ColumnEdit = m_riACLEditor;
            this.m_ColumnModify.ColumnEdit = m_riACLEditor;
            this.m_ColumnDelete.ColumnEdit = m_riACLEditor;
            this.m_ColumnDownload.ColumnEdit = m_riACLEditor;

            m_accessListGrid.Visible = true;
            // Until this runs, selection changes are not tracked, so SelectedAce stays empty.
            this.m_securityGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(OnGridView_SelectionChanged);
        }

        private RepositoryItemComboBox m_riACLEditor;

        /// <summary>
        /// Gets whether current user has permission to manage access permission
        /// </summary>
        /// <returns></returns>
        public bool HasPermission()
        {
            try
            {
                // The service calls are skipped once the cache holds anything. If the server
                // returns no users and no groups, the fetch repeats on every call.
                if(m_allGroupUsersList.Count > 0)
                {
                    return true;
                }

                m_adminViewModel = new User.ViewModel.AdminViewModel();
                // Users and groups go into one list; both kinds share the same Id key space in the
                // cache.
                List<IAccessObject> accessObjects = UserAccessObject.ToAccessObjects(m_adminViewModel.GetAllUsers());
                accessObjects.AddRange(GroupAccessObject.ToAccessObjects(m_adminViewModel.GetAllGroups(true)));

                foreach (IAccessObject accessObject in accessObjects)
                {
                    // Dictionary.Add throws ArgumentException on a repeated Id. That exception is
                    // not caught below and goes to the caller.
                    m_allGroupUsersList.Add(accessObject.Id, accessObject);
                }
            }
            catch(VaultServiceErrorException ex)
            {
                // Only these two error codes mean no permission. Any other
                // VaultServiceErrorException is passed on to the caller.
                if (ex.ErrorCode == 303 || ex.ErrorCode == 309)
                {
                    // The cache stays empty here, so the next call retries the service rather than
                    // reusing this result.
                    return false;
                }
                throw;
            }

            return true;
        }

        /// <summary>
        /// Add groups or users to the grid
        /// </summary>
        public void AddUsersOrGroups()
        {
            // The using block disposes the dialog whatever the result.
            using (User.Admin.AddUsersForm dlg = new User.Admin.AddUsersForm(m_adminViewModel))
            {
                List<IAccessObject> list = new List<IAccessObject>();
                foreach (AceWrapper item in m_dataSource)
                {
                    list.Add(item.GroupUserValue);
                }
                // Seeds the picker with the current rows. The dialog's returned list is treated as
                // the complete desired set, so anything missing from it is removed, not just left
                // alone.
                dlg.SelectedGroupUsers = list;
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    List<Ace> addedList;
                    List<Ace> removeList;
                    UpdateDateSource(dlg.SelectedGroupUsers, out addedList, out removeList);
                    // -1 makes RefreshGrid reselect the focused row.
                    RefreshGrid(-1);
                    // Raised after the grid refresh, so handlers reading DataSource see the new
                    // rows.
                    ACEListChanged(addedList, removeList);
                }
            }
        }

        /// <summary>
        /// Remove selected Users or groups from the grid
        /// </summary>
        public void RemoveUsersAndGroups()
        {
            List<int> rowIndexes = new List<int>();
            rowIndexes.AddRange(m_securityGridView.GetSelectedRows());
            // just in case not in order go one 
            rowIndexes.Sort();
            if(rowIndexes.Count == 0)
            {
                return;
            }
            int firstRowIndex = rowIndexes[0];

            List<Ace> removeList = new List<Ace>();
            List<AceWrapper> removedList = new List<AceWrapper>();
            foreach (int rowIndex in rowIndexes)
            {
                // Skips any selected handle that does not resolve to an AceWrapper.
                if(!(m_securityGridView.GetRow(rowIndex) is AceWrapper aceWrapper))
                {
                    continue;
                }
                removeList.Add(aceWrapper.AceValue);
                removedList.Add(aceWrapper);
            }
            // Removal happens after the lookup loop, so the row handles still map to the same rows
            // while they are resolved.
            foreach (AceWrapper aceW in removedList)
            {
                m_dataSource.Remove(aceW);
            }

            // Keeps the reselection inside the row range. For example, a first index of 3 with
            // RowCount 3 becomes 2.
            if(firstRowIndex > m_securityGridView.RowCount - 1)
            {
                firstRowIndex = m_securityGridView.RowCount - 1;
            }
            RefreshGrid(firstRowIndex);

            if (removeList.Count > 0)
            {
                // Removal only, so the added list is passed as null.
                ACEListChanged(null, removeList);
            }
        }

        /// <summary>
        /// Populate the grid with the collection Ace objects
        /// </summary>
        public void Populate()
        {
            // Without permission, the grid and m_dataSource are left exactly as they were.
            if (!HasPermission())
            {
                return;
            }

            m_securityGridView.ClearSelection();

            m_accessListGrid.BeginUpdate();
            // Aces whose GroupUserId is missing from the cache are dropped here.
            m_dataSource = GetAceWrappers(m_aceList);
            // Binds the list instance itself. Later in-place changes show up only after
            // RefreshGrid rereads it.
            m_accessListGrid.DataSource = m_dataSource;
            m_accessListGrid.EndUpdate();
        }

        /// <summary>
        /// Refresh the grid mainly call after Rule permissions were set from Admin
        /// </summary>
        public void RefreshGrid()
        {
            if (!HasPermission())
            {
                return;
            }

            RefreshGrid(-1);
        }

        /// <summary>
        /// Update the datasource in the grid contorl
        /// </summary>
        /// <param name="updateAceWrapper"> AceWrappers to be updated</param>
        public void UpdateDataSource(List<AceWrapper> updateAceWrapper)
        {
            // Null or empty input is a no-op.
            if(updateAceWrapper == null || updateAceWrapper.Count == 0)
            {
                return;
            }

            foreach (AceWrapper ace in updateAceWrapper)
            {
                // Matches on user or group Id. Entries with no matching row are ignored, and
                // matched wrappers are changed in place without refreshing the grid.
                AceWrapper aWrapper = m_dataSource.Find(delegate(AceWrapper aceW) { return aceW.GroupUserValue.Id == ace.GroupUserValue.Id; });
                if (aWrapper != null)
                {
                    aWrapper.AceValue = ace.AceValue;
                }
            }
        }

       
        /// <summary>
        ///  Set Grid data in gray state
        /// </summary>
        /// <param name="disable"> True: grid in gray state; False: grid in regular state</param>
        public void SetGridGrayStyle(bool disable)
        {
            if (disable)
            {
                AppearanceObject old = new AppearanceObject();
                old.Font = m_accessListGrid.Font;
                old.ForeColor = Color.Gray;
                foreach (AppearanceObject item in m_securityGridView.Appearance)
                {
                    // Row appearances keep their current look; every other appearance gets the
                    // grid font and gray text.
                    if (item.Name.Contains("Row"))
                    {
                        continue;
                    }
                    item.Assign(old);
                }
            }
            else
            {
                // Reset returns every appearance to its defaults, which also undoes colors set by
                // SetViewState or SetGridEnable.
                m_securityGridView.Appearance.Reset();
            }
        }

        /// <summary>
        /// Set the view to enabled or disabled mode.
        /// </summary>
        /// <param name="flag">True: set the grid to enable mode; False: set the grid to disable mode </param>
        public void SetViewState(bool flag)
        {
            if (flag)
            {
                m_securityGridView.Appearance.HeaderPanel.ForeColor = SystemColors.WindowText;
                m_securityGridView.Appearance.Row.ForeColor = SystemColors.WindowText;
            }
            else
            {
                m_securityGridView.Appearance.HeaderPanel.ForeColor = SystemColors.GrayText;
                m_securityGridView.Appearance.Row.ForeColor = SystemColors.GrayText;
            }
            // The colors above take effect only when disabled (flag false). When enabled,
            // UseForeColor is off and the default colors apply.
            m_securityGridView.Appearance.HeaderPanel.Options.UseForeColor = !flag;
            m_securityGridView.Appearance.Row.Options.UseForeColor = !flag;
            m_securityGridView.OptionsHint.ShowCellHints = flag;
            m_securityGridView.OptionsHint.ShowColumnHeaderHints = flag;
            // Disabled mode also hides cell and header hints and blocks sorting by header clicks.
            m_securityGridView.OptionsCustomization.AllowSort = flag;
        }


        /// <summary>
        /// Reset Administration User Object
        /// </summary>
        public void ResetAdminUser()
        {
            // Emptying the cache forces the next HasPermission call to query the service again
            // with a new view model.
            m_allGroupUsersList.Clear();
        }

        /// <summary>
        /// Gets wheter the grid id editable
        /// </summary>
        /// <returns></returns>
        public bool isGridEditable()
        {
            return this.m_securityGridView.OptionsBehavior.Editable;
        }

        /// <summary>
        ///  Set Grid data in gray state
        /// </summary>
        /// <param name="enable"> </param>
        /// <param name="emptyGrayed"></param>
        public void SetGridEnable(bool enable, bool emptyGrayed)
        {
            // The empty area is styled either when the caller asks for it or when the grid has no
            // rows.
            bool emptyFlag = emptyGrayed || m_securityGridView.RowCount < 1;
            if (enable)
            {
                m_securityGridView.OptionsBehavior.Editable = true;
                // Reset runs first, so the earlier gray styling is cleared before the Empty back
                // color is matched to the grid control.
                m_securityGridView.Appearance.Reset();
                if (emptyFlag)
                {
                    m_securityGridView.Appearance.Empty.BackColor = m_accessListGrid.BackColor;
                }
            }
            else
            {
                m_securityGridView.OptionsBehavior.Editable = false;
                AppearanceObject old = new AppearanceObject();
                old.Font = m_accessListGrid.Font;
                old.ForeColor = Color.Gray;
                old.BackColor = m_accessListGrid.BackColor;

                // For example, with rows present and emptyGrayed false, the empty area and the
                // horizontal and vertical grid lines keep their look, while every other appearance
                // gets gray text on the grid's back color.
                foreach (AppearanceObject item in m_securityGridView.Appearance)
                {
                    if (item == m_securityGridView.Appearance.Empty && !emptyFlag) continue;

                    if (item.Name.Contains("HorzLine") || item.Name.Contains("VertLine")) continue;

                    item.Assign(old);
                }
            }
        }

        /// <summary>
        /// Set Add and Remove button to false(to disable) if grid is not editable
        /// else Remove button to false if nothing is selected
        /// </summary>
        public void AutoDisableButtons()
        {
            // In the editable branch, hidden buttons keep their Enabled value and the copy button
            // is not touched. Disabling applies to all three buttons.
            if (this.m_securityGridView.OptionsBehavior.Editable)
            {
                if (this.m_addButton.Visible)
                {
                    this.m_addButton.Enabled = true; 
                }
                if (this.m_removeButton.Visible)
                {
                    // Depends on SelectedAceWrappers, which is refilled only when the grid raises
                    // its selection event.
                    this.m_removeButton.Enabled = this.SelectedAceWrappers.Count > 0;
                }
            }
            else
            {
                this.m_addButton.Enabled = false;
                this.m_removeButton.Enabled = false;
                this.m_copyButton.Enabled = false;
            }
        }

        /// <summary>
        /// The tag is matched case-sensitively to "Add", "Remove" or "Copy", the same strings set
        /// as button Tags in InitializeComponent. Other tags do nothing, and a null or empty
        /// tooltip keeps the current text.
        /// </summary>
        public void SetupButton(string tag, bool visible, bool enable, string tooltip = null)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return;
            }
            ToolStripButton btn = null;
            if (tag.Equals("Add"))
            {
                btn = m_addButton;
            }
            else if (tag.Equals("Remove"))
            {
                btn = m_removeButton;
            }
            else if (tag.Equals("Copy"))
            {
                btn = m_copyButton;
            }
            else
            {
                return;
            }
            btn.Visible = visible;
            btn.Enabled = enable;
            if (!string.IsNullOrEmpty(tooltip))
            {
                btn.ToolTipText = tooltip;
            }
        }

        /// <summary>
        /// Gets collection of AceWrapper
        /// </summary>
        /// <param name="aceList"></param>
        /// <returns></returns>
        private List<AceWrapper> GetAceWrappers(List<Ace> aceList)
        {
            List<AceWrapper> listAceWrap = new List<AceWrapper>();
            AceWrapper aceWrap = null;
            // A null or empty list yields an empty, non-null list.
            if (aceList == null || aceList.Count == 0)
            {
                return listAceWrap;
            }

            foreach (Ace ace in aceList)
            {
                // If the cache is empty, every Ace is skipped and the grid gets no rows.
                if(!m_allGroupUsersList.ContainsKey(ace.GroupUserId))
                {
                    continue;
                }

                // Show in the list only if the ACE coresponds to an active User or Group
                IAccessObject accessObject = m_allGroupUsersList[ace.GroupUserId];
                aceWrap = new AceWrapper(ace, accessObject);
                listAceWrap.Add(aceWrap);
            }
            return listAceWrap;
        }

        /// <summary>
        /// Update Datasource according to the information from AddUserForm
        /// </summary>
        /// <param name="groupUsers"></param>
        /// <param name="addList"></param>
        /// <param name="removedList"></param>
        private void UpdateDateSource(List<IAccessObject> groupUsers, out List<Ace> addList, out List<Ace> removedList)
        {
            // Both out lists are always assigned and non-null, even when nothing changes.
            addList = new List<Ace>();
            removedList = new List<Ace>();

            List<AceWrapper> added = new List<AceWrapper>();
            List<AceWrapper> removed = new List<AceWrapper>();

            foreach (var wrapper in groupUsers)
            {
                // Looks up each chosen user or group by Id. Only ones with no row get a new Ace
                // with the default permissions.
                AceWrapper aceWrapper = m_dataSource.Find(delegate(AceWrapper aw) { return aw.GroupUserValue.Id == wrapper.Id; });
                if (aceWrapper == null)
                {
                    Ace newAce = new Ace();
                    newAce.GroupUserId = wrapper.Id;
                    newAce.AccessPermissions = AceWrapper.GetDefaultAccessPermission();

                    AceWrapper aceWrapperValue = new AceWrapper(newAce, wrapper);
                    addList.Add(newAce);
                    added.Add(aceWrapperValue);
                }
            }
            
            foreach (AceWrapper aceWrapper in m_dataSource)
            {
                // Any current row whose Id is absent from the dialog result is removed. For
                // example, rows A and B with a result of B and C give addList [C] and removedList
                // [A], and m_dataSource becomes B then C.
                bool isExist = groupUsers.Exists(delegate(IAccessObject user) { return aceWrapper.GroupUserValue.Id == user.Id; });
                if (isExist == false)
                {
                    removedList.Add(aceWrapper.AceValue);
                    removed.Add(aceWrapper);
                }
            }

            // Changes are applied after both scans, because the list cannot be modified while it
            // is being enumerated.
            m_dataSource.AddRange(added);
            foreach (AceWrapper aceWrapper in removed)
            {
                m_dataSource.Remove(aceWrapper);
            }
        }

        /// <summary>
        /// Refresh the grid control.
        /// </summary>
        /// <param name="index">Set Selection to the particular index</param>
        private void RefreshGrid(int index)
        {
            this.m_accessListGrid.BeginUpdate();
            // Makes the grid reread m_dataSource after in-place changes.
            this.m_accessListGrid.RefreshDataSource();
            this.m_accessListGrid.EndUpdate();
            
            m_securityGridView.ClearSelection();
            // For example, an index of 2 selects handle 2, while -1 reuses the handle that already
            // has focus.
            int indexToSet = (index == -1) ? this.m_securityGridView.FocusedRowHandle : index;
            m_securityGridView.SelectRow(indexToSet);
        }

        /// <summary>
        /// Fire the ACEListChanged event
        /// </summary>
        /// <param name="addedList"> List of Added Ace values</param>
        /// <param name="removedList"> List of removed alse values</param>
        private void ACEListChanged(List<Ace> addedList, List<Ace> removedList)
        {
            // With nothing added or removed, or with no subscribers, no event is raised.
            if((addedList == null || addedList.Count == 0) && (removedList == null || removedList.Count == 0))
            {
                return;
            }
            if (OnACEListChanged != null)
            {
                AceListChangedEventArgs args = new AceListChangedEventArgs(addedList, removedList);
                OnACEListChanged(this, args);
            }
        }

        /// <summary>
        /// Handles the SelectionChange Event of the GridView
        /// </summary>
        /// <param name="sender"> Sender</param>
        /// <param name="e">Selection change event</param>
        void OnGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            m_selectedAceWrapper.Clear();
            int[] indixes = m_securityGridView.GetSelectedRows();
            foreach (int rowID in indixes)
            {
                // Handles that do not resolve to an AceWrapper are left out of the selection.
                AceWrapper aceWrapper = m_securityGridView.GetRow(rowID) as AceWrapper;
                if (aceWrapper != null)
                {
                    m_selectedAceWrapper.Add(aceWrapper);
                }
            }
            if (OnSelectionChanged != null)
            {
                OnSelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Perform specific operation(add or remove) on clicking tool strip button.
        /// </summary>
        /// <param name="sender"> Sender</param>
        /// <param name="e"> Event Arguments</param>
        private void OnToolStrip_ButtonClicked(object sender, EventArgs e)
        {
            // The copy button has no action of its own; its click is only forwarded through
            // ToolStripButtonClicked.
            if (sender == m_addButton)
            {
                AddUsersOrGroups();
            }
            else if (sender == m_removeButton)
            {
                RemoveUsersAndGroups();
            }

            // Fires for all three buttons, after any add or remove has finished.
            if (ToolStripButtonClicked != null)
            {
                ToolStripButtonClicked(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Raised with null event args.
        /// </summary>
        public event EventHandler OnPermissionChanged;
        public event EventHandler ToolStripButtonClicked;
        #region IsChanged Handler

        void OnRepositoryItemComboBox_EditValueChanged(object sender, EventArgs e)
        {
            // Closing the editor posts the picked value to the row before subscribers are told.
            this.m_securityGridView.CloseEditor();

            if (OnPermissionChanged != null)
            {
                OnPermissionChanged(this, null);
            }
        }

        #endregion IsChanged Handler

        #region CustomDrawing

        /// <summary>
        /// Handle the empty data message to be shown
        /// </summary>
        /// <param name="sender"> Sender</param>
        /// <param name="e">Event for specified custom drawing for the Grid Control's custom data areas</param>
        private void m_securityGridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
        {
            if (m_susspendString)
            {
                return;
            }

            string text = Resource.UserAndGroupControlEmptyGridMessage;

            // Uses the font of the grid's parent control, so the grid must already be inside a
            // parent when it paints.
            Font tFont = m_accessListGrid.Parent.Font;//Font element

            // Measured wrapped to the area width. ToSize truncates, and the added pixel keeps the
            // box from being narrower than the measured text.
            Size tsize = e.Graphics.MeasureString(text, tFont, e.Bounds.Width).ToSize();
            tsize.Width += 1;
            // Centers the text horizontally, 5 pixels below the top. For example, a 400-wide area
            // with 201-wide text gives x = Left + 99.
            int x = e.Bounds.Left + (e.Bounds.Width - tsize.Width) / 2;
            int y = e.Bounds.Top + 5;

            Rectangle rect = new Rectangle(new Point(x, y), tsize);

            Color bColor = SkinUtils.ThemeState.BrowserTextColor;

            using (Brush tBrush = new SolidBrush(bColor))
            {
                e.Graphics.DrawString(text, tFont, tBrush, rect);
            }

            // Marking the event handled stops the grid's default empty-area drawing.
            e.Handled = true;
        }
        #endregion CustomDrawing

        /// <summary>
        /// Handle the draw item in the editor
        /// </summary>
        /// <param name="sender"> Sender</param>
        /// <param name="e"> for DevExpress.XtraEditors.ListBoxDrawItemEventHandler()</param>
        
        private void OnEditorDropdownDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // Index 2 is the Blank item added in InitializeControl.
            if(e.Index == 2)
            {
                e.Appearance.Font = new System.Drawing.Font(e.Appearance.Font, FontStyle.Italic);
            }
        }


        #region Default code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label m_descriptionLabel;
        private GridControl m_accessListGrid;
        private GridView m_securityGridView;
        private GridColumn m_groupUserIcon;
        private RepositoryItemPictureEdit m_repositoryItemPictureEdit;
        private GridColumn m_groupUserName;
        private GridColumn m_ColumnRead;
        private GridColumn m_ColumnModify;
        private GridColumn m_ColumnDelete;
        private ToolStrip m_toolStrip;
        private ToolStripButton m_removeButton;
        private ToolStripButton m_addButton;
        private ToolStripButton m_copyButton;
        private GridColumn m_ColumnDownload;
        /// <summary>
        /// Builds the toolbar, grid and label. It sets the button Tags that SetupButton matches,
        /// enables multi-row selection, and attaches the click and empty-area drawing handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserAndGroupControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_removeButton = new System.Windows.Forms.ToolStripButton();
            this.m_addButton = new System.Windows.Forms.ToolStripButton();
            this.m_copyButton = new System.Windows.Forms.ToolStripButton();
            this.m_accessListGrid = new DevExpress.XtraGrid.GridControl();
            this.m_securityGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_groupUserIcon = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_repositoryItemPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.m_groupUserName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_ColumnRead = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_ColumnModify = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_ColumnDelete = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_ColumnDownload = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_descriptionLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_accessListGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_securityGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemPictureEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.m_toolStrip, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_accessListGrid, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_descriptionLabel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.AllowMerge = false;
            resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
            this.m_toolStrip.BackColor = System.Drawing.Color.Transparent;
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_removeButton,
            this.m_addButton,
            this.m_copyButton});
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.m_toolStrip.Stretch = true;
            this.m_toolStrip.TabStop = true;
            // 
            // m_removeButton
            // 
            this.m_removeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_removeButton, "m_removeButton");
            this.m_removeButton.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.m_removeButton.MergeIndex = 2;
            this.m_removeButton.Name = "m_removeButton";
            this.m_removeButton.Tag = "Remove";
            this.m_removeButton.Click += new System.EventHandler(this.OnToolStrip_ButtonClicked);
            // 
            // m_addButton
            // 
            this.m_addButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_addButton, "m_addButton");
            this.m_addButton.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.m_addButton.MergeIndex = 1;
            this.m_addButton.Name = "m_addButton";
            this.m_addButton.Tag = "Add";
            this.m_addButton.Click += new System.EventHandler(this.OnToolStrip_ButtonClicked);
            // 
            // m_copyButton
            // 
            this.m_copyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_copyButton, "m_copyButton");
            this.m_copyButton.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.m_copyButton.MergeIndex = 3;
            this.m_copyButton.Name = "m_copyButton";
            this.m_copyButton.Tag = "Copy";
            this.m_copyButton.Click += new System.EventHandler(this.OnToolStrip_ButtonClicked);
            // 
            // m_accessListGrid
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.m_accessListGrid, 2);
            resources.ApplyResources(this.m_accessListGrid, "m_accessListGrid");
            this.m_accessListGrid.MainView = this.m_securityGridView;
            this.m_accessListGrid.Name = "m_accessListGrid";
            this.m_accessListGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_repositoryItemPictureEdit});
            this.m_accessListGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_securityGridView});
            // 
            // m_securityGridView
            // 
            this.m_securityGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_groupUserIcon,
            this.m_groupUserName,
            this.m_ColumnRead,
            this.m_ColumnModify,
            this.m_ColumnDelete,
            this.m_ColumnDownload});
            this.m_securityGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            this.m_securityGridView.GridControl = this.m_accessListGrid;
            this.m_securityGridView.Name = "m_securityGridView";
            this.m_securityGridView.OptionsBehavior.ImmediateUpdateRowPosition = false;
            this.m_securityGridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_securityGridView.OptionsCustomization.AllowFilter = false;
            this.m_securityGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_securityGridView.OptionsMenu.EnableFooterMenu = false;
            this.m_securityGridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_securityGridView.OptionsNavigation.UseTabKey = false;
            this.m_securityGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_securityGridView.OptionsSelection.MultiSelect = true;
            this.m_securityGridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowOnlyInEditor;
            this.m_securityGridView.OptionsView.ShowGroupPanel = false;
            this.m_securityGridView.OptionsView.ShowIndicator = false;
            this.m_securityGridView.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(this.m_securityGridView_CustomDrawEmptyForeground);
            // 
            // m_groupUserIcon
            // 
            resources.ApplyResources(this.m_groupUserIcon, "m_groupUserIcon");
            this.m_groupUserIcon.ColumnEdit = this.m_repositoryItemPictureEdit;
            this.m_groupUserIcon.Name = "m_groupUserIcon";
            this.m_groupUserIcon.OptionsColumn.AllowEdit = false;
            this.m_groupUserIcon.OptionsColumn.AllowFocus = false;
            this.m_groupUserIcon.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.m_groupUserIcon.OptionsColumn.AllowMove = false;
            this.m_groupUserIcon.OptionsColumn.AllowSize = false;
            this.m_groupUserIcon.OptionsColumn.FixedWidth = true;
            this.m_groupUserIcon.OptionsColumn.ReadOnly = true;
            this.m_groupUserIcon.OptionsColumn.ShowCaption = false;
            this.m_groupUserIcon.OptionsColumn.TabStop = false;
            // 
            // m_repositoryItemPictureEdit
            // 
            this.m_repositoryItemPictureEdit.Name = "m_repositoryItemPictureEdit";
            this.m_repositoryItemPictureEdit.ReadOnly = true;
            this.m_repositoryItemPictureEdit.ShowMenu = false;
            this.m_repositoryItemPictureEdit.ZoomAccelerationFactor = 1D;
            // 
            // m_groupUserName
            // 
            resources.ApplyResources(this.m_groupUserName, "m_groupUserName");
            this.m_groupUserName.Name = "m_groupUserName";
            this.m_groupUserName.OptionsColumn.AllowEdit = false;
            this.m_groupUserName.OptionsColumn.AllowFocus = false;
            this.m_groupUserName.OptionsColumn.ReadOnly = true;
            this.m_groupUserName.OptionsColumn.TabStop = false;
            // 
            // m_ColumnRead
            // 
            resources.ApplyResources(this.m_ColumnRead, "m_ColumnRead");
            this.m_ColumnRead.Name = "m_ColumnRead";
            this.m_ColumnRead.OptionsColumn.TabStop = false;
            // 
            // m_ColumnModify
            // 
            resources.ApplyResources(this.m_ColumnModify, "m_ColumnModify");
            this.m_ColumnModify.Name = "m_ColumnModify";
            this.m_ColumnModify.OptionsColumn.TabStop = false;
            // 
            // m_ColumnDelete
            // 
            resources.ApplyResources(this.m_ColumnDelete, "m_ColumnDelete");
            this.m_ColumnDelete.Name = "m_ColumnDelete";
            this.m_ColumnDelete.OptionsColumn.TabStop = false;
            // 
            // m_ColumnDownload
            // 
            resources.ApplyResources(this.m_ColumnDownload, "m_ColumnDownload");
            this.m_ColumnDownload.Name = "m_ColumnDownload";
            this.m_ColumnDownload.OptionsColumn.TabStop = false;
            // 
            // m_descriptionLabel
            // 
            resources.ApplyResources(this.m_descriptionLabel, "m_descriptionLabel");
            this.m_descriptionLabel.Name = "m_descriptionLabel";
            // 
            // UserAndGroupControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UserAndGroupControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_accessListGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_securityGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemPictureEdit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Default code
    }
}
