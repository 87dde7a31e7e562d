/*
 * Builds its controls by hand in the constructor, loads the setting into them and wires each
 * checkbox to UpdateEnabled. The folder list box and m_setting.Folders are kept in step by index,
 * so adding and removing always touch both. OK copies the controls back into m_setting, turning
 * the extension text into a list of patterns, and then saves.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Administration dialog for unique file names: whether the vault requires them, and the
    /// folders and file extensions left out of the rule. It edits UniqueFileNameSetting, read
    /// when the dialog opens and saved on OK.
    /// </summary>
    public class UniqueFileNamesOptionsDialog : Form
    {
        /// <summary>
        /// Filled by Read in the constructor. When Read returns false the controls keep their blank
        /// defaults, and OK still writes them into this object and saves them.
        /// </summary>
        private readonly UniqueFileNameSetting m_setting = new UniqueFileNameSetting();
        private readonly CheckBox m_requireCheckBox;
        private readonly CheckBox m_foldersCheckBox;
        /// <summary>
        /// Item i shows the path of m_setting.Folders[i]; the remove and select code relies on this
        /// one-to-one order.
        /// </summary>
        private readonly ListBox m_foldersList;
        private readonly Button m_addFolderButton;
        private readonly Button m_removeFolderButton;
        private readonly CheckBox m_extensionsCheckBox;
        private readonly TextBox m_extensionsTextBox;
        private readonly Button m_okButton;
        private readonly Button m_cancelButton;

        public UniqueFileNamesOptionsDialog()
        {
            Text = GetText("uniqueFileNamesDialogTitle", "Unique File Names");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The controls below sit at fixed pixel positions inside this 460 by 360 client area,
            // so moving one means moving its neighbours by hand.
            ClientSize = new Size(460, 360);

            m_requireCheckBox = new CheckBox { Text = GetText("uniqueFileNamesRequire", "Require unique file names"), Location = new Point(12, 12), AutoSize = true };
            m_foldersCheckBox = new CheckBox { Text = GetText("uniqueFileNamesExcludeFolders", "Exclude these folders:"), Location = new Point(12, 42), AutoSize = true };
            m_foldersList = new ListBox { Location = new Point(30, 66), Size = new Size(320, 120) };
            m_addFolderButton = new Button { Text = "+", Image = DocImages.GetImage(DocImages.ImageIds16.Create), Location = new Point(360, 66), Size = new Size(30, 26) };
            m_removeFolderButton = new Button { Text = "-", Image = DocImages.GetImage(DocImages.ImageIds16.Delete), Location = new Point(360, 96), Size = new Size(30, 26) };
            m_extensionsCheckBox = new CheckBox { Text = GetText("uniqueFileNamesExcludeExtensions", "Exclude these file extensions (separated by ;):"), Location = new Point(12, 200), AutoSize = true };
            m_extensionsTextBox = new TextBox { Location = new Point(30, 224), Size = new Size(400, 22) };
            // Because these buttons carry a DialogResult, the form closes once their Click
            // handlers finish; OnOk can stop that by resetting DialogResult to None.
            m_okButton = new Button { Text = Resource.Ok, Location = new Point(292, 322), DialogResult = DialogResult.OK };
            m_cancelButton = new Button { Text = Resource.cancelButton, Location = new Point(373, 322), DialogResult = DialogResult.Cancel };

            m_addFolderButton.Click += OnAddFolder;
            m_removeFolderButton.Click += OnRemoveFolder;
            m_okButton.Click += OnOk;
            m_requireCheckBox.CheckedChanged += (s, e) => UpdateEnabled();
            m_foldersCheckBox.CheckedChanged += (s, e) => UpdateEnabled();
            m_extensionsCheckBox.CheckedChanged += (s, e) => UpdateEnabled();

            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
            Controls.AddRange(new Control[] { m_requireCheckBox, m_foldersCheckBox, m_foldersList, m_addFolderButton, m_removeFolderButton,
                m_extensionsCheckBox, m_extensionsTextBox, m_okButton, m_cancelButton });

            // This runs only after every control exists, because ShowSetting writes into them.
            // UpdateEnabled runs afterwards either way, so the enabled state matches the boxes as
            // loaded.
            if (m_setting.Read())
                ShowSetting();
            UpdateEnabled();
        }

        private static string GetText(string key, string fallback)
        {
            // A null or empty resource falls back to the text passed in; for example, a missing
            // "uniqueFileNamesDialogTitle" gives "Unique File Names".
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        private void ShowSetting()
        {
            m_requireCheckBox.Checked = m_setting.UniqueFileNameEnabled;
            m_foldersCheckBox.Checked = m_setting.AllowedFolderEnabled;
            m_extensionsCheckBox.Checked = m_setting.AllowedFileExtEnabled;
            // The list is cleared first so it holds exactly the setting's folders, in the same
            // order.
            m_foldersList.Items.Clear();
            foreach (GridControlFolder folder in m_setting.Folders)
                m_foldersList.Items.Add(folder.FolderPath);
            // Shown joined by ';', for example "*.txt;*.log"; OnOk splits this text again.
            m_extensionsTextBox.Text = string.Join(";", m_setting.FileExts);
        }

        /// <summary>
        /// The exclusions only matter while unique names are required.
        /// </summary>
        private void UpdateEnabled()
        {
            bool require = m_requireCheckBox.Checked;
            m_foldersCheckBox.Enabled = require;
            m_extensionsCheckBox.Enabled = require;
            // The folder controls need both boxes checked. With Require unchecked, everything
            // below it is disabled, whatever the other boxes say.
            bool folders = require && m_foldersCheckBox.Checked;
            m_foldersList.Enabled = folders;
            m_addFolderButton.Enabled = folders;
            m_removeFolderButton.Enabled = folders;
            m_extensionsTextBox.Enabled = require && m_extensionsCheckBox.Checked;
        }

        private void OnAddFolder(object sender, EventArgs e)
        {
            SelectVaultFolderSettings settings = new SelectVaultFolderSettings(ExplorerApp.Application.GetVdfConnection());
            settings.AllowNewFolderCreation = false;
            settings.InitialLevelsOfTreeExpansion = 1;
            SelectVaultFolderResults results = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.SelectVaultFolder(settings);
            // A null result means the picker was closed without a choice, so nothing changes.
            if (results == null)
                return;

            // A folder already listed is only selected again.
            GridControlFolder existing = m_setting.Folders.Find(f => f.FolderPath == results.SelectedFolderFullName);
            // Matched by exact, case-sensitive path string.
            if (existing == null)
            {
                // The folder is appended to both the setting and the list, which keeps their
                // indexes aligned.
                existing = new GridControlFolder((Autodesk.Connectivity.WebServices.Folder)results.SelectedFolder);
                m_setting.Folders.Add(existing);
                m_foldersList.Items.Add(existing.FolderPath);
            }
            // Selecting by the folder's index in the setting only works because the two
            // collections share the same order.
            m_foldersList.SelectedIndex = m_setting.Folders.IndexOf(existing);
        }

        private void OnRemoveFolder(object sender, EventArgs e)
        {
            int index = m_foldersList.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, so the button then does nothing.
            if (index < 0 || index >= m_setting.Folders.Count)
                return;
            m_setting.Folders.RemoveAt(index);
            m_foldersList.Items.RemoveAt(index);
        }

        /// <summary>
        /// Extensions are kept as "*.ext"; a save error is shown and keeps the dialog open.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            // The exclusion flags are saved as they are checked, even when Require is off and
            // their boxes are disabled.
            m_setting.UniqueFileNameEnabled = m_requireCheckBox.Checked;
            m_setting.AllowedFolderEnabled = m_foldersCheckBox.Checked;
            m_setting.AllowedFileExtEnabled = m_extensionsCheckBox.Checked;
            // Splits on ';', ',' or space and normalizes each entry: "txt" becomes "*.txt", ".log"
            // becomes "*.log", and "*.dat" stays as it is. Entries that differ only in case keep
            // the first one, so "TXT;.txt" saves only "*.TXT". Empty text saves an empty list.
            m_setting.FileExts = m_extensionsTextBox.Text
                .Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Select(x => x.StartsWith("*") ? x : (x.StartsWith(".") ? "*" + x : "*." + x))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            try
            {
                m_setting.Save();
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
                // Resetting to None keeps the form open so the values can be corrected and OK
                // pressed again; m_setting already holds the edited values.
                DialogResult = DialogResult.None;
            }
        }
    }
}
