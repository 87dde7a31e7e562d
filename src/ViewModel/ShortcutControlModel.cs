/*
 * Owns a standalone shortcut control and connects it to the shortcut manager and to vault
 * navigation. InitContent loads shortcuts once. Selecting a shortcut validates it, converts its
 * target to a vault entity and navigates there. A browser context menu records one selected file
 * or folder and offers shortcut creation. Each write this class makes to the manager, and each
 * flush that follows an internal change, pauses the optional FileWatchProxy so the saved file is
 * not reloaded in response to its own write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
using Connectivity.ClientShared.Doc.Request.Util;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;
using MenuItem = Autodesk.DataManagement.Client.Framework.Forms.Currency.MenuItem;
using MenuItemState = Autodesk.DataManagement.Client.Framework.Forms.Currency.MenuItem.MenuItemState;

namespace Connectivity.Explorer.Document.ViewModel;

public class ShortcutControlModel
{
	protected ExplorerShortcutControl _shortcutCtrl;

	protected ShortcutControlViewModel _shortcutVM;

	/// <summary>
	/// Set by the add, remove and update node callbacks. OnStartFlush reads it to decide whether to
	/// pause the watcher, and OnEndFlush clears it.
	/// </summary>
	private bool _shortCutInternalChanged;

	private bool _isInitialized;

	protected const string _strShortcutFileName = "Shortcuts.xml";

	/// <summary>
	/// Set by the context menu handler and read by OnCreateShortcut when a menu entry is clicked.
	/// </summary>
	protected IEntity SelectedShortcutEnity { get; private set; }

	public ExplorerShortcutControl GetControl => _shortcutCtrl;

	public ShortcutControlModel(ShortcutControlViewModel shortcutCtrlViewModel)
	{
		List<Type> objectTypes = GetObjectTypes();
		// The control is built from the types returned by GetObjectTypes, so a subclass can widen
		// which tree objects it accepts.
		_shortcutCtrl = new ExplorerShortcutControlStandAlone(objectTypes.ToArray());
		_shortcutVM = shortcutCtrlViewModel;
		_shortcutVM.ShortCutControl = _shortcutCtrl;
		_shortcutCtrl.ShowAddGroupButton = false;
		_shortcutCtrl.SelectShortcut = OnSelectShortcut;
		ExplorerApp.Application.ActiveControlManager.AddControl(_shortcutCtrl);
	}

	public void Cleanup()
	{
		// The proxy is stopped before the control is disposed. After this call GetControl returns
		// null.
		FileWatcherProxy?.Cleanup();
		if (_shortcutCtrl != null)
		{
			_shortcutCtrl.Dispose();
			_shortcutCtrl = null;
		}
	}

	public BrowseVaultNavigationModel BrowseNavigationModel { get; set; }

	public void OnSelectShortcut(ShortcutData shortcutdata)
	{
		using (new CurrentCursorChanger(Cursors.WaitCursor))
		{
			Cursor.Show();
			if (!ValidateShortcut(shortcutdata))
			{
				return;
			}
			// A shortcut's ViewContext takes precedence over its NavigationContext when resolving
			// the target object.
			IExplorerObject explorerObject = (shortcutdata.Shortcut.ViewContext != null) ? shortcutdata.Shortcut.ViewContext.GetExplorerObject(byShortoutOpen: true) : shortcutdata.Shortcut.NavigationContext.GetExplorerObject(byShortoutOpen: true);
			IEntity entity = ConvertToVdf(explorerObject);
			// Targets that ConvertToVdf cannot map come back null and are skipped without
			// navigating.
			if (entity != null)
			{
				BrowseNavigationModel.Navigate(entity, NavigationContext.Shortcut);
			}
		}
	}

	/// <summary>
	/// The _isInitialized guard makes the manager reset and load happen only on the first call.
	/// </summary>
	public void InitContent()
	{
		if (!_isInitialized)
		{
			Init();
			_isInitialized = true;
		}
	}

	protected virtual void Init()
	{
		ExplorerApp.ShortcutMgr.RaiseFileWatcherEvent = true;
		ExplorerApp.ShortcutMgr.Reset(SaveType.App);
		ExplorerApp.ShortcutMgr.Load();
	}

	protected FileWatchProxy FileWatcherProxy { get; set; }

	protected virtual IEntity ConvertToVdf(IExplorerObject obj)
	{
		// Maps a DocFolder to a vault folder and a FileExplorerObject to a file iteration. Any
		// other object yields null.
		if (obj is DocFolder)
		{
			return VDFConverter.ToVDFFolder((obj as DocFolder).Folder, ExplorerApp.Application.GetVdfConnection());
		}
		if (obj is FileExplorerObject)
		{
			return VDFConverter.ToVDFFileIteration((obj as FileExplorerObject).File.FileVersion, ExplorerApp.Application.GetVdfConnection());
		}
		return null;
	}

	protected virtual List<Type> GetObjectTypes()
	{
		List<Type> list = new List<Type>();
		list.Add(typeof(DocFolder));
		return list;
	}

	public void vaultBrowserGrid_ShowContextMenu(object sender, GetContextMenuArgs e)
	{
		// A click on empty space returns before the previous selected entity is cleared.
		if (e.InWhiteSpace)
		{
			return;
		}
		SelectedShortcutEnity = null;
		// The menu is offered only when exactly one item counts as a shortcut target. For example,
		// a file plus a folder counts 2 and shows no menu.
		if (GetNumberSelectedItems(e.SelectedEntities) != 1)
		{
			return;
		}
		MenuItem menuItem = null;
		// Office and Professional editions get a submenu whose admin entry is enabled only with
		// admin permission. Other editions get a single entry that creates a non-distributed
		// shortcut.
		menuItem = ((!ExplorerApp.IsVaultOffice && !ExplorerApp.IsVaultProfessional) ? new MenuItem(Resource.CreateShortcut, null, menuEntry_ItemClick) : new MenuItem(Resource.CreateShortcut, null, null)
		{
			ID = Resource.CreateShortcut,
			BeginGroup = true,
			SubMenuItems = new List<MenuItem>
			{
				new MenuItem(Resource.CreateAdminShortcut, delegate(MenuItem item, MenuItemState state)
				{
					state.IsEnabled = ExplorerApp.ShortcutMgr.HasAdminPermission;
				}, menuEntry_AdminItemClick),
				new MenuItem(Resource.CreateUserShortcut, null, menuEntry_ItemClick)
			}
		});
		e.MenuContents.Add(menuItem);
		// When the right-click lands inside the selection, the first selected entity is used;
		// otherwise the clicked entity is used.
		if (e.InSelection)
		{
			SelectedShortcutEnity = e.SelectedEntities.ElementAt(0);
		}
		else
		{
			SelectedShortcutEnity = e.ClickedEntity;
		}
	}

	private void menuEntry_AdminItemClick(MenuItem item, MenuItemState state)
	{
		OnCreateShortcut(item, state, isDistributed: true);
	}

	private void menuEntry_ItemClick(MenuItem item, MenuItemState state)
	{
		OnCreateShortcut(item, state, isDistributed: false);
	}

	protected virtual int GetNumberSelectedItems(IEnumerable<IEntity> selectedEntities)
	{
		// Counts file iterations, folders, and links whose target class is "FILE" or "FLDR". Other
		// selected entities are not counted.
		return selectedEntities.Count((IEntity entity) => entity is Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration || entity is Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder || (entity is Link && entity.LinkInfo != null && (entity.LinkInfo.TargetEntityClassId == "FILE" || entity.LinkInfo.TargetEntityClassId == "FLDR")));
	}

	/// <summary>
	/// Only entity classes "FILE" and "FLDR" produce a shortcut. Any other class does nothing.
	/// </summary>
	protected virtual void OnCreateShortcut(MenuItem item, MenuItemState state, bool isDistributed)
	{
		if (SelectedShortcutEnity.EntityClass.Id == "FILE")
		{
			Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration selectedFile = SelectedShortcutEnity as Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration;
			Connectivity.Services.Document.FileVersion fileVersion = CSDConverter.ToCSDFileVersion(selectedFile);
			AddShortcut(fileVersion, isDistributed);
		}
		else if (SelectedShortcutEnity.EntityClass.Id == "FLDR")
		{
			Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder selectedFolder = SelectedShortcutEnity as Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
			Connectivity.Services.Document.Folder csdFolder = CSDConverter.ToCSDFolder(selectedFolder);
			AddShortcut(csdFolder, isDistributed);
		}
	}

	public void OnAddShortcutNode(ShortcutMgr.ShortcutGroup parent, ShortcutMgr.ShortcutNode current, ShortcutMgr.ShortcutNode next, bool autoSelect)
	{
		_shortCutInternalChanged = true;
	}

	public void OnRemoveShortcutNode(ShortcutMgr.ShortcutGroup parent, ShortcutMgr.ShortcutNode current)
	{
		_shortCutInternalChanged = true;
	}

	public void OnUpdateShortcutNode(ShortcutMgr.ShortcutGroup parent, ShortcutMgr.ShortcutNode current)
	{
		_shortCutInternalChanged = true;
	}

	protected void OnStartFlush(object sender, EventArgs e)
	{
		// The watcher is paused only if this model itself changed a node since the last flush.
		if (_shortCutInternalChanged)
		{
			FileWatcherProxy?.EnableRaisingEvents(bEnable: false);
		}
	}

	protected void OnEndFlush(object sender, EventArgs e)
	{
		// Watching always resumes and the change flag resets, whether or not the start of the
		// flush paused it.
		FileWatcherProxy?.EnableRaisingEvents(bEnable: true);
		_shortCutInternalChanged = false;
	}

	protected void AddShortcut(Connectivity.Services.Document.FileVersion fileVersion, bool isDistributed)
	{
		if (fileVersion != null)
		{
			Connectivity.Services.Document.Folder[] array = fileVersion.File.ParentFolders(ExplorerApp.Application.GetVdfConnection());
			FileExplorerObject fileExplorerObj = ((fileVersion.File != null) ? new FileExplorerObject(fileVersion.File) : null);
			// A file shortcut is anchored at the file's first parent folder, with the file passed
			// along as the shortcut's target object.
			AddShortcut(array[0], isDistributed, fileExplorerObj);
		}
	}

	protected void AddShortcut(Connectivity.Services.Document.Folder csdFolder, bool isDistributed, FileExplorerObject fileExplorerObj = null)
	{
		if (csdFolder != null)
		{
			DocFolder treeNode = new DocFolder(csdFolder);
			ShortcutMgr.ShortcutNode shortcut = new ShortcutMgr.Shortcut(treeNode, fileExplorerObj)
			{
				IsDistributed = isDistributed
			};
			// The watcher is paused around the add so the manager's save of the shortcut file does
			// not trigger a reload.
			FileWatcherProxy?.EnableRaisingEvents(bEnable: false);
			ExplorerApp.ShortcutMgr.AddShortcutNode(shortcut);
			FileWatcherProxy?.EnableRaisingEvents(bEnable: true);
		}
	}

	private bool ValidateShortcut(ShortcutData shortcutdata)
	{
		bool result = false;
		// Null data, a missing shortcut or a non-shortcut entry returns false without any refresh.
		if (shortcutdata != null && shortcutdata.Shortcut != null && shortcutdata.IsShortcut)
		{
			bool isBroken = shortcutdata.Shortcut.IsBroken;
			shortcutdata.Shortcut.RefreshState();
			// The node is updated only when the broken state changed during the refresh, so the
			// displayed state matches.
			if (isBroken != shortcutdata.Shortcut.IsBroken)
			{
				ExplorerApp.ShortcutMgr.UpdateShortcutNode(shortcutdata.ShortcutParent, shortcutdata.ShortcutNode);
			}
			if (shortcutdata.Shortcut.IsBroken)
			{
				DeleteInvalidShortcut(shortcutdata);
				result = false;
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	private void DeleteInvalidShortcut(ShortcutData shortcutdata)
	{
		// The node is removed only if the user answers Yes. Either way, the caller then returns
		// false.
		DialogResult dialogResult = ExplorerShortcutControl.DisplayShortcutDeletedPrompt();
		if (DialogResult.Yes == dialogResult)
		{
			FileWatcherProxy?.EnableRaisingEvents(bEnable: false);
			ExplorerApp.ShortcutMgr.RemoveShortcutNode(shortcutdata.ShortcutParent, shortcutdata.ShortcutNode);
			FileWatcherProxy?.EnableRaisingEvents(bEnable: true);
		}
	}
}
