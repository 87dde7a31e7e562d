/*
 * Lets the user edit rename options held by an INamingSchemeController: whether a file naming
 * scheme is used, which scheme is selected, the prefix, suffix and increment toggles, and the
 * default prefix and suffix texts. Init picks the mode from whether the item service proxy is
 * discovered. In PS mode it loads the schemes into the combo box and a parallel id list and reads
 * the stored choice from UseFileNamingScheme. In VE mode it hides the scheme controls and shrinks
 * the form. Each handler writes a control value into m_controller.Options and then UpdateDisplay
 * recomputes checked and enabled states. Apply and Revert call the controller's callbacks and, in
 * PS mode, store the choice back to UseFileNamingScheme.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Services.Document;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for NamingSchemeForm.
	/// </summary>
	public class NamingSchemeForm : ExplorerDialog
	{
        /// <summary>
        /// Set once in Init: PS when the item service proxy is discovered, otherwise VE. It decides
        /// whether the scheme controls are shown and whether Apply and Revert store settings.
        /// </summary>
        public enum progType	
		{
			VE,
			PS
		}      

		private System.Windows.Forms.CheckBox m_prefixCB;
		private System.Windows.Forms.CheckBox m_suffixCB;
		private System.Windows.Forms.CheckBox m_incrementCB;
		private System.Windows.Forms.CheckBox m_useSchemeCB;
		private System.Windows.Forms.TextBox m_prefixText;
		private System.Windows.Forms.TextBox m_suffixText;
		private System.Windows.Forms.Button m_applyBtn;
		private System.Windows.Forms.Button m_revertBtn;
		private System.Windows.Forms.Button m_closeBtn;
		private System.Windows.Forms.GroupBox m_defaultGroup;
		private System.Windows.Forms.ComboBox m_schemeComboBox;

        /// <summary>
        /// Holds the options being edited. Handlers write into its Options and UpdateDisplay reads
        /// them back.
        /// </summary>
        private INamingSchemeController m_controller;
		private System.Windows.Forms.Button m_helpBtn;
		private System.Windows.Forms.ToolTip m_toolTip;
		private System.ComponentModel.Container components;
        /// <summary>
        /// Scheme ids in the same order as the combo box items, so an id's index here is its combo
        /// index.
        /// </summary>
        private ArrayList m_schemeIds = new ArrayList();
        /// <summary>
        /// Stays -1 until Init finds schemes. It then holds the id of the last scheme flagged
        /// IsDefault, or the first scheme's id when none is flagged.
        /// </summary>
        private long m_defaultSchemeId = -1;
        /// <summary>
        /// Starting values that Revert copies back into the controller.
        /// </summary>
        private NamingSchemeOptions m_initSettings = new NamingSchemeOptions();
        private progType m_progVEOrPS = progType.PS;

        public NamingSchemeForm(INamingSchemeController controller)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            m_controller = controller;
            
			// Init must come after InitializeComponent and the controller assignment, because it
			// reads both.
			Init();
        }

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

		#region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NamingSchemeForm));
            this.m_prefixCB = new System.Windows.Forms.CheckBox();
            this.m_suffixCB = new System.Windows.Forms.CheckBox();
            this.m_incrementCB = new System.Windows.Forms.CheckBox();
            this.m_applyBtn = new System.Windows.Forms.Button();
            this.m_revertBtn = new System.Windows.Forms.Button();
            this.m_closeBtn = new System.Windows.Forms.Button();
            this.m_prefixText = new System.Windows.Forms.TextBox();
            this.m_suffixText = new System.Windows.Forms.TextBox();
            this.m_defaultGroup = new System.Windows.Forms.GroupBox();
            this.m_useSchemeCB = new System.Windows.Forms.CheckBox();
            this.m_schemeComboBox = new System.Windows.Forms.ComboBox();
            this.m_helpBtn = new System.Windows.Forms.Button();
            this.m_defaultGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_prefixCB
            // 
            resources.ApplyResources(this.m_prefixCB, "m_prefixCB");
            this.m_prefixCB.Name = "m_prefixCB";
            this.m_helpProviderDialog.SetShowHelp(this.m_prefixCB, ((bool)(resources.GetObject("m_prefixCB.ShowHelp"))));
            this.m_prefixCB.CheckedChanged += new System.EventHandler(this.m_prefixCB_CheckedChanged);
            // 
            // m_suffixCB
            // 
            resources.ApplyResources(this.m_suffixCB, "m_suffixCB");
            this.m_suffixCB.Name = "m_suffixCB";
            this.m_helpProviderDialog.SetShowHelp(this.m_suffixCB, ((bool)(resources.GetObject("m_suffixCB.ShowHelp"))));
            this.m_suffixCB.CheckedChanged += new System.EventHandler(this.m_suffixCB_CheckedChanged);
            // 
            // m_incrementCB
            // 
            resources.ApplyResources(this.m_incrementCB, "m_incrementCB");
            this.m_incrementCB.Name = "m_incrementCB";
            this.m_helpProviderDialog.SetShowHelp(this.m_incrementCB, ((bool)(resources.GetObject("m_incrementCB.ShowHelp"))));
            this.m_incrementCB.CheckedChanged += new System.EventHandler(this.m_incrementCB_CheckedChanged);
            // 
            // m_applyBtn
            // 
            resources.ApplyResources(this.m_applyBtn, "m_applyBtn");
            this.m_applyBtn.Name = "m_applyBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_applyBtn, ((bool)(resources.GetObject("m_applyBtn.ShowHelp"))));
            this.m_applyBtn.Click += new System.EventHandler(this.m_applyBtn_Click);
            // 
            // m_revertBtn
            // 
            resources.ApplyResources(this.m_revertBtn, "m_revertBtn");
            this.m_revertBtn.Name = "m_revertBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_revertBtn, ((bool)(resources.GetObject("m_revertBtn.ShowHelp"))));
            this.m_revertBtn.Click += new System.EventHandler(this.m_revertBtn_Click);
            // 
            // m_closeBtn
            // 
            resources.ApplyResources(this.m_closeBtn, "m_closeBtn");
            this.m_closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_closeBtn.Name = "m_closeBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_closeBtn, ((bool)(resources.GetObject("m_closeBtn.ShowHelp"))));
            this.m_closeBtn.Click += new System.EventHandler(this.m_closeBtn_Click);
            // 
            // m_prefixText
            // 
            resources.ApplyResources(this.m_prefixText, "m_prefixText");
            this.m_prefixText.Name = "m_prefixText";
            this.m_helpProviderDialog.SetShowHelp(this.m_prefixText, ((bool)(resources.GetObject("m_prefixText.ShowHelp"))));
            this.m_prefixText.TextChanged += new System.EventHandler(this.m_prefixText_TextChanged);
            // 
            // m_suffixText
            // 
            resources.ApplyResources(this.m_suffixText, "m_suffixText");
            this.m_suffixText.Name = "m_suffixText";
            this.m_helpProviderDialog.SetShowHelp(this.m_suffixText, ((bool)(resources.GetObject("m_suffixText.ShowHelp"))));
            this.m_suffixText.TextChanged += new System.EventHandler(this.m_suffixText_TextChanged);
            // 
            // m_defaultGroup
            // 
            this.m_defaultGroup.Controls.Add(this.m_prefixText);
            this.m_defaultGroup.Controls.Add(this.m_prefixCB);
            this.m_defaultGroup.Controls.Add(this.m_suffixCB);
            this.m_defaultGroup.Controls.Add(this.m_incrementCB);
            this.m_defaultGroup.Controls.Add(this.m_suffixText);
            resources.ApplyResources(this.m_defaultGroup, "m_defaultGroup");
            this.m_defaultGroup.Name = "m_defaultGroup";
            this.m_helpProviderDialog.SetShowHelp(this.m_defaultGroup, ((bool)(resources.GetObject("m_defaultGroup.ShowHelp"))));
            this.m_defaultGroup.TabStop = false;
            // 
            // m_useSchemeCB
            // 
            resources.ApplyResources(this.m_useSchemeCB, "m_useSchemeCB");
            this.m_useSchemeCB.Name = "m_useSchemeCB";
            this.m_helpProviderDialog.SetShowHelp(this.m_useSchemeCB, ((bool)(resources.GetObject("m_useSchemeCB.ShowHelp"))));
            this.m_useSchemeCB.CheckedChanged += new System.EventHandler(this.m_useSchemeCB_CheckedChanged);
            // 
            // m_schemeComboBox
            // 
            this.m_schemeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_schemeComboBox, "m_schemeComboBox");
            this.m_schemeComboBox.Name = "m_schemeComboBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_schemeComboBox, ((bool)(resources.GetObject("m_schemeComboBox.ShowHelp"))));
            this.m_schemeComboBox.MouseHover += new System.EventHandler(this.m_schemeComboBox_MouseHover);
            this.m_schemeComboBox.SelectedIndexChanged += new System.EventHandler(this.m_schemeComboBox_SelectedIndexChanged);
            // 
            // m_helpBtn
            // 
            resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
            this.m_helpBtn.Name = "m_helpBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpBtn, ((bool)(resources.GetObject("m_helpBtn.ShowHelp"))));
            this.m_helpBtn.Click += new System.EventHandler(this.m_helpBtn_Click);
            // 
            // NamingSchemeForm
            // 
            this.AcceptButton = this.m_applyBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_closeBtn;
            this.Controls.Add(this.m_defaultGroup);
            this.Controls.Add(this.m_helpBtn);
            this.Controls.Add(this.m_closeBtn);
            this.Controls.Add(this.m_revertBtn);
            this.Controls.Add(this.m_applyBtn);
            this.Controls.Add(this.m_useSchemeCB);
            this.Controls.Add(this.m_schemeComboBox);
            this.HelpKeyword = "ID_NamingScheme.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "NamingSchemeForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.m_defaultGroup.ResumeLayout(false);
            this.m_defaultGroup.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		private void Init()
		{						
			// PDM/VDS		- prog.PS			
			// VE			- prog.VE
			
			m_progVEOrPS = VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered(
				"Connectivity.Proxies.Item", 
				"Connectivity.Proxies.Item.ItemServiceMethods" ) ? progType.PS : progType.VE;

			// Both scheme controls are hidden in VE mode.
			m_useSchemeCB.Visible = m_schemeComboBox.Visible = (m_progVEOrPS == progType.VE) ? false : true;

			// VE, no scheme-related API discovered for setting initial values at start

			if ( m_progVEOrPS == progType.VE ) 				
			{
                // The snapshot and the live options are set together, so Revert restores the same
                // values.
                m_initSettings.UseScheme = m_controller.Options.UseScheme = false;
				m_initSettings.SelectedSchemeId = m_controller.Options.SelectedSchemeId = -1;
				// close the gap
				int nGap = m_applyBtn.Location.Y;
                // Moves the group up to the Apply button's Y and shrinks the form by the same
                // distance. For example, a group at Y=80 and a button at Y=20 take 60 off the
                // height and put the group at Y=20.
                Height -= (m_defaultGroup.Location.Y - nGap);
                m_defaultGroup.Location = new Point(m_defaultGroup.Location.X, nGap);
			}

			// PDM/VDS only - need naming schemes -----------
			if ( m_progVEOrPS == progType.PS ) 
			{
				// Default
				m_schemeComboBox.Items.Clear();
				// Cleared together so the id list keeps matching the combo box indexes.
				m_schemeIds.Clear();

                ArrayList schemes = m_controller.GetSchemes(false);
                                				
				// With no schemes, m_useSchemeCB is not enabled here; UpdateDisplay disables it
				// when the combo box is empty.
				if (schemes.Count > 0)
				{					
					// Default flagged that shown first
					m_defaultSchemeId = (schemes[0] as FileNamingScheme).Id;					
										
					for (int i=0; i < schemes.Count; i++)
					{
						// A later IsDefault scheme overrides an earlier one, so the last flagged
						// scheme wins.
						FileNamingScheme scheme = schemes[i] as FileNamingScheme;						
						if ( scheme.IsDefault )
							m_defaultSchemeId = scheme.Id;

						m_schemeComboBox.Items.Add(scheme);
						m_schemeIds.Add(scheme.Id);
					}
					m_useSchemeCB.Enabled = true;
				}

                // A stored value of 1 means use a scheme; any other value means don't.
                m_initSettings.UseScheme = m_controller.Options.UseScheme = UseFileNamingScheme.Instance.UseFileNameScheme == 1 ? true : false;
				m_initSettings.SelectedSchemeId = m_controller.Options.SelectedSchemeId = UseFileNamingScheme.Instance.SelectedSchemeId;
			
			}

            // Every time the form opens, prefix is on and suffix and increment are off, in both
            // modes; these three are not read from stored settings.
            m_initSettings.PrefixChecked = m_controller.Options.PrefixChecked = true;			
            m_initSettings.SuffixChecked = m_controller.Options.SuffixChecked = false;
			m_initSettings.IncrementChecked = m_controller.Options.IncrementChecked = false;

			// Setting Checked here raises the CheckedChanged handlers when a value changes. They
			// write the same value back and call UpdateDisplay again, which settles because the
			// values then match.
			UpdateDisplay();

			m_toolTip	= new ToolTip();
			// The delays are in milliseconds: the tip shows after one second and stays for five.
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 1000;
						
			m_applyBtn.Enabled = true;
			m_revertBtn.Enabled = true;		
		}

		private void UpdateDisplay()
		{									
            // While a scheme is used, the prefix, suffix and increment controls are disabled.
            // Otherwise each text box is enabled only when its check box is checked.
            m_useSchemeCB.Checked = m_schemeComboBox.Enabled = m_controller.Options.UseScheme;
			m_prefixText.Text = m_controller.DefaultPrefixText;
			m_suffixText.Text = m_controller.DefaultSuffixText;
			
            m_prefixText.Enabled = (m_controller.Options.UseScheme == true) ?
                false : (m_controller.Options.PrefixChecked == true) ? true : false;
            m_suffixText.Enabled = (m_controller.Options.UseScheme == true) ?
                false : (m_controller.Options.SuffixChecked == true) ? true : false;

            m_prefixCB.Enabled = m_suffixCB.Enabled = m_incrementCB.Enabled = (m_controller.Options.UseScheme == true) ? false : true;

            m_prefixCB.Checked = m_controller.Options.PrefixChecked;
			m_suffixCB.Checked = m_controller.Options.SuffixChecked;
            m_incrementCB.Checked = m_controller.Options.IncrementChecked;

            // With an empty combo box there is nothing to select, so the use-scheme box is cleared
            // and disabled before returning.
            if (m_schemeComboBox.Items.Count == 0)
            {
                m_useSchemeCB.Enabled = m_useSchemeCB.Checked = false;
                return;
            }

            // Conditional in here because, even if enabled by schemes, need to check Discovered on Methods
            // SelectedSchemeId was conditionally set, based on sources above
            if (m_schemeComboBox.Items.Count > 0)  
            {
                // Selects the saved id if it is listed, otherwise the default id. Setting
                // SelectedIndex raises SelectedIndexChanged, which writes the scheme back to the
                // controller.
                m_schemeComboBox.SelectedIndex = m_schemeIds.Contains(m_controller.Options.SelectedSchemeId) ?
                    m_schemeIds.IndexOf(m_controller.Options.SelectedSchemeId) : m_schemeIds.IndexOf(m_defaultSchemeId);
            }
		}

		private void m_applyBtn_Click(object sender, System.EventArgs e)
		{
            // Apply is a callback on the controller and may have no listener.
            if (m_controller.Apply != null)						
                m_controller.Apply(this.m_controller);
						
			if ( m_progVEOrPS == progType.PS )
			{
				PersistSettings(); // Scheme API
			}

			// Apply stays disabled until the next edit, while Revert stays available.
			m_applyBtn.Enabled = false;
			m_revertBtn.Enabled = true;
		}

		private void m_revertBtn_Click(object sender, System.EventArgs e)
		{			            
            m_controller.Options.UseScheme = m_initSettings.UseScheme;
            m_controller.Options.PrefixChecked = m_initSettings.PrefixChecked;
            m_controller.Options.SuffixChecked = m_initSettings.SuffixChecked;
            m_controller.Options.IncrementChecked = m_initSettings.IncrementChecked;

            m_controller.Options.SelectedSchemeId = m_initSettings.SelectedSchemeId;
            // Uses the same selection rule as UpdateDisplay. SelectedScheme is set here directly
            // because SelectedIndexChanged only fires when the index actually changes.
            m_schemeComboBox.SelectedIndex = m_schemeIds.Contains(m_controller.Options.SelectedSchemeId) ? 
				m_schemeIds.IndexOf(m_controller.Options.SelectedSchemeId) : m_schemeIds.IndexOf(m_defaultSchemeId);
            m_controller.SelectedScheme = m_schemeComboBox.SelectedItem as FileNamingScheme;
						
            if(m_controller.Revert != null)
                m_controller.Revert(m_controller);

			UpdateDisplay();
						
			// The restored state is stored too, so the snapshot also replaces any settings stored
			// by an earlier Apply.
			if ( m_progVEOrPS == progType.PS )
			{
				PersistSettings(); // Scheme API
			}

			m_applyBtn.Enabled = false;
			m_revertBtn.Enabled = false;
		}

		private void m_prefixCB_CheckedChanged(object sender, System.EventArgs e)
		{
            m_controller.Options.PrefixChecked = m_prefixCB.Checked;
			UpdateDisplay();

			m_applyBtn.Enabled = true;
		}

		private void m_suffixCB_CheckedChanged(object sender, System.EventArgs e)
		{
            m_controller.Options.SuffixChecked = m_suffixCB.Checked;
			UpdateDisplay();

			m_applyBtn.Enabled = true;
		}

		private void m_useSchemeCB_CheckedChanged(object sender, System.EventArgs e)
		{
            // Also records the current scheme's id, so the option id follows the combo box
            // whenever scheme use is toggled.
            m_controller.Options.UseScheme = m_useSchemeCB.Checked;
            if (m_controller.SelectedScheme != null)
                m_controller.Options.SelectedSchemeId = m_controller.SelectedScheme.Id;

			UpdateDisplay();

			m_applyBtn.Enabled = true;
		}

		private void m_prefixText_TextChanged(object sender, System.EventArgs e)
		{           
            // Edits are not recorded while a scheme is used. UpdateDisplay's own text assignments
            // also raise this handler.
            if (!m_controller.Options.UseScheme)
            {
				m_applyBtn.Enabled = true;
                m_controller.DefaultPrefixText = m_prefixText.Text;
            }
		}

		private void m_suffixText_TextChanged(object sender, System.EventArgs e)
		{          
            if (!m_controller.Options.UseScheme)
            {
				m_applyBtn.Enabled = true;
                m_controller.DefaultSuffixText = m_suffixText.Text;
            }
		}

		private void m_incrementCB_CheckedChanged(object sender, System.EventArgs e)
		{
            // UpdateDisplay is not needed here because the increment toggle affects no other
            // control.
            m_controller.Options.IncrementChecked = m_incrementCB.Checked;
			m_applyBtn.Enabled = true;
		}

		private void m_schemeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{			
			FileNamingScheme scheme = m_schemeComboBox.SelectedItem as FileNamingScheme;			
            m_controller.SelectedScheme = scheme;
            m_controller.Options.SelectedSchemeId = scheme.Id;
			m_applyBtn.Enabled = true;		
		}

		private void m_helpBtn_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}

		private void PersistSettings()
		{			
			// Taken from the check box, which UpdateDisplay keeps matching Options.UseScheme.
			UseFileNamingScheme.Instance.UseFileNameScheme = m_useSchemeCB.Checked ? 1 : 0;

            ArrayList schemes = m_controller.GetSchemes(false);

			// With no schemes left, the stored selection is reset to -1.
			if (schemes.Count < 1)
			{
				UseFileNamingScheme.Instance.SelectedSchemeId = -1;
				return;
			}
            
            // The scheme id is stored only while scheme use is on; otherwise the previously stored
            // id is kept.
            if (UseFileNamingScheme.Instance.UseFileNameScheme == 1)			
			{
				if (m_schemeComboBox.SelectedItem != null)
  				    UseFileNamingScheme.Instance.SelectedSchemeId = (int)(m_schemeComboBox.SelectedItem as FileNamingScheme).Id;
			}
		}

		/// <summary>
		/// Runs for the button and for Esc, since the button is the CancelButton; its DialogResult
		/// of Cancel then closes the form.
		/// </summary>
		private void m_closeBtn_Click(object sender, System.EventArgs e)
		{           
            // reset both prefix and suffix
            m_controller.DefaultPrefixText = Utilities.ResourceUtil.GetString("renameDefaultNamePrefix");
            m_controller.DefaultSuffixText = string.Empty;
		}

		private void m_schemeComboBox_MouseHover(object sender, System.EventArgs e)
		{
			// Shows the selected scheme's description as the combo box tooltip; nothing is set
			// when no scheme is selected.
			FileNamingScheme scheme = m_schemeComboBox.SelectedItem as FileNamingScheme;
			if (scheme != null)
				m_toolTip.SetToolTip( m_schemeComboBox, scheme.Description);
		}
	}
}
