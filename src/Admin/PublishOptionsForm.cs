/*
 * Builds a dialog for viewing and editing publish options in a DevExpress vertical grid. The
 * constructor resets the client-side PublishOptionsManager against the current connection, reads
 * its options, and puts each one that implements IPublishOptionGuiPopulator and passes the
 * visibility checks into both m_options and the combo box. On Load, every property of every shown
 * option becomes one EditorRow whose Tag is its option; m_mapRowIndexToProp records which property
 * each row index edits, and the combo box selection decides which option's rows are visible. OK
 * writes changed row values back by invoking each property's named member through reflection, and
 * then caches the options string from the DWFLibrary manager. Reset copies default values into the
 * displayed option's rows, and the draw and tooltip handlers flag the log file path row when its
 * value is not a well-formed directory.
 */
namespace Connectivity.Explorer.Document.Admin
{
   using System;
   using System.Collections.Generic;       // For List<T> (version 3.0+)
   using System.ComponentModel;
   using System.Data;
   using System.Drawing;
   using System.Windows.Forms;
   using System.Reflection;                // For Reflection stuff.

   using DWFGenerator.DWFLibrary.Utils;
   using DevExpress.XtraEditors;
   using DevExpress.XtraEditors.Controls;
   using DevExpress.XtraEditors.Mask;
   using DevExpress.XtraVerticalGrid;
   using DevExpress.XtraVerticalGrid.Events;
   using DevExpress.XtraVerticalGrid.Rows;
   using DevExpress.Utils;
   using DevExpress.XtraEditors.Repository;

   using Autodesk.DataManagement.Client.Framework.Forms;
   using Autodesk.DataManagement.Client.Framework.Forms.Currency;
   using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

   using Connectivity.Application.VaultBase;
   using Connectivity.ClientShared.Doc.API.Options;
   using Connectivity.Common;
   using Connectivity.Common.Vault;
   using Connectivity.Explorer.Document;
   using Connectivity.Explorer.Framework;
   using Connectivity.Explorer.Framework.Icons;
   using Resource = Connectivity.Explorer.Document.Resource;

   /// <summary>
   /// The Options form displays all of our configurable options to the user, and provides 
   /// a means to change them all from one spot.  This is a good chance to learn as much as
   /// you want about the DevExpress VGridControl and Reflection classes.
   /// </summary>
    public class PublishOptionsForm : XtraExplorerDialog    
    {
      /// <summary>
      /// Options shown in the dialog, in the same order as the combo box items. It is filled by the
      /// constructor and read by Load, which must run after it.
      /// </summary>
      private List<IPublishOptionGuiPopulator> m_options;
      /// <summary>
      /// Maps a grid row index to the property that row edits. Every handler looks up rows by
      /// row.Index, so this relies on rows being added in order and never removed or reordered; an
      /// index with no entry throws KeyNotFoundException.
      /// </summary>
      Dictionary<int, PublishOptionProperty> m_mapRowIndexToProp = new Dictionary<int,PublishOptionProperty>();
      #region Windows Form Constructor
      public PublishOptionsForm()
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         string optionsXml = PublishOptionsCache.Instance.OptionsXml;
         Connectivity.ClientShared.Doc.API.Options.PublishOptionsManager manager = Connectivity.ClientShared.Doc.API.Options.PublishOptionsManager.Instance;
         manager.Reset(ConnectionManager.Instance.Connection); //important to reset the singleton object
         List<PublishOption> options = manager.ReadPublishOptions();
         m_options = new List<IPublishOptionGuiPopulator>(options.Count);

         // Revit2012Option entries are shown only when the current connection supports the
         // Manufacturing product.
         bool vaultMfg = VaultConnectionManager.IsProductSupported(ConnectionManager.Instance.Connection, VaultConnectionManager.VaultProducts.Manufacturing);

         foreach (PublishOption option in options)
         {
             IPublishOptionGuiPopulator gui = option as IPublishOptionGuiPopulator;
             // An option is shown only if it implements the populator interface, passes the Revit
             // check, and reports VisibleInGUI. For example, a Revit2012Option on a connection
             // without Manufacturing is dropped even when VisibleInGUI is true.
             bool showOption = gui != null && (!(option is Revit2012Option) || vaultMfg) && gui.VisibleInGUI;
             
             if (gui != null && showOption)
             {
                // The same object goes into both lists, so a combo item is reference-equal to the
                // Tag of its rows. The visibility handler and Load's initial visibility depend on
                // that equality.
                m_options.Add(option as  IPublishOptionGuiPopulator);
                m_comboBoxPublishOption.Properties.Items.Add(option);
             }
         }

         // With no shown options nothing is selected, and SelectedItem stays null.
         if (m_comboBoxPublishOption.Properties.Items.Count > 0)
         {
            // This raises SelectedValueChanged before the grid has any rows, so Load has to set
            // each row's first visibility itself.
            m_comboBoxPublishOption.SelectedIndex = 0;
         }

         // The tooltip controller gives ToolTipController_GetActiveObjectInfo a hook to explain an
         // invalid log file path when the mouse is over that row.
         m_vGridControl.ToolTipController = new DevExpress.Utils.ToolTipController();
         m_vGridControl.ToolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(ToolTipController_GetActiveObjectInfo);

         WinFormsTheme.Instance.ApplyThemeToForm(this);
      }
       #endregion

       /// <summary>
       /// Builds one grid row per property, option by option, and picks an editor from the
       /// property's DataType. A type not handled below gets a row with no value, and OK skips that
       /// row.
       /// </summary>
       private void PublishOptionsForm_Load(object sender, EventArgs e)
      {
         foreach (IPublishOptionGuiPopulator option in m_options)
         {
            EditorRow overrideSheetColorOption = null;
            EditorRow sheetColorOption = null;

            List<PublishOptionProperty> optionList = option.OptionList;
            foreach (PublishOptionProperty prop in optionList)
            {
               EditorRow row = new EditorRow();
               row.Properties.Caption = prop.Name;
               row.Tag = option;
               // Only direct enum types have Enum as their BaseType. The row stores the display
               // name, not the enum value. If no mapped value equals the current value, the row
               // value stays null, and OK skips null rows.
               if (prop.DataType.BaseType == typeof(Enum))
               {
                  RepositoryItemComboBox reposComboBox = new RepositoryItemComboBox();
                  reposComboBox.TextEditStyle = TextEditStyles.DisableTextEditor;
                  foreach (string name in prop.NameToValueMap.Keys)
                  {
                     reposComboBox.Items.Add(name);
                     if (prop.Value.Equals(prop.NameToValueMap[name]))
                     {
                        row.Properties.Value = name;
                     }
                  }

                  row.Properties.RowEdit = reposComboBox;
               }
               else if (prop.DataType == typeof(bool))
               {
                  RepositoryItemCheckEdit reposCheckBox = new RepositoryItemCheckEdit();
                  row.Properties.Value = Convert.ToBoolean(prop.Value);
                  row.Properties.RowEdit = reposCheckBox;

                  // The override checkbox row is remembered so that, after all of this option's
                  // rows exist, it can control the sheet color row.
                  if (prop.PropertyName == "set_OverrideSheetColor")
                  {
                     overrideSheetColorOption = row;
                  }
               }
               else if (prop.DataType == typeof(string))
               {
                  row.Properties.Value = prop.Value.ToString();
               }
               else if (prop.DataType == typeof(Color))
               {
                  RepositoryItemColorEdit reposColorPicker = new RepositoryItemColorEdit();
                  row.Properties.Value = (Color)prop.Value;
                  row.Properties.RowEdit = reposColorPicker;
                  if(prop.PropertyName == "set_SheetColor")
                  {
                     sheetColorOption = row;
                  }
               }
               else if (prop.DataType == typeof(int))
               {
                  RepositoryItemTextEdit reposTextEdit = new RepositoryItemTextEdit();
                  // The numeric mask limits typing to numbers. The value is still converted with
                  // Convert.ToInt32 when OK is pressed.
                  reposTextEdit.Mask.MaskType = MaskType.Numeric;
                  row.Properties.RowEdit = reposTextEdit;
                  row.Properties.Value = Convert.ToInt32(prop.Value);
               }

               // Only makes the one row visible for this option.
               // This is actually unnecessary because of the SelectedValueChanged event handler below.
               // but, it makes for a cleaner looking first show of the gridcontrol.
               row.Visible = (object)option == m_comboBoxPublishOption.SelectedItem;

               // Rows.Add returns the new row's index, and that index becomes the key used by OK,
               // Reset, drawing and tooltips.
               int rowIndex = m_vGridControl.Rows.Add(row);
               this.m_mapRowIndexToProp.Add(rowIndex, prop);

               row.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            }
			
			// Check assumes all rows for this option populated
            if (sheetColorOption != null && overrideSheetColorOption != null)
            {
               RepositoryItemCheckEdit editor = overrideSheetColorOption.Properties.RowEdit as RepositoryItemCheckEdit;
               if (editor != null)
               {
                  editor.EditValueChanging += new ChangingEventHandler(overrideSheetColorEditor_EditValueChanging);
                  // The sheet color row is stored on the checkbox's repository item so that the
                  // change handler can find it from the focused row.
                  editor.Tag = sheetColorOption; // Tie sheet color option to OverrideSheetColor to update enabled state on check change
                  // The sheet color row starts disabled unless override is already checked.
                  sheetColorOption.Enabled = Convert.ToBoolean(overrideSheetColorOption.Properties.Value);
               }
            }
         }
      }

      /// <summary>
      /// Fires while the checkbox is changing, so the sheet color row's enabled state follows the
      /// click at once. It uses the focused row because that row's RowEdit carries the linked sheet
      /// color row in its Tag.
      /// </summary>
      void overrideSheetColorEditor_EditValueChanging(object sender, ChangingEventArgs e)
      {
         EditorRow editorRow = m_vGridControl.FocusedRow as EditorRow;
         if (editorRow == null)
         {
            return;
         }

         EditorRow sheetColorOption = editorRow.Properties.RowEdit.Tag as EditorRow;
         if (sheetColorOption == null)
         {
            return;
         }

         // The new value is written to the row right away, because e.NewValue is not yet
         // committed. The enabled state is then derived from the row's updated value.
         editorRow.Properties.Value = e.NewValue;
         sheetColorOption.Enabled = Convert.ToBoolean(editorRow.Properties.Value);
      }

      /// <summary>
      /// This method iterates through each row in the GridControl, and if the value has been changed for that row
      /// it changes the value of the corresponding PublishOptionProperty on its option.
      /// The changed options are then saved.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void m_buttonOk_Click(object sender, EventArgs e)
      {
         // Set to false by an invalid log file path. This stops the options string from being
         // saved and keeps the dialog open.
         bool isValid = true;

         // Walks every row, hidden ones included, so edits made while other options were selected
         // are applied as well.
         foreach (EditorRow row in m_vGridControl.Rows)
         {
            if (row.Properties.Value != null)
            {
               PublishOptionProperty prop = m_mapRowIndexToProp[row.Index];
               IPublishOptionGuiPopulator option = row.Tag as IPublishOptionGuiPopulator;

               if (prop.DataType.BaseType == typeof(Enum))
               {
                  string value = row.Properties.Value.ToString();
                  if (prop.NameToValueMap.ContainsKey(value))
                  {
                     object newValue = prop.NameToValueMap[value];
                     if (!newValue.Equals(prop.Value))
                     {
                        // InvokeMethod calls the member whose name is PropertyName, for example a
                        // setter method name like set_OverrideSheetColor, with the new value as
                        // its only argument. NonPublic also lets non-public members be found.
                        option.GetType().InvokeMember(prop.PropertyName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, option, new Object[] { newValue });
                     }
                  }
               }
               else if (prop.DataType == typeof(bool))
               {
                  bool checkEditValue = Convert.ToBoolean(row.Properties.Value);
                  bool propValue = Convert.ToBoolean(prop.Value);
                  if (checkEditValue != propValue)
                  {
                     option.GetType().InvokeMember(prop.PropertyName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, option, new Object[] { checkEditValue });
                  }
               }
               else if (prop.DataType == typeof(string))
               {
                  string stringEditValue = row.Properties.Value.ToString();
                  string stringPropValue = prop.Value.ToString();
                  if (stringEditValue != stringPropValue)
                  {
                     // The name comparison ignores case. An empty path is accepted; only a
                     // non-empty path that is not a well-formed directory fails.
                     if (string.Compare(prop.PropertyName, "set_LogFilePath", true) == 0)
                     {
                        if (!DirectoryControl.IsWellFormedDirectoryURL(stringEditValue, true, false, true) && !StringUtils.IsNullOrEmpty(stringEditValue))
                        {
                           isValid = false;
                           // Selecting the failing option shows its rows, and the draw handler
                           // paints the bad path red. The break skips the remaining rows, but
                           // setters already invoked on earlier rows stay applied.
                           m_comboBoxPublishOption.SelectedItem = option;
                           break;
                        }
                     }

                     option.GetType().InvokeMember(prop.PropertyName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, option, new Object[] { stringEditValue });
                  }
               }
               else if (prop.DataType == typeof(Color))
               {
                  Color colorEditValue = (Color)row.Properties.Value;
                  Color colorPropValue = (Color)prop.Value;
                  if (colorEditValue != colorPropValue)
                  {
                     option.GetType().InvokeMember(prop.PropertyName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, option, new Object[] { colorEditValue });
                  }
               }
               else if (prop.DataType == typeof(int))
               {
                  int intEditValue = Convert.ToInt32(row.Properties.Value);
                  int intPropValue = Convert.ToInt32(prop.Value);
                  if (intEditValue != intPropValue)
                  {
                     option.GetType().InvokeMember(prop.PropertyName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, option, new Object[] { intEditValue });
                  }
               }

            }
         }

         if (!isValid)
         {
            Library.ShowError(Resource.InvalidLogFilePath, Resource.PublishOptionsTitle);
            // m_buttonOk has DialogResult.OK, so resetting it to None keeps the dialog open so the
            // user can correct the path.
            this.DialogResult = DialogResult.None;
         }
         else
         {
            // An empty string leaves the cache unchanged and shows an error, but the dialog still
            // closes with OK.
            string publishOptionsXml = DWFGenerator.DWFLibrary.Utils.PublishOptionsManager.Instance.GetPublishOptionsString();
            if (!string.IsNullOrEmpty(publishOptionsXml))
            {
               PublishOptionsCache.Instance.UpdateOptionsXml(publishOptionsXml);
            }
            else
            {
               Library.ShowError(Resource.UpdatingPublishOptionsFailed, Resource.PublishOptionsTitle);
            }
         }
      }

      /// <summary>
      /// This event handler makes only the set of rows selected by the the combobox visible
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void m_comboBoxPublishOption_SelectedValueChanged(object sender, EventArgs e)
      {
         // Shows only the rows whose Tag is the selected option object. A null selection leaves
         // visibility as it was.
         IPublishOptionGuiPopulator option = m_comboBoxPublishOption.SelectedItem as IPublishOptionGuiPopulator;
         if (option != null)
         {
            foreach (EditorRow row in m_vGridControl.Rows)
            {
               row.Visible = row.Tag == option;
            }
         }
      }

      private void m_vGridControl_CustomDrawRowHeaderCell(object sender, CustomDrawRowHeaderCellEventArgs e)
      {
         // For the Common option, every header is drawn bold. For the listed AutoCAD options, only
         // the IncludeModelSpace and IncludeLayouts headers are bold. For the Revit option, every
         // header is bold.
         PublishOption option = m_comboBoxPublishOption.SelectedItem as PublishOption;

         if (option.ID == "DwfOptions.AutoCAD.Common")
         {
            e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, FontStyle.Bold);
         }
         else if (option.ID == "DwfOptions.AutoCAD.Base" || option.ID == "DwfOptions.AutoCAD.Electrical" || option.ID == "DwfOptions.AutoCAD.Mechanical" || option.ID == "DwfOptions.AutoCAD.Civil3D")
         {
            // The property name is compared case-insensitively to pick the two headers drawn in
            // bold.
            PublishOptionProperty prop = m_mapRowIndexToProp[e.Row.Index];
            if ((string.Compare(prop.PropertyName, "set_IncludeModelSpace", true) == 0) || (string.Compare(prop.PropertyName, "set_IncludeLayouts", true) == 0))
            {
               e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, FontStyle.Bold);
            }
         }
         else if (option.ID == "DwfOptions.Revit.R2012")
         {
            e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, FontStyle.Bold);
         }
      }

       private void m_vGridControl_CustomDrawRowValueCell(object sender, CustomDrawRowValueCellEventArgs e)
       {
           // Paints the value of a non-empty, badly formed log file path red and bold. It uses the
           // same check as OK, so the user sees in advance which value OK will reject.
           PublishOptionProperty prop = m_mapRowIndexToProp[e.Row.Index];
           if (string.Compare(prop.PropertyName, "set_LogFilePath", true) == 0)
           {
               string path = e.Row.Properties.Value.ToString();
               if (!string.IsNullOrEmpty(path))
               {
                   if (!DirectoryControl.IsWellFormedDirectoryURL(path, true, false, true))
                   {
                       e.Appearance.ForeColor = Color.Red;
                       e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, FontStyle.Bold);
                   }
               }
           }
       }

       private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
       {
           // Hit-tests the mouse position. A tooltip is set only over the log file path row whose
           // non-empty value fails the directory check; otherwise e.Info stays unset and no
           // tooltip shows.
           VGridHitInfo info = m_vGridControl.CalcHitInfo(e.ControlMousePosition);
           if (info.Row != null)
           {
               PublishOptionProperty prop = m_mapRowIndexToProp[info.Row.Index];
               if (string.Compare(prop.PropertyName, "set_LogFilePath", true) == 0)
               {
                   string path = info.Row.Properties.Value.ToString();
                   if (!string.IsNullOrEmpty(path))
                   {
                       if (!DirectoryControl.IsWellFormedDirectoryURL(path, true, false, true))
                       {
                           e.Info = new ToolTipControlInfo(info.Row, Resource.InvalidLogFilePath);
                       }
                   }
               }
           }
       }

      /// <summary>
      /// This handler only resets the visible options, not all of the options.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void m_buttonReset_Click(object sender, EventArgs e)
      {
         // Nothing is reset unless the user answers Yes.
         DialogResult response = Library.ShowMessage(Resource.PublishOptionResetQuestion, ExplorerApp.Application.Title, ButtonConfiguration.YesNo);
         
         if (response == DialogResult.Yes)
         {
            try
            {
               PublishOption displayedOption = m_comboBoxPublishOption.SelectedItem as PublishOption;

               // Defaults are fetched by the displayed option's ID and indexed by PropertyName, so
               // each row can find its default through its own property name.
               PublishOption defaultOption = DWFGenerator.DWFLibrary.Utils.PublishOptionsManager.Instance.GetDefaultPublishOptions(displayedOption.ID);
               // The cast goes through object to reach the interface from the PublishOption
               // returned by GetDefaultPublishOptions.
               List<PublishOptionProperty> properties = ((IPublishOptionGuiPopulator)(object)defaultOption).OptionList;

               Dictionary<string, PublishOptionProperty> propertyDict = new Dictionary<string, PublishOptionProperty>(properties.Count);
               foreach (PublishOptionProperty prop in properties)
               {
                  // Indexer assignment means a duplicate property name keeps the last property
                  // instead of throwing.
                  propertyDict[prop.PropertyName] = prop;
               }

               foreach (EditorRow row in m_vGridControl.Rows)
               {
                  PublishOption path = row.Tag as PublishOption;
                  // Rows are matched by a case-insensitive ID comparison, not by object identity,
                  // so only the displayed option's rows are reset.
                  if (string.Compare(path.ID, displayedOption.ID, true) == 0)
                  {
                     string propName = this.m_mapRowIndexToProp[row.Index].PropertyName;
                     // A property with no default throws here. The catch below shows an error, and
                     // rows already reset keep their new values. Only row values change; the
                     // option objects are updated only when OK compares rows with them.
                     PublishOptionProperty defaultProp = propertyDict[propName];

                     if (defaultProp.DataType.BaseType == typeof(Enum))
                     {
                        foreach (string name in defaultProp.NameToValueMap.Keys)
                        {
                           // Sets the row to the display name whose mapped value equals the
                           // default value, the same lookup Load uses.
                           if (defaultProp.Value.Equals(defaultProp.NameToValueMap[name]))
                           {
                              row.Properties.Value = name;
                           }
                        }
                     }
                     else if (defaultProp.DataType == typeof(bool))
                     {
                        row.Properties.Value = Convert.ToBoolean(defaultProp.Value);
                     }
                     else if (defaultProp.DataType == typeof(string))
                     {
                        row.Properties.Value = defaultProp.Value.ToString();
                     }
                     else if (defaultProp.DataType == typeof(Color))
                     {
                        row.Properties.Value = (Color)defaultProp.Value;
                     }
                     else if (defaultProp.DataType == typeof(int))
                     {
                        row.Properties.Value = Convert.ToInt32(defaultProp.Value);
                     }
                  }
               }
            }
            catch
            {
               // Any failure while resetting is reported with a single error message, and the
               // dialog stays open.
               Library.ShowError(Resource.ResettingPublishOptionsFailed, Resource.PublishOptionsTitle);
            }
         }
      }
        
      private void m_buttonHelp_Click(object sender, EventArgs e)
      {
          // Opens help for this dialog through the base dialog's ShowHelp.
          ShowHelp();
      }

      #region Windows Form Designer generated code

      /// <summary>
      ///       Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing) 
      {
			// Disposes the designer component container when there is one, then lets the base
			// class release the form.
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
      }
		
      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PublishOptionsForm));
			this.m_comboBoxPublishOption = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_vGridControl = new DevExpress.XtraVerticalGrid.VGridControl();
			this.m_buttonHelp = new DevExpress.XtraEditors.SimpleButton();
			this.m_buttonCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_buttonOk = new DevExpress.XtraEditors.SimpleButton();
			this.m_application = new System.Windows.Forms.Label();
			this.m_buttonReset = new DevExpress.XtraEditors.SimpleButton();
			this.m_warning = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_comboBoxPublishOption.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_vGridControl)).BeginInit();
			this.SuspendLayout();
			// 
			// m_comboBoxPublishOption
			// 
			resources.ApplyResources(this.m_comboBoxPublishOption, "m_comboBoxPublishOption");
			this.m_comboBoxPublishOption.Name = "m_comboBoxPublishOption";
			this.m_comboBoxPublishOption.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_comboBoxPublishOption.Properties.Buttons")))),
            ((DevExpress.XtraEditors.Controls.EditorButton)(resources.GetObject("m_comboBoxPublishOption.Properties.Buttons1")))});
			this.m_comboBoxPublishOption.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.m_helpProviderDialog.SetShowHelp(this.m_comboBoxPublishOption, ((bool)(resources.GetObject("m_comboBoxPublishOption.ShowHelp"))));
			this.m_comboBoxPublishOption.SelectedValueChanged += new System.EventHandler(this.m_comboBoxPublishOption_SelectedValueChanged);
			// 
			// m_vGridControl
			// 
			resources.ApplyResources(this.m_vGridControl, "m_vGridControl");
			this.m_vGridControl.Name = "m_vGridControl";
			this.m_vGridControl.OptionsBehavior.ResizeRowHeaders = false;
			this.m_vGridControl.OptionsBehavior.UseTabKey = false;
			this.m_vGridControl.CustomDrawRowValueCell += new DevExpress.XtraVerticalGrid.Events.CustomDrawRowValueCellEventHandler(this.m_vGridControl_CustomDrawRowValueCell);
			this.m_vGridControl.CustomDrawRowHeaderCell += new DevExpress.XtraVerticalGrid.Events.CustomDrawRowHeaderCellEventHandler(this.m_vGridControl_CustomDrawRowHeaderCell);
			// 
			// m_buttonHelp
			// 
			resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
			this.m_buttonHelp.Name = "m_buttonHelp";
			this.m_helpProviderDialog.SetShowHelp(this.m_buttonHelp, ((bool)(resources.GetObject("m_buttonHelp.ShowHelp"))));
			this.m_buttonHelp.Click += new System.EventHandler(this.m_buttonHelp_Click);
			// 
			// m_buttonCancel
			// 
			resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
			this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_buttonCancel.Name = "m_buttonCancel";
			// 
			// m_buttonOk
			// 
			resources.ApplyResources(this.m_buttonOk, "m_buttonOk");
			this.m_buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_buttonOk.Name = "m_buttonOk";
			this.m_buttonOk.Click += new System.EventHandler(this.m_buttonOk_Click);
			// 
			// m_application
			// 
			resources.ApplyResources(this.m_application, "m_application");
			this.m_application.Name = "m_application";
			this.m_helpProviderDialog.SetShowHelp(this.m_application, ((bool)(resources.GetObject("m_application.ShowHelp"))));
			// 
			// m_buttonReset
			// 
			resources.ApplyResources(this.m_buttonReset, "m_buttonReset");
			this.m_buttonReset.Name = "m_buttonReset";
			this.m_buttonReset.Click += new System.EventHandler(this.m_buttonReset_Click);
			// 
			// m_warning
			// 
			resources.ApplyResources(this.m_warning, "m_warning");
			this.m_warning.Name = "m_warning";
			// 
			// PublishOptionsForm
			// 
			this.AcceptButton = this.m_buttonOk;
			this.Appearance.Options.UseFont = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_buttonCancel;
			this.Controls.Add(this.m_warning);
			this.Controls.Add(this.m_buttonReset);
			this.Controls.Add(this.m_application);
			this.Controls.Add(this.m_buttonOk);
			this.Controls.Add(this.m_buttonCancel);
			this.Controls.Add(this.m_buttonHelp);
			this.Controls.Add(this.m_vGridControl);
			this.Controls.Add(this.m_comboBoxPublishOption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.HelpKeyword = "ID_PublishOptions.htm";
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "PublishOptionsForm";
			this.PersistLocation = true;
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Load += new System.EventHandler(this.PublishOptionsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_comboBoxPublishOption.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_vGridControl)).EndInit();
			this.ResumeLayout(false);
      }
#endregion

      #region Member Variables

      private System.ComponentModel.IContainer components;
      private DevExpress.XtraEditors.ComboBoxEdit m_comboBoxPublishOption;
      /// <summary>
      /// Holds the rows of every shown option at once. The combo box selection only toggles their
      /// visibility, so row indexes remain stable while the dialog is open.
      /// </summary>
      private DevExpress.XtraVerticalGrid.VGridControl m_vGridControl;
      private DevExpress.XtraEditors.SimpleButton m_buttonHelp;
      private DevExpress.XtraEditors.SimpleButton m_buttonCancel;
      private DevExpress.XtraEditors.SimpleButton m_buttonOk;
      /// <summary>
      /// The label text and layout come from the form's resources through ApplyResources in
      /// InitializeComponent.
      /// </summary>
      private System.Windows.Forms.Label m_application;
      private DevExpress.XtraEditors.SimpleButton m_buttonReset;
      private System.Windows.Forms.Label m_warning;

      #endregion
   }
}
