/*
 * Builds a fixed-size dialog in code and waits for OK. OnOk trims the typed name and warns when it
 * is empty. Otherwise it passes the name to the view model's CreateCustomEntity. The form closes
 * with OK only when that call returns an object. An exception from the call is shown as an error,
 * and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Asks for the name of a new custom entity of a subtype and creates it through the view
    /// model. An empty name or a server refusal keeps the dialog open.
    /// </summary>
    public class AddCustomEntityForm : Form
    {
        private readonly AddCustomEntity m_viewModel;
        private readonly TextBox m_nameTextBox;

        public AddCustomEntityForm(AddCustomEntity viewModel)
        {
            m_viewModel = viewModel;
            Text = viewModel.Title;
            HelpButton = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 110);

            Label nameLabel = new Label { Text = Resource.IDS_GENERALTEB_PROPERTY_NAME, Location = new Point(12, 14), AutoSize = true };
            m_nameTextBox = new TextBox { Location = new Point(12, 36), Size = new Size(356, 22) };
            Button ok = new Button { Text = Resource.Ok, Location = new Point(212, 72) };
            // Only Cancel carries a DialogResult, so OK closes the form only when OnOk sets one.
            Button cancel = new Button { Text = Resource.cancelButton, Location = new Point(293, 72), DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;

            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { nameLabel, m_nameTextBox, ok, cancel });
        }

        private void OnOk(object sender, EventArgs e)
        {
            // A name of only spaces trims to empty and is refused, and the trimmed name is what
            // gets created.
            string name = m_nameTextBox.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(this, Resource.addCustomEntityInvalidName, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // A null result leaves DialogResult unset, so the dialog stays open and shows no
                // message of its own.
                if (m_viewModel.CreateCustomEntity(name) != null)
                    DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The error is reported and DialogResult is left unchanged, so the user can
                // correct the name and try again.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
            }
        }
    }
}
