using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;
using System.Net;

namespace Connectivity.Explorer.Document.Dialogs
{
    public class ShareDesignCompleteDialog : Connectivity.Explorer.Framework.XtraExplorerDialog
    {

        private DevExpress.XtraEditors.HyperlinkLabelControl m_ViewLinkLabel;
        private HyperlinkLabelControl m_CopyLinkLabel;
        private string m_uploadURL;
        private string m_thumbnailURL;
        private DevExpress.XtraEditors.LabelControl m_LinkCopiedLabel;
        private DevExpress.XtraEditors.LabelControl m_UploadCompleteLabel;
        private System.Windows.Forms.ToolTip m_ToolTip;
        private System.ComponentModel.IContainer components;
        private PictureBox m_ThumbnailBox;
        private Document.ViewModel.ShareView m_viewModel;
        private Timer m_reloadLinkTimer;
        private Timer m_pollingTimer;

        public ShareDesignCompleteDialog(Document.ViewModel.ShareView viewModel, string uploadURL, string thumbnailURL)
        {
            this.InitializeComponent();

            m_viewModel = viewModel;
            m_uploadURL = uploadURL;
            m_thumbnailURL = thumbnailURL;

            m_reloadLinkTimer = new Timer();
            m_reloadLinkTimer.Enabled = false;
            m_reloadLinkTimer.Interval = 3000;
            m_reloadLinkTimer.Tick += new System.EventHandler(ReloadCopyLink);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShareDesignCompleteDialog));
            this.m_ViewLinkLabel = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.m_CopyLinkLabel = new HyperlinkLabelControl();
            this.m_LinkCopiedLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_UploadCompleteLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(components);
            this.m_ThumbnailBox = new System.Windows.Forms.PictureBox();
            this.m_pollingTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ThumbnailBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ViewLinkLabel
            // 
            this.m_ViewLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            resources.ApplyResources(this.m_ViewLinkLabel, "m_ViewLinkLabel");
            this.m_ViewLinkLabel.Name = "m_ViewLinkLabel";
            ((DevExpress.XtraEditors.LabelControl)(this.m_ViewLinkLabel)).TabStop = true;
            ((DevExpress.XtraEditors.LabelControl)(this.m_ViewLinkLabel)).HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.m_ViewLinkLabel_LinkClicked);
            // 
            // m_CopyLinkLabel
            // 
            this.m_CopyLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            resources.ApplyResources(this.m_CopyLinkLabel, "m_CopyLinkLabel");
            this.m_CopyLinkLabel.Name = "m_CopyLinkLabel";
            ((DevExpress.XtraEditors.LabelControl)(this.m_CopyLinkLabel)).TabStop = true;
            ((DevExpress.XtraEditors.LabelControl)(this.m_CopyLinkLabel)).HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.m_CopyLinkLabel_LinkClicked);
            // 
            // m_LinkCopiedLabel
            // 
            resources.ApplyResources(this.m_LinkCopiedLabel, "m_LinkCopiedLabel");
            this.m_LinkCopiedLabel.Name = "m_LinkCopiedLabel";
            // 
            // m_UploadCompleteLabel
            // 
            resources.ApplyResources(this.m_UploadCompleteLabel, "m_UploadCompleteLabel");
            this.m_UploadCompleteLabel.Name = "m_UploadCompleteLabel";
            // 
            // m_ThumbnailBox
            // 
            this.m_ThumbnailBox.Image = Resource.Light_PB_Preload;
            resources.ApplyResources(this.m_ThumbnailBox, "m_ThumbnailBox");
            this.m_ThumbnailBox.Name = "m_ThumbnailBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_ThumbnailBox, ((bool)(resources.GetObject("m_ThumbnailBox.ShowHelp"))));
            this.m_ThumbnailBox.TabStop = false;
            // 
            // m_pollingTimer
            // 
            this.m_pollingTimer.Interval = 1000;
            this.m_pollingTimer.Tick += new System.EventHandler(this.m_pollingTimer_Tick);
            // 
            // ShareDesignCompleteDialog
            // 
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_ThumbnailBox);
            this.Controls.Add(this.m_UploadCompleteLabel);
            this.Controls.Add(this.m_CopyLinkLabel);
            this.Controls.Add(this.m_ViewLinkLabel);
            this.Controls.Add(this.m_LinkCopiedLabel);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ShareDesignCompleteDialog";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShareDesignCompleteDialog_FormClosing);
            this.Load += new EventHandler(ShareDesignCompleteDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_ThumbnailBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void m_ViewLinkLabel_LinkClicked(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = m_uploadURL;
                startInfo.UseShellExecute = true;
                System.Diagnostics.Process.Start(startInfo);

                m_viewModel.CIPAddAttributes("ViewClicked", Boolean.TrueString);
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
            }
        }

        private void m_CopyLinkLabel_LinkClicked(Object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            m_CopyLinkLabel.Visible = false;
            Clipboard.SetText(m_uploadURL);
            m_LinkCopiedLabel.Visible = true;

            m_viewModel.CIPAddAttributes("CopyClicked", Boolean.TrueString);

            //Start timer to switch copy link label back to regular copy link.
            m_reloadLinkTimer.Enabled = true;
            m_reloadLinkTimer.Start();
        }

        private void ShareDesignCompleteDialog_Load(object sender, EventArgs e)
        {
            m_UploadCompleteLabel.Text = string.Format(Resource.ShareViewUploadCompleteMsg,
                                                            TrancateFileName(m_viewModel.ShareViewName, 20));
            m_ToolTip.SetToolTip(m_UploadCompleteLabel, 
                                 string.Format(Resource.ShareViewUploadCompleteMsg, m_viewModel.ShareViewName));

            LoadThumbnailAndRetryIfNecessary();

            m_ViewLinkLabel.Appearance.LinkColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.HyperLinkColor;
            m_ViewLinkLabel.AppearanceHovered.ForeColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.HyperLinkColor;
            m_ViewLinkLabel.AppearancePressed.ForeColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.HyperLinkColor;

            m_CopyLinkLabel.Appearance.LinkColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.HyperLinkColor;
            m_CopyLinkLabel.AppearanceHovered.ForeColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.HyperLinkColor;
            m_CopyLinkLabel.AppearancePressed.ForeColor = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.ThemeState.HyperLinkColor;
        }

        private void m_pollingTimer_Tick(object source, EventArgs e)
        {
            LoadThumbnailAndRetryIfNecessary();
        }

        private void LoadThumbnailAndRetryIfNecessary()
        {
            // Stop polling. We'll restart it if needed.
            m_pollingTimer.Stop();

            try
            {
                m_ThumbnailBox.Load(m_thumbnailURL);
                m_ThumbnailBox.SizeMode = PictureBoxSizeMode.Zoom;
                m_viewModel.CIPAddAttributes("ThumbnailLoaded", Boolean.TrueString);
            }
            // This particular error happens when the thumnail is missing or is in process
            // of being generated.
            catch (ArgumentException)
            {
                m_pollingTimer.Start();
            }
            catch (WebException e)
            {
               if (e.Status == WebExceptionStatus.ProtocolError)
               {
                   HttpWebResponse response = e.Response as HttpWebResponse;
                   if (response != null)
                   {
                       var statusCode = (int)response.StatusCode;

                       // This error can happen it the thunbnail is being generated on demand.
                       // The web server will return a 425 error which means that it's too soon 
                       // to get this thumbnail.
                       if (statusCode == 425)
                       {
                           m_pollingTimer.Start();
                       }
                   }
               }
            }
            catch
            {
                // Any other failure: the thumbnail is simply not displayed.
            }
        }

        private string TrancateFileName(string fileName, int maxLength)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            if (fileName.Length > maxLength)
            {
                return fileName.Substring(0, maxLength) + "...";
            }

            return fileName;
        }

        private void ReloadCopyLink(object sender, EventArgs e)
        {
            m_reloadLinkTimer.Stop();
            m_CopyLinkLabel.Visible = true;
            m_LinkCopiedLabel.Visible = false;
        }

        private void ShareDesignCompleteDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_reloadLinkTimer.Enabled)
            {
                m_reloadLinkTimer.Stop();
            }

            if (m_pollingTimer.Enabled)
            {
                m_pollingTimer.Stop();
            }
        }
    }
}
