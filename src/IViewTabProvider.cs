/*
 * Provider contract for a view tab's revision handling. It builds a revision selection drop-down
 * into a header table, wired to populate and update callbacks, and initializes it for a file
 * version. It also returns visualization warning text for a file and its visualization version,
 * and shows dialogs for new relations and out-of-date visualization files.
 */
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Callback taking a file version and a flag for whether the current file is being updated.
    /// </summary>
    public delegate void PopulateViewCallback(FileVersion fv, bool bUpdatingCurrFile);

    public interface IViewTabProvider
    {
        void CreateRevisionSelectionDropDownControl( TableLayoutPanel headerTable,
                                                     PopulateViewCallback  populateViewCallback,
                                                     UpdateViewCallback updateViewCallback );

        void InitializeRevisionSelectionDropDownControl(FileVersion fv);

        string CheckFileForVisualizationWarnings(FileVersion fv,
                                                 FileVersion vizFv,
                                                 DesignVisualizationAttachmentStatus vizStatus,
                                                 out bool bIsMessage);
        void ShowNewRelationsDialog(string warning);

        DialogResult ShowOutOfDateVisualizationFiles(Dictionary<FileVersion, FileVersion> parentToVizFiles);
    }
}
