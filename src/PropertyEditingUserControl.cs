/*
 * Runs a wizard page where the files held in an EditPropertiesDataModel appear in a DevExpress
 * grid, one row per file and one column per property, and the user edits property values in the
 * cells. Each edited value is stored by CellValueChanged in a PropertyItemWrapper inside the
 * file's TableRow. Editor validation turns the wizard's Next button on or off. When Next is
 * pressed, viewResults opens a CommonProgressDlg whose DoWork downloads the files, passes each
 * file's dirty properties to its property-update extension handlers, checks the files in and
 * stores the result records on the data model. m_doEditProgressBarDlg is shared by viewResults and
 * the worker, and it is set only while that dialog is open. When columns are removed, the user is
 * warned about unsaved edits, and GuaranteeEditing writes dirty values back into the grid after
 * customizing, sorting or column changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Connectivity.Common;
using Connectivity.Common.BatchPlot;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Docking;
using Connectivity.Explorer.Framework.MenuUtils;
using Connectivity.Explorer.Framework.Properties;
using Connectivity.Explorer.User;
using Connectivity.Services.Document;
using Connectivity.Common.Windows;

using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Connectivity.Proxies.Document;
using Utilities;
using Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Acts as a WizardDialog page through OnNextButtonPressed and OnBackButtonPressed. It also
    /// serves as an ActiveControlObject through the SelectionSet, Control, Customizer and
    /// CommandProviders members, all of which delegate to the grid driver. OnEnter registers it
    /// with the application's ActiveControlManager and OnLeave removes it.
    /// </summary>
    public class PropertyEditingUserControl : System.Windows.Forms.UserControl, WizardDialog.IPage, ActiveControlObject
    {
        #region Constructors
        /// <summary>
        /// The order of steps matters. InitializeComponent creates the grid that Init binds the
        /// driver to, and Populate needs the driver. The customizer is read only after Populate, so
        /// the column snapshot taken by RecordColumnVisibleStates holds the populated columns.
        /// </summary>
        public PropertyEditingUserControl(WizardDialog wizard)
        {
            InitializeComponent();

            m_wizard = wizard;
            m_propEditDataModel = wizard.DataModel as EditPropertiesDataModel;
            Init();
            Populate();

            // The global visible column state changed event
            GridDevExpressCustomizer customizer = m_gridDriver.Customizer as GridDevExpressCustomizer;
            // The removal warning handler is attached only when the driver's customizer is a
            // GridDevExpressCustomizer. With any other customizer, removed columns are never
            // checked for unsaved edits, and m_hashColumnToIndex stays empty.
            if (customizer != null)
            {
                customizer.VisibleColumnsChanged +=
                    new BaseDevExpressCustomizer.VisibleColumnsChangedEventHandler(
                        devExpressCustomizer_VisibleColumnsChanged);

                RecordColumnVisibleStates();
            }

            // The property grid title bold font
            System.Drawing.Font iconFont = Connectivity.Common.SystemFonts.IconTitleFont;
            // Builds a bold variant of the shared icon title font that keeps its other style
            // flags, and keeps it in m_boldFont for the title label.
            m_boldFont = new System.Drawing.Font(iconFont, iconFont.Style | System.Drawing.FontStyle.Bold);
            m_titleLabel.Font = m_boldFont;

            // These two handlers are attached here rather than in InitializeComponent. They grey
            // out empty cells that cannot be created, and they rewrite dirty values after a sort.
            m_propertyEditingGridView.RowCellStyle += new RowCellStyleEventHandler(m_propertyEditingGridView_RowCellStyle);
            m_propertyEditingGridView.EndSorting += new EventHandler(m_propertyEditingGridView_EndSorting);
        }

        #endregion Constructors

        #region Methods

        #region Public Methods
        /// <summary>
        /// Runs the whole edit on the dialog's background worker. The dialog travels as the
        /// reporter inside PropertyEditThreadData and is also kept in m_doEditProgressBarDlg, so
        /// ProcessEditProperties and CheckinFiles can report progress and read CancellationPending.
        /// ShowDialog blocks this method until the dialog closes. The field is cleared afterwards
        /// because the using block has disposed the dialog.
        /// </summary>
        public void viewResults()
        {
            PropertyEditThreadData doWorkArgument = new PropertyEditThreadData();

            using (CommonProgressDlg progressBarDlg = new CommonProgressDlg())
            {
                doWorkArgument.ProgressBarReporter = progressBarDlg;

                m_doEditProgressBarDlg = progressBarDlg;
                // Gives the initial title with "0", "1" and an empty total. ProcessEditProperties
                // later reformats the same resource string with the percentage, the file index and
                // the file count.
                progressBarDlg.Text = string.Format(
                    ResourceUtil.GetString("performEditPropertyProgressBarTitle"),
                    "0", "1", string.Empty);
                progressBarDlg.Argument = doWorkArgument;
                progressBarDlg.DoWork += m_progressBar_DoWork;
                progressBarDlg.ShowDialog();                
            }

            m_doEditProgressBarDlg = null;
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Releases the designer components and the grid driver. The driver is set to null so that
        /// a second Dispose call skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (m_gridDriver != null)
                {
                    m_gridDriver.Dispose();
                    m_gridDriver = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        #region InitializeComponent

        /// <summary>
        /// Builds the labels, the grid control and view, and the customize button. It registers the
        /// "InactiveEmptyCell" style that RowCellStyle later reads by name, and it wires the editor
        /// validation, value-change and focus events.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyEditingUserControl));
            this.m_titleLabel = new System.Windows.Forms.Label();
            this.m_tipLabel = new System.Windows.Forms.Label();
            this.m_propertyEditingGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_propertyEditingGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_customizeViewButton = new System.Windows.Forms.Button();
            this.m_clickNextLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_propertyEditingGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_propertyEditingGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleLabel
            // 
            resources.ApplyResources(this.m_titleLabel, "m_titleLabel");
            this.m_titleLabel.BackColor = System.Drawing.SystemColors.Control;
            this.m_titleLabel.Name = "m_titleLabel";
            // 
            // m_tipLabel
            // 
            resources.ApplyResources(this.m_tipLabel, "m_tipLabel");
            this.m_tipLabel.Name = "m_tipLabel";
            // 
            // m_propertyEditingGridControl
            // 
            resources.ApplyResources(this.m_propertyEditingGridControl, "m_propertyEditingGridControl");
            this.m_propertyEditingGridControl.EmbeddedNavigator.Name = "";
            this.m_propertyEditingGridControl.MainView = this.m_propertyEditingGridView;
            this.m_propertyEditingGridControl.Name = "m_propertyEditingGridControl";
            this.m_propertyEditingGridControl.Styles.AddReplace("InactiveEmptyCell", (DevExpress.Utils.ViewStyleEx) new DevExpress.Utils.ViewStyleEx("InactiveEmptyCell", "", System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224))))), System.Drawing.SystemColors.WindowText, System.Drawing.Color.Empty, System.Drawing.Drawing2D.LinearGradientMode.Horizontal)); 
            this.m_propertyEditingGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_propertyEditingGridView});
            // 
            // m_propertyEditingGridView
            // 
            this.m_propertyEditingGridView.GridControl = this.m_propertyEditingGridControl;
            resources.ApplyResources(this.m_propertyEditingGridView, "m_propertyEditingGridView");
            this.m_propertyEditingGridView.Name = "m_propertyEditingGridView";
            this.m_propertyEditingGridView.OptionsFilter.AllowFilterEditor = false;
            this.m_propertyEditingGridView.OptionsView.ShowGroupPanel = false;
            this.m_propertyEditingGridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.m_propertyEditingGridView_CellValueChanged);
            this.m_propertyEditingGridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.m_propertyEditingGridView_CellValueChanging);
            this.m_propertyEditingGridView.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.m_propertyEditingGridView_ValidatingEditor);
            this.m_propertyEditingGridView.HiddenEditor += new System.EventHandler(this.m_propertyEditingGridView_HiddenEditor);
            // 
            // m_customizeViewButton
            // 
            resources.ApplyResources(this.m_customizeViewButton, "m_customizeViewButton");
            this.m_customizeViewButton.Name = "m_customizeViewButton";
            this.m_customizeViewButton.Click += new System.EventHandler(this.m_customizeViewButton_Click);
            // 
            // m_clickNextLabel
            // 
            resources.ApplyResources(this.m_clickNextLabel, "m_clickNextLabel");
            this.m_clickNextLabel.Name = "m_clickNextLabel";
            // 
            // PropertyEditingUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_clickNextLabel);
            this.Controls.Add(this.m_customizeViewButton);
            this.Controls.Add(this.m_propertyEditingGridControl);
            this.Controls.Add(this.m_tipLabel);
            this.Controls.Add(this.m_titleLabel);
            this.Name = "PropertyEditingUserControl";
            this.Enter += new System.EventHandler(this.OnEnter);
            this.Leave += new System.EventHandler(this.OnLeave);
            ((System.ComponentModel.ISupportInitialize)(this.m_propertyEditingGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_propertyEditingGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion InitializeComponent

        /// <summary>
        /// Binds the grid driver to the grid control under the SERVICE_NAME context, with the
        /// explorer object menus turned off. It supplies an EditPropertiesPropertyProvider over the
        /// data model, which the driver uses to get the property columns and cell values.
        /// </summary>
        private void Init()
        {
            m_gridDriver = new PropertyEditingGridDriver(m_propertyEditingGridControl, SERVICE_NAME);
            m_gridDriver.EnableExplorerObjectMenus = false;
            m_gridDriver.SetContext(new EditPropertiesPropertyProvider(m_propEditDataModel), null, true);
        }

        /// <summary>
        /// Rebuilds the rows from the keys of TableRows, so there is one row per file, then calls
        /// Apply to redraw the grid. Rows added by an earlier call are cleared first so that no
        /// file appears twice.
        /// </summary>
        private void Populate()
        {
            m_gridDriver.ClearObjects();

            // Add file object to the grid.
            m_gridDriver.AddObjects(m_propEditDataModel.TableRows.Keys);

            // Refresh grid.
            m_gridDriver.Apply();
        }

        /// <summary>
        /// Maps a grid row back to its File through the driver, then asks the data model for that
        /// file's wrapper under the column's field name, which is the property key. It returns null
        /// when the row object is not a File.
        /// </summary>
        private EditPropertiesDataModel.PropertyItemWrapper GetPropertyItem(int rowHandle, GridColumn column)
        {
            File file = m_gridDriver.GetRowExplorerObject(rowHandle) as File;
            if (file != null)
            {
                return m_propEditDataModel.GetPropertyItem(file, column.FieldName);
            }

            return null;
        }

        /// <summary>
        /// Looks up the view column by field name. This works because the columns are keyed by
        /// property key, the same key the wrappers carry in PropertyKey.
        /// </summary>
        private GridColumn GetPropertyDefintionColumn(string propKey)
        {
            return m_propertyEditingGridView.Columns[propKey];
        }

        // Run in the worker thread
        private void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get all file checkout parameter.
            PropertyEditThreadData threadData = e.Argument
                as PropertyEditThreadData;

            #region Two progress bar

            // Set progress bar instance.
            if ((threadData == null) || (threadData.ProgressBarReporter == null))
            {
                // Without a reporter there is no way to show progress or detect a cancel, so the
                // work is marked cancelled before anything is downloaded and no results are
                // stored.
                e.Cancel = true;
                return;
            }

            // Hold results records
            ArrayList results = new ArrayList();

            // The download step's return value serves as the cancel flag. If it is true, the edit
            // and check-in phase below is skipped entirely.
            bool cancelPending = m_propEditDataModel.DownloadFileToPhysicalPath(
                threadData.ProgressBarReporter);

            // A cancel during download undoes the checkouts and disposes the data model. Any error
            // here is shown with the "files" message and thrown again, so the edit phase after it
            // does not run.
            try
            {
                // User cancel property editing, undo checkout.
                if (cancelPending)
                {
                    // Undo checkout after cancel.
                    m_propEditDataModel.UndoCheckoutAfterCancel();
                    // Set DataModel's files to null, notify VisibiltyConditionBase
                    // to dispose its property values.
                    m_propEditDataModel.Dispose();
                }
            }
            catch (Exception ex)
            {
                CommonMessageBox.Show(ex, ResourceUtil.GetString(
                    "EditPropertyErrorGettingFiles"));
                throw ex;
            }

            try
            {
                // The edits are applied only after a download that finished without a cancel.
                if (!cancelPending)
                {
                    // Process properties edit
                    bool processCancelPending = this.ProcessEditProperties(results);

                    // Set edit properties results to the DataModel.
                    m_propEditDataModel.PropertyEditResults = results;

                    // Check-in runs only if the edit loop was not cancelled. Every file that fails
                    // to check in has all of its result records marked as failed, and its checkout
                    // is undone. Records of files that checked in keep the success state the
                    // handlers gave them.
                    if (!processCancelPending)
                    {
                        // Process check in files
                        ArrayList failedCheckinFiles =
                            m_propEditDataModel.CheckinFiles(m_doEditProgressBarDlg);
                        // There have some checkin failed files.
                        if (failedCheckinFiles.Count > 0)
                        {
                            // Change some results to failed.
                            foreach (File file in failedCheckinFiles)
                            {
                                // Process edit results after checkin failed.
                                this.ProcessEditResultsAfterCheckin(file.MasterId, results);
                                // Undo checkout.
                                file.UndoCheckout(null);
                            }
                        }

                        // Reset results.
                        m_propEditDataModel.PropertyEditResults = results;
                    }
                    else
                    {
                        // User cancel property editing, undo checkout.
                        // Undo checkout after cancel.
                        m_propEditDataModel.UndoCheckoutAfterCancel();
                        // Set DataModel's files to null, notify VisibiltyConditionBase
                        // to dispose its property values.
                        m_propEditDataModel.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from editing or check-in are shown to the user and then swallowed, so
                // DoWork still returns normally.
                CommonMessageBox.Show(exception);
            }

            #endregion // Two progress bar.
        }

        /// <summary>
        /// Returns true when the user cancelled partway through. If the model is not dirty, no file
        /// is processed, false is returned and the results list is left as it is. For each dirty
        /// file it builds one record per dirty property, gives that file's records to every
        /// matching extension handler, and appends the records to results.
        /// </summary>
        private bool ProcessEditProperties( ArrayList results )
        {
            bool cancelPending = false;

            PropertyEditData propertyEditData = m_propEditDataModel.PropertyEditData;
            Hashtable tableRows = m_propEditDataModel.TableRows;
            Hashtable fileToEditPropertiesPluginOperationNodesHashtable =
                m_propEditDataModel.FileToEditPropertiesPluginOperationNodesHashtable;
            Hashtable propertyDefinitions = m_propEditDataModel.PropertyDefinitions;
            ArrayList propertyGroups =
                m_propEditDataModel.PropertyGroup;

            // Dirty check
            if (m_propEditDataModel.Dirty)
            {
                // The loop below walks these same keys, so fileCount is at least 1 whenever a
                // division by it happens inside the loop.
                int fileCount = tableRows.Keys.Count;
                int fileIndex = 0;

                string progressLabel1Text = string.Format(
                    ResourceUtil.GetString("performEditPropertyProgressBarTitle"),
                    "0", "1", fileCount.ToString());
                string progressLabel3Text = ResourceUtil.GetString(
                    "performEditPropertyProgressBarlabel3");
                // The first report sets the bar to 0 and shows the title with the total file
                // count.
                m_doEditProgressBarDlg.ReportProgress(
                    0, progressLabel1Text, m_doEditProgressBarDlg.Text1,
                    string.Empty, progressLabel3Text); 

                // Iterate each file 
                foreach (File file in tableRows.Keys)
                {
                    string progressLabel2Text = string.Format(
                        ResourceUtil.GetString("performEditPropertyProgressBarlabel"),
                        file.Name);
                    // Progress is reported before each file is processed. For example, with 3
                    // files the second file (fileIndex 1) reports 1*100/3 = 33.
                    m_doEditProgressBarDlg.ReportProgress(
                        fileIndex * 100 / fileCount, progressLabel2Text);

                    // Cancellation is checked before each file. Records already added for earlier
                    // files remain in results, and the current file and all later files are
                    // skipped.
                    if (m_doEditProgressBarDlg.CancellationPending)
                    {
                        cancelPending = true;
                        break;
                    }

                    EditPropertiesDataModel.TableRow tableRow =
                        tableRows[file] as EditPropertiesDataModel.TableRow;

                    // File Dirty check
                    if (tableRow.Dirty)
                    {
                        // The plugin operation node for the file supplies the file version (master
                        // id, name, class) and the local path that the handlers write to.
                        PluginOperationNode pluginOperationNode =
                            fileToEditPropertiesPluginOperationNodesHashtable[file]
                            as PluginOperationNode;

                        ArrayList propertyUpdateExtensionHandlerRecords = new ArrayList();

                        // Property Definition Dirty check
                        foreach (EditPropertiesDataModel.PropertyItemWrapper propertyItemWrapper
                            in tableRow.Properties.Values)
                        {
                            // Only wrappers whose value differs from the loaded one, by the
                            // wrapper's own Dirty flag, produce records.
                            if (propertyItemWrapper.Dirty)
                            {
                                File.Property.Definition propertyDefinition =
                                    propertyDefinitions[propertyItemWrapper.PropertyKey]
                                    as File.Property.Definition;

                                // Get group
                                Connectivity.Services.Document.File.Property.Group checkingGroup = null;
                                foreach (Connectivity.Services.Document.File.Property.Group group in
                                    propertyGroups)
                                {
                                    // A property whose definition id matches a group id is treated
                                    // as that group. Its record carries all of the group's child
                                    // definitions, while any other property's record carries only
                                    // its own definition. In both cases the record holds the file
                                    // master id, the file name, the display name, the original
                                    // value (PropertyItem.Value) and the edited value
                                    // (CurrentValue).
                                    if (group.Id == propertyDefinition.Id)
                                    {
                                        checkingGroup = group;
                                        break;
                                    }
                                }

                                if (checkingGroup != null)
                                {
                                    // The capacity here is only a sizing hint; the list grows to
                                    // the group's actual child count.
                                    ArrayList groupProperties = new ArrayList(
                                        propertyGroups.Count);

                                    foreach (Connectivity.Services.Document.File.Property.Definition
                                        child in
                                        checkingGroup.Children)
                                    {
                                        groupProperties.Add(child);
                                    }
                                    propertyUpdateExtensionHandlerRecords.Add(
                                        new PropertyUpdateExtensionHandlerRecord(
                                        pluginOperationNode.FileVersion.MasterId,
                                        pluginOperationNode.FileVersion.Name,
                                        propertyDefinition.DisplayName,
                                        (File.Property.Definition[]) groupProperties.ToArray(
                                        typeof(File.Property.Definition)), propertyItemWrapper.PropertyItem.Value,
                                        propertyItemWrapper.CurrentValue));
                                }
                                else
                                {
                                    long fileId = pluginOperationNode.FileVersion.MasterId;
                                    string fileName = pluginOperationNode.FileVersion.Name;
                                    string displayName = propertyDefinition.DisplayName;
                                    File.Property.Definition[] definitions =
                                        new File.Property.Definition[]
                                        {propertyDefinition};
                                    PropertyUpdateExtensionHandlerRecord record =
                                        new PropertyUpdateExtensionHandlerRecord(fileId,
                                        fileName,
                                        displayName,
                                        definitions,
                                        propertyItemWrapper.PropertyItem.Value,
                                        propertyItemWrapper.CurrentValue);
                                    propertyUpdateExtensionHandlerRecords.Add(
                                        record);
                                }
                            }
                        } // for

                        // Process extension
                        if ((propertyUpdateExtensionHandlerRecords != null)
                            && (propertyUpdateExtensionHandlerRecords.Count > 0))
                        {
                            PropertyUpdateExtensionHandlerRecord[] records =
                                (PropertyUpdateExtensionHandlerRecord[])
                                propertyUpdateExtensionHandlerRecords.ToArray(
                                typeof(PropertyUpdateExtensionHandlerRecord));

                            // These are the update handlers that apply to this file version. If
                            // there are none, the records built for this file never reach results.
                            List<IPropertyUpdateExtensionHandler> allKeys =
                                propertyEditData.GetAllPropertyUpdateInterfaces(
                                pluginOperationNode.FileVersion);

                            if (allKeys.Count > 0)
                            {
                                List<IPropertyUpdateExtensionHandler> sortedHandlers = null;
                                // Handlers that do not support property creation are moved to the
                                // front, each inserted at index 0, so they end up in reverse
                                // order. Handlers that do support it keep their order at the end.
                                // For example, A(true), B(false), C(false) becomes C, B, A. A
                                // single handler is used as it is.
                                if (allKeys.Count > 1)
                                {
                                    sortedHandlers = new List<IPropertyUpdateExtensionHandler>(allKeys.Count);
                                    foreach (IPropertyUpdateExtensionHandler handler in allKeys)
                                    {
                                        if (handler.SupportsPropertyCreation(string.Empty))
                                        {
                                            sortedHandlers.Add(handler);
                                        }
                                        else
                                        {
                                            sortedHandlers.Insert(0, handler);
                                        }
                                    }
                                }
                                else
                                {
                                    sortedHandlers = allKeys;
                                }

                                // The first handler that throws stops the remaining handlers for
                                // this file. Every record of this file is then marked failed with
                                // the exception message, while records of other files are not
                                // affected.
                                try
                                {
                                    foreach (IPropertyUpdateExtensionHandler handler in sortedHandlers)
                                    {
                                        // The last argument is true only for files classed as
                                        // DesignElement.
                                        handler.UpdateProperties(pluginOperationNode.LocalPath, records,
                                            pluginOperationNode.FileVersion.FileClass ==
                                            DocumentServiceProxy.FileClassification.DesignElement);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    foreach (PropertyUpdateExtensionHandlerRecord record in
                                        propertyUpdateExtensionHandlerRecords)
                                    {
                                        record.Success = false;
                                        record.Reason = exception.Message;
                                    }
                                }

                                // The records are added after the handlers have run, so results
                                // holds each record in its final success or failure state.
                                foreach (PropertyUpdateExtensionHandlerRecord record in
                                    propertyUpdateExtensionHandlerRecords)
                                {
                                    results.Add(record);
                                }
                            }
                        }
                    }

                    // Progressbar on counting

                    fileIndex++;
                    // Progress is reported again after each file. With 3 files the values are 33,
                    // 66 and 100. The title is reformatted only while fileIndex < fileCount, so
                    // the last report keeps the previous title. With a single file, it keeps the
                    // initial "0", "1", count title.
                    int value = fileIndex * 100 / fileCount;
                    if (fileIndex < fileCount)
                    {
                        progressLabel1Text = string.Format(
                            ResourceUtil.GetString("performEditPropertyProgressBarTitle"),
                            value.ToString(), fileIndex.ToString(), fileCount.ToString());
                    }

                    // The remaining texts are read back from the dialog, so only the bar value and
                    // the title change.
                    m_doEditProgressBarDlg.ReportProgress(
                        value,
                        progressLabel1Text,
                        m_doEditProgressBarDlg.Text1,
                        m_doEditProgressBarDlg.Text2,
                        m_doEditProgressBarDlg.Text3);
                } // for
            }

            // The caller uses true to undo checkouts and dispose the model instead of checking
            // files in.
            return cancelPending;
        }

        /// <summary>
        /// Marks every record of the given file master id as failed, with the check-in error text,
        /// whatever the handlers reported. Every item in results must be a
        /// PropertyUpdateExtensionHandlerRecord, or the foreach cast fails.
        /// </summary>
        private void ProcessEditResultsAfterCheckin(long fileMasterId,
            ArrayList results)
        {
            foreach (PropertyUpdateExtensionHandlerRecord record in results)
            {
                if (record.FileMasterId == fileMasterId)
                {
                    record.Success = false;
                    record.Reason = ResourceUtil.GetString(
                        "EditPropertyErrorCheckinFiles");
                }
            }
        }

        // Record column's orginal index filed
        private void RecordColumnVisibleStates()
        {
            // The table is cleared first, so columns that are no longer visible drop out of the
            // snapshot. The handler that restores columns uses this snapshot when the user refuses
            // a removal.
            m_hashColumnToIndex.Clear();
            foreach (GridColumn col in m_propertyEditingGridView.VisibleColumns)
            {
                m_hashColumnToIndex[col] = col.VisibleIndex;
            }
        }

        /// <summary>
        /// Writes each dirty wrapper's current value back into its cell. The row is found through
        /// the driver from the TableRow's File, and the column from the wrapper's property key.
        /// Clean rows and clean wrappers are left untouched.
        /// </summary>
        private void GuaranteeEditing()
        {
            foreach (EditPropertiesDataModel.TableRow tableRow in m_propEditDataModel.TableRows.Values)
            {
                if (tableRow.Dirty)
                {
                    foreach (EditPropertiesDataModel.PropertyItemWrapper wrapper in
                        tableRow.Properties.Values)
                    {
                        if (wrapper.Dirty)
                        {
                            m_propertyEditingGridView.SetRowCellValue(
                                m_gridDriver.GetExplorerObjectRow(tableRow.File as IExplorerObject),
                                GetPropertyDefintionColumn(wrapper.PropertyKey),
                                wrapper.CurrentValue);
                        }
                    }
                }
            }
        }

        // Process single editor's validate.
        private bool ValidataEditor(BaseContainerValidateEditorEventArgs e)
        {
            // Reads the column from the view's focused column, not from the event, so it assumes
            // the value being checked belongs to the focused cell.
            bool isValid = true;

            int focusedRowHandle = m_propertyEditingGridView.FocusedRowHandle;
            GridColumn column = m_propertyEditingGridView.FocusedColumn;

            Type propertyType = column.ColumnType;
            string value = string.Empty;
            string errorMessage = string.Empty;
            if (e.Value != null)
                value = e.Value.ToString();
            else
            {
                // A null value is always accepted, and Next is enabled without calling the type
                // validator.
                e.Valid = true;
                m_wizard.NextButtonStyle.Enabled = true;
                return true;
            }

            // Validation depends on the column's value type and the value's string form. The
            // column caption is passed so the error message can name the property.
            isValid = EditPropertiesEditor.ValidatePropertyEdit(
                propertyType, value, column.Caption, out errorMessage);

            // An invalid value keeps the editor open with the error text and disables Next. A
            // valid value enables Next again, so Next follows the last value checked.
            if (!isValid)
            {
                e.ErrorText = errorMessage;
                e.Valid = false;
                m_wizard.NextButtonStyle.Enabled = false;
            }
            else
            {
                e.Valid = true;
                m_wizard.NextButtonStyle.Enabled = true;
            }

            return isValid;
        }

        #endregion Private Methods

        #region Event Handlers
        /// <summary>
        /// The customize form opens only when the customizer reports that it can apply. Apply then
        /// reloads the grid with the chosen columns. GuaranteeEditing runs in every case, including
        /// when no customizer exists.
        /// </summary>
        private void m_customizeViewButton_Click(object sender, System.EventArgs e)
        {
            ICustomizer customizer = m_gridDriver.Customizer;

            if (customizer != null)
            {
                if (customizer.CanApply())
                {
                    CustomizeViewForm customizeViewForm = new CustomizeViewForm(customizer, null);
                    customizeViewForm.ShowDialog();
                    m_gridDriver.Apply();
                }
            }

            // If canceled, to avoid occuring DevEpress bugs, we still keep
            // current focusedRow and editing state.
            this.GuaranteeEditing();
        }

        // Save grid control's editing value to property wrapper dictionary.
        private void m_propertyEditingGridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Can not remove this. Occasionally, when editor lose focused, this is an issue of DevExpress.
            if (e.Value == null)
                return;

            // The row's file and the column's field name together identify which property of which
            // file was edited.
            File file = m_gridDriver.GetRowExplorerObject(e.RowHandle) as File;
            string propertyKey = e.Column.FieldName;

            // Get EditPropertiesDataModel.PropertyItemWrapper.
            EditPropertiesDataModel.PropertyItemWrapper wrapper = this.GetPropertyItem(e.RowHandle,
                e.Column);
            // Never set before
            if (wrapper == null)
            {
                // The first edit of a property on a file has no wrapper yet. A new wrapper is
                // built around a fresh Property.Item for this file and definition, and it is
                // stored in the file's TableRow so that later lookups, dirty checks and
                // ProcessEditProperties can find it.
                Connectivity.Services.Document.File.Property.Definition propertyDefinition
                    = m_propEditDataModel.GetPropertyDefinition(propertyKey);

                wrapper = new EditPropertiesDataModel.PropertyItemWrapper(
                    new File.Property.Item(file , propertyDefinition.Id,
                    propertyDefinition),
                    propertyKey);

                Hashtable tableRows = m_propEditDataModel.TableRows;
                EditPropertiesDataModel.TableRow tableRow =
                    tableRows[file] as EditPropertiesDataModel.TableRow;
                if (tableRow != null)
                {
                    tableRow.Properties.Add(propertyKey, wrapper);
                }
            }
            // Ser initialzed before
            // Set current value dirty state
            wrapper.CurrentValue = e.Value;
        }

        /// <summary>
        /// Before columns are hidden, this checks whether any removed column holds a dirty wrapper,
        /// and if so asks the user. Answering No restores the earlier column layout. Answering Yes
        /// resets those cells to their original values and drops both the property definition and
        /// the column. After either path except No, the column snapshot is renewed and dirty values
        /// are rewritten.
        /// </summary>
        private void devExpressCustomizer_VisibleColumnsChanged(
            BaseDevExpressCustomizer sender,
            ArrayList addedColumns,
            ArrayList removedColumns)
        {
            bool dirty = false;

            foreach (GridColumn col in removedColumns)
            {
                // Get column.
                // If one file and one property, it is the PropertyWrapper, if one file, a double dictionary.
                Hashtable propertiesWrappers = m_propEditDataModel.GetColumn(col.FieldName);

                // GetColumn returns a table of wrappers for the property key across files. Its
                // keys are the files, which the Yes branch uses to find the rows.
                foreach (EditPropertiesDataModel.PropertyItemWrapper wrapper in
                    propertiesWrappers.Values)
                {
                    if ((wrapper != null) && wrapper.Dirty)
                    {
                        dirty = true;
                        // This break leaves only the inner loop. The outer loop keeps checking the
                        // other removed columns, but dirty is already true.
                        break;
                    }
                }
            }

            // Dirty, notify user
            if (dirty)
            {
                DialogResult result = CommonMessageBox.Show(
                        ResourceUtil.GetString("editPropertyRemoveColumnWarningContent"),
                        ResourceUtil.GetString("editPropertyWarningTitle"),
                        ButtonType.YesNo,
                        MessageBoxIcon.Warning);

                // If reset visible index if user click NO.
                if (result != DialogResult.Yes)
                {
                    // Reset column visible index

                    IDictionaryEnumerator iterator = m_hashColumnToIndex.GetEnumerator();
                    // Puts every snapshotted column back at its recorded visible index, which also
                    // shows the removed columns again. The early return leaves the snapshot as it
                    // was before the change.
                    while(iterator.MoveNext())
                    {
                        (iterator.Key as GridColumn).VisibleIndex = (int)iterator.Value;
                    }

                    return;
                }
                    // User click yes, clear the wrapper and remove the set property definition and column.
                else
                {
                    foreach (GridColumn col in removedColumns)
                    {
                        // Remove column.
                        // If one file and one property, it is the PropertyWrapper, if one file, a double dictionary.
                        string propKey = col.FieldName;
                        Hashtable propertiesWrappers = m_propEditDataModel.GetColumn(propKey);
                        IDictionaryEnumerator iterator = propertiesWrappers.GetEnumerator();

                        while(iterator.MoveNext())
                        {
                            // The file key of the column table gives the grid row for that file.
                            int rowHandle = m_gridDriver.GetExplorerObjectRow(iterator.Key as IExplorerObject);
                            EditPropertiesDataModel.PropertyItemWrapper wrapper =
                                GetPropertyItem(rowHandle, col);
                            if ((wrapper != null) && wrapper.Dirty)
                            {
                                object propValue = wrapper.PropertyItem.Value;
                                // The loaded value is written back through the grid, so
                                // CellValueChanged sets the wrapper's current value back to the
                                // original before the column disappears.
                                m_propertyEditingGridView.SetRowCellValue(rowHandle,
                                    col, propValue);
                            }
                        }

                        // Remove property definition.
                        m_propEditDataModel.RemovePropertyDefintion(propKey);
                        // Remove column
                        m_propertyEditingGridView.Columns.Remove(GetPropertyDefintionColumn(propKey));
                    }

                }
            }

            // If canceled, to avoid occuring DevEpress bugs, we still keep
            // current focusedRow and editing state.
            RecordColumnVisibleStates();
            // This runs after the snapshot is renewed, so the rewritten cells match the columns
            // that remain.
            this.GuaranteeEditing();
        }

        private void m_propertyEditingGridView_HiddenEditor(object sender,
            EventArgs e)
        {
            // Whenever the in-place editor closes, Next is enabled again. This clears any disable
            // left by a failed validation.
            m_wizard.NextButtonStyle.Enabled = true;
        }

        #region Accelerator Keys and Pop-up Menu Handlers

        // Event handler for pop-up menu or accelerator keys to be active
        private void OnEnter(object sender, System.EventArgs e)
        {
            // While this page has focus, the application's menus and accelerator keys are routed
            // to it.
            ExplorerApp.Application.ActiveControlManager.AddControl(this);
        }

        // Event handler for pop-up menu or accelerator keys to be inactive
        private void OnLeave(object sender, EventArgs e)
        {
            // On leaving, the page is taken off the active control list so that its commands no
            // longer apply.
            ExplorerApp.Application.ActiveControlManager.RemoveControl(this);
        }
        #endregion Accelerator Keys and Pop-up Menu Handlers

        #region Editor Validation

        private void m_propertyEditingGridView_ValidatingEditor(object sender,
            BaseContainerValidateEditorEventArgs e)
        {
            // On an invalid value, focus goes to the customize button when that button holds the
            // mouse capture, so the press can continue. Otherwise focus returns to the grid view,
            // keeping the user on the invalid cell.
            if (!this.ValidataEditor(e) )
            {
                if (m_customizeViewButton.Capture)
                {
                    this.ActiveControl = m_customizeViewButton;
                }
                else
                {
                    m_propertyEditingGridView.Focus();
                }
            }
        }

        private void m_propertyEditingGridView_CellValueChanging(object sender,
            CellValueChangedEventArgs e)
        {
            if (e.Value == null)
                return;

            // The in-progress value is validated using throwaway event arguments only so that the
            // Next button follows what the user types. The result and the error text are
            // discarded.
            BaseContainerValidateEditorEventArgs e1 = new BaseContainerValidateEditorEventArgs(e.Value);

            // Validate
            this.ValidataEditor(e1);
        }

        #endregion Editor Validation

        
        /// <summary>
        /// For rows of files that do not allow property creation, cells with no value (DBNull) are
        /// painted with the InactiveEmptyCell style, marking them as cells that cannot be filled.
        /// All other cells keep their default appearance.
        /// </summary>
        private void m_propertyEditingGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            IExplorerObject explorerObj = m_gridDriver.GetRowExplorerObject(e.RowHandle);

            if (explorerObj is File)
            {
                EditPropertiesDataModel.TableRow tableRow =
                    m_propEditDataModel.TableRows[explorerObj] as
                    EditPropertiesDataModel.TableRow;

                // Can not add properties
                if (!tableRow.AllowPropertyCreation)
                {
                    object propertyValue = m_propertyEditingGridView.GetRowCellValue(
                        e.RowHandle, e.Column);
                    // If it is an empty, set the ReadOnly appearance.
                    if (propertyValue == DBNull.Value)
                    {
                        ViewStyleEx readOnlyStyle =
                            m_propertyEditingGridControl.Styles["InactiveEmptyCell"]
                            as ViewStyleEx;
                        e.Appearance.Assign(readOnlyStyle.ToAppearance());
                    }
                }
            }
        }

        // Guarantee the editing on the focused cell after sorting.
        private void m_propertyEditingGridView_EndSorting(object sender, EventArgs e)
        {
            // Sorting moves rows to new handles, so dirty values are written again into the rows
            // where their files now sit.
            this.GuaranteeEditing();
        }

        #endregion Event Handlers

        #endregion Methods

        #region Prop

        #region IPage Methods

        /// <summary>
        /// With no edits, the user is warned and false keeps the wizard on this page. Otherwise
        /// Back, Next and Cancel are disabled, and the modal progress run completes inside
        /// viewResults before the data model, now holding PropertyEditResults, is passed back to
        /// the wizard. This method does not re-enable those buttons.
        /// </summary>
        public bool OnNextButtonPressed(WizardDialog workFlow)
        {
            // if the property edit data model is not dirty, shows a warning dialog, does no nothing.
            if (!m_propEditDataModel.Dirty)
            {
                CommonMessageBox.Show(ResourceUtil.GetString("propertyEditNoEditingAlert"),
                    ResourceUtil.GetString("warningDlgTitle"), ButtonType.Ok, MessageBoxIcon.Warning);
                return false;
            }

            workFlow.BackButtonStyle.Enabled = false;
            workFlow.NextButtonStyle.Enabled = false;
            workFlow.CancelButtonStyle.Enabled = false;

            viewResults();

            workFlow.DataModel = m_propEditDataModel;
            m_gridDriver.CloseFindAndReplaceDialog();

            return true;
        }

        /// <summary>
        /// If there are no edits, the page is always left. With edits, answering Yes empties every
        /// TableRow's property table, which discards all wrappers, and the page is left. Answering
        /// No stays on the page. The find and replace dialog is closed only when the page is
        /// actually left.
        /// </summary>
        public bool OnBackButtonPressed(WizardDialog workFlow)
        {
            bool toEdit = true;

            // If Property Edit data model has been changed. Shows a warning dialog.
            // On OK Button' the Click handler, all of the changed are lost and shows
            // Select Type page; On Cancel Button's click handler, stays here.
            if (m_propEditDataModel.Dirty)
            {
                DialogResult result = CommonMessageBox.Show(
                        ResourceUtil.GetString("editPropertyBackWarningContent"),
                        ResourceUtil.GetString("editPropertyWarningTitle"),
                        ButtonType.YesNo,
                        MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                {
                    toEdit = false;
                }
                else
                {
                    // Clear the dictionary
                    foreach (EditPropertiesDataModel.TableRow
                        tableRow in m_propEditDataModel.TableRows.Values)
                    {
                        tableRow.Properties.Clear();
                    }
                }
            }

            if (toEdit)
            {
                m_gridDriver.CloseFindAndReplaceDialog();
            }
            return toEdit;
        }

        #endregion IPage Methods

        #region IExplorerPane Methods
        /// <summary>
        /// The selection, customizer and command providers are all the grid driver's own, so
        /// commands act on the grid rows.
        /// </summary>
        public ExplorerSelectionSet SelectionSet
        {
            get
            {
                return m_gridDriver.SelectionSet;
            }
        }
        public Control Control { get { return this; } }
        public ICustomizer Customizer { get { return m_gridDriver.Customizer; } }
        public CommandProviderSet CommandProviders { get { return m_gridDriver.DefaultProviderSet; } }

        #endregion IExplorerPane Methods

        #endregion Prop

        #region Fields
        /// <summary>
        /// Used as the driver's context name. The customizer saves the grid layout under this name.
        /// </summary>
        public const string SERVICE_NAME = "Property Editing";

        private System.Windows.Forms.Label m_titleLabel;
        private System.Windows.Forms.Label m_tipLabel;
        private GridControl m_propertyEditingGridControl;
        private GridView m_propertyEditingGridView;
        private Button m_customizeViewButton;
        private System.Windows.Forms.Label m_clickNextLabel;

        private WizardDialog m_wizard;
        ExplorerSelectionContainer m_fileSelectionSet = new ExplorerSelectionContainer();
        /// <summary>
        /// Non-null only while viewResults has the progress dialog open. The worker reads it for
        /// reporting, cancellation and check-in.
        /// </summary>
        private ICommonProgressReporter m_doEditProgressBarDlg = null;
        private EditPropertiesDataModel m_propEditDataModel = null;

        /// <summary>
        /// Maps each GridColumn to the visible index it had at the last snapshot.
        /// </summary>
        private Hashtable m_hashColumnToIndex = new Hashtable();

        private PropertyEditingGridDriver m_gridDriver = null;
        private System.Drawing.Font m_boldFont;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Customized Driver Class

        /// <summary>
        /// Customizes the grid for this page. One column key can never be removed, and on first use
        /// the auto-fitted column widths are fixed and saved.
        /// </summary>
        internal class PropertyEditingCustomizer : GridBlockSelectorCustomizer
        {
            public PropertyEditingCustomizer(GridControl gridControl,
                string contextName)
                : base(gridControl, contextName)
            {
            }

            /// <summary>
            /// Only this single property key is refused; every other column may be removed.
            /// </summary>
            public override bool CanRemoveColumn(string propertyKey)
            {
                return propertyKey != "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar";
            }

            /// <summary>
            /// The initial widths are set before the base apply, so the first layout already uses
            /// them.
            /// </summary>
            protected override void DoApply(UpdateType updateType)
            {
                UpdateInitialState();
                base.DoApply(updateType);
            }

            /// <summary>
            /// Runs only when the saved grid state is new. It auto-fits the visible columns,
            /// records their widths, turns auto width off, and sets each column's fixed Width to
            /// the recorded width, so the fitted layout stays after auto width is off. The widths
            /// are also copied into the column state, and the state is saved under the context name
            /// only when at least one column is visible.
            /// </summary>
            private void UpdateInitialState()
            {
                if (m_gridState.IsNewInstance())
                {
                    m_gridView.OptionsView.ColumnAutoWidth = true;
                    m_gridView.BestFitColumns();

                    // Get each column and its visible width.
                    Hashtable columnAndWidth = new Hashtable(
                        m_gridView.VisibleColumns.Count);
                    foreach (GridColumn col in m_gridView.VisibleColumns)
                    {
                        columnAndWidth.Add(col, col.VisibleWidth);
                    }

                    m_gridView.OptionsView.ColumnAutoWidth = false;

                    // Set each column's visible width and refresh grid settings file.
                    foreach (GridColumn col in columnAndWidth.Keys)
                    {
                        // The Hashtable stores the widths boxed, so each one is converted back to
                        // an int.
                        col.Width = Convert.ToInt32(columnAndWidth[col]);
                        GridState.GridColumnData columnState =
                            m_gridState.Columns.Find(col.FieldName);
                        columnState.Width = col.Width;
                    }

                    // Write file only if columns existed.
                    if (m_gridView.VisibleColumns.Count > 0)
                    {
                        m_gridState.Save(m_contextName);
                    }
                }
            }
        }

        internal class PropertyEditingGridDriver : GridBlockSelectorDriver
        {
            public PropertyEditingGridDriver(GridControl gridControl,
                string contextName)
                : base(gridControl, contextName)
            {
            }

            /// <summary>
            /// Returns the page's customizer and subscribes the driver to its column changes, so
            /// that newly shown columns trigger a refill.
            /// </summary>
            public override BaseDevExpressCustomizer CreateCustomizer(string contextName)
            {
                PropertyEditingCustomizer customizer =
                    new PropertyEditingCustomizer(m_gridControl, contextName);
                customizer.VisibleColumnsChanged +=
                    new
                    BaseDevExpressCustomizer.VisibleColumnsChangedEventHandler(
                    customizer_VisibleColumnsChanged);

                return customizer;
            }

            /// <summary>
            /// Columns the user has just shown have no values yet, so the grid is filled again.
            /// </summary>
            private void customizer_VisibleColumnsChanged(BaseDevExpressCustomizer sender,
                ArrayList addedColumns, ArrayList removedColumns)
            {
                if (addedColumns != null && addedColumns.Count > 0)
                {
                    Apply();
                }
            }
        }

        #endregion Customized Driver Class

        #region ThreadData Class
        /// <summary>
        /// Carries the progress reporter to DoWork through the worker's Argument, which is the only
        /// input the worker reads from it.
        /// </summary>
        private class PropertyEditThreadData
        {
            Connectivity.Common.ICommonProgressReporter
                m_progressBarReporter;

            public PropertyEditThreadData()
            {
            }

            public ICommonProgressReporter ProgressBarReporter
            {
                get { return m_progressBarReporter; }
                set { m_progressBarReporter = value; }
            }
        }

        #endregion ThreadData Class

        #endregion Fields
    }
}
