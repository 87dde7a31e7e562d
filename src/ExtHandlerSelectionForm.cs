using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Connectivity.Common;
using Connectivity.Utilities;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// ExtHandlerSelectionForm provides a user interface for the extension handler selection form
	/// allowing the user to specify which application to launch on installed.
	/// </summary>
	public class ExtHandlerSelectionForm : Connectivity.Explorer.Framework.ExplorerDialog
	{
		/// <summary>
		/// One category holds every remembered choice; the mode prefix plus extension keeps Edit
		/// and View choices for the same type apart.
		/// </summary>
		private const string PREFERENCE_CATEGORY = "ExtHandler Dialog Preferences";

        /// <summary>Preference name for edit file type. Pref name is PREFERENCE_NAME_EDIT + extension</summary>
		private const string PREFERENCE_NAME_EDIT = "Edit";

        /// <summary>Preference name for view file type. Pref name is PREFERENCE_NAME_VIEW + extension</summary>
		private const string PREFERENCE_NAME_VIEW = "View";

		private ExtHandlerSelectionFormMode m_mode;
		private string[] m_radioButtonValues;
		private string m_fileExtension;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button m_btnOk;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.CheckBox m_dontShowAgainCheckBox1;
		private System.Windows.Forms.Label m_lblMessage;
		private System.Windows.Forms.Panel m_radioButtonPanel;


		/// <summary>
		/// Serves as both the height of each radio button and the amount the form grows per extra
		/// button.
		/// </summary>
		private int m_heightIncrementValue = 20;
		private int m_radioButtonNumber = 1;

		/// <summary>
		/// Controls must exist before the strings and radio buttons are set, so InitializeComponent
		/// runs first; a null values array throws in the loop.
		/// </summary>
		public ExtHandlerSelectionForm (ExtHandlerSelectionFormMode mode, string[] values, string extension)
		{
			m_fileExtension = extension;
			m_mode = mode;
			m_radioButtonValues = values;
			InitializeComponent();
			SetFormStringsBasedOnMode();
			foreach(string val in m_radioButtonValues)
				AddRadioButton(val);
		}

		#region Public Properties

		/// <summary>Gets the preference category embedded in this class that is used when retrieving or setting
		/// the recall choice preference.</summary>
		/// <value>
		/// <c>string</c> containing the preference category to use.
		/// </value>
		public string PreferenceCategory
		{
			get
			{
				return PREFERENCE_CATEGORY;
			}
		}

        /// <summary>Gets the explorer preference name to use for the recall preference, based on the currently
        /// assigned <see cref="ExtHandlerSelectionFormMode">mode</see>.</summary>
        /// <value><c>string</c></value>
		public string PreferenceName
		{
			get
			{
				switch(m_mode)
				{
					case ExtHandlerSelectionFormMode.Edit:
						return PREFERENCE_NAME_EDIT + m_fileExtension;

					case ExtHandlerSelectionFormMode.View:
						return PREFERENCE_NAME_VIEW + m_fileExtension;

					default:
						// Any other mode has no preference name, so callers must handle null.
						return null;
				}
			}
		}
		#endregion //Public Properties

		#region Private Methods
		
		private void SetFormStringsBasedOnMode()
		{
			switch(m_mode)
			{
				case ExtHandlerSelectionFormMode.Edit:
					this.Text = ResourceUtil.GetString("extHandlerSelectEditTitle");
					m_lblMessage.Text = ResourceUtil.GetString("extHandlerSelectEditMessage");
					m_dontShowAgainCheckBox1.Text = ResourceUtil.GetString("extHandlerSelectEditRecallPref");
					break;

				case ExtHandlerSelectionFormMode.View:
					this.Text = ResourceUtil.GetString("extHandlerSelectViewTitle");
					m_lblMessage.Text = ResourceUtil.GetString("extHandlerSelectViewMessage");
					m_dontShowAgainCheckBox1.Text = ResourceUtil.GetString("extHandlerSelectViewRecallPref");
					break;

				default:
					this.Text = ResourceUtil.GetString("extHandlerSelectUnknown");
					m_lblMessage.Text = ResourceUtil.GetString("extHandlerSelectUnknown");
					m_dontShowAgainCheckBox1.Text = ResourceUtil.GetString("extHandlerSelectUnknown");
					break;
			}
		}

		/// <summary>
		/// Buttons stack from the top of the panel; with a height of 20 the third one sits at y =
		/// 40 and the form has grown by 40.
		/// </summary>
		private void AddRadioButton(string radioValue)
		{
			//change the height of the form, making space if this not the first radiobutton
			if ( m_radioButtonNumber > 1)
			{
				Size formSize = this.Size;
				formSize.Height = formSize.Height + m_heightIncrementValue;
				this.Size = formSize;
			}

            // Add new radiobutton
			RadioButton checkBox = new RadioButton();
			// The first button starts checked so the OK handler and the two lookup methods always
			// find a selection when at least one value was given.
			if (m_radioButtonNumber == 1)
			{
				checkBox.Checked = true;
			}
            checkBox.Text = radioValue;
			checkBox.Size = new System.Drawing.Size(300,m_heightIncrementValue);
			// Uses the counter before incrementing, so the first button lands at y = 0.
			checkBox.Location = new System.Drawing.Point(0, m_heightIncrementValue * m_radioButtonNumber++ - m_heightIncrementValue);
			m_radioButtonPanel.Controls.Add(checkBox);
		}

		private void m_btnOkClick(object sender, System.EventArgs e)
		{
			// The choice is saved only when the recall box is ticked; OK always closes with
			// DialogResult.OK either way.
			if (m_dontShowAgainCheckBox1.Checked)
			{
				string pref = null;
				// Set the preferences
				string fileExtFileType = this.GetSelectedRadioButtonValue();

				switch(m_mode)
				{
					case ExtHandlerSelectionFormMode.Edit:
						pref = PREFERENCE_NAME_EDIT + m_fileExtension;
						break;

					case ExtHandlerSelectionFormMode.View:
						pref = PREFERENCE_NAME_VIEW + m_fileExtension;
						break;

					default:
						pref = null;
						break;
				}

				GlobalPreferences preferences = ExplorerApp.GlobalPreferences;
				// With an unknown mode the preference name passed here is null.
				preferences.Set(PREFERENCE_CATEGORY, pref, fileExtFileType);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_btnCancelClick(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Find the radiobutton in the panel that was checked.
		/// Throws an exception if no radiobutton is selected.
		/// </summary>
		public int GetSelectedRadioButtonLocation()
		{
			IList panelControls = m_radioButtonPanel.Controls;
			for(int i = 0; i<panelControls.Count ; i++ )
			{
				// Assumes the panel holds nothing but radio buttons; any other control makes the
				// cast throw.
				RadioButton checkBox = (RadioButton) panelControls[i];
				if (checkBox.Checked == true)
				{
					// The index matches the order of the values passed to the constructor, since
					// buttons are added in that order.
					return i;
				}
			}
			throw new Exception("No Radio Button Selected");
		}

		/// <summary>
		/// Returns the string value of the selected radio button
		/// Throws an exception if no radiobutton is checked.
		/// </summary>
		public string GetSelectedRadioButtonValue()
		{
			IList panelControls = m_radioButtonPanel.Controls;
			for(int i = 0; i<panelControls.Count ; i++ )
			{
				RadioButton checkBox = (RadioButton) panelControls[i];
				if (checkBox.Checked == true)
				{
					return checkBox.Text;
				}
			}
			throw new Exception("No Radio Button Selected");
		}
		#endregion

        #region Designer Generated Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtHandlerSelectionForm));
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_dontShowAgainCheckBox1 = new System.Windows.Forms.CheckBox();
            this.m_lblMessage = new System.Windows.Forms.Label();
            this.m_radioButtonPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOkClick);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancelClick);
            // 
            // m_dontShowAgainCheckBox1
            // 
            resources.ApplyResources(this.m_dontShowAgainCheckBox1, "m_dontShowAgainCheckBox1");
            this.m_dontShowAgainCheckBox1.Name = "m_dontShowAgainCheckBox1";
            this.m_dontShowAgainCheckBox1.UseVisualStyleBackColor = true;
            // 
            // m_lblMessage
            // 
            resources.ApplyResources(this.m_lblMessage, "m_lblMessage");
            this.m_lblMessage.Name = "m_lblMessage";
            // 
            // m_radioButtonPanel
            // 
            resources.ApplyResources(this.m_radioButtonPanel, "m_radioButtonPanel");
            this.m_radioButtonPanel.Name = "m_radioButtonPanel";
            // 
            // ExtHandlerSelectionForm
            // 
            this.AcceptButton = this.m_btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_radioButtonPanel);
            this.Controls.Add(this.m_lblMessage);
            this.Controls.Add(this.m_dontShowAgainCheckBox1);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ExtHandlerSelectionForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
