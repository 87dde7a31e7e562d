// Stand-in for the client SDK's copy design: a modeless Windows Forms dialog that copies the chosen files (and their dependencies) to new names and folders in the server store.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.CopyDesign;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Stubs.Server;
using WS = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.CopyDesign
{
    /// <summary>The revision state of the copied design (consumable, tip version of its revision).</summary>
    public class CopyDesignRevisionSettings
    {
        public CopyDesignRevisionSettings(bool isConsumable, bool isTipVersionOfCurrentRevision) { IsConsumable = isConsumable; IsTipVersionOfCurrentRevision = isTipVersionOfCurrentRevision; }
        public bool IsConsumable { get; }
        public bool IsTipVersionOfCurrentRevision { get; }
    }

    /// <summary>Settings of a copy design: connection, caption, hooks and what happens at the end.</summary>
    public class CopyDesignSettings
    {
        /// <summary>Hooks of the caller: choosing more entities to copy, customising the selection dialog.</summary>
        public class ExtensibilityOptions
        {
            public Func<IEnumerable<IEntity>> SelectEntitiesToCopy { get; set; }
            public Action<SelectEntitySettings> CustomizeDialog { get; set; }
        }

        public CopyDesignSettings(Connection connection, CopyDesignRevisionSettings revisionSettings) { Connection = connection; RevisionSettings = revisionSettings; }
        public Connection Connection { get; }
        public CopyDesignRevisionSettings RevisionSettings { get; }
        public string DialogCaption { get; set; } = "Copy Design";
        /// <summary>Called with the result when a copy finished.</summary>
        public Action<CopyDesignResult> CopyEndAction { get; set; }
        public ExtensibilityOptions OptionsExtensibility { get; } = new ExtensibilityOptions();
    }

    /// <summary>What a copy made: each original entity and the entity uploaded for it.</summary>
    public class CopyDesignResult
    {
        public IDictionary<IEntity, IEntity> OriginalDefinitionToUploadedEntity { get; } = new Dictionary<IEntity, IEntity>();
        public IList<string> Errors { get; } = new List<string>();
    }

    /// <summary>Exports the copy list (original path, new name, new folder) to a CSV file.</summary>
    public class CopyDesignExportProvider
    {
        public virtual void Export(IEnumerable<string[]> rows, string fileName)
        {
            System.IO.File.WriteAllLines(fileName, new[] { "Original,New name,New folder" }.Concat(rows.Select(r => string.Join(",", r.Select(c => "\"" + (c ?? string.Empty).Replace("\"", "\"\"") + "\"")))));
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces
{
    /// <summary>Shows where a file is, on request of the copy dialog.</summary>
    public interface ICustomGoToProvider
    {
        void GoToFileLocation(FileIteration entity);
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms
{
    public static partial class Library
    {
        internal const string CopyDesignPreferenceCategory = "CopyDesignSettings";
        internal const string CopyDesignNamePrefixPreference = "NamePrefix";
        internal const string CopyDesignCopyDependenciesPreference = "CopyDependencies";

        /// <summary>Providers the copy dialog uses for "go to" and "export".</summary>
        public static class VaultAppConfig
        {
            public static ICustomGoToProvider CustomGoToProvider { get; set; }
            public static CopyDesignExportProvider CustomExportProvider { get; set; }
        }

        static CopyDesignDialog s_copyDesignDialog;

        /// <summary>True while the copy design dialog is open.</summary>
        public static bool CopyDesignDialogExists => s_copyDesignDialog != null && !s_copyDesignDialog.IsDisposed;

        /// <summary>Raised when the copy design dialog closed.</summary>
        public static event EventHandler CopyDesignDialogClosed;

        public static void FocusCopyDesignDialog() { if (CopyDesignDialogExists) { s_copyDesignDialog.Activate(); s_copyDesignDialog.BringToFront(); } }

        /// <summary>Opens the copy design dialog on the entities (modeless unless asked modal); an open dialog gets the entities added.</summary>
        public static void CopyDesign(CopyDesignSettings settings, IEnumerable<IEntity> entities, bool modeless, bool includeParents)
        {
            if (CopyDesignDialogExists) { s_copyDesignDialog.AddEntities(entities); FocusCopyDesignDialog(); return; }
            s_copyDesignDialog = new CopyDesignDialog(settings ?? new CopyDesignSettings(Vault.Library.ConnectionManager.Instance.Connection, null), entities);
            s_copyDesignDialog.FormClosed += (s, e) => { s_copyDesignDialog = null; CopyDesignDialogClosed?.Invoke(null, EventArgs.Empty); };
            if (modeless) s_copyDesignDialog.Show(Form.ActiveForm);
            else s_copyDesignDialog.ShowDialog(Form.ActiveForm);
        }
    }

    /// <summary>The copy design dialog: one row per file (copy or reuse, new name, destination folder).</summary>
    internal class CopyDesignDialog : Form
    {
        readonly CopyDesignSettings m_settings;
        readonly DataGridView m_grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        readonly List<FileIteration> m_files = new List<FileIteration>();
        Connection Conn => m_settings.Connection ?? Vault.Library.ConnectionManager.Instance.Connection;

        public CopyDesignDialog(CopyDesignSettings settings, IEnumerable<IEntity> entities)
        {
            m_settings = settings;
            Text = settings.DialogCaption; ClientSize = new Size(820, 460); StartPosition = FormStartPosition.CenterParent;
            if (Framework.Forms.Library.ApplicationConfiguration.ApplicationIcon != null) Icon = Framework.Forms.Library.ApplicationConfiguration.ApplicationIcon;
            m_grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Copy", HeaderText = "Copy", FillWeight = 12 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Original", HeaderText = "Original", ReadOnly = true, FillWeight = 60 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "NewName", HeaderText = "New name", FillWeight = 40 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Folder", HeaderText = "Destination folder", FillWeight = 50 });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = "Close" };
            var copy = new Button { Text = "Copy" };
            var add = new Button { Text = "Add...", Enabled = settings.OptionsExtensibility.SelectEntitiesToCopy != null };
            var folder = new Button { Text = "Folder...", AutoSize = true };
            var goTo = new Button { Text = "Go To", AutoSize = true };
            var export = new Button { Text = "Export...", AutoSize = true };
            buttons.Controls.AddRange(new Control[] { close, copy, add, folder, goTo, export });
            Controls.Add(m_grid); Controls.Add(buttons);
            close.Click += (s, e) => Close();
            CancelButton = close;
            copy.Click += (s, e) => DoCopy();
            add.Click += (s, e) => AddEntities(settings.OptionsExtensibility.SelectEntitiesToCopy?.Invoke());
            folder.Click += (s, e) => ChooseFolder();
            goTo.Click += (s, e) => { var f = CurrentFile(); if (f != null) Library.VaultAppConfig.CustomGoToProvider?.GoToFileLocation(f); };
            export.Click += (s, e) => Export();
            AddEntities(entities);
        }

        FileIteration CurrentFile() => m_grid.CurrentRow == null ? null : m_files[m_grid.CurrentRow.Index];

        /// <summary>Adds the files of the entities (folders give their files) and, when set, their dependencies.</summary>
        public void AddEntities(IEnumerable<IEntity> entities)
        {
            var store = ServerStore.Instance;
            var prefs = Framework.Forms.Library.ApplicationPreferences;
            string prefix = prefs.Get(Library.CopyDesignPreferenceCategory, Library.CopyDesignNamePrefixPreference, "Copy of ");
            bool deps = prefs.Get(Library.CopyDesignPreferenceCategory, Library.CopyDesignCopyDependenciesPreference, true);
            var queue = new Queue<FileIteration>();
            foreach (var e in entities ?? Enumerable.Empty<IEntity>())
            {
                if (e is FileIteration fi) queue.Enqueue(fi);
                else if (e is Folder f) foreach (var fr in store.FilesInFolder(f.Id)) queue.Enqueue(new FileIteration(Conn, new WS.File(fr.Latest)));
                else if (e?.LinkInfo != null && e.LinkInfo.TargetEntityClassId == "FILE" && store.Versions.TryGetValue(e.LinkInfo.TargetId, out var lv)) queue.Enqueue(new FileIteration(Conn, new WS.File(lv)));
            }
            while (queue.Count > 0)
            {
                var file = queue.Dequeue();
                if (m_files.Any(x => x.EntityMasterId == file.EntityMasterId)) continue;
                m_files.Add(file);
                var master = store.GetFile(file.EntityMasterId);
                m_grid.Rows.Add(true, store.FilePath(file.EntityMasterId), prefix + file.EntityName, store.FolderPath(master.FolderId));
                if (deps)
                    foreach (var d in store.ChildrenOf(file.EntityIterationId, false))
                        if (store.Versions.TryGetValue(d.ChildVersionId, out var child)) queue.Enqueue(new FileIteration(Conn, new WS.File(child)));
            }
        }

        void ChooseFolder()
        {
            if (m_grid.SelectedCells.Count == 0) return;
            var result = Library.SelectVaultFolder(new SelectVaultFolderSettings(Conn));
            if (result == null) return;
            foreach (var row in m_grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct()) row.Cells["Folder"].Value = result.SelectedFolderFullName;
        }

        void Export()
        {
            using (var dlg = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = "CopyDesign.csv" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                var rows = m_grid.Rows.Cast<DataGridViewRow>().Select(r => new[] { Convert.ToString(r.Cells["Original"].Value), Convert.ToString(r.Cells["NewName"].Value), Convert.ToString(r.Cells["Folder"].Value) });
                (Library.VaultAppConfig.CustomExportProvider ?? new CopyDesignExportProvider()).Export(rows, dlg.FileName);
            }
        }

        /// <summary>The copy made of each original version (kept across presses of Copy).</summary>
        readonly Dictionary<long, long> m_copies = new Dictionary<long, long>();

        /// <summary>Copies the checked files to their new names and folders (a copied row is unticked, so Copy again retries only the failed ones),
        /// then links the copies to the copies of their dependencies in place of the originals.</summary>
        void DoCopy()
        {
            var store = ServerStore.Instance;
            var result = new CopyDesignResult();
            var newVersionOf = m_copies;
            for (int i = 0; i < m_files.Count; i++)
            {
                var row = m_grid.Rows[i];
                if (!(row.Cells["Copy"].Value is bool b && b)) continue;
                var file = m_files[i];
                try
                {
                    var folder = store.GetFolderByPath(Convert.ToString(row.Cells["Folder"].Value));
                    var copy = store.CopyFile(file.EntityIterationId, folder.Id, Convert.ToString(row.Cells["NewName"].Value));
                    newVersionOf[file.EntityIterationId] = copy.Latest.Id;
                    row.Cells["Copy"].Value = false;
                    result.OriginalDefinitionToUploadedEntity[file] = new FileIteration(Conn, new WS.File(copy.Latest));
                }
                catch (Exception ex) { result.Errors.Add(file.EntityName + ": " + ex.Message); }
            }
            foreach (var pair in newVersionOf)
                foreach (var d in store.ChildrenOf(pair.Key).Where(d => newVersionOf.ContainsKey(d.ChildVersionId)))
                {
                    store.RemoveDependency(pair.Value, d.ChildVersionId, d.IsAttachment);
                    store.AddDependency(pair.Value, newVersionOf[d.ChildVersionId], d.Source, d.IsAttachment);
                }
            if (result.Errors.Count > 0) Framework.Forms.Library.ShowError(string.Join(Environment.NewLine, result.Errors), Text);
            m_settings.CopyEndAction?.Invoke(result);
            if (result.Errors.Count == 0) Close();
        }
    }
}
