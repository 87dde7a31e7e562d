/*
 * Dialog that creates or edits a file naming scheme made of a name, description, prefix, suffix,
 * starting number and digit count. The controller-taking constructor takes the controller's
 * selected scheme and clones it as a backup. OperationType must be set before the form loads,
 * because Load fills the fields only for EditScheme and otherwise seeds a zero start number and
 * the first digit-count choice. OK validates every field and marks each failing box with the error
 * provider and red text. Only when all checks pass does it write the values into the scheme and
 * pass it to the controller's AddScheme or UpdateScheme, while typing in a box clears that box's
 * mark.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.Admin
{
		public class EditFileNamingSchemeDialog : ExplorerDialog
		{
			private System.Windows.Forms.Label m_schemeNameLabel;
			private System.Windows.Forms.Label m_schemeDescrLabel;
			private System.Windows.Forms.Button m_okButton;
			private System.Windows.Forms.Button m_cancelButton;
			private System.Windows.Forms.Button m_helpButton;
			/// <summary>
			/// The controller's selected scheme, edited in place; in add mode it is replaced by the
			/// scheme AddScheme returns.
			/// </summary>
			private FileNamingScheme m_currentScheme;
			/// <summary>
			/// Clone taken at construction, used to copy values back on cancel and to detect on OK
			/// whether anything changed.
			/// </summary>
			private FileNamingScheme m_backupScheme;
			private System.Windows.Forms.TextBox m_nameTextEdit;
			private System.Windows.Forms.TextBox m_descTextEdit;
			private IEditFileNamingController m_controller;
			/// <summary>
			/// Chooses add or edit behavior in Load, OK, Cancel and the duplicate-name check; it
			/// defaults to AddScheme, the enum's first member.
			/// </summary>
			private OpType m_addOrEdit;
			private System.Windows.Forms.Label m_NumofDigitsLabel;
			private System.Windows.Forms.TextBox m_startNumberTextEdit;
			private System.Windows.Forms.ComboBox m_numOfDigitsComboBox;
			private System.Windows.Forms.Label m_startingNumberLabel;
			private System.Windows.Forms.ErrorProvider m_errorProvider;
			private System.Windows.Forms.TextBox m_suffixTextEdit;
			private System.Windows.Forms.TextBox m_prefixTextEdit;
			private System.Windows.Forms.Label m_schemeSuffixLabel;
			private System.Windows.Forms.Label m_schemePrefixLabel;
			/// <summary> 
			/// Required designer variable.
			/// </summary>
			private System.ComponentModel.Container components = null;
			/// <summary>
			/// Start number and digit count as shown when an existing scheme was loaded, compared
			/// as text on OK to see whether either changed; they stay empty in add mode.
			/// </summary>
			private string m_backupStartNumber = string.Empty;
			private string m_backupFieldLength = string.Empty;

			public enum OpType{AddScheme,EditScheme};
			
			/// <summary>
			/// Sets no controller or scheme; only the other constructor supplies them.
			/// </summary>
			public EditFileNamingSchemeDialog()
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
			}

			/// <summary>
			/// The controller must already have a selected scheme, even when adding, since it is
			/// cloned here and a null scheme would throw.
			/// </summary>
			public EditFileNamingSchemeDialog(IEditFileNamingController controller)
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				m_controller = controller;
				m_currentScheme = m_controller.SelectedScheme;
				m_backupScheme = (FileNamingScheme)m_currentScheme.Clone();
			}
	
			public OpType OperationType
			{
				set{m_addOrEdit = value;}
				get{return m_addOrEdit;}
			}

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			#region Windows Form Designer generated code
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
				this.components = new System.ComponentModel.Container();
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditFileNamingSchemeDialog));
				this.m_schemeNameLabel = new System.Windows.Forms.Label();
				this.m_nameTextEdit = new System.Windows.Forms.TextBox();
				this.m_schemeDescrLabel = new System.Windows.Forms.Label();
				this.m_descTextEdit = new System.Windows.Forms.TextBox();
				this.m_okButton = new System.Windows.Forms.Button();
				this.m_cancelButton = new System.Windows.Forms.Button();
				this.m_helpButton = new System.Windows.Forms.Button();
				this.m_startingNumberLabel = new System.Windows.Forms.Label();
				this.m_NumofDigitsLabel = new System.Windows.Forms.Label();
				this.m_startNumberTextEdit = new System.Windows.Forms.TextBox();
				this.m_numOfDigitsComboBox = new System.Windows.Forms.ComboBox();
				this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
				this.m_suffixTextEdit = new System.Windows.Forms.TextBox();
				this.m_prefixTextEdit = new System.Windows.Forms.TextBox();
				this.m_schemeSuffixLabel = new System.Windows.Forms.Label();
				this.m_schemePrefixLabel = new System.Windows.Forms.Label();
				((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
				this.SuspendLayout();
				// 
				// m_schemeNameLabel
				// 
				resources.ApplyResources(this.m_schemeNameLabel, "m_schemeNameLabel");
				this.m_schemeNameLabel.Name = "m_schemeNameLabel";
				this.m_helpProviderDialog.SetShowHelp(this.m_schemeNameLabel, ((bool)(resources.GetObject("m_schemeNameLabel.ShowHelp"))));
				// 
				// m_nameTextEdit
				// 
				resources.ApplyResources(this.m_nameTextEdit, "m_nameTextEdit");
				this.m_nameTextEdit.Name = "m_nameTextEdit";
				this.m_helpProviderDialog.SetShowHelp(this.m_nameTextEdit, ((bool)(resources.GetObject("m_nameTextEdit.ShowHelp"))));
				this.m_nameTextEdit.TextChanged += new System.EventHandler(this.m_nameTextEdit_TextChanged);
				// 
				// m_schemeDescrLabel
				// 
				resources.ApplyResources(this.m_schemeDescrLabel, "m_schemeDescrLabel");
				this.m_schemeDescrLabel.Name = "m_schemeDescrLabel";
				this.m_helpProviderDialog.SetShowHelp(this.m_schemeDescrLabel, ((bool)(resources.GetObject("m_schemeDescrLabel.ShowHelp"))));
				// 
				// m_descTextEdit
				// 
				resources.ApplyResources(this.m_descTextEdit, "m_descTextEdit");
				this.m_descTextEdit.Name = "m_descTextEdit";
				this.m_helpProviderDialog.SetShowHelp(this.m_descTextEdit, ((bool)(resources.GetObject("m_descTextEdit.ShowHelp"))));
				// 
				// m_okButton
				// 
				resources.ApplyResources(this.m_okButton, "m_okButton");
				this.m_okButton.Name = "m_okButton";
				this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
				this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
				// 
				// m_cancelButton
				// 
				this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
				this.m_cancelButton.Name = "m_cancelButton";
				this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
				this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
				// 
				// m_helpButton
				// 
				resources.ApplyResources(this.m_helpButton, "m_helpButton");
				this.m_helpButton.Name = "m_helpButton";
				this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
				this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
				// 
				// m_startingNumberLabel
				// 
				resources.ApplyResources(this.m_startingNumberLabel, "m_startingNumberLabel");
				this.m_startingNumberLabel.Name = "m_startingNumberLabel";
				this.m_helpProviderDialog.SetShowHelp(this.m_startingNumberLabel, ((bool)(resources.GetObject("m_startingNumberLabel.ShowHelp"))));
				// 
				// m_NumofDigitsLabel
				// 
				resources.ApplyResources(this.m_NumofDigitsLabel, "m_NumofDigitsLabel");
				this.m_NumofDigitsLabel.Name = "m_NumofDigitsLabel";
				this.m_helpProviderDialog.SetShowHelp(this.m_NumofDigitsLabel, ((bool)(resources.GetObject("m_NumofDigitsLabel.ShowHelp"))));
				// 
				// m_startNumberTextEdit
				// 
				resources.ApplyResources(this.m_startNumberTextEdit, "m_startNumberTextEdit");
				this.m_startNumberTextEdit.Name = "m_startNumberTextEdit";
				this.m_helpProviderDialog.SetShowHelp(this.m_startNumberTextEdit, ((bool)(resources.GetObject("m_startNumberTextEdit.ShowHelp"))));
				this.m_startNumberTextEdit.TextChanged += new System.EventHandler(this.m_startNumberTextEdit_TextChanged);
				// 
				// m_numOfDigitsComboBox
				// 
				this.m_numOfDigitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				resources.ApplyResources(this.m_numOfDigitsComboBox, "m_numOfDigitsComboBox");
				this.m_numOfDigitsComboBox.Items.AddRange(new object[] {
																																 resources.GetString("m_numOfDigitsComboBox.Items"),
																																 resources.GetString("m_numOfDigitsComboBox.Items1"),
																																 resources.GetString("m_numOfDigitsComboBox.Items2"),
																																 resources.GetString("m_numOfDigitsComboBox.Items3"),
																																 resources.GetString("m_numOfDigitsComboBox.Items4"),
																																 resources.GetString("m_numOfDigitsComboBox.Items5")});
				this.m_numOfDigitsComboBox.Name = "m_numOfDigitsComboBox";
				this.m_helpProviderDialog.SetShowHelp(this.m_numOfDigitsComboBox, ((bool)(resources.GetObject("m_numOfDigitsComboBox.ShowHelp"))));
				this.m_numOfDigitsComboBox.Sorted = true;
				// 
				// m_errorProvider
				// 
				this.m_errorProvider.ContainerControl = this;
				resources.ApplyResources(this.m_errorProvider, "m_errorProvider");
				// 
				// m_suffixTextEdit
				// 
				resources.ApplyResources(this.m_suffixTextEdit, "m_suffixTextEdit");
				this.m_suffixTextEdit.Name = "m_suffixTextEdit";
				this.m_helpProviderDialog.SetShowHelp(this.m_suffixTextEdit, ((bool)(resources.GetObject("m_suffixTextEdit.ShowHelp"))));
				this.m_suffixTextEdit.TextChanged += new System.EventHandler(this.m_suffixTextEdit_TextChanged);
				// 
				// m_prefixTextEdit
				// 
				resources.ApplyResources(this.m_prefixTextEdit, "m_prefixTextEdit");
				this.m_prefixTextEdit.Name = "m_prefixTextEdit";
				this.m_helpProviderDialog.SetShowHelp(this.m_prefixTextEdit, ((bool)(resources.GetObject("m_prefixTextEdit.ShowHelp"))));
				this.m_prefixTextEdit.TextChanged += new System.EventHandler(this.m_prefixTextEdit_TextChanged);
				// 
				// m_schemeSuffixLabel
				// 
				resources.ApplyResources(this.m_schemeSuffixLabel, "m_schemeSuffixLabel");
				this.m_schemeSuffixLabel.Name = "m_schemeSuffixLabel";
				this.m_helpProviderDialog.SetShowHelp(this.m_schemeSuffixLabel, ((bool)(resources.GetObject("m_schemeSuffixLabel.ShowHelp"))));
				// 
				// m_schemePrefixLabel
				// 
				resources.ApplyResources(this.m_schemePrefixLabel, "m_schemePrefixLabel");
				this.m_schemePrefixLabel.Name = "m_schemePrefixLabel";
				this.m_helpProviderDialog.SetShowHelp(this.m_schemePrefixLabel, ((bool)(resources.GetObject("m_schemePrefixLabel.ShowHelp"))));
				// 
				// EditFileNamingSchemeDialog
				// 
				this.AcceptButton = this.m_okButton;
				resources.ApplyResources(this, "$this");
				this.CancelButton = this.m_cancelButton;
				this.Controls.Add(this.m_suffixTextEdit);
				this.Controls.Add(this.m_prefixTextEdit);
				this.Controls.Add(this.m_schemeSuffixLabel);
				this.Controls.Add(this.m_schemePrefixLabel);
				this.Controls.Add(this.m_numOfDigitsComboBox);
				this.Controls.Add(this.m_startNumberTextEdit);
				this.Controls.Add(this.m_NumofDigitsLabel);
				this.Controls.Add(this.m_startingNumberLabel);
				this.Controls.Add(this.m_helpButton);
				this.Controls.Add(this.m_cancelButton);
				this.Controls.Add(this.m_okButton);
				this.Controls.Add(this.m_descTextEdit);
				this.Controls.Add(this.m_nameTextEdit);
				this.Controls.Add(this.m_schemeDescrLabel);
				this.Controls.Add(this.m_schemeNameLabel);
				this.HelpKeyword = "ID_EditCreateFileNamingScheme.htm";
				this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
				this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
				this.Name = "EditFileNamingSchemeDialog";
				this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
				this.Load += new System.EventHandler(this.EditFileNamingSchemeForm_Load);
				((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
				this.ResumeLayout(false);
				this.PerformLayout();

			}
			#endregion
	
			/// <summary>
			/// Every check runs before the early return, so all faulty boxes are flagged at once;
			/// the last failing box called Focus and keeps the caret.
			/// </summary>
			private void m_okButton_Click(object sender, System.EventArgs e)
			{
				bool errorFound = false;
				string openFailed = string.Empty;

				// An empty name after trimming is rejected first; the duplicate check runs only on
				// a non-empty name.
				string newName = m_nameTextEdit.Text.Trim();
				if (StringUtils.IsNullOrEmpty(newName)) 
				{
					openFailed = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_EMPTY_ERRTIP");
					SetErrorProperties(m_nameTextEdit,openFailed);
					m_nameTextEdit.ForeColor = System.Drawing.Color.Red;
					m_nameTextEdit.Focus();
					errorFound= true;
				}
				else if (IsDuplicateSchemeName(newName))
				{
					openFailed = Utilities.ResourceUtil.GetString("IDS_DUPLICATE_FILENAMINGSCHEME_ERRTIP");
					SetErrorProperties(m_nameTextEdit,openFailed);
					m_nameTextEdit.ForeColor = System.Drawing.Color.Red;
					m_nameTextEdit.Focus();
					errorFound= true;
				}
				
				
				// Characters Windows forbids in file names; the prefix and suffix are checked
				// against them.
				char[] IllegalChars = new char[] {'"','/','?','<','>','\\',':','*','|'};				
				
				// this is general check for both the prefix and suffix text edit controls
				if (m_prefixTextEdit.Text.IndexOfAny(IllegalChars) > -1)
				{
					openFailed = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_ILLEGAL_ERRTIP");
					SetErrorProperties(m_prefixTextEdit,openFailed);
					m_prefixTextEdit.ForeColor = System.Drawing.Color.Red;
					m_prefixTextEdit.Focus();
					errorFound= true;		
				}
				if (m_suffixTextEdit.Text.IndexOfAny(IllegalChars) > -1)
				{
					openFailed = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_ILLEGAL_ERRTIP");
					SetErrorProperties(m_suffixTextEdit,openFailed);
					m_suffixTextEdit.ForeColor = System.Drawing.Color.Red;
					m_suffixTextEdit.Focus();
					errorFound= true;
				}

				long startNumber = 0;
				int  numOfDigits = 0;
				// IsValidNumber accepts only text that converts to a non-negative 64-bit integer,
				// and the digit count is read only after it passes.
				bool isValidNumber = this.IsValidNumber(m_startNumberTextEdit.Text);

				if (!isValidNumber)
				{
					openFailed = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_INVALIDSTARTNUMBER_ERRTIP");
					SetErrorProperties(m_startNumberTextEdit,openFailed);
					m_startNumberTextEdit.ForeColor = System.Drawing.Color.Red;
					m_startNumberTextEdit.Focus();
					errorFound = true;
				}
				else
				{
					startNumber = System.Convert.ToInt64(m_startNumberTextEdit.Text);
					numOfDigits = System.Convert.ToInt32(m_numOfDigitsComboBox.Text);
				}

				// The start number must fit in the chosen digit count: start 12345 with 4 digits
				// gives a 5-character string and fails, while "0123" parses to 123 and fits.
				if (isValidNumber && 
					startNumber.ToString().Length > numOfDigits)
				{
					openFailed = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_LENGTH_ERRTIP");
					SetErrorProperties(m_startNumberTextEdit,openFailed);
					m_startNumberTextEdit.ForeColor = System.Drawing.Color.Red;
					m_startNumberTextEdit.Focus();
					errorFound= true;
				}

				if (errorFound)
				{
					return;
				}

				// Name and description lose surrounding spaces, the prefix only leading and the
				// suffix only trailing ones, so spaces that join them to the number survive.
				m_currentScheme.Name = m_nameTextEdit.Text.Trim();
				m_currentScheme.Description = m_descTextEdit.Text.Trim();
				m_currentScheme.Prefix = m_prefixTextEdit.Text.TrimStart(' ');
				m_currentScheme.Suffix = m_suffixTextEdit.Text.TrimEnd(' ');
				m_currentScheme.StartNumber = startNumber;
				m_currentScheme.FieldLength = numOfDigits;
				if (m_addOrEdit == OpType.AddScheme)
				{
					try
					{
						// The scheme returned by the controller replaces the edited one.
						m_currentScheme = m_controller.AddScheme(m_currentScheme);
					}
					catch(Exception ex)
					{
						string customErrorMessage = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_ERROR");
						string message = string.Empty;
						isValidNumber = IsValidNumber(ex.Message);
						if (isValidNumber)
						{
							int errorNo = System.Convert.ToInt32(ex.Message);
							CommonMessageBox.Show(ex);
						}
						else
						{
							CommonMessageBox.Show(ex); 
						}
						return;
					}
				}
				else
				{
					// Update is sent only when some field differs from what was loaded; names,
					// description, prefix and suffix compare case-sensitively, the two numbers as
					// their text. If nothing changed the dialog still closes with OK.
					try
					{
						//name/description/prefix/suffix/startNumber/fieldLength
						if (string.Compare(m_currentScheme.Name, m_backupScheme.Name, false)!= 0 ||
							string.Compare(m_currentScheme.Description, m_backupScheme.Description, false)!= 0|| 
							string.Compare(m_prefixTextEdit.Text, m_backupScheme.Prefix, false)!= 0 ||
							string.Compare(m_suffixTextEdit.Text, m_backupScheme.Suffix, false)!= 0 ||
							string.Compare(m_startNumberTextEdit.Text, m_backupStartNumber, true)!= 0 ||
							string.Compare(m_numOfDigitsComboBox.Text, m_backupFieldLength, true)!= 0
							)
							m_controller.SelectedScheme = m_controller.UpdateScheme(m_currentScheme);
					}
					catch(Exception ex)
					{
						// On failure the dialog stays open with the user's input.
						ShowErrorMessage(ex);
						return;
					}
				}
				this.DialogResult = DialogResult.OK;
				this.Close();
			}


		
			/// <summary>
			/// In edit mode copies the backup's name, id, prefix, suffix, default flag and
			/// description back into the shared scheme object before closing.
			/// </summary>
			private void m_cancelButton_Click(object sender, System.EventArgs e)
			{
				if (m_addOrEdit == OpType.EditScheme)
				{
					m_currentScheme.Name = m_backupScheme.Name;
					m_currentScheme.Id = m_backupScheme.Id;			
					m_currentScheme.Prefix	 = m_backupScheme.Prefix;
					m_currentScheme.Suffix = m_backupScheme.Suffix;
					m_currentScheme.IsDefault = m_backupScheme.IsDefault;
					m_currentScheme.Description = m_backupScheme.Description;
				}
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}

			/// <summary>
			/// A failure while filling the fields shows the error and closes the dialog with
			/// DialogResult.None.
			/// </summary>
			private void EditFileNamingSchemeForm_Load(object sender, System.EventArgs e)
			{
				try
				{
					if (m_addOrEdit == OpType.EditScheme)
					{
						m_nameTextEdit.Text = m_currentScheme.Name;
						m_descTextEdit.Text = m_currentScheme.Description; 
						m_startNumberTextEdit.Text = m_currentScheme.StartNumber.ToString();
						m_prefixTextEdit.Text = m_currentScheme.Prefix;
						m_suffixTextEdit.Text = m_currentScheme.Suffix;
						//start change scheme
						m_backupStartNumber = m_startNumberTextEdit.Text;
						// The text read back from the box is stored, so the OK comparison uses
						// what the box actually shows.
						m_numOfDigitsComboBox.Text = m_currentScheme.FieldLength.ToString();
						m_backupFieldLength = m_numOfDigitsComboBox.Text;
						//End
					}
					else
					{
						m_startNumberTextEdit.Text = "0";
						// Add mode starts at 0 with the first digit-count item; the list is
						// sorted, so that item is the first in sorted order.
						m_numOfDigitsComboBox.SelectedIndex = 0;
					}
				}
				catch(Exception ex)
				{
					ShowErrorMessage(ex);
					this.DialogResult = System.Windows.Forms.DialogResult.None;
					this.Close();
				}
			}


			private void m_helpButton_Click(object sender, System.EventArgs e)
			{
				this.ShowHelp();
			}


			/// <summary>
			/// Convert.ToInt64 throws on empty, non-numeric or overflowing text, which counts as
			/// invalid; negatives are rejected too, so "-5" fails and "007" passes.
			/// </summary>
			private bool IsValidNumber(string startingNumber)
			{
				long retVal = -1;
				try
				{
					retVal = System.Convert.ToInt64(startingNumber);
				}
				catch
				{
					return false;
				}
				
				return (retVal < 0) ?false:true;
			}

			/// <summary>
			/// In edit mode the scheme's own current name, in any letter case, is not a duplicate;
			/// otherwise any listed scheme with the same name ignoring case is.
			/// </summary>
			private bool IsDuplicateSchemeName(string schemeName)
			{
				bool retVal = false;

				if ((m_addOrEdit == OpType.EditScheme) && 
					(string.Compare(schemeName, m_controller.SelectedScheme.Name, true) == 0))
					return  retVal;

				foreach ( FileNamingScheme scheme in m_controller.SchemeList)
				{
					if(string.Compare(scheme.Name, schemeName, true) == 0)
					{
						retVal = true;
						break;
					}
				}

				return retVal ;
			}
			/// <summary>
			/// Attaches the tip to the box with its icon at the middle right; the blink style
			/// blinks only when the error text differs from the one already shown.
			/// </summary>
			private void SetErrorProperties(System.Windows.Forms.TextBox textEdit,string errTip)
			{
				m_errorProvider.SetError(textEdit,errTip);
				m_errorProvider.SetIconAlignment(textEdit,System.Windows.Forms.ErrorIconAlignment.MiddleRight);
				m_errorProvider.SetIconPadding(textEdit,1);
				m_errorProvider.BlinkRate = 50;
				m_errorProvider.BlinkStyle  = System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			}

			/// <summary>
			/// Editing the start number removes its error mark and red text; the three other
			/// TextChanged handlers do the same for their own boxes.
			/// </summary>
			private void m_startNumberTextEdit_TextChanged(object sender, System.EventArgs e)
			{
				m_errorProvider.SetError(m_startNumberTextEdit,null);
				m_startNumberTextEdit.ForeColor = System.Drawing.Color.Black;
			}

			/// <summary>
			/// Used by Load and the edit path of OK to report a failure through the common message
			/// box.
			/// </summary>
			private void ShowErrorMessage(System.Exception ex)
			{
				string customErrorMessage = Utilities.ResourceUtil.GetString("IDS_FILENAMINGSCHEME_ERROR");
				string message = string.Empty;
				if (IsValidNumber(ex.Message))
				{
					int errorNo = System.Convert.ToInt32(ex.Message);
					CommonMessageBox.Show(ex);
				}
				else
				{
					CommonMessageBox.Show(ex); 
				}
			}

			private void m_nameTextEdit_TextChanged(object sender, System.EventArgs e)
			{
				m_errorProvider.SetError(m_nameTextEdit,null);
				m_nameTextEdit.ForeColor = System.Drawing.Color.Black;
			}

			private void m_suffixTextEdit_TextChanged(object sender, System.EventArgs e)
			{
				m_errorProvider.SetError(m_suffixTextEdit,null);
				m_suffixTextEdit.ForeColor = System.Drawing.Color.Black;
			}

			private void m_prefixTextEdit_TextChanged(object sender, System.EventArgs e)
			{
				m_errorProvider.SetError(m_prefixTextEdit,null);
				m_prefixTextEdit.ForeColor = System.Drawing.Color.Black;
			}
	}
}
