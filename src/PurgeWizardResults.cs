/*
 * Shows the last page of a purge wizard. On load it hides Back and Next, turns Cancel into a close
 * button and asks the Purge view model for success and failure tables keyed by long. Each table is
 * bound to a read-only grid through small Data rows, and the failure panel is hidden when nothing
 * failed. Both tables stay in fields so the report control's save callback can later write them to
 * a CSV file, so Load must run before a save writes any results.
 */
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Connectivity.Common;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ThemedWizardDialog;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using static Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ImageResources;

namespace Connectivity.Explorer.Document
{
    public class PurgeWizardResults : UserControl, IPage
    {
        System.ComponentModel.Container components;
        Label label1;
        Label label2;
        Label label3;
        Panel m_restrictedPanel;
        /// <summary>
        /// Success and failure tables filled by GetPurgeResults during Load and reused by the
        /// report save; they stay null if Load returns early.
        /// </summary>
        private Dictionary<long, ArrayList> m_htSuccess;
        private Dictionary<long, ArrayList> m_htFailed;
        private ThemedWizardDialog m_wizard = null;
        private Purge m_viewModel = null;
        private PictureBox m_questionPictureBox;
        private PictureBox m_errorPictureBox;
        private ReportControl m_reportControl;
        private DevExpress.XtraGrid.GridControl m_successGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_successGridView;
        private GridColumn m_fileNameGridColumn;
        private GridColumn m_vaultPathGridColumn;
        private GridColumn m_versionsGridColumn;
        private DevExpress.XtraGrid.GridControl m_restrictedGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_restrictedGridView;
        private GridColumn gridColumn1;
        private GridColumn gridColumn2;
        private GridColumn gridColumn3;
        private Font m_boldFont;

        public PurgeWizardResults(ThemedWizardDialog wizard)
           : this()
        {
            m_wizard = wizard;

            // If DataModel is not a Purge this stays null, so Load stops after adjusting the
            // buttons and a report save writes nothing.
            m_viewModel = wizard.DataModel as Purge;
        }

        public PurgeWizardResults()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Create Bold Font
            //
            Font font = Connectivity.Common.SystemFonts.IconTitleFont;
            // Keeps every style flag of the icon title font and adds Bold; only the heading label
            // uses it.
            m_boldFont = FontUtils.CreateDerivativeFont(font, font.Style | FontStyle.Bold);

            label1.Font = m_boldFont;

            m_reportControl.OnSave = new SaveReportEvent(m_reportControl_OnSave);
            // Offers only CSV as the report file type.
            m_reportControl.SetFilters(new ReportControl.FileType[] { ReportControl.FileType.CSV });
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurgeWizardResults));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.m_restrictedPanel = new System.Windows.Forms.Panel();
            this.m_restrictedGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_restrictedGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_errorPictureBox = new System.Windows.Forms.PictureBox();
            this.m_questionPictureBox = new System.Windows.Forms.PictureBox();
            this.m_reportControl = new Connectivity.Explorer.Document.ReportControl();
            this.m_successGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_successGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_fileNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_vaultPathGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_versionsGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_restrictedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_restrictedGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_restrictedGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_questionPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_successGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_successGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_restrictedPanel
            // 
            resources.ApplyResources(this.m_restrictedPanel, "m_restrictedPanel");
            this.m_restrictedPanel.Controls.Add(this.m_restrictedGridControl);
            this.m_restrictedPanel.Controls.Add(this.m_errorPictureBox);
            this.m_restrictedPanel.Controls.Add(this.label3);
            this.m_restrictedPanel.Name = "m_restrictedPanel";
            // 
            // m_restrictedGridControl
            // 
            resources.ApplyResources(this.m_restrictedGridControl, "m_restrictedGridControl");
            this.m_restrictedGridControl.MainView = this.m_restrictedGridView;
            this.m_restrictedGridControl.Name = "m_restrictedGridControl";
            this.m_restrictedGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_restrictedGridView});
            // 
            // m_restrictedGridView
            // 
            this.m_restrictedGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3});
            this.m_restrictedGridView.GridControl = this.m_restrictedGridControl;
            this.m_restrictedGridView.Name = "m_restrictedGridView";
            this.m_restrictedGridView.OptionsBehavior.Editable = false;
            this.m_restrictedGridView.OptionsBehavior.ReadOnly = true;
            this.m_restrictedGridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_restrictedGridView.OptionsCustomization.AllowGroup = false;
            this.m_restrictedGridView.OptionsCustomization.AllowQuickHideColumns = false;
            this.m_restrictedGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_restrictedGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_restrictedGridView.OptionsView.ShowGroupPanel = false;
            this.m_restrictedGridView.OptionsView.ShowIndicator = false;
            // 
            // gridColumn1
            // 
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.FieldName = "FileName";
            this.gridColumn1.Name = "gridColumn1";
            // 
            // gridColumn2
            // 
            resources.ApplyResources(this.gridColumn2, "gridColumn2");
            this.gridColumn2.FieldName = "VaultPath";
            this.gridColumn2.Name = "gridColumn2";
            // 
            // gridColumn3
            // 
            resources.ApplyResources(this.gridColumn3, "gridColumn3");
            this.gridColumn3.FieldName = "Versions";
            this.gridColumn3.Name = "gridColumn3";
            // 
            // m_errorPictureBox
            // 
            resources.ApplyResources(this.m_errorPictureBox, "m_errorPictureBox");
            this.m_errorPictureBox.Name = "m_errorPictureBox";
            this.m_errorPictureBox.TabStop = false;
            // 
            // m_questionPictureBox
            // 
            resources.ApplyResources(this.m_questionPictureBox, "m_questionPictureBox");
            this.m_questionPictureBox.Name = "m_questionPictureBox";
            this.m_questionPictureBox.TabStop = false;
            // 
            // m_reportControl
            // 
            resources.ApplyResources(this.m_reportControl, "m_reportControl");
            this.m_reportControl.Name = "m_reportControl";
            // 
            // m_successGridControl
            // 
            resources.ApplyResources(this.m_successGridControl, "m_successGridControl");
            this.m_successGridControl.MainView = this.m_successGridView;
            this.m_successGridControl.Name = "m_successGridControl";
            this.m_successGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_successGridView});
            // 
            // m_successGridView
            // 
            this.m_successGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_fileNameGridColumn,
            this.m_vaultPathGridColumn,
            this.m_versionsGridColumn});
            this.m_successGridView.GridControl = this.m_successGridControl;
            this.m_successGridView.Name = "m_successGridView";
            this.m_successGridView.OptionsBehavior.Editable = false;
            this.m_successGridView.OptionsBehavior.ReadOnly = true;
            this.m_successGridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_successGridView.OptionsCustomization.AllowGroup = false;
            this.m_successGridView.OptionsCustomization.AllowQuickHideColumns = false;
            this.m_successGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_successGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_successGridView.OptionsView.ShowGroupPanel = false;
            this.m_successGridView.OptionsView.ShowIndicator = false;
            // 
            // m_fileNameGridColumn
            // 
            resources.ApplyResources(this.m_fileNameGridColumn, "m_fileNameGridColumn");
            this.m_fileNameGridColumn.FieldName = "FileName";
            this.m_fileNameGridColumn.Name = "m_fileNameGridColumn";
            // 
            // m_vaultPathGridColumn
            // 
            resources.ApplyResources(this.m_vaultPathGridColumn, "m_vaultPathGridColumn");
            this.m_vaultPathGridColumn.FieldName = "VaultPath";
            this.m_vaultPathGridColumn.Name = "m_vaultPathGridColumn";
            // 
            // m_versionsGridColumn
            // 
            resources.ApplyResources(this.m_versionsGridColumn, "m_versionsGridColumn");
            this.m_versionsGridColumn.FieldName = "Versions";
            this.m_versionsGridColumn.Name = "m_versionsGridColumn";
            // 
            // PurgeWizardResults
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_successGridControl);
            this.Controls.Add(this.m_reportControl);
            this.Controls.Add(this.m_questionPictureBox);
            this.Controls.Add(this.m_restrictedPanel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "PurgeWizardResults";
            this.Load += new System.EventHandler(this.PurgeWizardResults_Load);
            this.m_restrictedPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_restrictedGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_restrictedGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_questionPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_successGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_successGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        #region IPage Members

        /// <summary>
        /// Both handlers return true, so this page never blocks wizard navigation.
        /// </summary>
        public bool OnNextButtonPressed(ThemedWizardDialog workFlow)
        {
            return true;
        }

        public bool OnBackButtonPressed(ThemedWizardDialog workFlow)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Builds one row per table entry, with the three strings supplied by
        /// ExtractStringsFromEnumerator. The new list replaces the grid's DataSource, so the grid
        /// shows only this table.
        /// </summary>
        private void LoadGrid(DevExpress.XtraGrid.GridControl grid, Dictionary<long, ArrayList> ht)
        {
            List<Data> list = new List<Data>();

            foreach (KeyValuePair<long, ArrayList> kvp in ht)
            {
                string filename, vaultPath, versions;
                m_viewModel.ExtractStringsFromEnumerator(kvp, out filename, out vaultPath, out versions);
                list.Add(new Data(filename, vaultPath, versions));
            }

            grid.DataSource = list;
        }

        /// <summary>
        /// Binding row whose property names must match the columns' FieldName values (FileName,
        /// VaultPath, Versions), or those cells stay empty.
        /// </summary>
        private class Data
        {
            public Data(string fileName, string vaultPath, string versions)
            {
                this.FileName = fileName;
                this.VaultPath = vaultPath;
                this.Versions = versions;
            }

            public string FileName { get; set; }
            public string VaultPath { get; set; }
            public string Versions { get; set; }
        }

        private void PurgeWizardResults_Load(object sender, EventArgs e)
        {
            // Runs before the null checks, so the page becomes a close-only final page even when
            // there are no results.
            m_wizard.BackButtonStyle.Visible = false;
            m_wizard.NextButtonStyle.Visible = false;
            m_wizard.CancelButtonStyle.Text = Resource.simpleWizardCancelButtonClose;

            if (m_viewModel == null) return;

            if (m_viewModel.PurgeStatusCollection == null) return;

            m_viewModel.GetPurgeResults(out m_htSuccess, out m_htFailed);

            LoadGrid(m_successGridControl, m_htSuccess);

            // With no failures, the whole restricted panel is hidden, including its icon and
            // label; otherwise the failure grid is bound.
            if (m_htFailed.Count == 0)
            {
                m_restrictedPanel.Visible = false;
            }
            else
            {
                LoadGrid(m_restrictedGridControl, m_htFailed);
            }

            // Images are swapped only for a non-default theme; the default theme keeps the
            // designer images.
            if (!WinFormsTheme.Instance.IsDefault)
            {
                m_errorPictureBox.Image = ImageResources.GetImage(ImageIds32.Warning);
                m_questionPictureBox.Image = ImageResources.GetImage(ImageIds32.PurgeHistory);
            }
        }

        private void m_reportControl_OnSave(string fileName)
        {
            if (m_viewModel == null) return;

            // The writer creates or overwrites the chosen file. Success lines come first, then
            // failure lines, each in its own resource line format.
            using (StreamWriter sw = new StreamWriter(fileName))
            {
                m_viewModel.WritePartialReport(sw, Resource.purgeReportLineForSuccess, m_htSuccess);
                m_viewModel.WritePartialReport(sw, Resource.purgeReportLineForFailure, m_htFailed);
            }
        }

    }
}
