/*
 * Implements one page of a rename wizard: a grid that lists each file being renamed with its old
 * name, new name, a flag for updating the part number, and, where supported, a numbering scheme.
 * When the page loads, it takes the RenameData model from the wizard and builds a grid driver.
 * RefreshEnterNamesPanel then creates a RenameGenerateProvider, which wraps every record in the
 * model and serves as the grid's property source and cell editor. Cell edits, the numbering scheme
 * dialog and the check-all commands all write to the same shared EnGridRecord objects. The grid
 * header menu passes the driver and the clicked column to its commands through the menu's dynamic
 * context. When Next is pressed, the page validates names, generates names for records that use a
 * scheme, and checks that the new names are unique before it lets the wizard move on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Autodesk.DataManagement.Client.Framework.Forms;

using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

using Connectivity.Request.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Foundation;
using Connectivity.ClientShared.Doc.Presentation;
using Connectivity.Explorer.Foundation.ExtensionMethods;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Explorer.Foundation.ViewModel;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{    
    /// <summary>
    /// A wizard page control. It must be built through the constructor that takes the wizard,
    /// because the Load handler reads the wizard's DataModel.
    /// </summary>
    public class RenameWizardGenerateName : System.Windows.Forms.UserControl, ThemedWizardDialog.IPage
    {
        #region Constructors

        /// <summary>
        /// Builds the designer controls first, because InitObject sets the font on m_welcomeLabel.
        /// This constructor leaves m_wizard unset, so it is only suitable where the page is never
        /// loaded.
        /// </summary>
        public RenameWizardGenerateName()
        {
            InitializeComponent();

			InitObject();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before the wizard events
        /// are hooked.
        /// </summary>
        public RenameWizardGenerateName(ThemedWizardDialog wizard) : this()
        {
            this.m_wizard = wizard;

            // The same handler is attached to both the cancel event and Closed. The handler
            // detaches only itself from Closed, so the CancelButtonEvent subscription stays until
            // OnNextButtonPressed succeeds.
            m_wizard.CancelButtonEvent += new EventHandler(m_wizard_CancelButtonEvent);
            m_wizard.Closed += new EventHandler(this.m_wizard_CancelButtonEvent);
        }

        #endregion Constructors

        #region Resource Provider

        /// <summary>
        /// Feeds the grid. It supplies the property definitions and the per-record values, and,
        /// because it returns itself as the property editor, it also decides which cells can be
        /// edited and writes accepted edits back into the records.
        /// </summary>
        public class RenameGenerateProvider : RenameReplaceBaseProvider, Explorer.Framework.IPropertyEditor
        {
            #region Constants

            /// <summary>
            /// These names serve as the definition system names, the grid column keys in
            /// RenameGenerateNameGridState, and the property names that OnGridRecordPropertyChanged
            /// matches. A record notification under any other name gets no column refresh.
            /// </summary>
            public const string PropertyFullOldName = "FullOldName";
            public const string PropertyNewName = "NewName";
            public const string PropertyUpdatePartNumber = "UpdatePartNumber";
            public const string PropertyNumberingScheme = "NumberingScheme";

            #endregion Constants

            #region Private Members

            /// <summary>
            /// The page that owns this provider. The provider reaches through it to the rename data
            /// and the grid driver.
            /// </summary>
            private RenameWizardGenerateName m_owner;
            /// <summary>
            /// The definitions built in Initialize: three columns always, plus a fourth for the
            /// numbering scheme when the capability is present.
            /// </summary>
            private List<Connectivity.Request.Foundation.Currency.PropertyDefinition> m_properties = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            /// <summary>
            /// The last active scheme marked as default for the context and executable type. It
            /// stays null when no scheme has that status.
            /// </summary>
            private INumberingScheme defaultScheme;
            /// <summary>
            /// Maps each row's explorer object to its record. LoadRecords rebuilds it. The indexer
            /// lookups in the editor methods throw KeyNotFoundException for an object that is not
            /// in this map.
            /// </summary>
            private Dictionary<IExplorerObject, EnGridRecord> m_gridRecordList = new Dictionary<IExplorerObject, EnGridRecord>();
            /// <summary>
            /// The "None" choice, created locally in Initialize. Records are compared to it by
            /// reference to decide whether a name is typed by hand or generated.
            /// </summary>
            private INumberingScheme m_noneNumberingScheme;
            /// <summary>
            /// Stays empty unless the "Auto File Numbering" capability is supported. The
            /// ValidatePropertyEdit and LoadRecords paths rely on that.
            /// </summary>
            private List<INumberingScheme> m_activeNumberingSchemes = new List<INumberingScheme>();

            #endregion Private Members

            #region Constructor

            public RenameGenerateProvider(RenameWizardGenerateName owner)
            {
                m_owner = owner;
				Initialize();
            }        

            #endregion Constructor

            #region Property

            /// <summary>
            /// A live view of the dictionary values, so a later LoadRecords changes what an
            /// enumeration already in progress sees.
            /// </summary>
            public IEnumerable<EnGridRecord> Records
            {
                get { return this.m_gridRecordList.Values; }
            }

            /// <summary>
            /// The same instance that LoadRecords assigns to records without a scheme, so a
            /// reference equality test identifies unschemed records.
            /// </summary>
            public INumberingScheme NoneNumberingScheme 
            {
                get
                {
                    return m_noneNumberingScheme;
                }
            }

            /// <summary>
            /// Returns the list object itself, sorted by NumberingSchemeCompare, rather than a
            /// copy.
            /// </summary>
            public List<INumberingScheme> ActiveNumberingSchemes 
            {
                get 
                {
                    return m_activeNumberingSchemes;
                }
            }

            #endregion Property

            #region IPropertyEditor

            /// <summary>
            /// The setter is ignored, so the provider always edits its own rows.
            /// </summary>
            public override IPropertyEditor PropertyEditor
            {
                get { return this; }
                set { }
            }

            /// <summary>
            /// Starts from the base values, then writes the four rename properties for every record
            /// in the map. It does not filter by args, so rows outside the request also receive
            /// values.
            /// </summary>
            public override Explorer.Framework.PropertyProvider.PropertyRetrievalValues
                GetPropertyValues(Explorer.Framework.PropertyProvider.PropertyRetrievalArguments args)
            {
                Explorer.Framework.PropertyProvider.PropertyRetrievalValues propertyValues = base.GetPropertyValues(args);

                foreach (KeyValuePair<IExplorerObject, EnGridRecord> kvp in this.m_gridRecordList)
                {
                    propertyValues.SetValue(kvp.Key, PropertyFullOldName, kvp.Value.FullOldName);
                    propertyValues.SetValue(kvp.Key, PropertyNewName, kvp.Value.NewName);
                    propertyValues.SetValue(kvp.Key, PropertyUpdatePartNumber, kvp.Value.UpdatePartNumber);
                    propertyValues.SetValue(kvp.Key, PropertyNumberingScheme, kvp.Value.NumberingScheme);
                }
                return propertyValues;
            }
            /// <summary>
            /// Links this provider to the grid state class that creates the editors and column
            /// layout for these properties.
            /// </summary>
            public override Type GetPersistentGridStateType(string context)
            {
                return typeof(RenameGenerateNameGridState);
            }

            /// <summary>
            /// Puts the rename columns first, then appends every definition from the base provider.
            /// With the capability, the result holds four local entries followed by the base ones.
            /// </summary>
            public override PropertyDefinitionDictionary LoadDefinitions()
            {
                PropertyDefinitionDictionary ret = new PropertyDefinitionDictionary();
                for (int i = 0; i < m_properties.Count; i++)
                {
                    ret.Add(m_properties[i]);
                }
                PropertyDefinitionDictionary propDef = base.LoadDefinitions();
                foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition p in propDef.Values)
                {
                    ret.Add(p);
                }
                return ret;
            }
            #endregion IPropertyEditor

            /// <summary>
            /// One record a file to rename, keyed by the file's grid object; a record without a
            /// scheme is on None.
            /// </summary>
            internal void LoadRecords()
            {
                // Cleared first, so rows from an earlier load do not remain once the model's file
                // set changes.
                m_gridRecordList.Clear();
                // Gets the active scheme list before the loop, so the records' names and schemes
                // are prepared before they are read.
                m_owner.m_renameData.GetInitilizedNewNames(m_activeNumberingSchemes);
                foreach (KeyValuePair<Connectivity.Services.Document.File, EnGridRecord> pair in m_owner.m_renameData.FileToEnGridRecord)
                {
                    // A null scheme becomes the shared None instance. Later reference tests such
                    // as NumberingScheme == NoneNumberingScheme depend on this.
                    pair.Value.NumberingScheme = pair.Value.NumberingScheme ?? m_noneNumberingScheme;
                    // Lets changes to any record property, including changes from dialogs and bulk
                    // actions, refresh the matching grid column.
                    pair.Value.PropertyChanged += OnGridRecordPropertyChanged;
                    // The indexer assignment replaces an existing entry for an equal key instead
                    // of throwing.
                    m_gridRecordList[new FileExplorerObject(pair.Key)] = pair.Value;
                }
            }

            #region PrivateMethods
            /// <summary>
            /// Builds the scheme list and the column definitions once, from the constructor. The
            /// capability check decides both whether schemes are loaded and whether the scheme
            /// column is defined.
            /// </summary>
            private void Initialize() {
                Connectivity.Request.Foundation.Currency.Context.NumberSchemeContext numberSchemeContext = Connectivity.Request.Foundation.Currency.Context.NumberSchemeContextManager.Instance.GetDefaultContext(typeof(RenameWizardGenerateName));
                bool isNumberingSchemeCapabilitySupported = ExplorerApp.Application.Capabilities.IsCapabilitySupported("Auto File Numbering");
                if (isNumberingSchemeCapabilitySupported)
                {
                    m_activeNumberingSchemes = numberSchemeContext.GetSchemes(SchemeCategory.File);
                    m_activeNumberingSchemes.Sort(new NumberingSchemeCompare());
                }
                // None comes from the same context as the real schemes but is never added to
                // m_activeNumberingSchemes. It appears only in the dropdown list built below.
                m_noneNumberingScheme = numberSchemeContext.CreateNumberScheme();
                m_noneNumberingScheme.Name = Resource.IDS_RENAME_NUMBERING_SCHEME_NONE;
                // Dropdown order: None first, then the active schemes in sorted order. For
                // example, with schemes A and B the list is None, A, B.
                List<INumberingScheme> numberingSchemes = new List<INumberingScheme>();
                numberingSchemes.Add(m_noneNumberingScheme);
                foreach (INumberingScheme ns in m_activeNumberingSchemes)
                {
                    numberingSchemes.Add(ns);
                    // When more than one scheme has this status, the last one in sorted order
                    // becomes the default.
                    if (ns.DefaultStatus == NumberingSchemeDefaultStatus.DefaultForContextAndExecutableType)
                    {
                        defaultScheme = ns;
                    }
                }
                // The local definitions use id 0 and no extra key. FullOldName and NewName are
                // strings, and UpdatePartNumber is a Boolean.
                Connectivity.Request.Foundation.Currency.PropertyDefinition propDef = new Connectivity.Request.Foundation.Currency.PropertyDefinition(0L, null, PropertyFullOldName, Resource.RenameColFullOldNameCaption, Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.String);
                m_properties.Add(propDef);
                propDef = new Connectivity.Request.Foundation.Currency.PropertyDefinition(0L, null, PropertyNewName, Resource.RenameColNewNameCaption, Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.String);
                m_properties.Add(propDef);
                propDef = new Connectivity.Request.Foundation.Currency.PropertyDefinition(0L, null, PropertyUpdatePartNumber, Resource.RenameColUpdatePartNumberCaption, Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Boolean);
                m_properties.Add(propDef);
                if (isNumberingSchemeCapabilitySupported)
                {
                    // An enum definition whose values wrap each scheme object. The combo editor
                    // and the paste path read those wrappers back. The flag passed after the value
                    // list is whether more than one active scheme exists.
                    propDef = new Connectivity.Request.Foundation.Currency.PropertyDefinition(0L, null, PropertyNumberingScheme, Resource.RenameColNumberingSchemeCaption, Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Enum, false, defaultScheme, numberingSchemes.Select(t => new Connectivity.Request.Foundation.Currency.PropertyDefinition.EnumeratedValue(t)).ToList(), m_activeNumberingSchemes.Count > 1, Connectivity.Request.Foundation.Currency.PropertyDefinition.EBasicSearch.VaultWildCard);
                    m_properties.Add(propDef);
                }

            }
            /// <summary>
            /// Refreshes only the column whose property changed. Changes to other record properties
            /// are ignored.
            /// </summary>
            void OnGridRecordPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == PropertyFullOldName ||
                    e.PropertyName == PropertyNewName ||
                    e.PropertyName == PropertyUpdatePartNumber ||
                    e.PropertyName == PropertyNumberingScheme)
                {
                    m_owner.m_gridDriver.ForceColumnRefresh(e.PropertyName);
                }
            }
            /// <summary>
            /// Applies one cell edit to the row's record and returns true only when the record
            /// changed. errorText is never set, so a rejected edit returns false with no message.
            /// </summary>
            public bool ValidatePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object editValue, ref string errorText)
            {
                bool valueChanged = false;
                // Throws KeyNotFoundException for a row not loaded by LoadRecords.
                var currentRecord = m_gridRecordList[explorerObject];
                if (propDef.SystemName == PropertyNumberingScheme)
                {
                    // Accepts only an EnumeratedValue that wraps an INumberingScheme. Any other
                    // value, including null from an unmatched paste, leaves the record unchanged.
                    Connectivity.Request.Foundation.Currency.PropertyDefinition.EnumeratedValue edEditValue = editValue as Connectivity.Request.Foundation.Currency.PropertyDefinition.EnumeratedValue;
                    INumberingScheme edNumberScheme = edEditValue?.Value as INumberingScheme;
                    if (edNumberScheme == null)
                    {
                        return valueChanged;
                    }
                    // A positive SchemeID marks a real scheme. The name is built by joining each
                    // field's DefaultValue; for example, fields with defaults "DW" and "-0000"
                    // give "DW-0000", and "dw-0000" with ToUpperCase gives "DW-0000".
                    if (edNumberScheme.SchemeID > 0)
                    {
                        string generateName = string.Empty;
                        foreach (NumberingSchemeField f in edNumberScheme.Fields)
                        {
                            generateName += f.DefaultValue;
                        }
                        if (edNumberScheme.ToUpperCase)
                        {
                            generateName = generateName.ToUpper();
                        }
                        currentRecord.NumberingScheme = edNumberScheme;
                        currentRecord.NewName = generateName;
                        valueChanged = true;
                    }
                    else
                    {
                        // For None and any non-positive id, the scheme is stored and the last
                        // hand-typed name comes back from NewNameWithoutScheme.
                        currentRecord.NumberingScheme = edNumberScheme;
                        currentRecord.NewName = currentRecord.NewNameWithoutScheme;
                        valueChanged = true;
                    }
                }
                else if (propDef.SystemName == PropertyNewName)
                {
                    // Typed names are accepted only for rows on None. Rows with a scheme get their
                    // name from the scheme or the generate dialog.
                    if (currentRecord.NumberingScheme == NoneNumberingScheme)
                    {
                        currentRecord.NewName = (string)editValue;
                        // Kept as a copy so that choosing a scheme and then None again brings this
                        // typed name back.
                        currentRecord.NewNameWithoutScheme = currentRecord.NewName;
                        valueChanged = true;
                    }
                }
                else if (propDef.SystemName == PropertyUpdatePartNumber)
                {
                    // Rows whose file cannot carry a part number ignore the edit. The cast throws
                    // for a non-bool value, which is why the paste path converts its text first.
                    if (currentRecord.SupportsPartNumber)
                    {
                        currentRecord.UpdatePartNumber = (bool)editValue;
                        valueChanged = true;
                    }
                }

                return valueChanged;
            }

            /// <summary>
            /// Left empty, so edit values are displayed exactly as the grid holds them.
            /// </summary>
            public void UpdateDisplayValue(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, ref object editValue)
            {
            }

            /// <summary>
            /// NewName and NumberingScheme are always editable here, and FullOldName never is. For
            /// rows with a scheme, InitializePropertyEdit makes the NewName editor read-only and
            /// opens a dialog instead.
            /// </summary>
            public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
            {
                if (propDef.SystemName == PropertyNewName || propDef.SystemName == PropertyNumberingScheme)
                {
                    return true;
                }
                else if (propDef.SystemName == PropertyUpdatePartNumber)
                {
                    // Throws for a row that is not in the map, like the other editor methods.
                    EnGridRecord record = m_gridRecordList[explorerObject];
                    if (record.SupportsPartNumber)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Called as a cell editor opens. It fills the scheme combo, or for a NewName cell
            /// chooses between free typing and the generate-number dialog according to the row's
            /// scheme.
            /// </summary>
            public void InitializePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, BaseEdit editor)
            {
                if (propDef.SystemName == PropertyNumberingScheme)
                {
                    // Assumes the scheme editor is a ComboBoxEdit. The grid state creates a
                    // RepositoryItemComboBox for this column.
                    ComboBoxEdit ComboBoxEditor = editor as ComboBoxEdit;
                    // Adds the wrapped values in definition order, so None is listed first.
                    for (int i = 0; i < propDef.ValueList.Count; i++)
                    {
                        ComboBoxEditor.Properties.Items.Add(propDef.ValueList[i]);
                    }
                }
                else if (propDef.SystemName == PropertyNewName)
                {
                    INumberingScheme edNumberScheme = m_gridRecordList[explorerObject].NumberingScheme;
                    // A row with a scheme gets a read-only text editor. Its name can change only
                    // through the modal dialog.
                    if (edNumberScheme.SchemeID > 0)
                    {
                        editor.Properties.ReadOnly = true;
                        GenerateFileNumberViewModel viewModel = new GenerateFileNumberViewModel(m_activeNumberingSchemes, edNumberScheme);
                        using (GenerateFileNumberForm generateNameForm = new GenerateFileNumberForm(viewModel))
                        {
                            // Only OK writes back. On OK the row takes the dialog's scheme and
                            // partial number, and the full generated number is stored per record
                            // in the rename data. Cancel leaves the row as it was.
                            if (generateNameForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                m_gridRecordList[explorerObject].NumberingScheme = viewModel.CurrentNumberScheme;
                                m_gridRecordList[explorerObject].NewName = viewModel.GeneratedFileNumber.PartialNumber;
                                m_owner.m_renameData.Record2GeneratedFileNumber[m_gridRecordList[explorerObject]] =
                                    viewModel.GeneratedFileNumber;
                            }
                        }
                    }
                    else
                    {
                        // Rows on None get a normal, typeable editor.
                        editor.Properties.ReadOnly = false;
                    }
                }
            }

            /// <summary>
            /// Applies a pasted row cell by cell through ValidatePropertyEdit, then overwrites the
            /// pasted values with what the record actually holds, so rejected values do not appear
            /// in the grid.
            /// </summary>
            private void OnGridViewClipboardRowPasting(object sender, ClipboardRowPastingEventArgs e)
            {
                try
                {
                    IExplorerObject explorerObject = m_owner.m_gridDriver.GetRowExplorerObject(e.RowHandle);
                    // Rows without an explorer object are skipped, and their pasted values go
                    // through unchanged.
                    if (explorerObject == null)
                    {
                        return;
                    }

                    GridColumn[] columns = e.Values.Keys.ToArray();
                    foreach (var col in columns)
                    {
                        // Only the three editable rename columns are handled. FullOldName and base
                        // columns are skipped.
                        var propDef = Definitions[col.FieldName];
                        if (propDef.SystemName != PropertyNumberingScheme
                            && propDef.SystemName != PropertyNewName
                            && propDef.SystemName != PropertyUpdatePartNumber)
                            continue;

                        object cellValue = e.Values[col];
                        if (propDef.SystemName == PropertyNumberingScheme)
                        {
                            string stringValue = Convert.ToString(cellValue);
                            // Matches pasted text to a dropdown entry's display text without
                            // regard to case. For example, "none" matches the None entry. Text
                            // with no match becomes null, which ValidatePropertyEdit ignores.
                            var result = propDef.ValueList.FirstOrDefault(t => String.Equals(t.Display, stringValue, StringComparison.OrdinalIgnoreCase));
                            cellValue = result;
                        }
                        else if (propDef.SystemName == PropertyUpdatePartNumber)
                        {
                            // Text that bool.TryParse accepts, such as "True" or "false",
                            // converts. Anything else, such as "yes", becomes false.
                            if (!(cellValue is bool))
                            {
                                bool boolCellValue = false;
                                bool.TryParse(Convert.ToString(cellValue), out boolCellValue);
                                cellValue = boolCellValue;
                            }
                        }

                        string errorText = string.Empty;
                        // The result is ignored. The second pass below shows the record's real
                        // state whether or not the edit was accepted.
                        ValidatePropertyEdit(explorerObject, propDef, cellValue, ref errorText);
                    }

                    // Set the value display
                    EnGridRecord gridRecord = m_gridRecordList[explorerObject];
                    // Writes back the record's values. For example, a pasted new name on a row
                    // with a scheme is replaced by that row's current name.
                    foreach (var col in columns)
                    {
                        var propDef = Definitions[col.FieldName];
                        if (propDef.SystemName != PropertyNumberingScheme
                            && propDef.SystemName != PropertyNewName
                            && propDef.SystemName != PropertyUpdatePartNumber)
                            continue;

                        if (propDef.SystemName == PropertyNumberingScheme)
                        {
                            e.Values[col] = gridRecord.NumberingScheme;
                        }
                        else if (propDef.SystemName == PropertyNewName)
                        {
                            e.Values[col] = gridRecord.NewName;
                        }
                        else if (propDef.SystemName == PropertyUpdatePartNumber)
                        {
                            e.Values[col] = gridRecord.UpdatePartNumber;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception cancels the whole row paste, so no pasted values reach the
                    // grid. It also reports the error.
                    e.Cancel = true;

                    // show a sytem level error
                    Library.ShowError(ex, Resource.renameWizardPhaseThree);
                }
            }
            #endregion PrivateMethods
        }

        #endregion Resource Provider

        #region Grid State

        /// <summary>
        /// Defines the column editors, widths and order for the rename grid. It checks the same
        /// capability as the provider so that the scheme column is present in both or in neither.
        /// </summary>
        public class RenameGenerateNameGridState : BaseGridState
        {
            public override object CreateUIElement(string propertyKey)
            {
                if (propertyKey == RenameGenerateProvider.PropertyNewName)
                {
                    // NewName gets a plain text editor. Read-only mode is switched per row in
                    // InitializePropertyEdit.
                    return new RepositoryItemTextEdit();
                }
                else if (propertyKey == RenameGenerateProvider.PropertyUpdatePartNumber)
                {
                    return new RepositoryItemCheckEdit();
                }
                else if (propertyKey == RenameGenerateProvider.PropertyNumberingScheme)
                {
                    RepositoryItemComboBox result = new RepositoryItemComboBox();
                    // Typing is disabled, so a scheme can only be chosen from the list. Export
                    // writes the display text, not the scheme object.
                    result.DropDownRows = 99;
                    result.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.DisplayText;
                    result.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                    return result;
                }

                // Every other property, FullOldName included, uses the base editor.
                return base.CreateUIElement(propertyKey);
            }

            /// <summary>
            /// Reuses stored metadata for each column when it exists, otherwise creates it, then
            /// always applies the fixed width and editability. Saved widths are therefore
            /// overwritten on every attach.
            /// </summary>
            public override void OnGridAttached(Framework.ICustomizer customizer)
            {
                base.OnGridAttached(customizer);

                //update the columns meta data
                Framework.GridState.ColumnMetaData columnMetaData = null;
                if (!this.ColumnSetupInfo.ContainsKey(RenameGenerateProvider.PropertyFullOldName))
                {
                    columnMetaData = new Framework.GridState.ColumnMetaData();
                    this.ColumnSetupInfo.Add(RenameGenerateProvider.PropertyFullOldName, columnMetaData);
                }
                else
                {
                    columnMetaData = this.ColumnSetupInfo[RenameGenerateProvider.PropertyFullOldName] as Framework.GridState.ColumnMetaData;
                }

                // The old name column is display-only. No rename column can be moved.
                columnMetaData.InitialWidth = 60;
                columnMetaData.Editable = false;
                columnMetaData.CanBeMoved = false;


                columnMetaData = null;
                if (!this.ColumnSetupInfo.ContainsKey(RenameGenerateProvider.PropertyNewName))
                {
                    columnMetaData = new Framework.GridState.ColumnMetaData();
                    this.ColumnSetupInfo.Add(RenameGenerateProvider.PropertyNewName, columnMetaData);
                }
                else
                {
                    columnMetaData = this.ColumnSetupInfo[RenameGenerateProvider.PropertyNewName] as Framework.GridState.ColumnMetaData;
                }

                columnMetaData.InitialWidth = 120;
                columnMetaData.Editable = true;
                columnMetaData.CanBeMoved = false;


                columnMetaData = null;
                if (!this.ColumnSetupInfo.ContainsKey(RenameGenerateProvider.PropertyUpdatePartNumber))
                {
                    columnMetaData = new Framework.GridState.ColumnMetaData();
                    this.ColumnSetupInfo.Add(RenameGenerateProvider.PropertyUpdatePartNumber, columnMetaData);
                }
                else
                {
                    columnMetaData = this.ColumnSetupInfo[RenameGenerateProvider.PropertyUpdatePartNumber] as Framework.GridState.ColumnMetaData;
                }

                columnMetaData.InitialWidth = 60;
                columnMetaData.Editable = true;
                columnMetaData.CanBeMoved = false;
                // The scheme column's metadata is set only when the capability exists, matching
                // Initialize and Reset.
                if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Auto File Numbering"))
                {

                    columnMetaData = null;
                    if (!this.ColumnSetupInfo.ContainsKey(RenameGenerateProvider.PropertyNumberingScheme))
                    {
                        columnMetaData = new Framework.GridState.ColumnMetaData();
                        this.ColumnSetupInfo.Add(RenameGenerateProvider.PropertyNumberingScheme, columnMetaData);
                    }
                    else
                    {
                        columnMetaData = this.ColumnSetupInfo[RenameGenerateProvider.PropertyNumberingScheme] as Framework.GridState.ColumnMetaData;
                    }

                    columnMetaData.InitialWidth = 100;
                    columnMetaData.Editable = true;
                    columnMetaData.CanBeMoved = false;
                }

            }

            /// <summary>
            /// Rebuilds the layout from scratch: old name, new name, update part number, then the
            /// scheme column if supported.
            /// </summary>
            public override void Reset()
            {
                base.Reset();

                this.AutoColumnResize = false;

                this.Columns.Clear();
                this.Columns.Add(RenameGenerateProvider.PropertyFullOldName);
                this.Columns.Add(RenameGenerateProvider.PropertyNewName);
                this.Columns.Add(RenameGenerateProvider.PropertyUpdatePartNumber);
                if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Auto File Numbering"))
                {
                    this.Columns.Add(RenameGenerateProvider.PropertyNumberingScheme);
                }
            }

            /// <summary>
            /// Lists the same columns as Reset in reverse order, with the scheme column first when
            /// it exists.
            /// </summary>
            public override List<Framework.GridState.GridColumnData> DefaultColumns
            {
                get
                {
                    List<Framework.GridState.GridColumnData> defaultColumns = new List<Framework.GridState.GridColumnData>();
                    if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Auto File Numbering"))
                    {
                        defaultColumns.Add(this.Columns.Find(RenameGenerateProvider.PropertyNumberingScheme));
                    }
                    defaultColumns.Add(this.Columns.Find(RenameGenerateProvider.PropertyUpdatePartNumber));
                    defaultColumns.Add(this.Columns.Find(RenameGenerateProvider.PropertyNewName));
                    defaultColumns.Add(this.Columns.Find(RenameGenerateProvider.PropertyFullOldName));

                    return defaultColumns;
                }
            }
        }

        #endregion Grid State

        #region GridDriver

        /// <summary>
        /// Runs the rename grid and its find and replace dialogs. It keeps the last search text,
        /// case setting and direction between dialogs so that Find Next can repeat a search.
        /// </summary>
        public class GenerateNameGridDriver : Explorer.Framework.GridDriver
        {
            // this context item is used so commands can get a reference to this objects conrol.
            public const string GenerateNameGridDriverProperty = "GenerateNameGridDriver";
            /// <summary>
            /// Context key under which the header menu passes the clicked column to the find and
            /// replace commands.
            /// </summary>
            public const string GenerateNameFindColumnProperty = "GenerateNameFindColumn";

            private string m_searchText = string.Empty;
            private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
            private bool m_searchDown = true;
            private bool m_matchCase = false;
            private RenameWizardGenerateName m_owner;

            public GenerateNameGridDriver(RenameWizardGenerateName owner, GridControl gridControl, string contextName)
                : base(gridControl, contextName)
            {
                m_owner = owner;
                // Null when the main view is not a GridView. GetFocusedColumn and GetGridView then
                // fail.
                this.m_gridView = gridControl.MainView as GridView;
            }

            internal GridColumn GetFocusedColumn()
            {
                return this.m_gridView.FocusedColumn;
            }

            internal GridView GetGridView()
            {
                return this.m_gridView;
            }

            /// <summary>
            /// The codes passed to ShowFindAndReplace are 0 for find, 1 for replace and 2 for find
            /// next.
            /// </summary>
            public void Replace(GridColumn column)
            {
                this.ShowFindAndReplace(1, column, m_searchText, m_matchCase, m_searchDown);
            }

            public void Find(GridColumn column)
            {
                this.ShowFindAndReplace(0, column, m_searchText, m_matchCase, m_searchDown);
            }

            public void FindNext(GridColumn column)
            {
                this.ShowFindAndReplace(2, column, m_searchText, m_matchCase, m_searchDown);
            }

            /// <summary>
            /// Lets the menu commands reach the page's private CheckPartNumbers.
            /// </summary>
            public void CheckPartNumbers(bool updatePartNumber)
            {
                m_owner.CheckPartNumbers(updatePartNumber);
            }
            /// <summary>
            /// dialogType: 0-find;1-replace;2-find next
            /// </summary>
            /// <param name="dialogType"></param>
            /// <param name="column"></param>
            /// <param name="searchText"></param>
            /// <param name="matchCase"></param>
            /// <param name="searchDirDown"></param>
            private void ShowFindAndReplace(int dialogType, GridColumn column, string searchText, bool matchCase, bool searchDirDown)
            {
                // Replace mode is turned on only for code 1. Find and Find Next both open the
                // dialog object in find mode.
                using (RenameFindAndReplace findAndReplace = new RenameFindAndReplace(this, (dialogType == 1), searchText, matchCase, searchDirDown))
                {
                    string columnCaption = column.Caption;
                    // Find hides the status combo and Replace keeps it. Find Next sets no title
                    // because it shows no window.
                    if (dialogType == 0)
                    {
                        findAndReplace.Text = string.Format(Resource.findTitle, columnCaption);
                        findAndReplace.StatusComboSearchVisible = false;
                    }
                    else if (dialogType == 1)
                    {
                        findAndReplace.Text = string.Format(Resource.replaceTitle, columnCaption);
                    }
                    // Uses the column's visible position, so a hidden column gives -1.
                    findAndReplace.FindColumn = column.VisibleIndex;
                    // Find Next runs the search directly with the stored settings and shows no
                    // dialog.
                    if (dialogType == 2)
                    {
                        findAndReplace.FindNext();
                    }
                    else
                    {
                        findAndReplace.ShowDialog();
                    }
                    // The dialog's settings are kept however it closed, so a cancelled dialog
                    // still changes what Find Next searches for.
                    m_searchText = findAndReplace.SearchText;
                    m_matchCase = findAndReplace.MatchCase;
                    m_searchDown = findAndReplace.SearchDirectionDown;
                }
            }

            /// <summary>
            /// Uses the rename-specific customizer and hooks its events, so added columns trigger
            /// Apply and row selection survives layout changes.
            /// </summary>
            public override BaseDevExpressCustomizer CreateCustomizer(string contextName)
            {
                GenerateNameGridCustomizer customizer = new GenerateNameGridCustomizer(this,
                    this.m_gridControl, contextName);
                customizer.VisibleColumnsChanged += new Framework.BaseDevExpressCustomizer.VisibleColumnsChangedEventHandler(
                    customizer_VisibleColumnsChanged);
                customizer.ViewLayoutChanged += customizer_ViewLayoutChanged;
                customizer.PreViewLayoutChanged += customizer_PreViewLayoutChanged;
                return customizer;
            }

            /// <summary>
            /// Columns the user has just shown have no values yet, so the grid is filled again.
            /// </summary>
            private void customizer_VisibleColumnsChanged(Framework.BaseDevExpressCustomizer sender, ArrayList addedColumns, ArrayList removedColumns)
            {
                // Null or empty additions, such as removals only, cause no reload.
                if (addedColumns != null && addedColumns.Count > 0)
                {
                    Apply();
                }
            }

            private void customizer_ViewLayoutChanged(object sender, GridDevExpressCustomizer.ViewLayoutChangedEventArgs e)
            {
                // Restores the selection captured in customizer_PreViewLayoutChanged. A null there
                // means nothing is restored.
                if (e.InitialSelections != null)
                {
                    this.SetSelection(e.InitialSelections, null);
                }
            }

            private void customizer_PreViewLayoutChanged(object sender, GridDevExpressCustomizer.ViewLayoutChangedEventArgs e)
            {
                // If either view is missing or there is no selection, nothing is captured and
                // InitialSelections stays as it was.
                if (e.NewView == null || e.OldView == null || this.SelectionSet == null || this.SelectionSet.Selections == null) return;
                IList<IExplorerObject> selChildren;
                this.GetSelectedObjects(out selChildren, e.OldView);
                e.InitialSelections = selChildren;
            }
        }

        /// <summary>
        /// Builds the column header menu for the rename grid. The commands it adds find their
        /// driver and column only through the entries it places in the menu's dynamic context.
        /// </summary>
        public class GenerateNameGridCustomizer : GridDevExpressCustomizer
        {
            private RenameWizardGenerateName.GenerateNameGridDriver m_gridDriverOwner;

            /// <summary>
            /// Creates the customizer.
            /// </summary>
            public GenerateNameGridCustomizer(RenameWizardGenerateName.GenerateNameGridDriver gridDriverOwner,
                GridControl gridControl, string contextName)
                : base(gridControl, contextName)
            {
                // Kept so that each header menu can pass this driver to its commands.
                this.m_gridDriverOwner = gridDriverOwner;
            }

            protected override void CustomizeHeaderMenu(
            ExplorerContextMenu explorerContextMenu, GridColumn currentColumn)
            {
                // A click outside any column header adds no context entries and no commands.
                if (currentColumn == null)
                {
                    return;
                }

                // add the gridcontrol to the dynamic context
                explorerContextMenu.Manager.DynamicContext.Add(
                    RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameGridDriverProperty,
                    this.m_gridDriverOwner);
                // The clicked column is stored with the driver. Find, Find Next and Replace run on
                // that column.
                explorerContextMenu.Manager.DynamicContext.Add(
                    RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameFindColumnProperty,
                    currentColumn);
                // Add custome menu here or prevent existing menu from displaying
                if (currentColumn.FieldName == RenameGenerateProvider.PropertyUpdatePartNumber)
                {
                    explorerContextMenu.AddCommand(
                        Resource.GenerateNameCheckAllCommandText,
                        true,
                        new GenerateNameCheckAllCommand());
                    explorerContextMenu.AddCommand(
                        Resource.GenerateNameUncheckAllCommandText,
                        false,
                        new GenerateNameUncheckAllCommand());

                }
                else
                {
                    explorerContextMenu.AddCommand(
                        Resource.GenerateNameFindCommandText,
                        true,
                        new GenerateNameFindCommand());
                    explorerContextMenu.AddCommand(
                        Resource.GenerateNameFindNextCommandText,
                        false, 
                        new GenerateNameFindNextCommand());
                }
                // Only the new name column offers Replace, on top of its find commands.
                if (currentColumn.FieldName == RenameGenerateProvider.PropertyNewName)
                {
                    explorerContextMenu.AddCommand(
                        Resource.GenerateNameReplaceCommandText,
                        true,
                        new GenerateNameReplaceCommand());
                }
            }
        }

        /// <summary>
        /// Opens the find dialog for the column whose header menu was used. Like the other commands
        /// here, it needs both context entries from CustomizeHeaderMenu, because a missing entry
        /// gives a null that is then dereferenced.
        /// </summary>
        public class GenerateNameFindCommand : ExplorerCommand
        {
            public GenerateNameFindCommand() { }

            public override void OnExecute(ExplorerCommandContext context)
            {
                RenameWizardGenerateName.GenerateNameGridDriver gridDriver =
                    context.DynamicContext[
                        RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameGridDriverProperty] as
                        RenameWizardGenerateName.GenerateNameGridDriver;

                GridColumn findColumn = context.DynamicContext[
                    RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameFindColumnProperty]
                    as GridColumn;
                gridDriver.Find(findColumn);
            }

            /// <summary>
            /// Always shown and enabled. The menu decides which columns list it.
            /// </summary>
            public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }

        /// <summary>
        /// Repeats the last search on the clicked column using the driver's stored settings,
        /// without a dialog.
        /// </summary>
        public class GenerateNameFindNextCommand : ExplorerCommand
        {
            public GenerateNameFindNextCommand() { }

            public override void OnExecute(ExplorerCommandContext context)
            {
                RenameWizardGenerateName.GenerateNameGridDriver gridDriver =
                    context.DynamicContext[
                        RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameGridDriverProperty] as
                        RenameWizardGenerateName.GenerateNameGridDriver;
                GridColumn findColumn = context.DynamicContext[
                    RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameFindColumnProperty]
                    as GridColumn;
                gridDriver.FindNext(findColumn);
            }

            public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the find dialog in replace mode. It is only added to the new name column's menu.
        /// </summary>
        public class GenerateNameReplaceCommand : ExplorerCommand
        {
            public GenerateNameReplaceCommand() { }

            public override void OnExecute(ExplorerCommandContext context)
            {
                RenameWizardGenerateName.GenerateNameGridDriver gridDriver =
                    context.DynamicContext[
                        RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameGridDriverProperty] as
                        RenameWizardGenerateName.GenerateNameGridDriver;
                GridColumn findColumn = context.DynamicContext[
                    RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameFindColumnProperty]
                    as GridColumn;
                gridDriver.Replace(findColumn);
            }

            public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }
        /// <summary>
        /// Sets the part number flag on every row that supports part numbers. It needs only the
        /// driver entry.
        /// </summary>
        public class GenerateNameCheckAllCommand : ExplorerCommand
        {
            public GenerateNameCheckAllCommand() { }

            public override void OnExecute(ExplorerCommandContext context)
            {
                RenameWizardGenerateName.GenerateNameGridDriver gridDriver =
                    context.DynamicContext[
                        RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameGridDriverProperty] as
                        RenameWizardGenerateName.GenerateNameGridDriver;
                gridDriver.CheckPartNumbers(true);
            }

            public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }

        /// <summary>
        /// Clears the part number flag on every row that supports part numbers.
        /// </summary>
        public class GenerateNameUncheckAllCommand : ExplorerCommand
        {
            public GenerateNameUncheckAllCommand() { }

            public override void OnExecute(ExplorerCommandContext context)
            {
                RenameWizardGenerateName.GenerateNameGridDriver gridDriver =
                    context.DynamicContext[
                        RenameWizardGenerateName.GenerateNameGridDriver.GenerateNameGridDriverProperty] as
                        RenameWizardGenerateName.GenerateNameGridDriver;
                gridDriver.CheckPartNumbers(false);
            }

            public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
            {
                commandState.Visible = true;
                commandState.Enabled = true;
            }
        }
        #endregion GridDriver
        /// <summary>
        /// Name and scheme snapshots taken when the numbering scheme dialog opens, keyed by old
        /// name. Undo reads them back. Rows that share an old name share one entry, and the last
        /// row written wins.
        /// </summary>
        Dictionary<string, string> m_oldNameToInitialNewName = new Dictionary<string, string>();
        Dictionary<string, INumberingScheme> m_oldNameToInitialScheme = new Dictionary<string, INumberingScheme>();
        /// <summary>
        /// Builds the grid only when the wizard's model is RenameData. Otherwise the page stays
        /// empty with no driver or provider. The driver's context name is the type name
        /// "RenameWizardGenerateName".
        /// </summary>
        private void RenameWizardGenerateName_Load(object sender, EventArgs e)
        {
            this.m_renameData = this.m_wizard.DataModel as RenameData;
            if (this.m_renameData == null) return;
            this.m_gridDriver = new GenerateNameGridDriver(this, this.m_enGridControl,
                typeof(RenameWizardGenerateName).Name);

            // The driver is set up in the rename data before RefreshEnterNamesPanel binds records
            // to it.
            this.m_renameData.SetupGridDriver(this.m_gridDriver);
            this.RefreshEnterNamesPanel();
        }

        /// <summary>
        /// Takes a snapshot of every row before the modal scheme dialog opens, so its Undo can
        /// restore the state from before the dialog, even after several Apply clicks.
        /// </summary>
        private void m_numberingSchemeBtn_Click(object sender, EventArgs e)
        {
            foreach (EnGridRecord gridRecord in m_propetyProvider.Records)
            {
                m_oldNameToInitialNewName[gridRecord.OldName] = gridRecord.NewName;
                m_oldNameToInitialScheme[gridRecord.OldName] = gridRecord.NumberingScheme;
            }
            NumberingSchemeForm f = new NumberingSchemeForm(m_propetyProvider.ActiveNumberingSchemes);
            f.DoApply += ApplyNumberingScheme;
            f.DoUndo += UndoNumberingScheme;
            // Apply and Undo can run any number of times while the dialog is open. Each one
            // changes the rows at once.
            f.ShowDialog();

            // After the dialog closes, each None row's current name becomes its fallback name. A
            // later switch from a scheme back to None then restores the name set in the dialog.
            foreach(EnGridRecord gridRecord in m_propetyProvider.Records)
            {
                if(gridRecord.NumberingScheme == m_propetyProvider.NoneNumberingScheme)
                {
                    gridRecord.NewNameWithoutScheme = gridRecord.NewName;
                }
            }
        }

        /// <summary>
        /// Restores each row's name and scheme from the snapshot taken when the dialog opened.
        /// BeginUpdate and EndUpdate batch the grid repaint for the whole loop.
        /// </summary>
        private void UndoNumberingScheme()
        {
            this.m_enGridControl.BeginUpdate();
            foreach (EnGridRecord gridRecord in m_propetyProvider.Records)
            {
                gridRecord.NewName = m_oldNameToInitialNewName[gridRecord.OldName];
                gridRecord.NumberingScheme = m_oldNameToInitialScheme[gridRecord.OldName];
            }
            this.m_enGridControl.EndUpdate();
        }
        
        /// <summary>
        /// Applies the dialog's choice to every row. A real scheme generates names, and anything
        /// else rebuilds names from prefix, old name and suffix.
        /// </summary>
        private void ApplyNumberingScheme(NumberingSchemeOption numberingSchemeOption)
        {
            this.m_enGridControl.BeginUpdate();
            // A selected scheme with a positive id overrides every row, including rows that had
            // other schemes, with names joined from field defaults.
            if (numberingSchemeOption.SelectedNumberingScheme != null &&
                numberingSchemeOption.SelectedNumberingScheme.SchemeID > 0)
            {
                foreach (EnGridRecord gridRecord in m_propetyProvider.Records)
                {
                    gridRecord.NumberingScheme = numberingSchemeOption.SelectedNumberingScheme;
                    string generateName = string.Empty;
                    foreach (NumberingSchemeField f in gridRecord.NumberingScheme.Fields)
                    {
                        generateName += f.DefaultValue;
                    }
                    gridRecord.NewName = generateName;
                }
            }
            else
            {
                string prefix = string.Empty;
                string suffix = string.Empty;
                if (!StringUtils.IsNullOrEmpty(numberingSchemeOption.PrefixString))
                    prefix = numberingSchemeOption.PrefixString;
                if (!StringUtils.IsNullOrEmpty(numberingSchemeOption.SuffixString))
                    suffix = numberingSchemeOption.SuffixString;
                // In the prefix and suffix branch, rows are rewritten unless the selection is the
                // preserve entry (id 0 with that resource name) and the row already has a real
                // scheme. A null selection rewrites every row.
                foreach (EnGridRecord gridRecord in m_propetyProvider.Records)
                {
                    if (numberingSchemeOption.SelectedNumberingScheme == null ||
                        numberingSchemeOption.SelectedNumberingScheme.SchemeID != 0 ||
                        numberingSchemeOption.SelectedNumberingScheme.Name != Resource.IDS_RENAME_NUMBERING_SCHEME_PRESERVE_SCHEME || 
                        gridRecord.NumberingScheme == m_propetyProvider.NoneNumberingScheme)
                    {
                        // For example, prefix "A_", old name "Bracket" and suffix "_v" give
                        // "A_Bracket_v". Empty prefix and suffix reproduce the old name.
                        gridRecord.NewName = prefix + gridRecord.OldName + suffix;
                        if (numberingSchemeOption.IsIncrement)
                        {
                            // When incrementing is selected, the request wrapper works out the
                            // final name from the prefixed name.
                            gridRecord.NewName = RequestWrapper.IncrementFileNameRequestWrapper(gridRecord.NewName);
                        }
                        // Rewritten rows drop any scheme, so their names become typeable again.
                        gridRecord.NumberingScheme = m_propetyProvider.NoneNumberingScheme;
                    }
                }
            }
            this.m_enGridControl.EndUpdate();
        }

        /// <summary>
        /// Rows whose file cannot hold a part number keep their flag, whichever way the bulk action
        /// goes.
        /// </summary>
        private void CheckPartNumbers(bool updatePartNumber)
        {
            foreach (EnGridRecord gridRecord in m_propetyProvider.Records)
            {
                if (gridRecord.SupportsPartNumber)
                {
                    gridRecord.UpdatePartNumber = updatePartNumber;
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Makes the welcome label bold using a copy of the system icon title font, and sets the
        /// page title.
        /// </summary>
        private void InitObject()
        {
            Font baseFont = Connectivity.Common.SystemFonts.IconTitleFont;
            this.m_boldFont = FontUtils.CreateDerivativeFont(baseFont, baseFont.Style | FontStyle.Bold);
            this.m_welcomeLabel.Font = this.m_boldFont;
            this.Text = Resource.renameTitle;
        }

        /// <summary>
        /// Creates the provider once and reloads its records on every call, then hands them to the
        /// rename data for binding. The yes and no list is rebuilt each time.
        /// </summary>
        private void RefreshEnterNamesPanel()
        {
            if (this.m_propetyProvider == null)
            {
                this.m_propetyProvider = new RenameGenerateProvider(this);
            }
            this.m_propetyProvider.LoadRecords();
            this.m_renameData.UpdateGridData(this.m_gridDriver, this.m_propetyProvider);

            // only enable rename of part numbers if a file supporting such an operations
            // is found in the dataset
            m_updatePartNumberEditor.Enabled = m_propetyProvider.Records.Any(x => x.SupportsPartNumber);
            m_updatePartNumberEditor.Properties.Items.Clear();
            m_updatePartNumberEditor.Properties.Items.Add(Resource.IDS_RENAME_UPDATE_PARTNUMBER_YES);
            m_updatePartNumberEditor.Properties.Items.Add(Resource.IDS_RENAME_UPDATE_PARTNUMBER_NO);
        }

        /// <summary>
        /// Shows the collected restriction messages in a modal dialog and disposes it when it
        /// closes.
        /// </summary>
        private void ShowRestrictionDialog(ArrayList restrictionList)
        {
            using (RestrictionsDialog restrictionsDialog = new RestrictionsDialog(restrictionList))
            {
                restrictionsDialog.ItemsDisplay = true;
                string renameLabel = Resource.renameRestrictionTitle;
                string countInfo = Resource.renameFileRestrictionInfoPlural;
                string listingTitle = Resource.renameFileRestrictionListing;
                restrictionsDialog.SetMessagesExplicit(renameLabel, countInfo, string.Empty, listingTitle);
                restrictionsDialog.ShowDialog();
            }
        }

        #endregion Private Methods

        /// <summary>
        /// The combo works as an action picker: the choice applies to all supporting rows, and then
        /// the text goes back to the prompt.
        /// </summary>
        private void m_updatePartNumberEditor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_updatePartNumberEditor.SelectedItem.ToString() == Resource.IDS_RENAME_UPDATE_PARTNUMBER_YES)
            {
                this.CheckPartNumbers(true);
            }
            else if (m_updatePartNumberEditor.SelectedItem.ToString() == Resource.IDS_RENAME_UPDATE_PARTNUMBER_NO)
            {
                this.CheckPartNumbers(false);
            }
            m_updatePartNumberEditor.Text = Resource.IDS_RENAME_UPDATE_PARTNUMBER_TEXT;
        }

        private void m_wizard_CancelButtonEvent(object sender, EventArgs e)
        {
            // Removing a newly built delegate works because delegates for the same target and
            // method compare equal.
            this.m_wizard.Closed -= new EventHandler(this.m_wizard_CancelButtonEvent);
        }

        private void m_checkAllMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.CheckPartNumbers(true);
        }

        private void m_uncheckAllMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.CheckPartNumbers(false);
        }
        
        #region"IPage Methods"
        // Called when the user switches to a different page
        public bool OnNextButtonPressed(ThemedWizardDialog wizard)
        {
            // log it
            PerformanceLoggingUtil.LogPerformanceMessage("RenameWizard_FinishButtonClicked");

            // Detaches the Closed handler before validation, whatever the outcome.
            this.m_wizard.Closed -= new EventHandler(this.m_wizard_CancelButtonEvent);
            
            // One list gathers the restrictions from every check, so a single dialog can report
            // all of them.
            ArrayList phaseRestrictions = new ArrayList();
            //validate the edited names
            bool result = m_renameData.ValidateFileNames(ref phaseRestrictions);
            // Invalid typed names stop the page before any names are generated.
            if (!result)
            {
                ShowRestrictionDialog(phaseRestrictions);
                return false;
            }
            try
            {
                // Generation depends on whether the server requires unique file names. The grid is
                // refreshed only when the call reports that it generated names.
                bool uniqueFileNameRequired = RequestWrapper.GetUniqueFileNameRequiredRequestWrapper();
                if (m_renameData.GenerateNamesForRecordsWithSchema(uniqueFileNameRequired, true))
                {
                    m_enGridControl.RefreshDataSource();
                }
            }
            catch (Exception ex)
            {
                // A failure during generation is reported and keeps the user on this page.
                Library.ShowError(ex, null);
                return false;
            }

            // Check the results of the rename data
            bool uniqueNewNames = m_renameData.CheckForUniqueNewNames(ref phaseRestrictions);
            // Both uniqueness checks run before their results are combined, so the restriction
            // list holds problems from both.
            bool uniqueVaultNames = m_renameData.CheckForUniqueVaultNames(ref phaseRestrictions);

            result = uniqueNewNames & uniqueVaultNames;
			if (result)
			{
				// On success the page becomes a final state: Back and Next are hidden, and Cancel
				// turns into the OK button that accepts the dialog.
				wizard.BackButtonStyle.Visible = false;
				wizard.NextButtonStyle.Visible = false;
				wizard.AcceptButton = wizard.CancelButton;
				wizard.CancelButtonStyle.Text = Resource.renameOKButtonLabel;
				m_wizard.CancelButtonEvent -= new EventHandler(m_wizard_CancelButtonEvent);
			}
			else
			{
				// Duplicate names keep the user on this page and list the conflicts. The generated
				// names stay in the grid.
				ShowRestrictionDialog(phaseRestrictions);
			}
			// Set the dataModel on the wizard
			wizard.DataModel = m_renameData;

			// Tell the wizard as to whether to stay on the page
			return result;
        }

        // Called when the user go back to the previous page
        public bool OnBackButtonPressed(ThemedWizardDialog wizard)
        {
            // Puts the Next button label back to its standard text and always allows the move
            // back.
            wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;
            return true;
        }
       
        #endregion"IPage Methods"

      
        #region Dispose methods

        /// <summary>
        /// Disposes the designer component container when there is one, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Designer layout. Every control takes its text, position and size from the resource file.
        /// The grid view's column and footer menus and the group panel are turned off, and the
        /// button, combo and Load events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameWizardGenerateName));
            this.m_nextLabel = new System.Windows.Forms.Label();
            this.m_enGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_enGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_gridHeaderLabel = new System.Windows.Forms.Label();
            this.m_numberingSchemeBtn = new DevExpress.XtraEditors.SimpleButton();
            this.m_explainLabel = new System.Windows.Forms.Label();
            this.m_welcomeLabel = new System.Windows.Forms.Label();
            this.m_updatePartNumberEditor = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_updatePartNumberEditor.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_nextLabel
            // 
            resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
            this.m_nextLabel.Name = "m_nextLabel";
            // 
            // m_enGridControl
            // 
            resources.ApplyResources(this.m_enGridControl, "m_enGridControl");
            this.m_enGridControl.MainView = this.m_enGridView;
            this.m_enGridControl.Name = "m_enGridControl";
            this.m_enGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_enGridView});
            // 
            // m_enGridView
            // 
            resources.ApplyResources(this.m_enGridView, "m_enGridView");
            this.m_enGridView.GridControl = this.m_enGridControl;
            this.m_enGridView.Name = "m_enGridView";
            this.m_enGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_enGridView.OptionsMenu.EnableFooterMenu = false;
            this.m_enGridView.OptionsView.ShowGroupPanel = false;
            this.m_enGridView.OptionsView.ShowIndicator = false;
            // 
            // m_gridHeaderLabel
            // 
            resources.ApplyResources(this.m_gridHeaderLabel, "m_gridHeaderLabel");
            this.m_gridHeaderLabel.Name = "m_gridHeaderLabel";
            // 
            // m_numberingSchemeBtn
            // 
            resources.ApplyResources(this.m_numberingSchemeBtn, "m_numberingSchemeBtn");
            this.m_numberingSchemeBtn.Name = "m_numberingSchemeBtn";
            this.m_numberingSchemeBtn.Click += new System.EventHandler(this.m_numberingSchemeBtn_Click);
            // 
            // m_explainLabel
            // 
            resources.ApplyResources(this.m_explainLabel, "m_explainLabel");
            this.m_explainLabel.Name = "m_explainLabel";
            // 
            // m_welcomeLabel
            // 
            resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
            this.m_welcomeLabel.Name = "m_welcomeLabel";
            // 
            // m_updatePartNumberEditor
            // 
            resources.ApplyResources(this.m_updatePartNumberEditor, "m_updatePartNumberEditor");
            this.m_updatePartNumberEditor.Name = "m_updatePartNumberEditor";
            this.m_updatePartNumberEditor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_updatePartNumberEditor.Properties.Buttons"))))});
            this.m_updatePartNumberEditor.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_updatePartNumberEditor.SelectedIndexChanged += new System.EventHandler(this.m_updatePartNumberEditor_SelectedIndexChanged);
            // 
            // RenameWizardGenerateName
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_updatePartNumberEditor);
            this.Controls.Add(this.m_nextLabel);
            this.Controls.Add(this.m_enGridControl);
            this.Controls.Add(this.m_gridHeaderLabel);
            this.Controls.Add(this.m_numberingSchemeBtn);
            this.Controls.Add(this.m_explainLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "RenameWizardGenerateName";
            this.Load += new System.EventHandler(this.RenameWizardGenerateName_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_enGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_updatePartNumberEditor.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #region Private Members

        /// <summary>
        /// Set only by the constructor that takes the wizard. Load, the cancel handler and
        /// OnNextButtonPressed all dereference it.
        /// </summary>
        private ThemedWizardDialog m_wizard;
        /// <summary>
        /// The rename model taken from the wizard's DataModel and handed back to it when Next
        /// succeeds.
        /// </summary>
        private RenameData m_renameData;
        /// <summary>
        /// The bold font made in InitObject for the welcome label.
        /// </summary>
        private Font m_boldFont;

        /// <summary>
        /// Declared as the base GridDriver type but holds the GenerateNameGridDriver created in
        /// Load.
        /// </summary>
        private GridDriver m_gridDriver;
        /// <summary>
        /// Created lazily by RefreshEnterNamesPanel. It is null before the first load, and the
        /// button and bulk handlers dereference it.
        /// </summary>
        private RenameGenerateProvider m_propetyProvider;

        #endregion
        #region Controls

        /// <summary>
        /// The designer container released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_nextLabel;
        private DevExpress.XtraGrid.GridControl m_enGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_enGridView;
        private System.Windows.Forms.Label m_gridHeaderLabel;
        private DevExpress.XtraEditors.SimpleButton m_numberingSchemeBtn;
        private System.Windows.Forms.Label m_explainLabel;
        private System.Windows.Forms.Label m_welcomeLabel;
        /// <summary>
        /// The yes and no combo that sets or clears the part number flag on all supporting rows at
        /// once.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit m_updatePartNumberEditor;
        #endregion
    }
}
