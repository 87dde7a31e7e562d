/*
 * On OK, the dialog trims and checks the typed name and sends one UpdateCustomEntityProperties
 * request that sets the Name property. It then checks the per-property results and fetches the
 * entity again by its persistable id to fill NewEntity. The form stays open after an empty name, a
 * reported failure or an exception. It closes with OK when the name is unchanged or the update
 * succeeds, and with Cancel through the cancel button's DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Request.Foundation.Currency;
using CustomEntity = Connectivity.Services.Document.CustomEntity;
using UpdateCustomEntityProperties = Connectivity.Request.Document.Request.CustomEntity.UpdateCustomEntityProperties;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Renames a custom entity: asks for the new name (the current one preselected) and writes it
    /// as the entity's Name property. NewEntity is the entity as the server holds it afterwards.
    /// </summary>
    public class RenameCustomEntityForm : Form
    {
        private readonly CustomEntityExplorerObject m_item;
        private readonly TextBox m_nameTextBox;

        public RenameCustomEntityForm(CustomEntityExplorerObject item, CustomEntitySubtype subtype)
        {
            m_item = item;
            // Set at once so callers get a value after Cancel or an unchanged name.
            NewEntity = item.CustomEntity;

            // Without a subtype, the title is formatted with an empty subtype name.
            string subtypeName = subtype != null ? subtype.DisplayName : string.Empty;
            Text = string.Format(Resource.renameCustomEntityTitle, subtypeName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 110);

            Label nameLabel = new Label { Text = Resource.IDS_GENERALTEB_PROPERTY_NAME, Location = new Point(12, 14), AutoSize = true };
            m_nameTextBox = new TextBox { Location = new Point(12, 36), Size = new Size(356, 22), Text = item.CustomEntity.Name };
            // The OK button has no DialogResult, so the form only closes when OnOk sets one.
            Button ok = new Button { Text = Resource.Ok, Location = new Point(212, 72) };
            Button cancel = new Button { Text = Resource.cancelButton, Location = new Point(293, 72), DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;

            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { nameLabel, m_nameTextBox, ok, cancel });
            // Selecting on Shown means typing replaces the old name outright.
            Shown += (s, e) => m_nameTextBox.SelectAll();
        }

        /// <summary>
        /// The renamed entity; the entity as it was until OK succeeds.
        /// </summary>
        public CustomEntity NewEntity { get; private set; }

        private void OnOk(object sender, EventArgs e)
        {
            // Trimmed first, so a name of only spaces becomes "" and gets the warning.
            string name = m_nameTextBox.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(this, Resource.addCustomEntityInvalidName, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An unchanged name closes with OK without a server call; NewEntity stays the original
            // entity.
            if (name == m_item.CustomEntity.Name)
            {
                DialogResult = DialogResult.OK;
                return;
            }

            try
            {
                // The request is keyed by a definition built here for the Name property.
                PropertyDefinition nameDefinition = new PropertyDefinition(0, "Name", "Name", Resource.IDS_GENERALTEB_PROPERTY_NAME, PropertyDefinition.EDataType.String);
                UpdateCustomEntityProperties request = new UpdateCustomEntityProperties(ConnectionManager.Instance.Connection, m_item.CustomEntity,
                    new Dictionary<PropertyDefinition, object> { { nameDefinition, name } });
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                // A null Result counts as success; otherwise the Info of the first entry that
                // failed is shown.
                UpdateCustomEntityProperties.PropertyResult failed = request.Result == null ? null : request.Result.FirstOrDefault(r => !r.Success);
                if (failed != null)
                {
                    MessageBox.Show(this, string.Format(Resource.customEntityPropertyUpdateExceptionMessage, failed.Info), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // None keeps the dialog open so the user can correct the name and retry.
                    DialogResult = DialogResult.None;
                    return;
                }

                // If the fetch returns nothing, NewEntity keeps the entity from before the rename,
                // but the form still closes with OK.
                List<CustomEntity> refreshed = RequestWrapper.FindCustomEntitiesByPersistableIds(new List<string> { m_item.CustomEntity.PersistableId });
                if (refreshed != null && refreshed.Count > 0 && refreshed[0] != null)
                    NewEntity = refreshed[0];
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult is still unset here, so the form stays open after the error.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
            }
        }
    }
}
