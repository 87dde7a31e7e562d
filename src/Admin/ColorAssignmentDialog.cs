/*
 * The constructor reads the stored option and wraps each ChartColor in a ColorAssignmentDataSource
 * in m_rows. m_rows is the model, and FillGrid rebuilds the whole grid from it after every add,
 * remove or colour change, so grid row i always shows m_rows[i]. Name and point edits flow back to
 * the rows through OnCellEndEdit, and colour changes flow back through OnCellDoubleClick. OnOk
 * writes every named row back as the option text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.API.ReportTemplate;
using Connectivity.Common;
using Connectivity.Request.Vault.Request.Vault;

namespace Connectivity.Explorer.Document.Admin
{
    /// <summary>
    /// Administration dialog for the colours of report chart points: each row names a chart and
    /// a point and the colour it is drawn in. The assignments are the vault option
    /// ReportChartColorAssignments, one "chart|point|ARGB" line per row; rows set here are Manual.
    /// </summary>
    public class ColorAssignmentDialog : Form
    {
        /// <summary>
        /// The same option name is used both by ReadAssignments to load the rows and by OnOk to
        /// save them.
        /// </summary>
        public const string ColorAssignmentsOption = "ReportChartColorAssignments";

        /// <summary>
        /// The grid handlers index this list with grid row indexes, which works because FillGrid
        /// adds one grid row per entry in list order.
        /// </summary>
        private readonly List<ColorAssignmentDataSource> m_rows = new List<ColorAssignmentDataSource>();
        private readonly DataGridView m_grid;
        private readonly Button m_addButton;
        private readonly Button m_removeButton;
        private readonly Button m_okButton;
        private readonly Button m_cancelButton;

        public ColorAssignmentDialog()
        {
            Text = GetText("colorAssignmentDialogTitle", "Chart Colors");
            ShowInTaskbar = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 380);

            m_grid = new DataGridView();
            m_grid.Location = new Point(12, 12);
            m_grid.Size = new Size(496, 310);
            m_grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("ChartName", GetText("colorAssignmentChartColumn", "Chart"));
            m_grid.Columns.Add("ChartPoint", GetText("colorAssignmentPointColumn", "Point"));
            // The colour column is read-only because its text stays empty; the colour shows as the
            // cell background and changes only through a double-click.
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Color", HeaderText = GetText("colorAssignmentColorColumn", "Color"), ReadOnly = true });
            m_grid.CellDoubleClick += OnCellDoubleClick;
            m_grid.CellEndEdit += OnCellEndEdit;

            m_addButton = new Button { Text = GetText("colorAssignmentAdd", "Add"), Location = new Point(12, 338), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            m_removeButton = new Button { Text = GetText("colorAssignmentRemove", "Remove"), Location = new Point(93, 338), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            // OK carries DialogResult.OK, so the form closes after OnOk unless OnOk resets the
            // result to None.
            m_okButton = new Button { Text = Resource.Ok, Location = new Point(352, 338), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.OK };
            m_cancelButton = new Button { Text = Resource.cancelButton, Location = new Point(433, 338), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            m_addButton.Click += OnAdd;
            m_removeButton.Click += OnRemove;
            m_okButton.Click += OnOk;

            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
            Controls.AddRange(new Control[] { m_grid, m_addButton, m_removeButton, m_okButton, m_cancelButton });

            // Loading happens in the constructor, so creating the dialog sends a server request,
            // and an exception from it propagates out of the constructor.
            foreach (ChartColor color in ReadAssignments())
                m_rows.Add(new ColorAssignmentDataSource(color));
            FillGrid();
        }

        private static string GetText(string key, string fallback)
        {
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        /// <summary>
        /// The stored assignments; none when the option is unset. Malformed lines are skipped.
        /// </summary>
        public static List<ChartColor> ReadAssignments()
        {
            List<ChartColor> colors = new List<ChartColor>();
            // The request runs synchronously, and its Result holds the whole option text.
            GetVaultOption request = new GetVaultOption(ConnectionManager.Instance.Connection, ColorAssignmentsOption);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            if (string.IsNullOrEmpty(request.Result))
                return colors;

            // Each line has "|" removed from the trailing "\r" by Trim and must split into exactly
            // three parts. For example, "Sales|North|-65536" gives the colour 0xFFFF0000, opaque
            // red. A line with an extra "|" or a non-integer colour is skipped.
            foreach (string line in request.Result.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Trim().Split('|');
                int argb;
                if (parts.Length == 3 && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out argb))
                    colors.Add(new ChartColor(parts[0], parts[1], Color.FromArgb(argb), ChartColor.GeneratorType.Manual));
            }
            return colors;
        }

        private void FillGrid()
        {
            m_grid.Rows.Clear();
            foreach (ColorAssignmentDataSource row in m_rows)
            {
                // SelectionBackColor is set as well, so a selected row still shows its colour
                // instead of the selection highlight.
                int index = m_grid.Rows.Add(row.ChartName, row.ChartPoint, string.Empty);
                m_grid.Rows[index].Cells[2].Style.BackColor = row.Value;
                m_grid.Rows[index].Cells[2].Style.SelectionBackColor = row.Value;
            }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The new row starts with an empty chart name; if it is not named before OK, OnOk
                // leaves it out of the saved text.
                ColorAssignmentDataSource row = new ColorAssignmentDataSource(new ChartColor(string.Empty, string.Empty, dlg.Color, ChartColor.GeneratorType.Manual));
                m_rows.Add(row);
                FillGrid();
                // The new row is last, so its chart-name cell is put straight into edit mode for
                // typing.
                m_grid.CurrentCell = m_grid.Rows[m_rows.Count - 1].Cells[0];
                m_grid.BeginEdit(true);
            }
        }

        private void OnRemove(object sender, EventArgs e)
        {
            if (m_grid.CurrentRow == null)
                return;
            // Removing by grid index is valid only because the grid rows mirror m_rows one to one.
            m_rows.RemoveAt(m_grid.CurrentRow.Index);
            FillGrid();
        }

        /// <summary>
        /// Double-clicking the colour cell picks a new colour.
        /// </summary>
        private void OnCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 2)
                return;
            using (ColorDialog dlg = new ColorDialog())
            {
                // The picker opens on the row's current colour, and a cancelled pick leaves both
                // the colour and Assigned unchanged.
                dlg.Color = m_rows[e.RowIndex].Value;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                m_rows[e.RowIndex].Value = dlg.Color;
                m_rows[e.RowIndex].Assigned = true;
                FillGrid();
            }
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= m_rows.Count)
                return;
            // "|" is stripped because it separates the saved fields; for example, "A|B" is stored
            // as "AB", which keeps every saved line at three parts.
            string value = Convert.ToString(m_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value) ?? string.Empty;
            value = value.Replace("|", string.Empty).Trim();
            if (e.ColumnIndex == 0)
                m_rows[e.RowIndex].ChartName = value;
            else if (e.ColumnIndex == 1)
                m_rows[e.RowIndex].ChartPoint = value;
        }

        /// <summary>
        /// Rows without a chart name are dropped; a save error is shown and keeps the dialog open.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            // Committing a cell still in edit mode fires OnCellEndEdit first, so the last typed
            // name or point is in m_rows before it is written.
            m_grid.EndEdit();
            StringBuilder text = new StringBuilder();
            // Each named row becomes "chart|point|ARGB\n", with the ARGB integer written in the
            // invariant culture so ReadAssignments can parse it back.
            foreach (ColorAssignmentDataSource row in m_rows.Where(r => !string.IsNullOrEmpty(r.ChartName)))
                text.Append(row.ChartName).Append('|').Append(row.ChartPoint).Append('|')
                    .Append(row.Value.ToArgb().ToString(CultureInfo.InvariantCulture)).Append('\n');
            try
            {
                SetVaultOption request = new SetVaultOption(ConnectionManager.Instance.Connection, ColorAssignmentsOption, text.ToString());
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
                // Setting None overrides the OK button's result, which stops the form from
                // closing.
                DialogResult = DialogResult.None;
            }
        }
    }
}
