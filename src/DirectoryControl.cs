using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A directory field with a browse button. It checks what is typed against its rules
    /// (must exist, environment variables, UNC paths), marks a bad entry with an error icon when
    /// error notification is on, and tells listeners each time the field holds a valid directory.
    /// </summary>
    public class DirectoryControl : UserControl
    {
        public delegate void ValidDirectoryChangedNotificationHandler(object sender);

        /// <summary>
        /// Raised after the text changed to a valid directory.
        /// </summary>
        public event ValidDirectoryChangedNotificationHandler ValidDirectoryChangedNotification;

        private readonly TextBox m_textBox;
        private readonly Button m_browseButton;
        private readonly ErrorProvider m_errorProvider;
        private bool m_errorNotification = true;

        public DirectoryControl()
        {
            m_textBox = new TextBox();
            m_browseButton = new Button();
            m_errorProvider = new ErrorProvider();

            m_browseButton.Text = "...";
            m_browseButton.Width = 30;
            m_browseButton.Dock = DockStyle.Right;
            m_browseButton.Click += OnBrowseClick;

            m_textBox.Dock = DockStyle.Fill;
            m_textBox.TextChanged += OnTextChanged;

            Controls.Add(m_textBox);
            Controls.Add(m_browseButton);
            Height = m_textBox.PreferredHeight;
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            // The error icon stands in the room left of the field, not over the browse button.
            Padding = new Padding(20, 0, 0, 0);
            m_errorProvider.SetIconAlignment(m_textBox, ErrorIconAlignment.MiddleLeft);
        }

        public string Directory
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value ?? string.Empty; }
        }

        public bool DirectoryMustExist { get; set; }

        public bool SupportsEnvironmentVariables { get; set; }

        public bool SupportsUNC { get; set; } = true;

        /// <summary>
        /// Whether the directory in the field passes the control's rules.
        /// </summary>
        public bool IsDirectoryValid
        {
            get { return Validate(Directory); }
        }

        /// <summary>
        /// Checks the field as a dialog's OK does: false for a bad or empty entry, which is then flagged.
        /// </summary>
        public new bool Validate()
        {
            bool valid = IsDirectoryValid;
            if (!valid && m_errorNotification)
                m_errorProvider.SetError(m_textBox, Utilities.ResourceUtil.GetString("invalidDirectoryError") ?? string.Empty);
            return valid;
        }

        /// <summary>
        /// Turns the error icon for a bad entry on or off; turning it off clears a shown error.
        /// </summary>
        public void EnableErrorNotification(bool enable)
        {
            m_errorNotification = enable;
            UpdateError();
        }

        /// <summary>
        /// True when path is an absolute local directory path (drive letter), or one of the other
        /// forms the flags allow: %VARIABLE% parts, \\server\share paths, relative paths. Only the
        /// form is checked, not whether the directory exists.
        /// </summary>
        public static bool IsWellFormedDirectoryURL(string path, bool allowEnvVar, bool allowUNC, bool allowRelativePath)
        {
            if (string.IsNullOrEmpty(path) || path.Trim().Length == 0)
                return false;

            path = path.Trim();
            if (allowEnvVar)
                path = Regex.Replace(path, "%[^%]+%", "x");
            else if (path.IndexOf('%') >= 0)
                return false;

            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || path.IndexOfAny(new[] { '*', '?', '"', '<', '>', '|' }) >= 0)
                return false;

            bool unc = path.StartsWith(@"\\") || path.StartsWith("//");
            if (unc)
            {
                if (!allowUNC)
                    return false;
                string[] parts = path.Substring(2).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                return parts.Length >= 2;
            }

            bool drive = Regex.IsMatch(path, @"^[A-Za-z]:[\\/]") || Regex.IsMatch(path, @"^[A-Za-z]:$");
            if (drive)
                return path.IndexOf(':', 2) < 0;

            // Rooted without a drive ("/x" or "\x") counts as an absolute path of the current drive.
            if (path.StartsWith("/") || path.StartsWith("\\"))
                return true;

            return allowRelativePath && path.IndexOf(':') < 0;
        }

        private bool Validate(string path)
        {
            if (!IsWellFormedDirectoryURL(path, SupportsEnvironmentVariables, SupportsUNC, false))
                return false;
            if (!DirectoryMustExist)
                return true;
            string expanded = SupportsEnvironmentVariables ? Environment.ExpandEnvironmentVariables(path.Trim()) : path.Trim();
            return System.IO.Directory.Exists(expanded);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            bool valid = UpdateError();
            if (valid && ValidDirectoryChangedNotification != null)
                ValidDirectoryChangedNotification(this);
        }

        private bool UpdateError()
        {
            bool valid = Validate(Directory);
            // An empty field is not flagged; callers decide whether they need a directory.
            string error = (m_errorNotification && !valid && Directory.Length > 0)
                ? Utilities.ResourceUtil.GetString("invalidDirectoryError")
                : string.Empty;
            m_errorProvider.SetError(m_textBox, error ?? string.Empty);
            return valid;
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                string current = SupportsEnvironmentVariables ? Environment.ExpandEnvironmentVariables(Directory) : Directory;
                if (System.IO.Directory.Exists(current))
                    dlg.SelectedPath = current;
                dlg.ShowNewFolderButton = !DirectoryMustExist;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    Directory = dlg.SelectedPath;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_errorProvider.Dispose();
            base.Dispose(disposing);
        }
    }
}
