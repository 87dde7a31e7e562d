/*
 * Lets the user pick, for each file being replaced, the file that takes its place, and prepares
 * those replacements when Next is pressed. On load the page takes the shared replace data from the
 * wizard's data model, builds a grid driver over the grid control and fills the grid through the
 * nested provider, which exposes an old-file and a new-file column and one record per file. A
 * replacement is chosen either through a browse dialog or by pasting a path, and both routes end
 * in RecordSetNewFile, which rejects files that are parents of the original. On Next every record
 * must have a replacement and the data-loss warnings must be accepted; then each Replace operation
 * node is pointed at its new file and the file is downloaded into the temp folder. The nested grid
 * state fixes the two columns, their widths and which of them can be edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Connectivity.Extensibility.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Logging;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using File = Connectivity.Services.Document.File;
using ExtensionException = Connectivity.Request.Document.Currency.ExtensionHandler.ExtensionException;

namespace Connectivity.Explorer.Document
{
    public partial class ReplaceWizardReplaceFiles : UserControl, ThemedWizardDialog.IPage
    {
        /// <summary>
        /// Supplies the grid of the replace files wizard.  Supports selecting a replacement file for each file.
        /// </summary>
        public partial class ReplaceFilesProvider : RenameReplaceBaseProvider, IPropertyEditor
        {
            #region Constants

            /// <summary>
            /// System names of the two grid columns. They key the property definitions, the values
            /// set in GetPropertyValues and the column setup in ReplaceFilesGridState.
            /// </summary>
            public const string PropertyOldFile = "OldFile";
            public const string PropertyNewFile = "NewFile";

            #endregion

            /// <summary>
            /// The page whose replace data, grid control and grid driver the provider reads. When
            /// it is null, LoadRecords leaves no rows.
            /// </summary>
            private ReplaceWizardReplaceFiles m_owner;

            private List<Connectivity.Request.Foundation.Currency.PropertyDefinition> m_properties;

            /// <summary>
            /// Rows keyed by a FileExplorerObject wrapping each record's original file. The grid
            /// driver's focused object or row object is used to index this dictionary, so a row
            /// with no entry makes the indexer throw.
            /// </summary>
            private Dictionary<IExplorerObject, EnReplaceGridRecord> m_gridRecordList;

            /// <summary>
            /// Path-to-file results gathered during a single clipboard paste, so a path repeated
            /// across rows is looked up only once. It is cleared at the first and the last pasted
            /// row.
            /// </summary>
            private Dictionary<string, File> m_fileByPathCache;

            #region Properties

            /// <summary>
            /// Live view of the dictionary's values. It changes whenever LoadRecords runs, and
            /// ValidateThisStep reads the current choices through it.
            /// </summary>
            public IEnumerable<EnReplaceGridRecord> Records { get { return m_gridRecordList.Values; } }

            #endregion

            /// <summary>
            /// The provider of the owner page's grid: its two columns (old and new file) and one
            /// record per file to replace.
            /// </summary>
            public ReplaceFilesProvider(ReplaceWizardReplaceFiles owner)
            {
                m_owner = owner;
                m_properties = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
                m_gridRecordList = new Dictionary<IExplorerObject, EnReplaceGridRecord>();
                m_fileByPathCache = new Dictionary<string, File>();
                // The collections are created first because Initialize and LoadRecords fill them.
                Initialize();
                LoadRecords();
            }

            /// <summary>
            /// Takes the rows of the files to replace from the owner's data (which keeps earlier
            /// choices of replacement file, folder and name), one per file, keyed by the file's grid
            /// object.
            /// </summary>
            private void LoadRecords()
            {
                // Clearing first drops any file the owner's data no longer lists. With no owner or
                // no data, the grid ends up with no rows.
                m_gridRecordList.Clear();
                if (m_owner == null || m_owner.m_replaceData == null)
                    return;
                foreach (EnReplaceGridRecord record in m_owner.m_replaceData.RefreshReplaceFiles())
                {
                    // Assigning through the indexer rather than calling Add means two records with
                    // equal keys keep the later one instead of throwing.
                    m_gridRecordList[new FileExplorerObject(record.OriginalFile)] = record;
                }
            }

            #region Editor

            /// <summary>
            /// The provider edits its own columns, so the grid gets this object as its editor, and
            /// any assigned editor is ignored.
            /// </summary>
            public override IPropertyEditor PropertyEditor
            {
                get
                {
                    return this;
                }

                set
                {
                    // not gonna use it.
                }
            }

            #endregion


            public override PropertyProvider.PropertyRetrievalValues GetPropertyValues(PropertyProvider.PropertyRetrievalArguments args)
            {
                // The rows follow the files the owner's data currently includes.
                LoadRecords();
                PropertyProvider.PropertyRetrievalValues values = base.GetPropertyValues(args);

                // On top of the base values, each row gets display strings for both columns, taken
                // from the record's full old and new names.
                foreach (KeyValuePair<IExplorerObject, EnReplaceGridRecord> pair in m_gridRecordList)
                {
                    values.SetValue(pair.Key, PropertyOldFile, pair.Value.FullOldName);
                    values.SetValue(pair.Key, PropertyNewFile, pair.Value.FullNewName);
                }
                return values;
            }

            public override Type GetPersistentGridStateType(string context)
            {
                // The grid persists its layout with ReplaceFilesGridState, which fixes the two
                // columns.
                return typeof(ReplaceFilesGridState);
            }

            public override PropertyDefinitionDictionary LoadDefinitions()
            {
                PropertyDefinitionDictionary definitions = new PropertyDefinitionDictionary();

                // The two local definitions are added before the base ones, so the old-file and
                // new-file columns come first in the dictionary.
                for (int i = 0; i < m_properties.Count; i++)
                {
                    definitions.Add(m_properties[i]);
                }

                PropertyDefinitionDictionary basedefs = base.LoadDefinitions();
                foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition def in basedefs.Values)
                {
                    definitions.Add(def);
                }

                return definitions;
            }

            void Initialize()
            {
                Request.Foundation.Currency.Context.NumberSchemeContext ctx = Request.Foundation.Currency.Context.NumberSchemeContextManager.Instance.GetDefaultContext(typeof(RenameWizardGenerateName));

                // Both columns are plain text properties with id 0 and no owner, and their display
                // names come from the resources.
                Connectivity.Request.Foundation.Currency.PropertyDefinition def = new Connectivity.Request.Foundation.Currency.PropertyDefinition(
                    0,
                    null,
                    PropertyOldFile,
                    Resource.ReplacePropertyOldFile, 
                    Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Text);
                m_properties.Add(def);

                def = new Connectivity.Request.Foundation.Currency.PropertyDefinition(
                    0,
                    null,
                    PropertyNewFile,
                    Resource.ReplacePropertyNewFile, 
                    Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Text);
                m_properties.Add(def);
            }

            #region IPropertyEditor Members

            public bool ValidatePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object editValue, ref string errorText)
            {
                bool validPropertyEdit = false;
                bool validateNewFile = propDef.SystemName == PropertyNewFile;

                return validPropertyEdit;
            }

            public void UpdateDisplayValue(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, ref object editValue)
            {
            }

            /// <summary>
            /// Only the new-file column is editable. The old-file column is also marked
            /// non-editable in the grid state.
            /// </summary>
            public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
			{
				if (propDef.SystemName == PropertyNewFile)
				{
					return true;
				}
				return false;
			}
            /// <summary>
            /// The new-file cell's editor is the button edit made by CreateUIElement. It is set
            /// read-only so no path can be typed into it; a value arrives only through the button's
            /// browse dialog or by paste.
            /// </summary>
            public void InitializePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, BaseEdit editor)
            {
                if (propDef.SystemName == PropertyNewFile)
                {
                    ButtonEdit buttonEdit = editor as ButtonEdit;
                    buttonEdit.ReadOnly = true;
                    buttonEdit.ButtonClick -= OnSelectFileButtonClick;
                    buttonEdit.ButtonClick += OnSelectFileButtonClick;
                    // Both handlers are removed before being added, so re-initializing the same
                    // editor does not stack subscriptions; OnControlRemoved also removes them.
                    buttonEdit.ControlRemoved -= OnControlRemoved;
                    buttonEdit.ControlRemoved += OnControlRemoved;
                }
            }

			/// <summary>
			/// Runs when a child control leaves the button edit. It unhooks both handlers, so the
			/// provider stops receiving clicks from that editor.
			/// </summary>
			void OnControlRemoved(object sender, System.Windows.Forms.ControlEventArgs e)
			{
				ButtonEdit buttonEdit = sender as ButtonEdit;
				buttonEdit.ButtonClick -= OnSelectFileButtonClick;
				buttonEdit.ControlRemoved -= OnControlRemoved;
			}

			void OnSelectFileButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
            {
				GridView gridView = m_owner.m_enGridControl.MainView as GridView;
				// The record is the one for the focused row, the row whose button was clicked. The
				// dialog opens in the first parent folder of the original file.
				EnReplaceGridRecord record = m_gridRecordList[this.m_owner.m_gridDriver.GetFocusedObject()];
				Folder folder = record.OriginalFile.ParentFolders(ConnectionManager.Instance.Connection)[0];
				#region first filter in file filter drop down
				// Example: an original named "a.dwg" gives fileType ".dwg", a filter caption built
				// with "DWG" and the pattern .*(\.dwg)$, which matches names ending in .dwg. A
				// name with no extension adds no filter, and UseDefaultFilters is off.
				string fileType = string.Empty;
				fileType = Path.GetExtension(record.OriginalFile.Name);
				string displayType = fileType;
				if (fileType.StartsWith("."))
				{
					displayType = displayType.Substring(1);
				}
				List<Filter> filterList = new List<Filter>();
				if (!string.IsNullOrEmpty(displayType))
				{
					Filter fileFilter = new Filter(
						String.Format(Resource.replaceBrowseFileTypeFilterText, displayType.ToUpper())
						, @".*(\" + fileType + ")$", fileType);
					filterList.Add(fileFilter);
				}
				#endregion
				FileVersion[] selectedFiles = null;
				// The validator wraps the replace data's ValidateReplaceFile check for the
				// original file and is handed to the dialog to check each selection. It is
				// disposed once the dialog returns.
				using (var fileValidator = new ReplaceFileValidator(record.OriginalFile, this.m_owner.m_replaceData.ValidateReplaceFile))
				{
					SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings()
					{
						FilterList = filterList,
						Title = Resource.replaceBrowseDialogTitle,
						Multiselect = false,
						CurrentFolder = folder,
						CurrentFile = record.OriginalFile,
						UseDefaultFilters = false,
						DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm,
						PersistenceKey = "Replace",
						ValidateHandler = fileValidator.ValidateSelectedFile
					};
					SelectVaultEntityWrapper browser = new SelectVaultEntityWrapper();
					SelectVaultEntityWrapper.Results results = browser.SelectVaultFiles(settings);
					if (!results.Cancelled)
					{
						selectedFiles = results.GetSelectedFilesAsFileVersionArray();
					}
				}
				
				// If the dialog was cancelled or nothing was chosen, the record is left unchanged.
				if (null == selectedFiles || selectedFiles.Length == 0)
				{
					//nothings been selected
					return;
				}
				RecordSetNewFile(record, selectedFiles[0].File);
            }

			/// <summary>
			/// Sets a record's replacement and derives the folder and name shown for it. A null
			/// file, as from a pasted path that matched nothing, clears the folder and name.
			/// Checked-out files first get their latest version, so the parent check runs on the
			/// newest dependencies. If the new file is an ancestor of the original, IsParent has
			/// already shown an error and NewFile is set back to null. Otherwise NewName joins the
			/// parent folder and the base name: folder "$/Designs" and "b.dwg" give "$/Designs/b".
			/// </summary>
			private void RecordSetNewFile(EnReplaceGridRecord record, File newFile)
			{
			    record.NewFile = newFile;
                if (newFile == null)
                {
                    record.NewFolder = null;
                    record.NewName = string.Empty;
                    RefreshNewFileColumn();
                    return;
                }
                else if (newFile.CheckedOut)
			    {
			        // The latest version is stored on the same file object the record now holds.
			        record.NewFile.FileVersion = RequestWrapper.GetLatestFileVersionRequestWrapper(newFile, true);
			    }

			    if (record.OriginalFile.CheckedOut)
			    {
			        record.OriginalFile.FileVersion = RequestWrapper.GetLatestFileVersionRequestWrapper(record.OriginalFile, true);
			    }

                if (!IsParent(record.OriginalFile.FileVersion, record.NewFile.MasterId))
				{
					record.NewFolder = newFile.ParentFolders(ConnectionManager.Instance.Connection)[0];
					record.NewName = record.NewFolder.FullName + System.IO.Path.AltDirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(record.NewFile.Name);
				}
				else
				{
					record.NewFile = null;
				}
				RefreshNewFileColumn();
			}

			private void RefreshNewFileColumn()
			{
				// Asks the grid driver to refresh only the new-file column.
				m_owner.m_gridDriver.ForceColumnRefresh(PropertyNewFile);
			}

			/// <summary>
			/// For the new-file column, the pasted text is taken as a vault path, resolved to a
			/// file and applied through RecordSetNewFile. The pasted value is then overwritten with
			/// the record's resulting full name, so the cell shows what was accepted. Any exception
			/// cancels this row's paste and shows the error.
			/// </summary>
			void OnGridViewClipboardRowPasting(object sender, ClipboardRowPastingEventArgs e)
			{
				try
				{
					// Row 0 starts a new paste, so lookups left over from an earlier paste are
					// dropped.
					if (e.RowHandle == 0)
					{
						m_fileByPathCache.Clear();
					}
					IExplorerObject explorerObject = m_owner.m_gridDriver.GetRowExplorerObject(e.RowHandle);
					GridColumn[] columns = e.Values.Keys.ToArray();

					foreach (GridColumn col in columns)
					{
						Connectivity.Request.Foundation.Currency.PropertyDefinition propDef = Definitions[col.FieldName];
						if (propDef.SystemName == PropertyNewFile)
						{
							string path = System.Convert.ToString(e.Values[col]);

							File file = null;
							// Each distinct path is looked up once per paste, and the result is
							// cached whatever it is.
							if (!m_fileByPathCache.TryGetValue(path, out file))
							{
								file = DocServices.Instance.FindFilebyPath(ConnectionManager.Instance.Connection, path);
								m_fileByPathCache[path] = file;
							}
							RecordSetNewFile(m_gridRecordList[explorerObject], file);
						}
					}

					// A second pass runs after every column of the row has been applied and writes
					// the record's full new name into the pasted values.
					EnReplaceGridRecord record = m_gridRecordList[explorerObject];
					foreach (GridColumn col in columns)
					{
						Connectivity.Request.Foundation.Currency.PropertyDefinition propDef = Definitions[col.FieldName];
						if (propDef.SystemName == PropertyNewFile)
						{
							e.Values[col] = record.FullNewName;
						}
					}
				}
				catch (System.Exception ex)
				{
					e.Cancel = true;
                    Library.ShowError(ex, Resource.renameWizardPhaseThree);
				}

				// After the last row the cache is cleared, even if this row failed, so it does not
				// outlive the paste.
				if(e.RowHandle+1 == e.RowCount)
				{
					m_fileByPathCache.Clear();
				}
			}

			/// <summary>
			/// Tells whether the file with the given master id is an ancestor of fv by following
			/// parent dependencies upward. A fresh visited set on each call keeps shared parents
			/// and cycles from being walked twice.
			/// </summary>
			private bool IsParent(FileVersion fv, long fileMasterId)
			{
				return IsParent(fv, fileMasterId, new HashSet<FileVersion>());
			}

			/// <summary>
			/// Depth-first: each unvisited parent's own ancestors are searched before the parent's
			/// id is compared. On a match the method shows the cannot-select-parent error itself
			/// and returns true up through every level. Example: A uses B and B uses C; checking C
			/// against A's id visits B, then A, matches A's master id and returns true.
			/// </summary>
			private bool IsParent(FileVersion fv, long fileMasterId, HashSet<FileVersion> visitedCached)
			{
				var parentDependencies = RequestWrapper.GetParentDependenciesRequestWrapper(fv, true, true, HiddenFilesVisibility.Setting, false);
				foreach (FileVersion.Dependency d in parentDependencies)
				{
					FileVersion pfv = d.Parent;
					if(!visitedCached.Contains(pfv))
					{
						visitedCached.Add(pfv);
						if (IsParent(pfv, fileMasterId, visitedCached))
						{
							return true;
						}
						if (pfv.File.MasterId == fileMasterId)
						{
							Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.replaceFileCannotSelectParent, Resource.replaceFileRestrictionTitle);
							return true;
						}
					}
				}
				return false;
			}
			#endregion
		}

		/// <summary>
		/// This is the special data grid state for the Replace Files wizard.
		/// </summary>
		public class ReplaceFilesGridState : BaseGridState
		{
			/// <summary>
			/// This createa UI element for display in the grid.
			/// </summary>
			/// <param name="propertyKey">This is the column ID.</param>
			/// <returns>This return a new repository item.</returns>
			public override object CreateUIElement(string propertyKey)
			{
				// The new-file cell gets a button edit, which InitializePropertyEdit later hooks
				// to the browse dialog. Every other column uses the base element.
				if (propertyKey == ReplaceFilesProvider.PropertyNewFile)
				{
					return new RepositoryItemButtonEdit();
				}
				return base.CreateUIElement(propertyKey);
			}

			public override void OnGridAttached(ICustomizer customizer)
			{
				base.OnGridAttached(customizer);

				GridState.ColumnMetaData columnMetaData = null;
				// An existing entry is updated in place rather than replaced, so the fixed
				// settings apply whether or not the column was already set up.
				if (!ColumnSetupInfo.ContainsKey(ReplaceFilesProvider.PropertyOldFile))
				{
					columnMetaData = new GridState.ColumnMetaData();
					ColumnSetupInfo.Add(ReplaceFilesProvider.PropertyOldFile, columnMetaData);
				}
				else
				{
					columnMetaData = ColumnSetupInfo[ReplaceFilesProvider.PropertyOldFile] as GridState.ColumnMetaData;
				}
				// Both columns start 160 wide and stay in place. Only the new-file column is
				// editable.
				columnMetaData.InitialWidth = 160;
				columnMetaData.Editable = false;
				columnMetaData.CanBeMoved = false;

				if (!ColumnSetupInfo.ContainsKey(ReplaceFilesProvider.PropertyNewFile))
				{
					columnMetaData = new GridState.ColumnMetaData();
					ColumnSetupInfo.Add(ReplaceFilesProvider.PropertyNewFile, columnMetaData);
				}
				else
				{
					columnMetaData = ColumnSetupInfo[ReplaceFilesProvider.PropertyNewFile] as GridState.ColumnMetaData;
				}
				columnMetaData.InitialWidth = 160;
				columnMetaData.Editable = true;
				columnMetaData.CanBeMoved = false;
			}

			public override void Reset()
			{
				base.Reset();
				// After a reset there are exactly the two columns, old file first, and auto resize
				// is off.
				AutoColumnResize = false;
				Columns.Clear();
				Columns.Add(ReplaceFilesProvider.PropertyOldFile);
				Columns.Add(ReplaceFilesProvider.PropertyNewFile);
			}

			/// <summary>
			/// This return the default set of columns for the description grid.
			/// </summary>
			public override List<GridState.GridColumnData> DefaultColumns
			{
				get
				{
					// Lists the new-file column first, then the old-file column.
					return new List<GridState.GridColumnData>()
					{
				                Columns.Find(ReplaceFilesProvider.PropertyNewFile),
				                Columns.Find(ReplaceFilesProvider.PropertyOldFile)
					};
				}
			}

		}
		#region Fields

		/// <summary>
		/// Set only by the one-argument constructor. Load reads its DataModel, and the error paths
		/// in OnNextButtonPressed set its DialogResult.
		/// </summary>
		private ThemedWizardDialog m_wizard;

		/// <summary>
		/// Created on the first refresh and kept, so its column definitions and editor
		/// subscriptions carry over to later refreshes.
		/// </summary>
		private ReplaceWizardReplaceFiles.ReplaceFilesProvider m_propertyProvider;

		/// <summary>
		/// Shared replace data taken from the wizard's data model on load. When it is null, Load
		/// stops early and neither the grid driver nor the provider is built.
		/// </summary>
		private ReplaceData m_replaceData;

		/// <summary>
		/// Built from the replace data over the grid control. The provider uses it for the focused
		/// object, row objects and column refreshes.
		/// </summary>
		private GridDriver m_gridDriver;

		#endregion


        public ReplaceWizardReplaceFiles(ThemedWizardDialog wizard) : this()
        {
            m_wizard = wizard;
		}

        public ReplaceWizardReplaceFiles()
        {
            InitializeComponent();
        }

		/// <summary>
		/// The buttons and the wizard are disabled while the step runs. If validation fails they
		/// are enabled again, and false keeps the wizard on this page. An extension error asks
		/// whether to retry: Yes enables everything again, and any other answer cancels the dialog.
		/// A multi-sync error cancels without a message. Any other error is shown and then cancels
		/// the dialog.
		/// </summary>
		public bool OnNextButtonPressed(ThemedWizardDialog wizard)
		{
			wizard.NextButtonStyle.Enabled = false;
			wizard.BackButtonStyle.Enabled = false;
			wizard.Enabled = false;
			bool result;
			if (ValidateThisStep())
			{
				try
				{
					// The operation nodes are updated before the data goes back into the wizard's
					// data model.
					SetupReplacementFiles();
					wizard.DataModel = m_replaceData;

                    wizard.Enabled = true;
                    // after hitting the next button go back to a cancel set of buttons
                    wizard.BackButtonStyle.Visible = false;
                    wizard.NextButtonStyle.Visible = false;
                    // With Back and Next hidden, Enter now triggers the cancel button, which is
                    // relabelled as OK.
                    wizard.AcceptButton = wizard.CancelButton;
                    wizard.CancelButtonStyle.Text = Resource.renameOKButtonLabel;
                    result = true;
				}
				catch (ExtensionException err)
				{
					DialogResult retry = Library.ShowError(err);
					if (retry == DialogResult.Yes)
					{
						wizard.NextButtonStyle.Enabled = true;
						wizard.BackButtonStyle.Enabled = true;
						wizard.Enabled = true;
					}
					else
					{
						m_wizard.DialogResult = DialogResult.Cancel;
					}
					result = false;
				}
				catch (MultiSyncException)
				{
					// This exception is just to exit without actions.
					m_wizard.DialogResult = DialogResult.Cancel;
					result = false;
				}
				catch (System.Exception err)
				{
					Library.ShowError(err);
					m_wizard.DialogResult = DialogResult.Cancel;
					result = false;
				}
			}
			else
			{
				wizard.NextButtonStyle.Enabled = true;
				wizard.BackButtonStyle.Enabled = true;
				wizard.Enabled = true;
				return false;
			}
			return result;
		}
		public bool OnBackButtonPressed(ThemedWizardDialog wizard)
        {
			// Going back restores the Next button's label, and returning true allows the move.
			wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;
			return true;
        }

        private void ReplaceWizardReplaceFiles_Load(object sender, EventArgs e)
        {
			m_replaceData = m_wizard.DataModel as ReplaceData;
			if (m_replaceData == null)
				return;

			// The driver has to exist before the refresh, because both the provider and
			// UpdateGridData use it.
			m_gridDriver = m_replaceData.CreateDriver(m_enGridControl, "ReplaceWizardReplaceFiles");
			RefreshReplaceFilesPanel();
        }

		#region Validation

		/// <summary>
		/// Each Replace operation node whose file has a chosen replacement gets the replacement's
		/// folder, version and name. A local copy is then made sure of: each vault folder of the
		/// new file is mapped under the temp directory, and the version is downloaded only if no
		/// file is already at that path. Example: folder "$/Designs/Parts", temp dir "C:\Tmp" and
		/// name "b.dwg" give "C:\Tmp\Designs\Parts\b.dwg".
		/// </summary>
		private void SetupReplacementFiles()
		{
		    Dictionary<File, List<PluginOperationNode>> opListOpNodes = m_replaceData.OpNodeDependenciesList;
		    FileResolutionSettings resolutionSettings = new FileResolutionSettings();
            resolutionSettings.IgnoreResolve = true;
            foreach (var opNodeSet in opListOpNodes)
			{
				List<PluginOperationNode> opNodes = opNodeSet.Value;
				foreach (PluginOperationNode opNode in opNodes)
				{
					if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
					{
						File newFile = m_replaceData.GetReplaceFile(opNode.FileVersion.File);
						// A file with no replacement is skipped, and its node is left as it was.
						if (newFile != null)
						{
							opNode.SetVirtualPath(VirtualFolder.FromVirtualFolderPath(m_replaceData.GetReplaceFolder(opNode.FileVersion.File).FullName), true);
							opNode.NewFileInVault = newFile.FileVersion;
							opNode.NewFileName = newFile.Name;
							Folder[] folders = opNode.NewFileInVault.File.ParentFolders(ConnectionManager.Instance.Connection);
							// A file that sits in several folders gets a copy in each mapped
							// folder.
							foreach (Folder folder in folders)
							{
								string destDir = folder.FullName.Replace("$", m_replaceData.TempDir.FullName);
								destDir = destDir.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
								destDir += Path.DirectorySeparatorChar;
								string newFileLocation = Path.Combine(destDir, opNode.NewFileName);
								if(!System.IO.File.Exists(newFileLocation))
								{
								    RequestWrapper.DownloadFileVersionRequestWrapper(opNode.NewFileInVault, newFileLocation, VaultUtils.CommandMultiSiteSyncProvider, resolutionSettings);
								}
							}
						}
					}
				}
			}
		}

		private void RefreshReplaceFilesPanel()
		{
			// The provider is built once; later refreshes reuse it while the replace data updates
			// the grid through the driver.
			if (null == m_propertyProvider)
			{
				m_propertyProvider = new ReplaceFilesProvider(this);
			}
			m_replaceData.UpdateGridData<ReplaceFilesProvider>(m_gridDriver,
			                                                           m_propertyProvider);
		}

		/// <summary>
		/// The first record without a new file shows an error and fails the step. The data-loss
		/// warnings are shown only once every record has a replacement, and the step passes when
		/// that check returns false.
		/// </summary>
		private bool ValidateThisStep()
		{
			foreach (EnReplaceGridRecord record in m_propertyProvider.Records)
			{
				if (record.NewFile == null)
				{
					Library.ShowError(Resource.ReplaceRequiredFieldMissing, Resource.ReplaceRequiredFieldMissingTitle);
					return false;
				}
			}

            return !DisplayDataLossWarning();
        }


        private bool DisplayDataLossWarning()
        {
            // check if any access to files are restricted and display them if any
            List<PluginStatus> restrictedJobInfo;
            // Restriction entries and lock-state messages come from the replace data. The result
            // of ShowRestrictions is returned as it is, and ValidateThisStep treats true as a
            // reason to stay on the page.
            string lockStateErrors = m_replaceData.GetDataLossWarnings(out restrictedJobInfo);

            return CopyUtils.ShowRestrictions(restrictedJobInfo,
                    Resource.dataLossWarningTitle,
                    lockStateErrors,
                    string.Empty,
                    Resource.listTitleItemsAffected);
        }
		#endregion

	}
}
