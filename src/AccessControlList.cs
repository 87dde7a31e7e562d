/*
 * Shows and edits the Read, Modify and Delete permissions of one or more ACE wrappers as grid rows
 * with Allow and Deny check boxes. Assigning AceWrapperList turns each wrapper into a Permissions
 * object. When there are several, each bit is merged into an "unknown" state wherever the wrappers
 * disagree, and the result fills a DataTable bound to the grid. A user edit sets m_hasChanged, and
 * CellValueChanged then writes the grid back into every wrapper's Ace and raises
 * OnPermissionChanged with the changed Ace list. Rows are matched to bits by the fixed ids 1, 2
 * and 3 that Permissions.CreateDataSource assigns.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Connectivity.Explorer.Document
{
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraEditors.Controls;
    using Connectivity.Request.Foundation.Currency;
    using DevExpress.Utils;
    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.XtraGrid.Scrolling;

    public partial class AccessControlList : System.Windows.Forms.UserControl
    {
        public delegate void PermissionChangedEventHandler(object sender, PermissionChangedEventArgs args);
        public event PermissionChangedEventHandler OnPermissionChanged;

        /// <summary>
        /// After a user edit, the getter first writes the grid state into the wrappers in place.
        /// m_hasChanged is not reset here, so every later read repeats that write-back. The setter
        /// keeps the list and rebuilds the grid from it.
        /// </summary>
        public List<AceWrapper> AceWrapperList
        {
            get
            {
                if (m_hasChanged)
                {
                    UpdateAceWrapperList();
                }

                return m_aceWrapperList;
            }
            set
            {
                m_aceWrapperList = value;
                Apply();
            }
        }

        /// <summary>
        /// These serve both as DataTable column names and as grid field names. InitializeGrid,
        /// SetValue and GetStatusFromRow all look cells up by them.
        /// </summary>
        const string PERMISSION_ID      = "Id";
        const string PERMISSION_NAME    = "Permission";
        const string PERMISSION_ALLOW   = "Allow";
        const string PERMISSION_DENY    = "Deny";

        /// <summary>
        /// The designer controls must exist before InitializeGrid binds the table and hooks the
        /// events, so the order of these two calls matters.
        /// </summary>
        public AccessControlList()
        {
            InitializeComponent();
            InitializeGrid();
        }

        /// <summary>
        /// Disabling makes the grid read-only and overwrites every appearance of the view with gray
        /// text in the control's font. Enabling restores the default appearances.
        /// m_gridView_CustomDrawCell also reads Editable to draw the check boxes as disabled.
        /// </summary>
        public void SetGridEnable(bool enable)
        {
            if (enable)
            {
                m_gridView.OptionsBehavior.Editable = true;
                m_gridView.Appearance.Reset();
            }
            else
            {
                m_gridView.OptionsBehavior.Editable = false;

                AppearanceObject appearanceGray = new AppearanceObject();
                appearanceGray.Font = m_gridControl.Font;
                appearanceGray.ForeColor = System.Drawing.Color.Gray;
                foreach (AppearanceObject appears in m_gridView.Appearance)
                {
                    appears.Assign(appearanceGray);
                }
            }
        }

        /// <summary>
        /// Set by any check-box edit and cleared when Apply loads a non-empty list. It gates both
        /// the write-back in the AceWrapperList getter and the OnPermissionChanged event.
        /// </summary>
        bool m_hasChanged = false;

        public bool HasChanges
        {
            get
            {
                return m_hasChanged;
            }
        }

        #region - Populate

        private List<AceWrapper>   m_aceWrapperList = new List<AceWrapper>();
        /// <summary>
        /// The same table stays bound to the grid for the control's lifetime. Repopulating only
        /// clears and re-adds rows, so the columns and their grid settings are kept.
        /// </summary>
        private DataTable          m_dataSource = new DataTable();

        /// <summary>
        /// A null or empty list only empties the grid. Otherwise one wrapper is shown as it is, and
        /// several are merged by GetMixPermission. The three rows are added between BeginUpdate and
        /// EndUpdate, so the grid redraws once.
        /// </summary>
        void Apply()
        {
            if ((m_aceWrapperList == null) || (m_aceWrapperList.Count == 0))
            {
                m_dataSource.Clear();
                m_gridControl.RefreshDataSource();

                return;
            }

            // The grid is about to match the wrappers exactly, so any earlier edits no longer
            // count as pending.
            m_hasChanged = false;

            List<Permissions> perList = new List<Permissions>();
            foreach (AceWrapper aw in m_aceWrapperList)
            {
                perList.Add(new Permissions(aw));
            }

            Permissions p = null;
            if (perList.Count == 1)
            {
                p = perList[0];
            }
            else
            {
                p = GetMixPermission(perList);
            }

            m_gridControl.BeginUpdate();
            GenerateDataSource(p.CreateDataSource());
            m_gridControl.EndUpdate();
        }

        /// <summary>
        /// For each of the three bits, this collects the distinct statuses found across all
        /// wrappers, and GetStatus reduces each set to one value. For example, if wrapper A allows
        /// Read and wrapper B has no Read entry, the set is {Allow, Na}, which becomes
        /// AllowUnknown.
        /// </summary>
        private Permissions GetMixPermission(List<Permissions> permissionList)
        {
            List<AccessPermissionStatus> readStatusList = new List<AccessPermissionStatus>();
            List<AccessPermissionStatus> modifyStatusList = new List<AccessPermissionStatus>();
            List<AccessPermissionStatus> deleteStatusList = new List<AccessPermissionStatus>();

            foreach (Permissions per in permissionList)
            {
                if (!readStatusList.Contains(per.ReadBit))
                {
                    readStatusList.Add(per.ReadBit);
                }

                if (!modifyStatusList.Contains(per.ModifyBit))
                {
                    modifyStatusList.Add(per.ModifyBit);
                }

                if (!deleteStatusList.Contains(per.DeleteBid))
                {
                    deleteStatusList.Add(per.DeleteBid);
                }
            }

            Permissions p = new Permissions();
            p.ReadBit       = GetStatus(readStatusList);
            p.ModifyBit     = GetStatus(modifyStatusList);
            p.DeleteBid     = GetStatus(deleteStatusList);

            return p;
        }

        /// <summary>
        /// An empty set gives Na, and a single status is returned as it is. For mixed sets, Allow
        /// with Deny gives BothUnKnown whether or not Na is also present, Allow with Na gives
        /// AllowUnknown, and Deny with Na gives DenyUnknown. For example, {Deny, Na} skips the
        /// Allow branch, finds Deny, then Na, and returns DenyUnknown.
        /// </summary>
        private AccessPermissionStatus GetStatus(List<AccessPermissionStatus> statusList)
        {
            if (statusList.Count == 0)
            {
                return AccessPermissionStatus.Na;
            }
            else if (statusList.Count == 1)
            {
                return statusList[0];
            }

            // Any mix that matches none of the branches below falls back to Na.
            AccessPermissionStatus aps = AccessPermissionStatus.Na;
            if (statusList.Contains(AccessPermissionStatus.Allow))
            {
                if (statusList.Contains(AccessPermissionStatus.Deny))
                {
                    aps = AccessPermissionStatus.BothUnKnown;
                }
                else if (statusList.Contains(AccessPermissionStatus.Na))
                {
                    aps = AccessPermissionStatus.AllowUnknown;
                }
            }
            else if (statusList.Contains(AccessPermissionStatus.Deny))
            {
                if (statusList.Contains(AccessPermissionStatus.Na))
                {
                    aps = AccessPermissionStatus.DenyUnknown;
                }
            }

            return aps;
        }

        // Create Table structure.
        private void CreateDataTable()
        {
            if (null == m_dataSource)
            {
                m_dataSource = new DataTable();
            }

            // The Id column holds 1, 2 or 3 for each row. InitializeGrid hides it, but its values
            // are how GetPermissionFromGrid maps rows back to the Read, Modify and Delete bits.
            DataColumn dc = new DataColumn(PERMISSION_ID, typeof(Int64));
            m_dataSource.Columns.Add(dc);

            dc = new DataColumn(PERMISSION_NAME, typeof(string));
            dc.Caption = Resource.accessPermission_Permission;
            m_dataSource.Columns.Add(dc);

            dc = new DataColumn(PERMISSION_ALLOW, typeof(bool));
            dc.Caption = Resource.accessPermission_Allow;
            m_dataSource.Columns.Add(dc);

            dc = new DataColumn(PERMISSION_DENY, typeof(bool));
            dc.Caption = Resource.accessPermission_Deny;
            m_dataSource.Columns.Add(dc);
        }

        // Create DataSource for DataTable.
        private void GenerateDataSource(List<SinglePermission> permissionList)
        {
            // Only the rows are removed. The column schema stays, so the grid keeps its column
            // setup.
            m_dataSource.Clear();

            DataRow dr = null;
            foreach (SinglePermission sp in permissionList)
            {
                dr = m_dataSource.NewRow();
                SetValue(dr, sp);
                m_dataSource.Rows.Add(dr);
            }
        }

        // Set Value for the row, base on the permissionStatus
        private void SetValue(DataRow row, SinglePermission permission)
        {
            row[PERMISSION_NAME]    = permission.PermissionName;
            row[PERMISSION_ID]      = permission.Id;

            // DBNull marks a side on which the wrappers disagree, and GetStatusFromRow maps it
            // back. For example, AllowUnknown gives Allow DBNull and Deny false, while Na gives
            // false in both cells.
            switch (permission.AccessPermissionStatus)
            {
                case AccessPermissionStatus.Deny:
                    {
                        row[PERMISSION_ALLOW]   = false;
                        row[PERMISSION_DENY]    = true;
                        break;
                    }
                case AccessPermissionStatus.Allow:
                    {
                        row[PERMISSION_ALLOW]   = true;
                        row[PERMISSION_DENY]    = false;
                        break;
                    }
                case AccessPermissionStatus.Na:
                    {
                        row[PERMISSION_ALLOW]   = false;
                        row[PERMISSION_DENY]    = false;
                        break;
                    }
                case AccessPermissionStatus.AllowUnknown:
                    {
                        row[PERMISSION_ALLOW]   = DBNull.Value;
                        row[PERMISSION_DENY]    = false;
                        break;
                    }
                case AccessPermissionStatus.DenyUnknown:
                    {
                        row[PERMISSION_ALLOW]   = false;
                        row[PERMISSION_DENY]    = DBNull.Value;
                        break;
                    }
                case AccessPermissionStatus.BothUnKnown:
                    {
                        row[PERMISSION_ALLOW]   = DBNull.Value;
                        row[PERMISSION_DENY]    = DBNull.Value;
                        break;
                    }
                // An unlisted status leaves both cells at the column default of the new row.
                default:
                    {
                        break;
                    }
            }
        }

        // Initialize Grid.
        private void InitializeGrid()
        {
            // The table must have its columns before it is bound, because the Columns lookups
            // below expect a grid column for each DataTable column.
            CreateDataTable();

            m_gridControl.DataSource = m_dataSource;

            // Both check editors share one handler, which tells Allow from Deny by the focused
            // column.
            m_allowCheckEdit.EditValueChanging  += new ChangingEventHandler(OnCheckEdit_EditValueChanging);
            m_denyCheckEdit.EditValueChanging   += new ChangingEventHandler(OnCheckEdit_EditValueChanging);
            m_gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(OnGridView_CellValueChanged);
            m_gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(m_gridView_CustomDrawCell);
            m_gridView.OptionsView.ShowHorizontalLines  = DevExpress.Utils.DefaultBoolean.False;
            m_gridView.OptionsView.ShowVerticalLines    = DevExpress.Utils.DefaultBoolean.False;
            m_gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;

            // A VisibleIndex of -1 hides the Id column while the rows still carry its values.
            m_gridView.Columns[PERMISSION_ID].VisibleIndex = -1;

            m_gridView.Columns[PERMISSION_NAME].OptionsColumn.AllowEdit     = false;
            m_gridView.Columns[PERMISSION_NAME].OptionsColumn.AllowFocus    = false;
            m_gridView.Columns[PERMISSION_NAME].OptionsColumn.AllowGroup    = DefaultBoolean.False;
            m_gridView.Columns[PERMISSION_NAME].VisibleIndex = 0;

            m_gridView.Columns[PERMISSION_ALLOW].ColumnEdit                     = m_allowCheckEdit;            
            m_gridView.Columns[PERMISSION_ALLOW].OptionsColumn.AllowMove        = false;
            m_gridView.Columns[PERMISSION_ALLOW].OptionsColumn.AllowSize        = false;
            m_gridView.Columns[PERMISSION_ALLOW].OptionsColumn.FixedWidth       = true;
            m_gridView.Columns[PERMISSION_ALLOW].VisibleIndex = 1;

            m_gridView.Columns[PERMISSION_DENY].ColumnEdit                      = m_denyCheckEdit;
            m_gridView.Columns[PERMISSION_DENY].OptionsColumn.AllowMove         = false;
            m_gridView.Columns[PERMISSION_DENY].OptionsColumn.AllowSize         = false;
            m_gridView.Columns[PERMISSION_DENY].OptionsColumn.FixedWidth        = true;
            m_gridView.Columns[PERMISSION_DENY].VisibleIndex = 2;
        }

        /// <summary>
        /// While the grid is not editable, Allow and Deny check boxes are drawn in the disabled
        /// state. Cells without check-edit view info are left as they are.
        /// </summary>
        private void m_gridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName == PERMISSION_ALLOW || e.Column.FieldName == PERMISSION_DENY)
            {
                GridCellInfo cellInfo = e.Cell as GridCellInfo;
                if (cellInfo == null)
                    return;

                CheckEditViewInfo editViewInfo = cellInfo.ViewInfo as CheckEditViewInfo;
                if (editViewInfo == null)
                    return;

                if (!m_gridView.OptionsBehavior.Editable)
                    editViewInfo.CheckInfo.State = DevExpress.Utils.Drawing.ObjectState.Disabled;
            }
        }

        #endregion

        /// <summary>
        /// This reads the bound table through the view's DataView and puts each row's status on the
        /// bit named by its Id. If the data source is not a DataView, or an Id is outside 1 to 3,
        /// the affected bits stay Na.
        /// </summary>
        private Permissions GetPermissionFromGrid()
        {
            Permissions p = new Permissions();

            if (m_gridView.DataSource is DataView)
            {
                DataView dataView   = m_gridView.DataSource as DataView;
                DataTable dataTable = dataView.Table;
                foreach (DataRow row in dataTable.Rows)
                {
                    // The Id is stored as Int64 and read back by parsing its string form.
                    Int64 id = Int64.Parse(row[PERMISSION_ID].ToString());
                    AccessPermissionStatus aps = GetStatusFromRow(row);

                    if (1 == id)
                    {
                        p.ReadBit = aps;
                    }
                    else if (2 == id)
                    {
                        p.ModifyBit = aps;
                    }
                    else if (3 == id)
                    {
                        p.DeleteBid = aps;
                    }
                }
            }

            return p;
        }

        /// <summary>
        /// This mostly reverses SetValue. A true Allow cell gives Allow whatever the Deny cell
        /// holds. Allow false with Deny DBNull gives DenyUnknown, and Allow DBNull with Deny false
        /// gives AllowUnknown.
        /// </summary>
        private AccessPermissionStatus GetStatusFromRow(DataRow row)
        {
            if (null == row)
            {
                return AccessPermissionStatus.Na;
            }

            if (row[PERMISSION_ALLOW].Equals(DBNull.Value))
            {
                if (row[PERMISSION_DENY].Equals(DBNull.Value))
                {
                    return AccessPermissionStatus.BothUnKnown;
                }
                else if (!bool.Parse(row[PERMISSION_DENY].ToString()))
                {
                    return AccessPermissionStatus.AllowUnknown;
                }
            }
            else
            {
                if (!bool.Parse(row[PERMISSION_ALLOW].ToString()))
                {
                    if (row[PERMISSION_DENY].Equals(DBNull.Value))
                    {
                        return AccessPermissionStatus.DenyUnknown;
                    }
                    else if (!bool.Parse(row[PERMISSION_DENY].ToString()))
                    {
                        return AccessPermissionStatus.Na;
                    }
                    else
                    {
                        return AccessPermissionStatus.Deny;
                    }
                }
                else
                {
                    return AccessPermissionStatus.Allow;
                }
            }

            // Reached when Allow is DBNull and Deny is true, which maps to Na.
            return AccessPermissionStatus.Na;
        }

        /// <summary>
        /// The grid is read once, and the same three statuses are applied to every wrapper. This
        /// changes each wrapper's Ace in place. The returned list holds those Ace objects in
        /// wrapper order, and a null wrapper list gives an empty result.
        /// </summary>
        private List<Ace> UpdateAceWrapperList()
        {
            Permissions p = GetPermissionFromGrid();

            List<Ace> aceList = new List<Ace>();
            foreach (AceWrapper aceWrapper in m_aceWrapperList ?? new List<AceWrapper>())
            {
                UpdateAceWrapper(aceWrapper, p.ReadBit,     1);                
                UpdateAceWrapper(aceWrapper, p.ModifyBit,   2);
                UpdateAceWrapper(aceWrapper, p.DeleteBid,   3);

                aceList.Add(aceWrapper.AceValue);
            }

            return aceList;
        }

        /// <summary>
        /// This works on a copy of the Ace's permissions, finds the entry for this id, adjusts it
        /// and assigns the copy back. Allow and Deny set or add an entry with Value true or false,
        /// and Na removes it. AllowUnknown removes only a deny entry and DenyUnknown removes only
        /// an allow entry, so wrappers that agree with the known side keep it. BothUnKnown leaves
        /// the wrapper unchanged.
        /// </summary>
        private void UpdateAceWrapper(AceWrapper aceWrapper, AccessPermissionStatus aps, Int64 id)
        {
            List<AccessPermission> apList = new List<AccessPermission>();
            foreach (AccessPermission a in aceWrapper.AceValue.AccessPermissions)
            {
                apList.Add(a);
            }

            AccessPermission ap = apList.Find(
                delegate(AccessPermission aPermission)
                {
                    return (aPermission.Id == id);
                }
                    );
            // A fresh object is made on each call but is added only when the wrapper has no entry
            // for this id.
            AccessPermission cachedAP = new AccessPermission();
            switch (aps)
            {
                case AccessPermissionStatus.Allow:
                    {
                        if (null == ap)
                        {
                            cachedAP.Id = id;
                            cachedAP.Value = true;
                            apList.Add(cachedAP);
                        }
                        else
                        {
                            ap.Value = true;
                        }

                        break;
                    }
                case AccessPermissionStatus.AllowUnknown:
                    {
                        if ((null != ap) && (!ap.Value))
                        {
                            apList.Remove(ap);
                        }

                        break;
                    }
                case AccessPermissionStatus.Deny:
                    {
                        if (null == ap)
                        {
                            cachedAP.Id = id;
                            cachedAP.Value = false;
                            apList.Add(cachedAP);
                        }
                        else
                        {
                            ap.Value = false;
                        }

                        break;
                    }
                case AccessPermissionStatus.DenyUnknown:
                    {
                        if ((null != ap) && (ap.Value))
                        {
                            apList.Remove(ap);
                        }

                        break;
                    }
                case AccessPermissionStatus.Na:
                    {
                        if (null != ap)
                        {
                            apList.Remove(ap);
                        }

                        break;
                    }
                case AccessPermissionStatus.BothUnKnown:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Assigning the list replaces the Ace's permission collection, which carries any
            // additions and removals made above.
            aceWrapper.AceValue.AccessPermissions = apList;
        }

        #region - GridView event Handler

        /// <summary>
        /// Any click counts as a change. Clicking an undetermined (DBNull) cell always resolves it
        /// to unchecked. Checking one side clears the other in the same row, so Allow and Deny are
        /// never both true.
        /// </summary>
        void OnCheckEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            m_hasChanged = true;

            if (e.OldValue.Equals(DBNull.Value))
            {
                e.NewValue = false;
            }
            else
            {
                if (e.NewValue.Equals(true))
                {
                    // Column handles follow the DataTable column order Id, Permission, Allow,
                    // Deny, so handle 2 is Allow and its opposite is Deny.
                    string anotherField = (2 == m_gridView.FocusedColumn.ColumnHandle) ? PERMISSION_DENY : PERMISSION_ALLOW;
                    m_gridView.SetRowCellValue(m_gridView.FocusedRowHandle, anotherField, false);
                }
            }

            // The value is written to the row right away instead of waiting for the editor to
            // commit it, so the row and the CellValueChanged handling see the new state at once.
            m_gridView.SetRowCellValue(m_gridView.FocusedRowHandle, m_gridView.FocusedColumn, e.NewValue);

            return;
        }

        /// <summary>
        /// The event is raised only when someone is subscribed and a user edit has happened, so
        /// programmatic loads through Apply raise nothing. Each time, the Ace list is rebuilt from
        /// the whole grid.
        /// </summary>
        void OnGridView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if ((null != OnPermissionChanged) && m_hasChanged)
            {
                List<Ace> aceList = UpdateAceWrapperList();
                PermissionChangedEventArgs args = new PermissionChangedEventArgs(aceList);
                OnPermissionChanged(this, args);
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds one grid row: the display name, the id (1 to 3) that ties it to a bit, and the status
    /// that SetValue turns into the two check cells. It defaults to an empty name and Na.
    /// </summary>
    internal class SinglePermission
    {
        private Int64 m_id;

        public AccessPermissionStatus AccessPermissionStatus
        {
            get
            {
                return m_status;
            }
            set
            {
                m_status = value;
            }
        }

        public Int64 Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public string PermissionName
        {
            get
            {
                return m_permissionName;
            }
            set
            {
                m_permissionName = value;
            }
        }

        private string m_permissionName = string.Empty;
        private AccessPermissionStatus m_status = AccessPermissionStatus.Na;
    }

    // Class wrapped the eventData for delegate.
    public class PermissionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The list built by UpdateAceWrapperList, which holds the same Ace objects that the
        /// wrappers now carry.
        /// </summary>
        public List<Ace> AceList
        {
            get
            {
                return m_aceList;
            }
        }

        private List<Ace> m_aceList = new List<Ace>();

        public PermissionChangedEventArgs(List<Ace> aceList)
        {
            m_aceList = aceList;
        }
    }

    /// <summary>
    /// Holds one status for each of the Read, Modify and Delete bits. Built from a single wrapper,
    /// each bit is only Allow, Deny or Na. The unknown states come from merging in GetMixPermission
    /// or from reading the grid.
    /// </summary>
    public class Permissions
    {
        public AccessPermissionStatus ReadBit
        {
            get
            {
                return m_readBit;
            }
            set
            {
                m_readBit = value;
            }
        }

        public AccessPermissionStatus ModifyBit
        {
            get
            {
                return m_modifyBit;
            }
            set
            {
                m_modifyBit = value;
            }
        }

        public AccessPermissionStatus DeleteBid
        {
            get
            {
                return m_deleteBid;
            }
            set
            {
                m_deleteBid = value;
            }
        }       

        /// <summary>
        /// Leaves all three bits at Na. It is used for merged results and for values read back from
        /// the grid.
        /// </summary>
        public Permissions()
        {

        }

        /// <summary>
        /// The wrapper is read once, here. Later changes to it are not reflected in this object.
        /// </summary>
        public Permissions(AceWrapper wrapper)
        {
            m_aceWrapper = wrapper;
            Initialize();
        }

        /// <summary>
        /// Always gives three rows in the order Read, Modify, Delete, with ids 1, 2 and 3.
        /// GetPermissionFromGrid and UpdateAceWrapperList rely on these same ids.
        /// </summary>
        internal List<SinglePermission> CreateDataSource()
        {
            List<SinglePermission> permissionList = new List<SinglePermission>();
            SinglePermission p = CreatePermission(Resource.permission_Read, m_readBit);
            p.Id = 1;
            permissionList.Add(p);

            p = CreatePermission(Resource.permission_Modify, m_modifyBit);
            p.Id = 2;
            permissionList.Add(p);

            p = CreatePermission(Resource.permission_Delete, m_deleteBid);
            p.Id = 3;
            permissionList.Add(p);

            return permissionList;
        }

        private SinglePermission CreatePermission(string permissionName, AccessPermissionStatus status)
        {
            SinglePermission sp = new SinglePermission();
            sp.PermissionName = permissionName;
            sp.AccessPermissionStatus = status;

            return sp;
        }

        /// <summary>
        /// A null Ace or an empty permission list leaves all bits at Na. Otherwise the last entry
        /// for each id wins, a true Value maps to Allow, false maps to Deny, and an id with no
        /// entry stays Na.
        /// </summary>
        private void Initialize()
        {
            Ace ap = m_aceWrapper.AceValue;

            if (null == ap)
            {
                return;
            }

            if (ap.AccessPermissions.Count == 0)
            {
                return;
            }

            AccessPermission readPermission = null;
            AccessPermission modifyPermission = null;
            AccessPermission deletePermission = null;
            foreach (AccessPermission permission in ap.AccessPermissions)
            {
                if (1 == permission.Id)
                {
                    readPermission = permission;
                }
                else if (2 == permission.Id)
                {
                    modifyPermission = permission;
                }
                else if (3 == permission.Id)
                {
                    deletePermission = permission;
                }
            }
            if (null != readPermission)
            {
                m_readBit = readPermission.Value ? AccessPermissionStatus.Allow : AccessPermissionStatus.Deny;
            }
            if (null != modifyPermission)
            {
                m_modifyBit = modifyPermission.Value ? AccessPermissionStatus.Allow : AccessPermissionStatus.Deny;
            }
            if (null != deletePermission)
            {
                m_deleteBid = deletePermission.Value ? AccessPermissionStatus.Allow : AccessPermissionStatus.Deny;
            }
        }

        private AccessPermissionStatus m_readBit = AccessPermissionStatus.Na;
        private AccessPermissionStatus m_deleteBid = AccessPermissionStatus.Na;
        private AccessPermissionStatus m_modifyBit = AccessPermissionStatus.Na;

        /// <summary>
        /// Only Initialize reads this, during construction.
        /// </summary>
        private AceWrapper m_aceWrapper = null;
    }
}
