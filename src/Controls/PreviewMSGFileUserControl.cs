/*
 * Shows a preview of an Outlook .msg file. Populate opens the file, parses it with OutlookObject,
 * and fills the subject, sender, To, Cc, attachment, sent-time and RTF body fields, hiding each
 * info row whose text comes out empty. When a link in the body is clicked, it is passed to a
 * thread-pool worker, which starts it through the shell only if IsSupportedLink accepts it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document.Controls
{
	/// <summary>
	/// Summary description for PreviewMSGFileUserControl.
	/// </summary>
	public class PreviewMSGFileUserControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Added after every entry, including the last, so two names give "Ann; Bob; ".
		/// </summary>
		private const string m_semicolon = "; ";
		private System.Windows.Forms.RichTextBox m_subjectRichTextBox;
		private System.Windows.Forms.RichTextBox m_fromRichTextBox;
		private MailItemInfoUserControl m_toMailItemInfoUserControl;
		private MailItemInfoUserControl m_ccMailItemInfoUserControl;
		private MailItemInfoUserControl m_sentMailItemInfoUserControl;
		private MailItemInfoUserControl m_attchemtnsMailItemInfoUserControl;
		private System.Windows.Forms.RichTextBox m_previewBodyRichTextBox;
		private System.Windows.Forms.GroupBox m_groupBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public PreviewMSGFileUserControl()
		{
			//
			// Required designer support
			//
			InitializeComponent();
		}
		#region Public
		/// <summary>
		/// Returns true only when the file was read and every field was set. Any exception gives
		/// false, and fields set before the failure keep their new values.
		/// </summary>
		public bool DoPreview(string msgFileFullName)
		{
			return Populate(msgFileFullName);
		}
		#endregion

		#region Private

		private bool Populate(string msgFileFullName)
		{
			Stream stream = null;
			bool result = false;

			try
			{
				// Opened read-only; the finally block closes it whether parsing succeeds or
				// throws.
				stream = File.Open(msgFileFullName, FileMode.Open, FileAccess.Read);
				using (OutlookObject theItem = new OutlookObject(stream))
				{
					// 分别获取Subject, From, To, Cc, Sent, Attchemtns, PreviewBodyRichTextBox.Rtf
					m_subjectRichTextBox.Text = theItem.Subject;
					m_fromRichTextBox.Text = theItem.From;
					
					// Both start empty, and ToFormatRecipient only appends to them, so an empty
					// result means no recipient of that kind and the row is hidden.
					string toStr = string.Empty, ccStr = string.Empty;
					ToFormatRecipient(theItem, ref toStr, ref ccStr);
					if (string.Empty.Equals(toStr, StringComparison.InvariantCultureIgnoreCase))
					{
						m_toMailItemInfoUserControl.Visible = false;
					}
					else
					{
						m_toMailItemInfoUserControl.DetailedInfo = toStr;
						m_toMailItemInfoUserControl.Visible = true;
					}
					if (string.Empty.Equals(ccStr, StringComparison.InvariantCultureIgnoreCase))
					{
						m_ccMailItemInfoUserControl.Visible = false;
					}
					else
					{
						m_ccMailItemInfoUserControl.DetailedInfo = ccStr;
						m_ccMailItemInfoUserControl.Visible = true;
					}

					string attachments = string.Empty;
					attachments = ToFormatAttachments(theItem);
					if (string.Empty.Equals(attachments, StringComparison.InvariantCultureIgnoreCase))
					{
						m_attchemtnsMailItemInfoUserControl.Visible = false;
					}
					else
					{
						m_attchemtnsMailItemInfoUserControl.DetailedInfo = attachments;
						m_attchemtnsMailItemInfoUserControl.Visible = true;
					}
					
					// A null or empty time hides the Sent row.
					if (string.IsNullOrEmpty(theItem.SentOrReceivedTime))
					{
						m_sentMailItemInfoUserControl.Visible = false;
					}
					else
					{
						m_sentMailItemInfoUserControl.DetailedInfo = theItem.SentOrReceivedTime;
						m_sentMailItemInfoUserControl.Visible = true;
					}
					if (string.Empty.Equals(theItem.RTF, StringComparison.InvariantCultureIgnoreCase))
					{
						m_previewBodyRichTextBox.Rtf = string.Empty;
					}
					else
					{
						m_previewBodyRichTextBox.Rtf = theItem.RTF;
					}
					// Reached only after every field above was set without an exception.
					result = true;
				}
			}
			catch
			{
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}

			return result;
		}

		private void ToFormatRecipient(OutlookObject olObj, ref string toStr, ref string ccStr)
		{
			// Recipients other than To and Cc are skipped. With To Ann, Cc Bob and To Cy, toStr
			// becomes "Ann; Cy; " and ccStr becomes "Bob; ".
			foreach (OutlookRecipient rec in olObj.Recipients)
			{
				if (rec.Type == RecipType.To)
				{
					toStr += rec.DisplayName + m_semicolon;
				}
				else if (rec.Type == RecipType.Cc)
				{
					ccStr += rec.DisplayName + m_semicolon;
				}
			}
		}

		private string ToFormatAttachments(OutlookObject olObj)
		{
			string attachments = string.Empty;
			// Embedded messages are listed first, by subject, followed by file attachments, by
			// filename.
			foreach (OutlookObject subObj in olObj.SubMessages)
			{
				attachments += subObj.Subject + m_semicolon;
			}
			foreach (OutlookAttachment att in olObj.Attachments)
			{
				attachments += att.Filename + m_semicolon;
			}
			return attachments;
		}

		private void m_previewBodyRichTextBox_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			if (string.Empty.Equals(e.LinkText, StringComparison.InvariantCultureIgnoreCase))
			{
				return;
			}
			// Starting the link on a thread-pool worker keeps the UI thread from waiting on the
			// shell.
			ThreadPool.QueueUserWorkItem(new WaitCallback(OpenLink), e.LinkText);
		}

		void OpenLink(Object obj)
		{
			//There are 3 types of Clickable Links
			//1.	Email			mailto:title@company.example
			//2.	Web Address		http://site.example
			//3.	Attachments		oleobject1.bin (these are typically embedded Office or PDF files that begin with oleobject)
			string link = obj as string;
			if (string.IsNullOrEmpty(link))
			{
				return;
			}
			if (!IsSupportedLink(link))
			{
				return;
			}
			this.UseWaitCursor = true;
			try
			{
				System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
				sInfo.FileName = link;
				sInfo.UseShellExecute = true;
				System.Diagnostics.Process.Start(sInfo);
			}
			catch (Exception ex)
			{
				// Failures to start the link are shown to the user and not rethrown.
				Library.ShowError(ex, null);
			}
			finally
			{
				this.UseWaitCursor = false;
			}
		}

		private static bool IsSupportedLink(string link)
		{
			Uri uri;
			if (Uri.TryCreate(link, UriKind.Absolute, out uri))
			{
				return uri.Scheme == Uri.UriSchemeHttp
					|| uri.Scheme == Uri.UriSchemeHttps
					|| uri.Scheme == Uri.UriSchemeMailto;
			}
			return link.StartsWith("oleobject", StringComparison.OrdinalIgnoreCase)
				&& link.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewMSGFileUserControl));
			this.m_subjectRichTextBox = new System.Windows.Forms.RichTextBox();
			this.m_fromRichTextBox = new System.Windows.Forms.RichTextBox();
			this.m_previewBodyRichTextBox = new System.Windows.Forms.RichTextBox();
			this.m_attchemtnsMailItemInfoUserControl = new Connectivity.Explorer.Document.Controls.MailItemInfoUserControl();
			this.m_sentMailItemInfoUserControl = new Connectivity.Explorer.Document.Controls.MailItemInfoUserControl();
			this.m_ccMailItemInfoUserControl = new Connectivity.Explorer.Document.Controls.MailItemInfoUserControl();
			this.m_toMailItemInfoUserControl = new Connectivity.Explorer.Document.Controls.MailItemInfoUserControl();
			this.m_groupBox = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// m_subjectRichTextBox
			// 
			this.m_subjectRichTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_subjectRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.m_subjectRichTextBox, "m_subjectRichTextBox");
			this.m_subjectRichTextBox.Name = "m_subjectRichTextBox";
			this.m_subjectRichTextBox.ReadOnly = true;
			this.m_subjectRichTextBox.TabStop = false;
			this.m_subjectRichTextBox.Text = Document.Resource.sendToRestrictionWarning;
			// 
			// m_fromRichTextBox
			// 
			this.m_fromRichTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_fromRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.m_fromRichTextBox, "m_fromRichTextBox");
			this.m_fromRichTextBox.Name = "m_fromRichTextBox";
			this.m_fromRichTextBox.ReadOnly = true;
			this.m_fromRichTextBox.TabStop = false;
			this.m_fromRichTextBox.Text = Document.Resource.sendToRestrictionWarning;
			// 
			// m_previewBodyRichTextBox
			// 
			this.m_previewBodyRichTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_previewBodyRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.m_previewBodyRichTextBox, "m_previewBodyRichTextBox");
			this.m_previewBodyRichTextBox.Name = "m_previewBodyRichTextBox";
			this.m_previewBodyRichTextBox.ReadOnly = true;
			this.m_previewBodyRichTextBox.TabStop = false;
			this.m_previewBodyRichTextBox.Text = Document.Resource.sendToRestrictionWarning;
			this.m_previewBodyRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.m_previewBodyRichTextBox_LinkClicked);
			// 
			// m_attchemtnsMailItemInfoUserControl
			// 
			this.m_attchemtnsMailItemInfoUserControl.DetailedInfo = Document.Resource.sendToRestrictionWarning;
			resources.ApplyResources(this.m_attchemtnsMailItemInfoUserControl, "m_attchemtnsMailItemInfoUserControl");
			this.m_attchemtnsMailItemInfoUserControl.Name = "m_attchemtnsMailItemInfoUserControl";
			this.m_attchemtnsMailItemInfoUserControl.TabStop = false;
			this.m_attchemtnsMailItemInfoUserControl.Type = "Atachments:";
			// 
			// m_sentMailItemInfoUserControl
			// 
			this.m_sentMailItemInfoUserControl.DetailedInfo = Document.Resource.sendToRestrictionWarning;
			resources.ApplyResources(this.m_sentMailItemInfoUserControl, "m_sentMailItemInfoUserControl");
			this.m_sentMailItemInfoUserControl.Name = "m_sentMailItemInfoUserControl";
			this.m_sentMailItemInfoUserControl.TabStop = false;
			this.m_sentMailItemInfoUserControl.Type = "Sent:";
			// 
			// m_ccMailItemInfoUserControl
			// 
			this.m_ccMailItemInfoUserControl.DetailedInfo = Document.Resource.sendToRestrictionWarning;
			resources.ApplyResources(this.m_ccMailItemInfoUserControl, "m_ccMailItemInfoUserControl");
			this.m_ccMailItemInfoUserControl.Name = "m_ccMailItemInfoUserControl";
			this.m_ccMailItemInfoUserControl.TabStop = false;
			this.m_ccMailItemInfoUserControl.Type = "Cc:";
			// 
			// m_toMailItemInfoUserControl
			// 
            this.m_toMailItemInfoUserControl.BackColor = System.Drawing.SystemColors.Window;
			this.m_toMailItemInfoUserControl.DetailedInfo = Document.Resource.sendToRestrictionWarning;
			resources.ApplyResources(this.m_toMailItemInfoUserControl, "m_toMailItemInfoUserControl");
			this.m_toMailItemInfoUserControl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.m_toMailItemInfoUserControl.Name = "m_toMailItemInfoUserControl";
			this.m_toMailItemInfoUserControl.TabStop = false;
			this.m_toMailItemInfoUserControl.Type = "To:";

			// 
			// m_groupBox
			// 
			this.m_groupBox.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.m_groupBox, "m_groupBox");
			this.m_groupBox.Name = "m_groupBox";
			this.m_groupBox.TabStop = false;
			// 
			// PreviewMSGFileUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_groupBox);
			this.Controls.Add(this.m_previewBodyRichTextBox);
			this.Controls.Add(this.m_attchemtnsMailItemInfoUserControl);
			this.Controls.Add(this.m_sentMailItemInfoUserControl);
			this.Controls.Add(this.m_ccMailItemInfoUserControl);
			this.Controls.Add(this.m_toMailItemInfoUserControl);
			this.Controls.Add(this.m_fromRichTextBox);
			this.Controls.Add(this.m_subjectRichTextBox);
			this.Name = "PreviewMSGFileUserControl";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
