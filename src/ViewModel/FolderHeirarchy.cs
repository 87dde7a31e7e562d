/*
 * Keeps one process-wide listener that translates request-layer currency changes about folders
 * into an explorer change list and forwards it to the explorer app. The instance is created on
 * first access to Instance, which subscribes it to the static currency-change event. Uninitialize
 * clears the instance and unsubscribes it, so a later Instance access creates and subscribes a
 * fresh one.
 */
using System;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common.Services;
using DocServices = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class FolderHeirarchy
    {
        public static FolderHeirarchy Instance
        {
            get
            {
                // Created lazily on first read and reused until Uninitialize clears the field.
                if (m_singleton == null)
                {
                    m_singleton = new FolderHeirarchy();
                }

                return m_singleton;
            }
        }

        private FolderHeirarchy() 
        {
            // The static event holds a reference to this instance, keeping it alive until
            // Uninitialize removes the handler.
            CommonRequestEventsManager.RequestCurrencyChanges += CurrencyChangeHandler;
        }

        internal void Uninitialize()
        {
            // Returns early when no instance exists, so a repeated call does nothing.
            if (m_singleton == null)
                return;

            m_singleton = null;
            CommonRequestEventsManager.RequestCurrencyChanges -= CurrencyChangeHandler;
        }

        public void CurrencyChangeHandler(object sender, RequestCurrencyChangeListEventArgs changeList)
        {
            // Changes are collected in the order additions, removals, updates, then handed over in
            // a single call.
            ExplorerChangeList explorerChangeList = new ExplorerChangeList();
            foreach (var change in changeList.RequestCurrencyChangeList.Additions)
            {
                DocServices.Folder addedFolder = change.Object as DocServices.Folder;
                DocServices.Folder parentFolder = change.Parent as DocServices.Folder;
                // Only changes where both the added object and its parent are folders are
                // forwarded; changes to any other kind of object are dropped.
                if ((addedFolder != null) && (parentFolder != null))
                {
                    explorerChangeList.OnAddition(new DocFolder(addedFolder), new DocFolder(parentFolder));
                }
            }

            foreach (var change in changeList.RequestCurrencyChangeList.Removals)
            {
                DocServices.Folder removedFolder = change.Object as DocServices.Folder;
                DocServices.Folder parentFolder = change.Parent as DocServices.Folder;
                // Removals use the same rule: both the object and its parent must be folders.
                if ((removedFolder != null) && (parentFolder != null))
                {
                    explorerChangeList.OnRemoval(new DocFolder(removedFolder), new DocFolder(parentFolder));
                }
            }

            foreach (var change in changeList.RequestCurrencyChangeList.Updates)
            {
                DocServices.Folder updatedFolder = change.Object as DocServices.Folder;
                DocServices.Folder oldFolder = change.OldObject as DocServices.Folder;
                // An update needs the new folder. The old folder is passed only when the change
                // carries one, which selects the overload.
                if (updatedFolder != null)
                {
                    if (oldFolder != null)
                    {
                        explorerChangeList.OnUpdate(new DocFolder(updatedFolder), new DocFolder(oldFolder), true);
                    }
                    else
                    {
                        explorerChangeList.OnUpdate(new DocFolder(updatedFolder), true);
                    }
                }
            }

            // Called even when no folder change was found, in which case the list is empty.
            ExplorerApp.Instance.OnDataChange(explorerChangeList);
        }

        private static FolderHeirarchy m_singleton;
    }
}
