using System;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.Controls;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Object type of a vault folder: its display name, its command menu and the preview pane
    /// whose tabs TabManager holds for folders.
    /// </summary>
    public class FolderObjectType : IExplorerObjectType
    {
        /// <summary>
        /// One preview pane for all folders, created on first use.
        /// </summary>
        private ViewProvider m_previewViewProvider;
        private readonly string m_name;

        public FolderObjectType()
        {
            m_name = Utilities.ResourceUtil.GetString("folderObjectTypeName");
        }

        public string Name
        {
            get { return m_name; }
        }

        public override Type Type
        {
            get { return typeof(DocFolder); }
        }

        public override CommandMenu CommandMenu
        {
            get { return DocumentMenu.Instance.FolderCommandMenu; }
        }

        public override IViewProvider PreviewViewProvider(IExplorerObject instance)
        {
            if (m_previewViewProvider == null)
            {
                IExplorerControl view = new FolderPreviewControl();
                m_previewViewProvider = new ViewProvider(view, false);
            }
            return m_previewViewProvider;
        }
    }
}
