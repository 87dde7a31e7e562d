/*
 * Shows, in a two-level tree, the files the rename will change and the related files under each
 * one, and stops the wizard from going forward while any file fails checkout validation. On Load
 * it takes the shared RenameData from the wizard, fetches related files and restrictions, and
 * shows a restrictions or warning dialog. Depending on the answer it may drop files that cannot be
 * fixed and fetch again, then binds a flat list of RelatedFilesData rows. The tree nests these
 * rows through their ID and ParentID keys. If no rows result, Load moves the wizard on in the
 * direction the user was going. Next checks checkout status again and only then turns the Next
 * button into Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

using DevExpress.Utils.Menu;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;


namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// The class provides controls for the third page of the rename wizard.
	/// </summary>
	public class RenameWizardRelatedFiles : UserControl, ThemedWizardDialog.IPage
	{
		#region Private variables

		private System.Windows.Forms.Label m_welcomeLabel;
        private System.ComponentModel.Container components = null;
        private ThemedWizardDialog m_wizard;
		private System.Windows.Forms.Label m_instructionsLabel;
		private System.Windows.Forms.Label m_parentRepairLabel;

		private TreeListColumn m_parentNameColumn;
		private TreeListColumn m_vaultFolderColumn;

		private DevExpress.XtraTreeList.TreeList m_relatedFilesTreeList;
		/// <summary>
		/// Rename state held by the wizard and shared by every page; each method below reads and
		/// changes this same object.
		/// </summary>
		private RenameData	m_renameData;
		private Font m_boldFont;

		private System.Windows.Forms.Label m_nextLabel;

		/// <summary>
		/// Prefix that marks related files failing checkout validation. It is set in Load before
		/// RefreshPagePanel builds row names, and the cell-style handler compares against it.
		/// </summary>
		private String m_asterisk;
		#endregion  // Private variables

		#region	Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public RenameWizardRelatedFiles(ThemedWizardDialog wizard) : this()
		{
			m_wizard = wizard;
			// The cast leaves the field null when the wizard's DataModel is not a RenameData.
			m_renameData = m_wizard.DataModel as RenameData;
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public RenameWizardRelatedFiles()
		{
			InitializeComponent();

			Font systemFont = Common.SystemFonts.IconTitleFont;
			// Bold variant of the system icon-title font, used for the heading label.
			m_boldFont = Common.FontUtils.CreateDerivativeFont(systemFont, systemFont.Style | FontStyle.Bold);

			m_welcomeLabel.Font = m_boldFont;

			// Field names bind the columns to the RelatedFilesData properties of the same name, so
			// renaming those properties unbinds the columns.
			m_parentNameColumn.FieldName = "ParentName";
			m_vaultFolderColumn.FieldName = "VaultFolder";

			// The popup handler trims the tree's built-in menu, while MouseUp shows a shared
			// generic context menu.
			m_relatedFilesTreeList.PopupMenuShowing += new PopupMenuShowingEventHandler(m_relatedFilesTreeList_PopupMenuShowing);
            m_relatedFilesTreeList.MouseUp += new MouseEventHandler(TreeContextMenuUtils.ShowGenericTreeContextMenu);
        }
		#endregion  // Constructors

		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RenameWizardRelatedFiles ) );
			this.m_welcomeLabel = new System.Windows.Forms.Label();
			this.m_instructionsLabel = new System.Windows.Forms.Label();
			this.m_parentRepairLabel = new System.Windows.Forms.Label();
			this.m_relatedFilesTreeList = new DevExpress.XtraTreeList.TreeList();
			this.m_parentNameColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_vaultFolderColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_nextLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_relatedFilesTreeList)).BeginInit();
			this.SuspendLayout();
			// 
			// m_welcomeLabel
			// 
			resources.ApplyResources( this.m_welcomeLabel, "m_welcomeLabel" );
			this.m_welcomeLabel.Name = "m_welcomeLabel";
			// 
			// m_instructionsLabel
			// 
			resources.ApplyResources( this.m_instructionsLabel, "m_instructionsLabel" );
			this.m_instructionsLabel.Name = "m_instructionsLabel";
			// 
			// m_parentRepairLabel
			// 
			resources.ApplyResources( this.m_parentRepairLabel, "m_parentRepairLabel" );
			this.m_parentRepairLabel.Name = "m_parentRepairLabel";
			// 
			// m_relatedFilesTreeList
			// 
			resources.ApplyResources( this.m_relatedFilesTreeList, "m_relatedFilesTreeList" );
			this.m_relatedFilesTreeList.Columns.AddRange( new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																												  this.m_parentNameColumn,
																												  this.m_vaultFolderColumn} );
			this.m_relatedFilesTreeList.Name = "m_relatedFilesTreeList";
			this.m_relatedFilesTreeList.OptionsNavigation.AutoMoveRowFocus = true;
			this.m_relatedFilesTreeList.OptionsBehavior.Editable = false;
			this.m_relatedFilesTreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.m_relatedFilesTreeList.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
			this.m_relatedFilesTreeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler( this.m_relatedFilesTreeList_GetCustomNodeCellStyle );
			// 
			// m_parentNameColumn
			// 
			resources.ApplyResources( this.m_parentNameColumn, "m_parentNameColumn" );
			this.m_parentNameColumn.FieldName = "ParentName";
			this.m_parentNameColumn.Name = "m_parentNameColumn";
			this.m_parentNameColumn.OptionsColumn.AllowMove = false;
			this.m_parentNameColumn.OptionsColumn.FixedWidth = true;
			this.m_parentNameColumn.OptionsColumn.ReadOnly = true;
			// 
			// m_vaultFolderColumn
			// 
			resources.ApplyResources( this.m_vaultFolderColumn, "m_vaultFolderColumn" );
			this.m_vaultFolderColumn.FieldName = "VaultFolder";
			this.m_vaultFolderColumn.Name = "m_vaultFolderColumn";
			this.m_vaultFolderColumn.OptionsColumn.AllowMove = false;
			this.m_vaultFolderColumn.OptionsColumn.FixedWidth = true;
			this.m_vaultFolderColumn.OptionsColumn.ReadOnly = true;
			// 
			// m_nextLabel
			// 
			resources.ApplyResources( this.m_nextLabel, "m_nextLabel" );
			this.m_nextLabel.Name = "m_nextLabel";
			// 
			// RenameWizardRelatedFiles
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_nextLabel );
			this.Controls.Add( this.m_relatedFilesTreeList );
			this.Controls.Add( this.m_parentRepairLabel );
			this.Controls.Add( this.m_instructionsLabel );
			this.Controls.Add( this.m_welcomeLabel );
			this.Name = "RenameWizardRelatedFiles";
			this.Load += new System.EventHandler(this.RenameWizardRelatedFiles_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_relatedFilesTreeList)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region ThemedWizardDialog.IPage Members

		/// <summary>
		/// Called when the next button is pressed.
		/// </summary>
		/// <param name="wizard">The ThemedWizardDialog.</param>
		/// <returns>true if it is OK to proceed to the next page...false otherwise.</returns>
		public bool OnNextButtonPressed( ThemedWizardDialog wizard )
		{
            // Checkout status is checked again here because it can change while the page is open.
            // Any restriction is shown and keeps the user on this page.
            if ( !ValidateCheckoutStatus() )
			{
				return false;
			}

			// handle the regular behavior for the finish button...
			wizard.DataModel = m_renameData;
			// The page after this one finishes the wizard, so the Next button is relabelled
			// Finish.
			wizard.NextButtonStyle.Text = Resource.NextButtonTextFinish;

			wizard.BackButtonStyle.Enabled = true;

			return true;
		}

		/// <summary>
		/// Called when the back button is pressed.
		/// </summary>
		/// <param name="wizard">The ThemedWizardDialog.</param>
		/// <returns>true if it is OK to proceed to the next page...false otherwise.</returns>
		public bool OnBackButtonPressed( ThemedWizardDialog wizard )
		{
			// Going back lands on a page that should not offer Back, so the button is disabled
			// before leaving.
			wizard.BackButtonStyle.Enabled = false;

			return true;
		}

		#endregion  // ThemedWizardDialog.IPage Members

		/// <summary>
		/// Creates and configures a RestrictionsDialog instance.
		/// </summary>
		/// <param name="restrictionList">The list of restrictions.</param>
		/// <returns>The dialog.</returns>
		protected RestrictionsDialog BuildRestrictionsForm(ArrayList restrictionList)
		{
			// Picks singular or plural texts by count. With one restriction the title is singular
			// and the info text is formatted with that entry's Restriction; with three, the plural
			// title and info are used unformatted. The caller shows and disposes the dialog.
			RestrictionsDialog dialog = new RestrictionsDialog(restrictionList);

			string dialogTitle;
			string messageBoxInfo;

			if (restrictionList.Count == 1)
			{
				dialogTitle = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitle);
				RestrictionsDialog.IRestrictionReasonPair pair = restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;
				messageBoxInfo = String.Format( m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfo),
					pair.Restriction );
			}
			else
			{
				dialogTitle = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
				messageBoxInfo = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfoPlural);
			}

			string messageBoxWarning = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionWarning);
			string messageBoxButtonsInfo = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionListing);

			dialog.SetMessagesExplicit(dialogTitle, messageBoxInfo, messageBoxWarning, messageBoxButtonsInfo);

			return dialog;
		}

		/// <summary>
		/// Refresh the page panel.
		/// </summary>
		/// <returns>Flag indicating if there were related files to show.</returns>
		private bool RefreshPagePanel()
		{
			// Flat rows handed to the tree list as its data source; nesting comes from the
			// ID/ParentID values.
			ArrayList reviewList = new ArrayList();

			// Row IDs start at 1 because 0 is the ParentID of top-level rows, so no row may have
			// ID 0.
			int index = 1;
			int primeIndex;

			// Set when any listed file fails checkout validation; it switches the bottom label to
			// an explanation.
			bool fileCheckedOut = false;

			ArrayList restrictionList = new ArrayList();

			//
			// Clear out any cached data so we start fresh this time
			//
			m_renameData.ResetCachedData();

			// Maps each primary node to its related nodes and appends blocking restrictions to
			// restrictionList through the ref parameter.
			Dictionary<PluginOperationNode, List<PluginOperationNode>>	nodeMap = m_renameData.GetRelatedFiles( ref restrictionList );

			ArrayList vrList = m_renameData.ValidateRefIdData();
			// Reference-id problems are merged in so one dialog reports both kinds of restriction.
			restrictionList.AddRange(vrList);

			string dialogTitle;
			string messageBoxInfo;
			string messageBoxInfoPlural;
			string messageBoxWarning;
			string messageBoxButtonsInfo;

			if (restrictionList.Count > 0)
			{
				// Warnings are listed together with hard restrictions only when at least one hard
				// restriction exists; otherwise the warning-only branch below handles them.
				restrictionList.AddRange(m_renameData.WarningRestrictions);

				RestrictionsDialog restrictionsForm = new RestrictionsDialog(restrictionList);

				if (restrictionList.Count == 1)
				{
					dialogTitle = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitle);
				}
				else
				{
					dialogTitle = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
				}

				// When only some files are affected, the title shows both counts. For example, 2
				// files to remove out of 5 formats the title with 2 and 5.
				if (m_renameData.NumFiles > m_renameData.NumFilesToBeRemoved)
				{
					dialogTitle = String.Format(Resource.RenameMultiFilesWarningTitle, m_renameData.NumFilesToBeRemoved, m_renameData.NumFiles);
				}

				// The first entry supplies the restriction text for the single-item message; the
				// plural text is passed too.
				RestrictionsDialog.IRestrictionReasonPair pair =
					restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;

				messageBoxInfo = String.Format( m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfo),
					pair.Restriction );
				messageBoxInfoPlural = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfoPlural);
				messageBoxWarning = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionWarning);
				messageBoxButtonsInfo = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionListing);

				// Checkbox text reports the same removed and total counts as the title.
				string checkboxText = String.Format(Resource.renameRestrictionInfo, m_renameData.NumFilesToBeRemoved, m_renameData.NumFiles);
				string checkboxToolTip = Resource.renameRestrictionQuestion;

				restrictionsForm = RestrictionUtil.BuildRestrictionsFormExt(
					restrictionList,
					dialogTitle,
					messageBoxInfo,
					messageBoxInfoPlural,
					messageBoxWarning,
					messageBoxButtonsInfo,
					checkboxText, checkboxToolTip,
					m_renameData.NumFiles, m_renameData.NumFilesToBeRemoved);
				restrictionsForm.ShowDialog();

				// Yes drops the unfixable files, clears the caches and fetches related files
				// again. restrictionList and nodeMap are cleared first so the ref call starts from
				// an empty list and no stale nodes remain.
				if (restrictionsForm.DialogResult == DialogResult.Yes)
				{
					restrictionList.Clear();
					nodeMap.Clear();
					m_renameData.RemoveNonFixableFiles();

					m_renameData.ResetCachedData();
					nodeMap = m_renameData.GetRelatedFiles( ref restrictionList );
				}
				else
				{
					//
					// Reset the cancel button back to the original state
					//
					m_wizard.DialogResult = DialogResult.Cancel;
				}

				// Brings the wizard back to the front after the modal dialog closes.
				m_wizard.Activate();

				// A form shown with ShowDialog is not disposed on close, so it is disposed here.
				restrictionsForm.Dispose();
			}
			else if (m_renameData.FilesWithWarning.Count > 0)
			{
				dialogTitle = Resource.renameFileWarningTitle;
				messageBoxInfo = string.Format(Resource.renameFileWarningInfo,
					m_renameData.WarningRestrictions[0].Restriction);
				messageBoxInfoPlural = string.Format(Resource.renameFileWarningInfoPlural,
					m_renameData.FilesWithWarning.Count, m_renameData.NumFiles);
				messageBoxWarning = Resource.renameFileWarningQuestion;
				messageBoxButtonsInfo = Resource.renameFileWarningListing;

				RestrictionsDialog dialog = RestrictionUtil.BuildRestrictionsForm(
					m_renameData.WarningRestrictions,
					dialogTitle, messageBoxInfo, messageBoxInfoPlural, messageBoxWarning, messageBoxButtonsInfo);
				dialog.Buttons = RestrictionsDialog.ButtonConfiguration.YesNo;
				dialog.Type = RestrictionsDialog.DialogType.Question;

				// Any answer other than Yes removes the files that cannot be fixed and fetches the
				// related files again.
				if (dialog.ShowDialog() != DialogResult.Yes)
				{
					m_renameData.RemoveNonFixableFiles();

					m_renameData.ResetCachedData();
					nodeMap = m_renameData.GetRelatedFiles( ref restrictionList );
				}

				m_wizard.Activate();
			}

			// Each map entry gives one root row and child rows pointing at it. For primary A with
			// two related files and primary B with one, A gets ID 1, its children get 2 and 3, B
			// gets 4 and its child gets 5. An ID is used up even for a primary whose
			// CheckoutAllowed is false, which adds no rows, so IDs can have gaps.
			foreach(KeyValuePair<PluginOperationNode, List<PluginOperationNode>> keyValuePair in nodeMap)
			{
				primeIndex = index++;

				PluginOperationNode	primeNode = keyValuePair.Key;

				if (primeNode.CheckoutAllowed)
				{
					List<PluginOperationNode> subNodes = keyValuePair.Value;

					String primeName = String.Empty;

					// The display name comes from IExplorerObject.Name when the file implements
					// it, otherwise from File.Name.
					IExplorerObject expObject = primeNode.FileVersion.File as IExplorerObject;
					if (expObject != null)
						primeName = expObject.Name;
					else
						primeName = primeNode.FileVersion.File.Name;

					// A primary row that fails validation keeps its plain name but still sets
					// fileCheckedOut.
					if (m_renameData.ValidateCheckoutStatus(primeNode))
					{
						// The third argument is written onto the node by the RelatedFilesData
						// constructor: 1 for primary rows, 2 for related rows.
						reviewList.Add(new RelatedFilesData(0, primeIndex, 1, primeName, primeNode));
					}
					else
					{
						reviewList.Add(new RelatedFilesData(0, primeIndex, 1, primeName, primeNode));
						fileCheckedOut = true;
					}

					//
					// Now for the subNodes
					//
					foreach(PluginOperationNode subNode in subNodes)
					{
						String subNodeName;
						
						IExplorerObject expSubObject = subNode.FileVersion.File as IExplorerObject;
						if (expSubObject != null)
							subNodeName = expSubObject.Name;
						else
							subNodeName = subNode.FileVersion.File.Name;

						if (m_renameData.ValidateCheckoutStatus(subNode))
						{
							reviewList.Add(new RelatedFilesData(primeIndex, index++, 2, subNodeName, subNode));
						}
						else
						{
							// A failing related file is shown with the asterisk prefix, which the
							// cell-style handler colours red.
							reviewList.Add(new RelatedFilesData(primeIndex, index++, 2,
								m_asterisk + " " + subNodeName, subNode));
							fileCheckedOut = true;
						}
					}
				}
			}

			if (fileCheckedOut)
			{
				m_nextLabel.Text = Resource.fileCannotBeCheckedOut;
			}

			// Binding replaces any rows from an earlier load.
			m_relatedFilesTreeList.DataSource = reviewList;

			// False tells Load that the page has nothing to show.
			return reviewList.Count > 0;
		}

		private void RenameWizardRelatedFiles_Load(object sender, System.EventArgs e)
		{
			// Must come before RefreshPagePanel, which uses the prefix to build row names.
			m_asterisk = Resource.asterisk;

			if (!RefreshPagePanel())
			{
				//
				// Nothing to show in this page...move on to wherever the user is trying to go.
				//
				if (m_wizard.NextButtonHit)
				{
					m_wizard.NextPage();
				}
				else if (m_wizard.BackButtonHit)
				{
					m_wizard.PreviousPage();
				}
			}
		}

		#region Nested type: RelatedFilesData

		/// <summary>
		/// Structure to hold the [to be renamed] files in the list box.
		/// </summary>
		public class RelatedFilesData
		{
			/// <summary>
			/// ID and ParentID match the tree list's default key and parent field names, which is
			/// how rows become nested.
			/// </summary>
			private int			m_parentId;
			private int			m_id;
			private string		m_parentName;

			private PluginOperationNode m_opNode;

			public int ParentID
			{
				get {return m_parentId;}
				set {m_parentId = value;}
			}

			public int ID
			{
				get {return m_id;}
				set {m_id = value;}
			}

			/// <summary>
			/// Holds the display name of every row, children included; the first column is bound to
			/// it.
			/// </summary>
			public string ParentName
			{
				get {return m_parentName;}
			}

			/// <summary>
			/// Reads and writes straight through to the operation node, so the tree and RenameData
			/// see the same value.
			/// </summary>
			public int IncludeInOperation
			{
				get {return m_opNode.IncludeInOperation;}
				set {m_opNode.IncludeInOperation = value;}
			}

			public string VaultFolder
			{
				get
				{
					// A null VirtualPath shows as an empty cell.
					if (m_opNode.VirtualPath != null)
					{
						return m_opNode.VirtualPath.ToString();
					}

					return string.Empty;
				}
			}

			public RelatedFilesData(int parentId, int id, int includeInOperation, string name, PluginOperationNode opNode)
			{
				m_id = id;
				m_parentId = parentId;
				m_parentName = name;
				m_opNode = opNode;

				// Building a row changes the node's IncludeInOperation, so refreshing the page
				// resets that value on every listed node.
				m_opNode.IncludeInOperation = includeInOperation;
			}
		}
		#endregion  // RelatedFilesData
		private void m_relatedFilesTreeList_GetCustomNodeCellStyle(object sender, DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e)
		{
			// Value 0 is the ParentName column, the first column added, which holds the row's
			// display name.
			string name = e.Node.GetValue(0) as string;

			if (!(String.IsNullOrEmpty(name)) && name.StartsWith(m_asterisk))
			{
				e.Appearance.ForeColor = System.Drawing.Color.Red;
			}
		}

		private void m_relatedFilesTreeList_PopupMenuShowing(object sender, DevExpress.XtraTreeList.PopupMenuShowingEventArgs e)
		{
			if (m_relatedFilesTreeList.VisibleColumns.Count > 0)
			{
				// Removes the item at position 2 of the tree's menu whenever at least one column
				// is visible.
				e.Menu.Items.RemoveAt( 2 );
			}
		}

        private bool ValidateCheckoutStatus()
        {
            // Any returned restriction is shown, and the method returns false whatever button
            // closes the dialog.
            ArrayList restrictionList = m_renameData.ValidateCheckoutStatus();

            bool valid = true;

            if (restrictionList.Count > 0)
            {
                using (RestrictionsDialog dialog = BuildRestrictionsForm( restrictionList ))
                {
                    DialogResult restrictionFormResult = dialog.ShowDialog();

                    valid = false;
                }
            }

            return valid;
        }
	}
}
