/*
 * A grid drop-down for picking a version. Each row exposes a Version string, either a fixed text
 * or a file version's number, and the first time the popup opens the Version column's caption is
 * set from resources.
 */
namespace Connectivity.Explorer.Document
{
    #region using directive

    using DevExpress.XtraGrid.Views.Base;
    using System;

    #endregion//using directive   

    public class VersionSelectionDropDownControl : GridDropDownControl<VersionSelectionDropDownControl.IDataRow>
    {
        #region DataRows

        public interface IDataRow
        {
            System.String Version { get; }
        }

        public class GenericDataRow : IDataRow
        {
            public GenericDataRow(System.String version) { m_version = version; }
            /// <summary>
            /// Shows the stored version text as it is.
            /// </summary>
            public override string ToString()  { return string.Format("{0}", m_version);  }
            public System.String Version { get { return m_version; } }
            private System.String m_version;
        }

        public class FileVersionsDataRow : IDataRow
        {
            public FileVersionsDataRow(Connectivity.Services.Document.FileVersion fv) { m_fv = fv; }
            public override string ToString() { return string.Format("{0}", Version);  }
            public Connectivity.Services.Document.FileVersion FileVersion { get { return m_fv; } }
            /// <summary>
            /// The version number as text, so 4 becomes "4".
            /// </summary>
            public System.String Version { get { return m_fv.VersionNumber.ToString(); } }
            protected Connectivity.Services.Document.FileVersion m_fv;
        }

        #endregion

        #region De/Constructors

        public VersionSelectionDropDownControl() { }

        #endregion

        #region Event handlers

        /// <summary>
        /// On the first time display the correct caption for the column
        /// </summary>
        protected override void OnPopupShown()
        {
            // The caption is set only on the first show, before the base popup handling runs;
            // later shows skip it.
            if (m_isFirstTimeShow)
            {
                ColumnView gridView = (ColumnView)Properties.View;
                gridView.Columns["Version"].Caption = Resource.VersionColumnName;
                m_isFirstTimeShow = false;
            }
            base.OnPopupShown();
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Cleared after the first popup so the caption is set only once.
        /// </summary>
        private bool m_isFirstTimeShow = true;

        #endregion
    }
}
