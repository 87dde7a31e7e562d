/*
 * Lets an administrator switch automatic emptying of the vault trash bin on or off and choose how
 * many days items are kept, stored as a vault option. The constructor reads the stored value once
 * through ReadDays and derives the checkbox and day count from it. On OK the option is written
 * only if the chosen value differs from that stored value; a failed write resets DialogResult so
 * the form stays open.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Request.Vault.Request.Vault;

namespace Connectivity.Explorer.Document.Admin.Dialogs
{
    /// <summary>
    /// Dialog that sets whether the recycle bin empties itself and after how many days an item
    /// in it is deleted for good. The value is the vault option TrashBinAutoEmptyDays; 0 means
    /// the bin is only emptied by hand.
    /// </summary>
    public class ConfigureAutoEmptyTrashBinDialog : Form
    {
        /// <summary>
        /// Public so other code can read or write the same vault option; ReadDays and OnOkClick
        /// both use it.
        /// </summary>
        public const string AutoEmptyDaysOption = "TrashBinAutoEmptyDays";
        private const int MinDays = 1;
        /// <summary>
        /// Stored values above this are clamped when shown, because NumericUpDown rejects a Value
        /// outside Minimum..Maximum.
        /// </summary>
        private const int MaxDays = 3650;
        private const int DefaultDays = 30;

        private readonly CheckBox m_autoEmptyCheckBox;
        private readonly NumericUpDown m_days;
        private readonly Button m_okButton;
        private readonly Button m_cancelButton;
        /// <summary>
        /// Captured once at construction; OnOkClick compares the new value with it to skip writes
        /// that would change nothing.
        /// </summary>
        private readonly int m_storedDays;

        public ConfigureAutoEmptyTrashBinDialog()
        {
            Text = GetText("configureAutoEmptyTrashBinTitle", "Trash Bin");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 130);

            // Read before the controls are built, since the checkbox state and the shown day count
            // both come from it; an unset or unreadable option gives 0, so the box starts
            // unchecked.
            m_storedDays = ReadDays();

            m_autoEmptyCheckBox = new CheckBox();
            m_autoEmptyCheckBox.Text = GetText("configureAutoEmptyTrashBinCheck", "Empty the trash bin automatically");
            m_autoEmptyCheckBox.Location = new Point(12, 12);
            m_autoEmptyCheckBox.AutoSize = true;
            m_autoEmptyCheckBox.Checked = m_storedDays > 0;

            Label daysLabel = new Label();
            daysLabel.Text = GetText("configureAutoEmptyTrashBinDays", "Delete items older than (days):");
            daysLabel.Location = new Point(30, 46);
            daysLabel.AutoSize = true;

            m_days = new NumericUpDown();
            m_days.Minimum = MinDays;
            m_days.Maximum = MaxDays;
            m_days.Location = new Point(240, 44);
            m_days.Width = 80;
            // Example: stored 0 shows the default 30 with the spin box disabled; stored 5000 shows
            // 3650. Stored values that are positive are at least 1, so MinDays never needs a
            // clamp.
            m_days.Value = m_storedDays > 0 ? Math.Min(MaxDays, m_storedDays) : DefaultDays;
            m_days.Enabled = m_autoEmptyCheckBox.Checked;
            // Keeps the day count editable only while automatic emptying is checked; the unchecked
            // state is saved as 0 whatever the spin box holds.
            m_autoEmptyCheckBox.CheckedChanged += (s, e) => m_days.Enabled = m_autoEmptyCheckBox.Checked;

            m_okButton = new Button();
            m_okButton.Text = Resource.Ok;
            m_okButton.Location = new Point(212, 92);
            // The button's DialogResult closes the form after OnOkClick runs unless that handler
            // sets DialogResult back to None.
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Click += OnOkClick;

            m_cancelButton = new Button();
            m_cancelButton.Text = Resource.cancelButton;
            m_cancelButton.Location = new Point(293, 92);
            m_cancelButton.DialogResult = DialogResult.Cancel;

            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
            Controls.AddRange(new Control[] { m_autoEmptyCheckBox, daysLabel, m_days, m_okButton, m_cancelButton });
        }

        /// <summary>
        /// Days after which the bin drops an item; 0 when the option is unset or unreadable.
        /// </summary>
        public static int ReadDays()
        {
            try
            {
                // Any exception from building or running the request is swallowed below and the
                // method falls through to 0.
                GetVaultOption request = new GetVaultOption(ConnectionManager.Instance.Connection, AutoEmptyDaysOption);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                int days;
                // Text that is not an integer gives 0; a negative number such as "-3" is raised to
                // 0 by Math.Max.
                if (request.Result != null && int.TryParse(request.Result, NumberStyles.Integer, CultureInfo.InvariantCulture, out days))
                    return Math.Max(0, days);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Falls back to the built-in English text when the resource lookup returns null or an
        /// empty string.
        /// </summary>
        private static string GetText(string key, string fallback)
        {
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        /// <summary>
        /// Writes the option only when it changed; a failed write is shown and keeps the dialog open.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            // Example: box checked with 30 while 30 is stored writes nothing; unchecking with 30
            // stored writes "0".
            int days = m_autoEmptyCheckBox.Checked ? Convert.ToInt32(m_days.Value) : 0;
            if (days == m_storedDays)
                return;
            try
            {
                SetVaultOption request = new SetVaultOption(ConnectionManager.Instance.Connection, AutoEmptyDaysOption,
                    days.ToString(CultureInfo.InvariantCulture));
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
                // Cancels the close the OK button's DialogResult would cause, so the user can
                // correct and retry.
                DialogResult = DialogResult.None;
            }
        }
    }
}
