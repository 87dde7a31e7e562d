/*
 * Modal dialog, built entirely in code, where the user picks one of four fixed package types and a
 * destination plug-in, shown by its DisplayName. Choosing a destination applies that plug-in's
 * hierarchy settings to the view model. The Settings button runs a delegate taken from the
 * extension handler, or from the view model when there is no handler. OK writes the package type
 * into the view model and closes the dialog only when both choices are made. The caller then reads
 * Destination.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Pack and Go's choices: the package type, the destination (by its display name) and the
    /// relationship settings, then OK or Cancel.
    /// </summary>
    public class PackAndGoForm : Form
    {
        /// <summary>
        /// Sets the order in which the package types appear in the list.
        /// </summary>
        private static readonly PackageEnum[] s_packageTypes = { PackageEnum.Zip, PackageEnum.Unzipped, PackageEnum.DWF, PackageEnum.DWFx };
        private readonly IPackAndGo m_viewModel;
        private readonly SettingsButtonClickedDelegate m_settingsClicked;
        private readonly ComboBox m_packageTypeComboBox;
        private readonly ComboBox m_destinationComboBox;

        /// <summary>
        /// A handler, where one is given (a label's), names the dialog and gives the settings.
        /// </summary>
        public PackAndGoForm(IPackAndGo viewModel, IPackAndGoExtensionHandler handler, List<IPackAndGoSendToPlugin> destinations, IPackAndGoSendToPlugin destination)
        {
            m_viewModel = viewModel;
            // A handler's settings method always wins. Without a handler, the view model's is used
            // only when IsSettingsButtonVisible is true; otherwise the delegate stays null and the
            // button is disabled.
            m_settingsClicked = handler != null ? handler.GetSettingsButtonClickedMethod() : viewModel.IsSettingsButtonVisible ? viewModel.GetSettingsButtonClickedMethod() : null;
            Text = handler != null ? handler.DisplayTitle : viewModel.DisplayTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 140);

            Label typeLabel = new Label { Text = Utilities.ResourceUtil.GetString("packAndGoPackageTypeLabel"), Location = new Point(12, 15), AutoSize = true };
            m_packageTypeComboBox = new ComboBox { Name = "m_packageTypeComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 12), Size = new Size(238, 22) };
            m_packageTypeComboBox.Items.AddRange(s_packageTypes.Cast<object>().ToArray());
            // Preselects the view model's current type; while no type is selected, OK does
            // nothing.
            m_packageTypeComboBox.SelectedItem = viewModel.PackageType;
            Label destinationLabel = new Label { Text = Utilities.ResourceUtil.GetString("packAndGoDestinationLabel"), Location = new Point(12, 47), AutoSize = true };
            m_destinationComboBox = new ComboBox { Name = "m_destinationComboBox", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DisplayName", Location = new Point(130, 44), Size = new Size(238, 22) };
            m_destinationComboBox.Items.AddRange(destinations.Cast<object>().ToArray());
            // The picked destination's settings are the defaults the Settings dialog starts from (saved choices win).
            m_destinationComboBox.SelectedIndexChanged += (s, e) => viewModel.ConfigureVaultFileHierarchy(Destination.VaultHierachySettings);
            m_destinationComboBox.SelectedItem = destination;
            // Enabled only with a delegate and, when a handler is given, only if the handler
            // reports the button as enabled.
            Button settings = new Button { Name = "m_settingsButton", Text = Utilities.ResourceUtil.GetString("packAndGoSettingsButton"), Location = new Point(12, 100), Size = new Size(90, 26), Enabled = m_settingsClicked != null && (handler == null || handler.GetSettingButtonEnabledState()) };
            // The button is disabled whenever the delegate is null, so a click never invokes a
            // null delegate.
            settings.Click += (s, e) => m_settingsClicked();
            // OK has no DialogResult of its own; only OnOk sets one, so the dialog closes only
            // after its checks pass.
            Button ok = new Button { Name = "m_okButton", Text = Resource.Ok, Location = new Point(212, 100) };
            Button cancel = new Button { Name = "m_cancelButton", Text = Resource.cancelButton, Location = new Point(293, 100), DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;

            // Enter triggers OK and Escape triggers Cancel, which closes with DialogResult.Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { typeLabel, m_packageTypeComboBox, destinationLabel, m_destinationComboBox, settings, ok, cancel });
        }

        /// <summary>
        /// The destination picked; the view model keeps the package type.
        /// </summary>
        public IPackAndGoSendToPlugin Destination
        {
            // Null while nothing is selected.
            get { return m_destinationComboBox.SelectedItem as IPackAndGoSendToPlugin; }
        }

        private void OnOk(object sender, EventArgs e)
        {
            // With no type or no destination, the click is ignored and the dialog stays open.
            if (m_packageTypeComboBox.SelectedItem == null || Destination == null)
                return;
            // Only the package type goes into the view model; the caller reads the destination
            // from Destination.
            m_viewModel.PackageType = (PackageEnum)m_packageTypeComboBox.SelectedItem;
            DialogResult = DialogResult.OK;
        }
    }
}
