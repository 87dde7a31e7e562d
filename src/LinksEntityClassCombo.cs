/*
 * Presents a checked drop-down of the entity classes that support links, fetched from the server
 * and sorted by display name. One of the Initialize overloads must be called first. Each overload
 * may set a show-only or show-all-except filter of class ids, records which classes start checked,
 * fills the items and hooks the popup events. While the popup is open, OK is enabled only when at
 * least one item is checked, and a closing value with empty text is not accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Common;
using Connectivity.Request.Common;
using Connectivity.Request.Foundation.Requests.Links;
using Connectivity.Request.Runtime;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    public class LinksEntityClassCombo : CheckedComboBoxEdit
    {
        #region ' Fields '
        /// <summary>
        /// Set when the popup opens and reset on CloseUp, so both popup fields are null while no
        /// popup is showing.
        /// </summary>
        DevExpress.XtraEditors.SimpleButton m_popupOkButton = null;
        DevExpress.XtraEditors.CheckedListBoxControl m_popupListControl = null;
        /// <summary>
        /// At most one of the two filter sets is non-null, because setting either clears the other.
        /// With both null, every supported class is shown.
        /// </summary>
        private HashSet<string> m_ShowOnlyTheseEntityClassIds = null;
        private HashSet<string> m_ShowAllExceptTheseEntityClassIds = null;
        /// <summary>
        /// When null, m_bAllChecked decides the initial check state of every visible item.
        /// </summary>
        private IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass> m_InitialCheckedEntityClassesToRetrieveLinksFor = null;
        private bool m_bAllChecked;
        #endregion

        #region ' Construction '

        public LinksEntityClassCombo() : base()
        {
        }

        /// <summary>
        /// Checks every item or none, according to the flag, without setting a filter here.
        /// </summary>
        public void Initialize(bool bAllChecked)
        {
            Initialize_(bAllChecked);
        }

        /// <summary>
        /// Null is refused because it would fall into the all-checked-or-none path instead of
        /// meaning an explicit list.
        /// </summary>
        public void Initialize(IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass> initialCheckedEntityClasses)
        {
            if (initialCheckedEntityClasses == null)
            {
                throw new ArgumentNullException("initialCheckedEntityClasses");
            }
            Initialize_(initialCheckedEntityClasses);
        }

        public void Initialize_ShowOnlyTheseEntityClasses(IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass> initialCheckedEntityClasses, IEnumerable<string> showOnlyTheseEntityClassIds)
        {
            if (initialCheckedEntityClasses == null)
            {
                throw new ArgumentNullException("initialCheckedEntityClasses");
            }
            // An empty show-only list is refused, since it would hide every class.
            if (showOnlyTheseEntityClassIds == null || !showOnlyTheseEntityClassIds.Any())
            {
                throw new ArgumentException("showOnlyTheseEntityClassIds");
            }

            SetShowOnlyTheseEntityClasses_(showOnlyTheseEntityClassIds);
            Initialize_(initialCheckedEntityClasses);
        }

        public void Initialize_SetShowAllExceptTheseEntityClasses(IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass> initialCheckedEntityClasses, IEnumerable<string> showAllExceptTheseEntityClassIds)
        {
            if (initialCheckedEntityClasses == null)
            {
                throw new ArgumentNullException("initialCheckedEntityClasses");
            }
            // An empty exclusion list is refused as well, in the same way as the show-only
            // overload.
            if (showAllExceptTheseEntityClassIds == null || !showAllExceptTheseEntityClassIds.Any())
            {
                throw new ArgumentException("showAllExceptTheseEntityClassIds");
            }

            SetShowAllExceptTheseEntityClasses_(showAllExceptTheseEntityClassIds);
            Initialize_(initialCheckedEntityClasses);
        }

        /// <summary>
        /// Stores the initial selection, rebuilds the item list from the server, then hooks the
        /// popup events.
        /// </summary>
        private void Initialize_(IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass> initialCheckedEntityClasses)
        {
            m_InitialCheckedEntityClassesToRetrieveLinksFor = initialCheckedEntityClasses;

            InitializeItems();

            InitializeEventHandlers();
        }

        private void Initialize_(bool bAllChecked)
        {
            m_bAllChecked = bAllChecked;
            // Passing null makes IsEntityClassInitiallyChecked fall back to m_bAllChecked.
            Initialize_(null);
        }

        private void SetShowOnlyTheseEntityClasses_(IEnumerable<string> eclassIds)
        {
            m_ShowOnlyTheseEntityClassIds = new HashSet<string>(eclassIds);
            m_ShowAllExceptTheseEntityClassIds = null;
        }
        private void SetShowAllExceptTheseEntityClasses_(IEnumerable<string> eclassIds)
        {
            m_ShowAllExceptTheseEntityClassIds = new HashSet<string>(eclassIds);
            m_ShowOnlyTheseEntityClassIds = null;
        }
        #endregion

        #region ' Uninteresting Helpers '

        /// <summary>
        /// Asks the server, through the shared request executor, for the derived entity classes
        /// that support links.
        /// </summary>
        private IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass> GetSupportedEntityClasses()
        {
            GetDerivedEntityClassesThatSupportLinks request = new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection,false);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// With a show-only set of A and B, a class with Id C is hidden; with an all-except set of
        /// A, the same class is shown.
        /// </summary>
        private bool IsEntityClassVisible(EntityClass eClass)
        {
            if (m_ShowOnlyTheseEntityClassIds != null)
            {
                return m_ShowOnlyTheseEntityClassIds.Contains(eClass.Id);
            }
            else if (m_ShowAllExceptTheseEntityClassIds != null)
            {
                return ! m_ShowAllExceptTheseEntityClassIds.Contains(eClass.Id);
            }
            else
            {
                return true;
            }
        }

        private bool IsEntityClassInitiallyChecked(EntityClass eclass)
        {
            if (m_InitialCheckedEntityClassesToRetrieveLinksFor == null)
            {
                return m_bAllChecked;
            }
            else
            {
                // Contains compares with Equals, so the supplied classes must compare equal to the
                // instances returned by the server request.
                return m_InitialCheckedEntityClassesToRetrieveLinksFor.Contains(eclass);
            }
        }

        private void InitializeItems()
        {
            Properties.Items.Clear();
            IEnumerable<EntityClass> supportedEclasses = GetSupportedEntityClasses();
            IEnumerable<EntityClass> orderedEclasses = supportedEclasses.OrderBy(e => e.DisplayName); // Order by DisplayName so Alphabetical in the Drop down
            foreach (EntityClass eclass in orderedEclasses)
            {
                bool visible = IsEntityClassVisible(eclass);
                if (visible)
                {
                    bool bCheck = IsEntityClassInitiallyChecked(eclass);
                    System.Windows.Forms.CheckState checkState = (bCheck ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked);
                    bool enabled = true;
                    this.Properties.Items.Add(eclass, checkState, enabled);
                }
            }
            // The select-all entry appears only when there are at least two items.
            Properties.SelectAllItemVisible = (Properties.Items.Count > 1);
        }

        private void InitializeEventHandlers()
        {
            // Focus changes and outside clicks do not close the popup.
            this.Properties.CloseOnLostFocus = false;
            this.Properties.CloseOnOuterMouseClick = false;

            this.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.eventHandler_CloseUp);
            this.Popup += new EventHandler(this.eventHandler_Popup);
        }

        /// <summary>
        /// Takes the OK button as the popup window's first child. At the first
        /// PopupContainerControl, it takes the checked list from the fourth child's first child. It
        /// then hooks ItemCheck on that list and enables OK only if some item is already checked.
        /// </summary>
        private void eventHandler_Popup(object sender, EventArgs e)
        {
            m_popupOkButton = (SimpleButton)((DevExpress.Utils.Win.IPopupControl)sender).PopupWindow.Controls[0] as DevExpress.XtraEditors.SimpleButton;
            foreach (System.Windows.Forms.Control control in ((DevExpress.Utils.Win.IPopupControl)sender).PopupWindow.Controls)
            {
                var popupContainerControl = control as DevExpress.XtraEditors.PopupContainerControl;
                if (popupContainerControl != null)
                {
                    m_popupListControl = (DevExpress.XtraEditors.CheckedListBoxControl)((DevExpress.Utils.Win.IPopupControl)sender).PopupWindow.Controls[3].Controls[0] as DevExpress.XtraEditors.CheckedListBoxControl;
                    m_popupListControl.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(eventHandler_PopupListItemChecked);

                    m_popupOkButton.Enabled = m_popupListControl.CheckedItems.Count > 0;

                    // Only look at first PopupContainerControl Encountered
                    break;
                }
            }
        }

        /// <summary>
        /// Outside an open popup both references are null, so item checks arriving then are
        /// ignored.
        /// </summary>
        private void eventHandler_PopupListItemChecked(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (m_popupOkButton != null && m_popupListControl != null)
            {
                m_popupOkButton.Enabled = m_popupListControl.CheckedItems.Count > 0;
            }
        }

        private void eventHandler_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            // A non-null value with empty text is not accepted, so the editor keeps its previous
            // value.
            if (e.Value != null && string.IsNullOrEmpty(e.Value.ToString()))
            {
                e.AcceptValue = false;
            }

            // Clearing these references leaves the ItemCheck handler inert until the next Popup
            // finds the controls again.
            m_popupListControl = null;
            m_popupOkButton = null;
        }

        #endregion
    }
}
