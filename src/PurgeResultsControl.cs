/*
 * Shows the final purge results page. On Load it asks the Purge view model to split the outcome
 * into succeeded and failed groups, each a dictionary from a long key to an ArrayList. Both groups
 * are listed in three-column list views of file name, folder and versions. If nothing failed, the
 * failure panel is hidden and the success list grows into its space. The report control saves both
 * groups to a text file through the view model, and clicking a column header re-sorts that list by
 * the column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for PurgeWizardResults.
    /// </summary>
    public class PurgeResultsControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Model
        /// </summary>
        public Purge ViewModel { get; set; }

        private System.ComponentModel.Container components = null;
        private ListView m_successListView;
        private ColumnHeader m_fileNameColumnHeader;
        private ColumnHeader m_vaultFolderColumnHeader;
        private Label label1;
        private Label label2;
        private ColumnHeader m_versionsColumnHeader;
        private Label label3;
        private Panel m_restrictedPanel;
        private ListView m_restrictedListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        /// <summary>
        /// Filled by GetPurgeResults in the Load handler and reused by the report save, so the
        /// saved report covers the same entries as the lists.
        /// </summary>
        private Dictionary<long, ArrayList> m_htSuccess;
        private Dictionary<long, ArrayList> m_htFailed;
        private PictureBox m_questionPictureBox;
        private PictureBox m_errorPictureBox;
        private ReportControl m_reportControl;
        private Font m_boldFont;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PurgeResultsControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Both lists start sorted by their first column, and the ColumnClick handlers replace
            // the comparer later.
            m_successListView.ListViewItemSorter = new ListViewUtils.ListViewItemTextComparer(0);
            m_successListView.ColumnClick += new ColumnClickEventHandler(m_successListView_ColumnClick);

            m_restrictedListView.ListViewItemSorter = new ListViewUtils.ListViewItemTextComparer(0);
            m_restrictedListView.ColumnClick += new ColumnClickEventHandler(m_restrictedListView_ColumnClick);

            //Create a bold font style for labels.
            Font iconFont = Connectivity.Common.SystemFonts.IconTitleFont;
            m_boldFont = FontUtils.CreateDerivativeFont(iconFont, iconFont.Style | FontStyle.Bold);
            label1.Font = m_boldFont;


            // The report control calls back with the chosen file name, and the save dialog offers
            // only text files.
            m_reportControl.OnSave = this.m_reportControl_OnSave;
            m_reportControl.SetFilters(new ReportControl.FileType[] { ReportControl.FileType.TextFile });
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurgeResultsControl));
            this.m_successListView = new System.Windows.Forms.ListView();
            this.m_fileNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.m_vaultFolderColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.m_versionsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.m_restrictedPanel = new System.Windows.Forms.Panel();
            this.m_errorPictureBox = new System.Windows.Forms.PictureBox();
            this.m_restrictedListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.m_questionPictureBox = new System.Windows.Forms.PictureBox();
            this.m_reportControl = new Connectivity.Explorer.Document.ReportControl();
            this.m_restrictedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_questionPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_successListView
            // 
            resources.ApplyResources(this.m_successListView, "m_successListView");
            this.m_successListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_fileNameColumnHeader,
            this.m_vaultFolderColumnHeader,
            this.m_versionsColumnHeader});
            this.m_successListView.FullRowSelect = true;
            this.m_successListView.Name = "m_successListView";
            this.m_successListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.m_successListView.UseCompatibleStateImageBehavior = false;
            this.m_successListView.View = System.Windows.Forms.View.Details;
            // 
            // m_fileNameColumnHeader
            // 
            resources.ApplyResources(this.m_fileNameColumnHeader, "m_fileNameColumnHeader");
            // 
            // m_vaultFolderColumnHeader
            // 
            resources.ApplyResources(this.m_vaultFolderColumnHeader, "m_vaultFolderColumnHeader");
            // 
            // m_versionsColumnHeader
            // 
            resources.ApplyResources(this.m_versionsColumnHeader, "m_versionsColumnHeader");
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
            this.m_restrictedPanel.Controls.Add(this.m_errorPictureBox);
            this.m_restrictedPanel.Controls.Add(this.label3);
            this.m_restrictedPanel.Controls.Add(this.m_restrictedListView);
            this.m_restrictedPanel.Name = "m_restrictedPanel";
            // 
            // m_errorPictureBox
            // 
            resources.ApplyResources(this.m_errorPictureBox, "m_errorPictureBox");
            this.m_errorPictureBox.Name = "m_errorPictureBox";
            this.m_errorPictureBox.TabStop = false;
            // 
            // m_restrictedListView
            // 
            resources.ApplyResources(this.m_restrictedListView, "m_restrictedListView");
            this.m_restrictedListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.m_restrictedListView.FullRowSelect = true;
            this.m_restrictedListView.Name = "m_restrictedListView";
            this.m_restrictedListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.m_restrictedListView.UseCompatibleStateImageBehavior = false;
            this.m_restrictedListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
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
            // PurgeResultsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_reportControl);
            this.Controls.Add(this.m_questionPictureBox);
            this.Controls.Add(this.m_restrictedPanel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_successListView);
            this.Name = "PurgeResultsControl";
            this.Load += new System.EventHandler(this.PurgeWizardResults_Load);
            this.m_restrictedPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_questionPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Navigation hooks for the wizard, both of which allow moving forward and back.
        /// </summary>
        public bool OnNextButtonPressed(WizardDialog workFlow)
        {
            return true;
        }

        public bool OnBackButtonPressed(WizardDialog workFlow)
        {
            return true;
        }

        /// <summary>
        /// Helper function called to get the file name, vault path and versions from the hashtable.
        /// </summary>
        private void LoadListView(ListView listView, Dictionary<long, ArrayList> ht)
        {
            // Each dictionary entry becomes one row. ViewModel.ExtractStringsFromEnumerator turns
            // the entry into the texts for the name, folder and versions columns.
            foreach (KeyValuePair<long, ArrayList> pair in ht)
            {
                string fileName, vaultPath, versions;
                ViewModel.ExtractStringsFromEnumerator(pair, out fileName, out vaultPath, out versions);

                ListViewItem item = new ListViewItem(fileName);
                item.SubItems.Add(vaultPath);
                item.SubItems.Add(versions);
                listView.Items.Add(item);
            }
        }

        /// <summary>
        /// Control.Load event handler.
        /// </summary>
        private void PurgeWizardResults_Load(object sender, EventArgs e)
        {
            if (this.ViewModel == null)
                return;

            // Without a view model or purge statuses, both lists stay empty and the result
            // dictionaries are not filled.
            if (this.ViewModel.PurgeStatusCollection == null)
                return;

            this.ViewModel.GetPurgeResults(out m_htSuccess, out m_htFailed);

            m_successListView.BeginUpdate();
            m_successListView.Items.Clear();

            LoadListView(m_successListView, m_htSuccess);

            m_successListView.EndUpdate();

            m_restrictedListView.BeginUpdate();
            m_restrictedListView.Items.Clear();
            if (m_htFailed.Count == 0)
            {
                // If everything succeeded, we want to remove the error-type information, including the error listview control
                m_restrictedPanel.Visible = false;
                // The panel's height goes to the success list; a 200-pixel list plus a 150-pixel
                // hidden panel gives a 350-pixel list.
                m_successListView.Height += m_restrictedPanel.Height;
            }
            else
            {
                LoadListView(m_restrictedListView, m_htFailed);
            }
            m_restrictedListView.EndUpdate();
        }

        /// <summary>
        /// Event handler for when the user wants to save a report - invokes the ViewModel's report writer.
        /// </summary>
        /// <param name="fileName">The name of the report file.</param>
        private void m_reportControl_OnSave(string fileName)
        {
            if (this.ViewModel == null)
                return;

            // The StreamWriter creates or overwrites the chosen file and is flushed and closed
            // when the using block ends. Successes are written before failures, each with its own
            // line format from the resources.
            using(StreamWriter streamWriter = new StreamWriter(fileName))
            {
                ViewModel.WritePartialReport(streamWriter, Resource.purgeReportLineForSuccess, m_htSuccess);
                ViewModel.WritePartialReport(streamWriter, Resource.purgeReportLineForFailure, m_htFailed);
            }
        }

        /// <summary>
        /// Event handler to sort the success list view control
        /// </summary>
        private void m_successListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Assigning a new comparer makes the ListView sort again, this time by the clicked
            // column's text.
            m_successListView.ListViewItemSorter = new ListViewUtils.ListViewItemTextComparer(e.Column);
        }

        /// <summary>
        /// Event handler to sort the restricted list view control.
        /// </summary>
        private void m_restrictedListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            m_restrictedListView.ListViewItemSorter = new ListViewUtils.ListViewItemTextComparer(e.Column);
        }
    }
}
