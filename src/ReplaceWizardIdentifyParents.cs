using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ThemedWizardDialog;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using DevExpress.XtraTreeList.Nodes;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Forms;
using DevExpress.Utils.Drawing;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.VaultFiles;
using DevExpress.XtraTreeList;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using static Connectivity.Explorer.Framework.GridState;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    public partial class ReplaceWizardIdentifyParents : UserControl, IPage
    {
        #region memebrs

        private ReplaceData m_replaceData;
        private ThemedWizardDialog m_wizard = new ThemedWizardDialog();
        private bool m_reload;
        private TreeListDriver m_gridDriver;
        // Update the list to store all parent files.
        private Dictionary<IExplorerObject, PluginOperationNode> m_parentFiles = new Dictionary<IExplorerObject, PluginOperationNode>();

        #endregion

        #region constructors/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wizard">Wizard dialog for set up</param>
        public ReplaceWizardIdentifyParents(ThemedWizardDialog wizard)
            : this()
        {
            m_wizard = wizard;
            // If DataModel is not a ReplaceData, this yields null and the next line throws.
            m_replaceData = m_wizard.DataModel as ReplaceData;
            m_gridDriver = m_replaceData.CreateDriver(m_relatedFilesTreeList, "ReplaceWizardIdentifyParents");
            // Checkboxes are turned on for every node; OnCustomDrawNodeCheckBox then hides them on
            // non-parent rows.
            m_relatedFilesTreeList.OptionsView.ShowCheckBoxes = true;
            m_relatedFilesTreeList.CustomDrawNodeCheckBox += OnCustomDrawNodeCheckBox;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReplaceWizardIdentifyParents()
        {
            // This constructor alone leaves m_replaceData and m_gridDriver unset, so only the
            // wizard constructor gives a working page.
            InitializeComponent();
        }
        #endregion

        #region IPage Members

        public bool OnNextButtonPressed(ThemedWizardDialog wizard) 
        {
            bool next = false;
            // The && means file validation and its dialog run only after the checkout check
            // passes, so the user sees at most one restriction dialog per click.
            if (ValidateCheckoutStatus() && ValidateFiles())
            {
                try
                {
                    // Checkout happens only after both checks pass. On MultiSyncException the
                    // whole wizard is cancelled and Next returns false.
                    m_replaceData.CheckoutParentFiles();             
                    next = true;
                }
                catch (MultiSyncException)
                {
                    // no need to show error dialog, already showed from MultiSync utility.
                    m_wizard.DialogResult = DialogResult.Cancel;
                }
            }

            if (next)
            {
                wizard.DataModel = m_replaceData;
                // The following page is the last one, so Next becomes Finish there.
                wizard.NextButtonStyle.Text = Resource.NextButtonTextFinish;
                wizard.BackButtonStyle.Enabled = true;
                // m_reload is set only on Load, so only the first Next after this page loads
                // forces the following page to be rebuilt.
                wizard.ForceCreateNewPage = m_reload;
                m_reload = false;

                wizard.PopupMessageBarControl.Hide();
                // Load subscribes this handler on the wizard's shared message bar, so each way off
                // the page unsubscribes it. Otherwise later pages would still open this page's
                // dialog.
                wizard.PopupMessageBarControl.Click -= PopupMessageBarControl_Click;
            }
            
            return next; 
        }        

        public bool OnBackButtonPressed(ThemedWizardDialog wizard)
        {
            // Going back disables Back and re-enables Next for the page shown next.
            wizard.BackButtonStyle.Enabled = false;
            wizard.NextButtonStyle.Enabled = true;

            wizard.PopupMessageBarControl.Hide();
            // Same cleanup as in OnNextButtonPressed, because the handler was added on Load.
            wizard.PopupMessageBarControl.Click -= PopupMessageBarControl_Click;
            return true; 
        }
        #endregion

        #region methods

        /// <summary>
        /// Helper function for building a restrictions form.
        /// </summary>
        /// <param name="restrictionList">The list of restrictions to show.</param>
        /// <returns>Restrictions Form</returns>
        protected RestrictionsDialog BuildRestrictionsForm(ArrayList restrictionList)
        {
            RestrictionsDialog restrictionsForm = new RestrictionsDialog(restrictionList);

            String restrictionTitle;
            String restrictionInfo;
            // One restriction is named in the message; several get the plural title and a general
            // message.
            if (restrictionList.Count == 1)
            {
                restrictionTitle = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionTitle);
                // If the item is not a reason pair, ?. yields null and String.Format inserts an
                // empty string.
                RestrictionsDialog.IRestrictionReasonPair restrictionPair = restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;
                restrictionInfo = String.Format(
                        m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionInfo),
                        restrictionPair?.Restriction);
            }
            else
            {
                restrictionTitle = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
                restrictionInfo = m_replaceData.GetString(
                        ReplaceData.StringManager.StringId.FileRestrictionInfoPlural);
            }
            String restrictionWarning = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionWarning);
            String restrictionListing = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionListing);

            restrictionsForm.SetMessagesExplicit(restrictionTitle, restrictionInfo, restrictionWarning, restrictionListing);
            return restrictionsForm;
        }

        /// <summary>
        /// RefreshPagePanel - Updates the panel
        /// </summary>
        private void RefreshPagePanel()
        {
            // Two special fields show up in the list: FolderPath and ClientFileName
            m_gridDriver.SetContext(
                new ReplaceIdentifyParentsProvider(),
                null,
                true);

            // Get the restrictions for these files
            bool checkout = false;
            ArrayList restrictions = new ArrayList();

            string allFields = Resource.allFileVersionFields;
            var relatedFiles = m_replaceData.GetRelatedFiles(ref restrictions);
            if (restrictions.Count > 0)
            {
                RestrictionsDialog restrictionsForm = new RestrictionsDialog(restrictions);

                String restrictionTitle;
                if (restrictions.Count == 1)
                {
                    restrictionTitle = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionTitle);
                }
                else
                {
                    restrictionTitle = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
                }

                // When only some files are restricted, the title names both counts, e.g. 2 of 5
                // restricted gives the format arguments 2 and 5.
                if (m_replaceData.NumFiles > restrictions.Count)
                {
                    restrictionTitle = string.Format(Resource.ReplaceMultiFilesWarningTitle, restrictions.Count, m_replaceData.NumFiles);
                }
                RestrictionsDialog.IRestrictionReasonPair restrictionPair = restrictions[0] as RestrictionsDialog.IRestrictionReasonPair;
                String restrictionInfo = String.Format(
                        m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionInfo),
                        restrictionPair?.Restriction);

                String restrictionInfoPlural = m_replaceData.GetString(
                        ReplaceData.StringManager.StringId.FileRestrictionInfoPlural);

                String restrictionWarning = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionWarning);
                String restrictionListing = m_replaceData.GetString(ReplaceData.StringManager.StringId.FileRestrictionListing);


                //message is used to display unfixable files
                String restrictionInfoPlurals = string.Format(Resource.replaceRestrictionInfo, restrictions.Count, m_replaceData.NumFiles);
                //question is used to decide to keep fixable files or cancel
                string restrictionQuestion = Resource.replaceRestrictionQuestion;
                restrictionsForm = RestrictionUtil.BuildRestrictionsFormExt(restrictions, restrictionTitle, restrictionInfo, restrictionInfoPlural, restrictionWarning, restrictionListing, restrictionInfoPlurals, restrictionQuestion, m_replaceData.NumFiles);

                restrictionsForm.ShowDialog();
                // Yes keeps going without the unfixable files and rebuilds the related file map;
                // the restrictions from that second call are not shown again. Anything else
                // cancels the wizard, but the list below is still filled from the first result.
                if (restrictionsForm.DialogResult == DialogResult.Yes)
                {
                    // The list is passed by ref and filled by GetRelatedFiles, so it is cleared
                    // first to keep old entries out.
                    restrictions.Clear();
                    relatedFiles.Clear();
                    m_replaceData.RemoveNonFixableFiles();
                    relatedFiles = m_replaceData.GetRelatedFiles(ref restrictions);
                }
                else
                {
                    m_wizard.DialogResult = DialogResult.Cancel;
                }

                // Bring the focus back to the wizard.
                m_wizard.Activate();

                restrictionsForm.Dispose();
            }


            // Update the list to contain tree nodes for parent files nodes.
            foreach (KeyValuePair<PluginOperationNode, List<PluginOperationNode>> relatedFilePair in relatedFiles)
            {
                var key = relatedFilePair.Key;
                // A null key or a parent that cannot be checked out is left out along with all its
                // children, and it never gets a checkbox.
                if (key != null && key.CheckoutAllowed)
                {
                    FileExplorerObject currentParentFile = new FileExplorerObject(key.FileVersion.File);
                    // -1 places the parent at top level; the returned id nests the related files
                    // under it.
                    long parentFileId = m_gridDriver.AddObject(currentParentFile, -1);
                    // The dictionary maps the grid object back to its operation node, so toggling
                    // a checkbox can set IncludeInOperation on that node. Add throws if the key is
                    // already present.
                    m_parentFiles.Add(currentParentFile, key);

                    checkout = !m_replaceData.ValidateCheckoutStatus(key);

                    var nodes = relatedFilePair.Value;
                    if (nodes != null)
                    {
                        foreach (var node in nodes)
                        {
                            FileExplorerObject relatedFileExplorerObj = new FileExplorerObject(node.FileVersion.File);
                            m_gridDriver.AddObject(relatedFileExplorerObj, parentFileId);
                            checkout = !m_replaceData.ValidateCheckoutStatus(node);
                        }
                    }
                }
            }

            if (checkout)
            {
                m_nextLabel.Text = Resource.fileCannotBeCheckedOut;
            }

            // Display the tree and nodes sorted and expanded
            m_gridDriver.Apply();
            // Disable node changed event.
            m_relatedFilesTreeList.NodeChanged -= OnTreeListNodeChanged;
            // Configure parent nodes
            foreach (TreeListNode currentNode in m_relatedFilesTreeList.Nodes)
            {
                // set the node collapsed to secure it is collapsed, since in Grip Driver, all nodes are expanded.
                currentNode.Expanded = false;
                // Every listed parent starts checked. The change handler is detached here, so
                // neither IncludeInOperation nor the button state is updated per node; the one
                // UpdateButtonStatus call below covers it.
                currentNode.Checked = true;
            }
            // Enable node changed event.
            m_relatedFilesTreeList.NodeChanged += OnTreeListNodeChanged;

            // Update the next button status
            UpdateButtonStatus();
        }

        /// <summary>
        /// On the custom draw the checkbox for each node. 
        /// If the node is not inside the parent files list, then do not show check box on it. Otherwise, show it.
        /// </summary>
        private void OnCustomDrawNodeCheckBox(object sender, CustomDrawNodeCheckBoxEventArgs e)
        {
            // Handled = true skips the default checkbox painting, so only parent rows show a
            // checkbox. The lookup uses the node Tag, so the keys in m_parentFiles must be the
            // objects added to the grid.
            e.Handled = !m_parentFiles.ContainsKey(e.Node.Tag as IExplorerObject);
        }

        /// <summary>
        /// On the check status changed event occurs to update the state of related file object. 
        /// </summary>
        private void OnTreeListNodeChanged(object sender, NodeChangedEventArgs e)
        {
            IExplorerObject currentExplorerObject = e.Node.Tag as IExplorerObject;
            if (currentExplorerObject != null)
            {
                if (m_parentFiles.ContainsKey(currentExplorerObject))
                {
                    if (e.ChangeType == NodeChangeTypeEnum.CheckedState)
                    {
                        // the parent's node checking status get changed.
                        m_parentFiles[currentExplorerObject].IncludeInOperation = e.Node.Checked ? 1 : 0;
                    }
                    else if (e.ChangeType == NodeChangeTypeEnum.Tag)
                    {
                        // restore the parent node's check state from the stored setting.
                        bool checkStatusSetting = m_parentFiles[currentExplorerObject].IncludeInOperation == 1;
                        // Only Reset defines columns, adding exactly two that match
                        // DefaultColumns, so while the user keeps the two default columns (2 == 2)
                        // every parent is re-checked whatever its stored IncludeInOperation is.
                        // Only a changed column count lets the stored flag decide.
                        e.Node.Checked = (m_gridDriver.Customizer.State.Columns.Count == m_gridDriver.Customizer.State.DefaultColumns.Count) || checkStatusSetting;
                    }
                }
            }

            // Update the next button status
            UpdateButtonStatus();
        }

        private bool ValidateCheckoutStatus()
        {
            ArrayList restrictions = m_replaceData.ValidateCheckoutStatus();
            bool curState = true;
            if (restrictions.Count > 0)
            {
                using (RestrictionsDialog restrictionsForm = BuildRestrictionsForm(restrictions))
                {
                    restrictionsForm.ShowDialog();
                    // Any checkout restriction blocks Next; the dialog is only informational and
                    // is disposed by the using block.
                    curState = false;
                }
            }
            return curState;
        }

        private bool ValidateFiles()
        {
            ArrayList restrictions = new ArrayList();
            foreach (File file in m_replaceData.OpNodeDependenciesList.Keys)
            {
                // A list holding only the selected file itself (count 1) or nothing (count 0)
                // means no parent references it. A null list compares as false and adds no
                // restriction.
                if (m_replaceData.OpNodeDependenciesList[file]?.Count < 2)
                {
                    //currently only one node under the parent file,just the selected file itself
                    //1:parent file,and 2:related/link file
                    RestrictionsDialog.IRestrictionReasonPair p = new RestrictionsDialog.RestrictionReasonPair(file.Name, Resource.replaceNoParentRestriction);
                    restrictions.Add(p);
                }
            }

            if (restrictions.Count > 0)
            {
                using (RestrictionsDialog restrictionsForm = BuildRestrictionsForm(restrictions))
                {
                    restrictionsForm.ShowDialog();
                    // Returning inside the using block still disposes the dialog.
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Called when the page is loaded
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event</param>
        private void ReplaceWizardIdentifyParents_Load(object sender, EventArgs e)
        {
            m_reload = true;
            // This may show the restrictions dialog and set the wizard's DialogResult to Cancel
            // before the message bar is set up.
            RefreshPagePanel();

            // Set up the return message bar control.
            m_wizard.PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.WarningIcon16);
            m_wizard.PopupMessageBarControl.Message = Resource.permissionsCloakedObjectsShort;
            m_wizard.PopupMessageBarControl.Click += PopupMessageBarControl_Click;
            // The bar's image, text and click handler are always set; it is only shown when
            // cloaked files exist.
            if (m_replaceData.HasCloakedFiles)
            {
                m_wizard.PopupMessageBarControl.Show();
            }
            else
            {
                m_wizard.PopupMessageBarControl.Hide();
            }
        }

        /// <summary>
        /// Open the detail cloaked object dialog
        /// </summary>
        ///
        private void PopupMessageBarControl_Click(object sender, EventArgs e)
        {
            Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.permissionsCloakedObjects, Resource.inadequatePermissionsTitle);
        }

        /// <summary>
        /// Update the activation states of the wizard navigation buttons.
        /// </summary>
        private void UpdateButtonStatus()
        {
            // Next needs at least one checked row, so unchecking every parent blocks the step.
            m_wizard.NextButtonStyle.Enabled = m_relatedFilesTreeList.Nodes.Count > 0 &&
                m_relatedFilesTreeList.GetAllCheckedNodes().Count > 0;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Tool tip provider for replace identify parents wizard page.
        /// </summary>
        public class ReplaceIdentifyParentsProvider : RenameReplaceBaseProvider
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ReplaceIdentifyParentsProvider"/> class.
            /// </summary>
            public ReplaceIdentifyParentsProvider()
                : base()
            {
            }

            /// <summary>
            /// Returns the state class for this provider
            /// </summary>
            /// <param name="context">Context</param>
            /// <returns>Provider state class</returns>
            public override Type GetPersistentGridStateType(string context)
            {
                // The same state type is used for every context.
                return (typeof(ReplaceIdentifyParentsGridState));
            }
        }

        /// <summary>
        /// Grid state management class for replace identify parents wizard dialog
        /// </summary>
        public class ReplaceIdentifyParentsGridState : BaseGridState
        {
            /// <summary>
            /// Attaches the customizer and sets up column properties
            /// </summary>
            /// <param name="customizer">Customizer</param>
            public override void OnGridAttached(ICustomizer customizer)
            {
                // Call the base class's OnGridAttached subroutine.
                base.OnGridAttached(customizer);

                // Set up the grid column settings.
                ColumnMetaData colMetaData = null;

                // The metadata may already exist when the grid attaches again; it is reused, since
                // adding the key twice would throw.
                if (!ColumnSetupInfo.ContainsKey("ClientFileName"))
                {
                    colMetaData = new ColumnMetaData();
                    ColumnSetupInfo.Add("ClientFileName", colMetaData);
                }
                else
                {
                    colMetaData = ColumnSetupInfo["ClientFileName"] as ColumnMetaData;
                }
                // The file name column has a fixed start width, cannot be edited and cannot be
                // moved.
                colMetaData.InitialWidth = 160;
                colMetaData.Editable = false;
                colMetaData.CanBeMoved = false;

                ColumnMetaData colMetaData2 = null;

                if (!ColumnSetupInfo.ContainsKey("FolderPath"))
                {
                    colMetaData2 = new ColumnMetaData();
                    ColumnSetupInfo.Add("FolderPath", colMetaData2);
                }
                else
                {
                    colMetaData2 = ColumnSetupInfo["FolderPath"] as ColumnMetaData;
                }
                // The folder path column follows the same rules, only wider.
                colMetaData2.InitialWidth = 200;
                colMetaData2.Editable = false;
                colMetaData2.CanBeMoved = false;
            }

            /// <summary>
            /// Reset the grid state
            /// </summary>
            public override void Reset()
            {
                base.Reset();

                // After a reset the grid has exactly these two columns, which the Tag branch of
                // OnTreeListNodeChanged compares against DefaultColumns.
                AutoColumnResize = false;

                Columns.Clear();

                Columns.Add("ClientFileName");
                Columns.Add("FolderPath");
            }

            /// <summary>
            /// Gets the default columns
            /// </summary>
            public override List<GridColumnData> DefaultColumns
            {
                get
                {
                    // A new list is built on each get, holding the two columns that Reset adds.
                    return new List<GridColumnData>()
                    {
                        Columns.Find("FolderPath"),
                        Columns.Find("ClientFileName")
                    };
                }
            }
        }
    }
}
