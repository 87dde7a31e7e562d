/*
 * Watches the user preference folder's Objects subfolder for writes to a single shortcut file and,
 * when it changes, reloads the shortcut manager on the owning control's UI thread. The constructor
 * hooks the Changed handler, sets the path and filters, and then starts watching. Cleanup stops
 * watching and unhooks the handler. Each toggle of watching also sets the manager's
 * RaiseFileWatcherEvent flag to the opposite value.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.ViewModel;

public class FileWatchProxy
{
	private FileSystemWatcher _fileSysWatcher;

	private ShortcutControlModel _shortcutControlModel;

	public FileWatchProxy(ShortcutControlModel shortcutmodel, string strShortcutFileName)
	{
		_shortcutControlModel = shortcutmodel;
		_fileSysWatcher = new FileSystemWatcher();
		_fileSysWatcher.Changed += _fileSysWatcher_Changed;
		SetPath();
		SetFilter(strShortcutFileName);
		SetNotifyFilter(16L);
		EnableRaisingEvents(bEnable: true);
	}

	public void Cleanup()
	{
		EnableRaisingEvents(bEnable: false);
		_fileSysWatcher.Changed -= _fileSysWatcher_Changed;
	}

	public void SetPath()
	{
		_fileSysWatcher.Path = GetShortcutPath();
	}

	public void SetFilter(string strFilter)
	{
		_fileSysWatcher.Filter = strFilter;
	}

	public void SetNotifyFilter(long notifyFilters)
	{
		// ORs LastWrite into the watcher's current NotifyFilter, so a repeated call leaves the
		// filter as it was.
		_fileSysWatcher.NotifyFilter = _fileSysWatcher.NotifyFilter | NotifyFilters.LastWrite;
	}

	public void EnableRaisingEvents(bool bEnable)
	{
		_fileSysWatcher.EnableRaisingEvents = bEnable;
		// The manager flag is false while the watcher is live and true while it is paused.
		ExplorerApp.ShortcutMgr.RaiseFileWatcherEvent = !bEnable;
	}

	private void _fileSysWatcher_Changed(object sender, EventArgs e)
	{
		try
		{
			// Watching is paused during the reload so the manager's own writes to the file raise
			// no further Changed events. The finally block resumes it even if the reload throws.
			EnableRaisingEvents(bEnable: false);
			if (_shortcutControlModel.GetControl.InvokeRequired)
			{
				_shortcutControlModel.GetControl.Invoke(new MethodInvoker(delegate
				{
					using (new CurrentCursorChanger(Cursors.WaitCursor))
					{
						Cursor.Show();
						// This wait runs on the UI thread, so the control stays busy under the
						// wait cursor for three seconds before the reset and reload.
						Thread.Sleep(3000);
						ExplorerApp.ShortcutMgr.Reset(SaveType.App);
						ExplorerApp.ShortcutMgr.Load();
					}
				}));
			}
		}
		finally
		{
			EnableRaisingEvents(bEnable: true);
		}
	}

	private string GetShortcutPath()
	{
		// If the preference lookup failed and returned null, the concatenation yields just
		// "\\Objects\\".
		string text = GetAppPreferenceLocation + "\\Objects\\";
		return text;
	}

	private static string GetAppPreferenceLocation
	{
		get
		{
			try
			{
				ApplicationClass application = ExplorerApp.Application;
				return application.GetPreferenceLocation(EPreferenceLocationType.User);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
