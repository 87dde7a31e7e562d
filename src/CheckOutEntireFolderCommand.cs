/*
 * Defines a check-out command that differs from its base only by turning on the inherited
 * LoadFolder flag. Its update handler leaves the command state unchanged unless the navigation
 * selection holds a single DocFolder. When it does, the command is made visible, and it is enabled
 * only when the one selected object is a Folder.
 */
using Connectivity.Proxies.Document;
using Connectivity.Proxies.Item;
using Connectivity.Proxies.Job;
using Connectivity.Proxies.AutodeskCAD;
using Autodesk.Connectivity.Proxies.Cryptography;
using Connectivity.Proxies.Security;
using Connectivity.Proxies.EFilingWeb;
using Connectivity.Proxies.BOM2;
using Connectivity.Proxies.Autodesk.Dataconnect;



using Connectivity.Services.Document;
using Connectivity.Services.Item;
using Connectivity.Services.Job;
using Connectivity.Services.Autodesk.Dataconnect;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Admin;

using Connectivity.Common.BatchPlot;
using Connectivity.Common.Vault;

using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using DevExpress.XtraTreeList;
using Autodesk.Connectivity.Explorer.ExtensibilityTools;
using DevExpress.XtraGrid.Views.Card;
using Connectivity.Common.Utils;
using System.Windows.Forms;

using Connectivity.Explorer.User;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Blending;
using Connectivity.Explorer.DocumentPropertyFieldHandlers;

namespace Connectivity.Explorer.Document
{
    public class CheckOutEntireFolderCommand : CheckOutCommand
    {
        public CheckOutEntireFolderCommand()
            : base()
        {
            // Set once at construction; nothing else in this class reads or changes the flag.
            this.LoadFolder = true;
        }
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // The early return leaves Visible and Enabled exactly as the caller passed them in, so
            // a missing or non-folder selection adds no state of its own here.
            if (context.NavSelectionSet == null || (context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) == null))
            {
                return;
            }

            commandState.Visible = true;

            ExplorerSelectionSet sSet = context.NavSelectionSet;

            // With any count other than one, Enabled keeps its incoming value; with exactly one
            // object, it becomes true only when that object is a Folder.
            if (sSet != null && sSet.Objects.Count == 1)
            {
                commandState.Enabled = sSet.Objects[0] is Folder;
            }
        }
    }
}
