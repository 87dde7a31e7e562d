/*
 * Routes drops onto a file in the explorer to two static hooks that other code may assign.
 * FileCanDropHandler decides the effect and FileOnDropHandler performs the drop, each given the
 * target file and the dragged selections from the "VaultDataFormat" payload. RegisterDropHandler
 * installs a factory, so each FileExplorerObject gets a handler bound to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Connectivity.Explorer;
using Connectivity.Explorer.Framework;
using Connectivity.Common;using System.Linq;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Common.Vault;
using Connectivity.Common.View;
using Connectivity.Explorer;

namespace Connectivity.Explorer.Document
{
    public class FileDropHandler : IExplorerDropHandler
    {
        private FileExplorerObject m_targetFile;

        public static Func<Control, FileExplorerObject, IList, DragDropEffects> FileCanDropHandler;
        public static Action<FileExplorerObject, IList> FileOnDropHandler;

        public FileDropHandler(FileExplorerObject targetFile)
        {
            this.m_targetFile = targetFile;
        }

        public static void RegisterDropHandler()
        {
            FileExplorerObject.GetDropHandler = createDropHandler;
        }

        private static IExplorerDropHandler createDropHandler(FileExplorerObject targetFile)
        {
            return new FileDropHandler(targetFile);
        }

        #region IExplorerDropHandler Members

        /// <summary>
        /// Without the payload, a selection list or an assigned FileCanDropHandler, the result is
        /// None; otherwise the hook's answer is returned both as the chosen effect and as all
        /// available effects.
        /// </summary>
        public DragDropEffects CanDrop(IDataObject data, out DragDropEffects allAvailableEffects)
        {
            DragDropEffects result = DragDropEffects.None;
            VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;

            if (format != null)
            {
                if (format.Selections != null)
                {
                    if (FileCanDropHandler != null)
                        result = FileCanDropHandler(format.SourceControl, m_targetFile, format.Selections);
                }
            }

            allAvailableEffects = result;
            return result;
        }

        /// <summary>
        /// Calls FileOnDropHandler only when the payload carries selections and the hook is set,
        /// and returns true in every case; dropEffect is not consulted.
        /// </summary>
        public bool OnDrop(IDataObject data, DragDropEffects dropEffect)
        {
            VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;
            if (format != null)
            {
                if (format.Selections != null)
                {
                    if (FileOnDropHandler != null)
                        FileOnDropHandler(m_targetFile, format.Selections);
                }
            }

            return true;
        }

        public bool OnDrop(IDataObject data, DragDropEffects dropEffect, ExplorerSelectionContainer container, ref bool showmenu)
        {
            // Clears showmenu so the caller shows no drop menu, then performs the plain drop.
            showmenu = false;
            return OnDrop(data, dropEffect);
        }

        #endregion IExplorerDropHandler Members
    } // FileDropHandler
}
