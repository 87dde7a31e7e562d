/*
 * Provides a user control holding a context menu of five grid commands: copy, group, ungroup,
 * group-by box and automatic column sizing. It also defines a separate file lock command.
 * InitializeComponent builds the menu items and links, then the constructor that takes a
 * PropertyEditingViewResultsUserControl gives each item a command object that forwards execution
 * to that control. PopupMenu wraps the menu for display. Each command's OnUpdate derives
 * visibility, enablement or a check mark from the results control's active column and its
 * settings. FileLockCommand gathers unlocked master ids from the current selection, locks them
 * through Files and reports the returned files to the context's change list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;

using FILES = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for PropertyEditingViewResultsMenu.
	/// </summary>
	public class PropertyEditingViewResultsMenu : System.Windows.Forms.UserControl
	{
		private Connectivity.Explorer.Framework.CommandMenu m_contextMenu;
		private System.ComponentModel.Container components = null;
		private Connectivity.Explorer.Framework.CommandItem m_copyCommand;
		private Connectivity.Explorer.Framework.CommandItem m_groupCommand;
		private Connectivity.Explorer.Framework.CommandItem m_ungroupCommand;
		private Connectivity.Explorer.Framework.CommandItem m_groupByBoxCommand;
		private Connectivity.Explorer.Framework.CommandItem m_autoColSizeCommand;
		private PropertyEditingViewResultsUserControl m_userControl;

		/// <summary>
		/// With this constructor m_userControl stays null and no command item gets a Command.
		/// </summary>
		public PropertyEditingViewResultsMenu()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// InitializeComponent must run first because it creates the CommandItem fields that the
		/// following assignments set; all five commands share the same results control.
		/// </summary>
		public PropertyEditingViewResultsMenu(PropertyEditingViewResultsUserControl userControl)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_userControl = userControl;
			m_copyCommand.Command = new GridCopyCommand( m_userControl );
			m_groupCommand.Command = new GridGroupCommand( m_userControl );
			m_ungroupCommand.Command = new GridUngroupCommand( m_userControl );
			m_groupByBoxCommand.Command = new GridGroupByBoxCommand( m_userControl );
			m_autoColSizeCommand.Command = new AutomaticColumnSizingCommand( m_userControl );
			// Only the copy item is given an image.
			m_copyCommand.ImageIndex = Connectivity.Explorer.Framework.FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Copy);
		}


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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertyEditingViewResultsMenu));
			this.m_contextMenu = new Connectivity.Explorer.Framework.CommandMenu();
			this.m_copyCommand = new Connectivity.Explorer.Framework.CommandItem();
			this.m_groupCommand = new Connectivity.Explorer.Framework.CommandItem();
			this.m_ungroupCommand = new Connectivity.Explorer.Framework.CommandItem();
			this.m_groupByBoxCommand = new Connectivity.Explorer.Framework.CommandItem();
			this.m_autoColSizeCommand = new Connectivity.Explorer.Framework.CommandItem();
			// 
			// m_ContextMenu
			// 
			this.m_contextMenu.CommandLinks = new Connectivity.Explorer.Framework.CommandLink[] {
                                                                                                  new Connectivity.Explorer.Framework.CommandLink(this.m_copyCommand),
                                                                                                  new Connectivity.Explorer.Framework.CommandLink(this.m_groupCommand),
                                                                                                  new Connectivity.Explorer.Framework.CommandLink(this.m_ungroupCommand),
                                                                                                  new Connectivity.Explorer.Framework.CommandLink(this.m_groupByBoxCommand),
                                                                                                  new Connectivity.Explorer.Framework.CommandLink(this.m_autoColSizeCommand)};
			// 
			// m_copyCommand
			// 
			this.m_copyCommand.Caption = resources.GetString("m_copyCommand.Caption");
			this.m_copyCommand.Description = resources.GetString("m_copyCommand.Description");
			this.m_copyCommand.Guid = new System.Guid("bf92e4e7-54a3-41eb-b19e-876f8711fa4c");
			this.m_copyCommand.Hint = resources.GetString("m_copyCommand.Hint");
			// 
			// m_groupCommand
			// 
			this.m_groupCommand.Caption = resources.GetString("m_groupCommand.Caption");
			this.m_groupCommand.Description = resources.GetString("m_groupCommand.Description");
			this.m_groupCommand.Guid = new System.Guid("341096b4-6840-47ec-92ec-7b9d43d65fa7");
			this.m_groupCommand.Hint = resources.GetString("m_groupCommand.Hint");
			// 
			// m_ungroupCommand
			// 
			this.m_ungroupCommand.Caption = resources.GetString("m_ungroupCommand.Caption");
			this.m_ungroupCommand.Description = resources.GetString("m_ungroupCommand.Description");
			this.m_ungroupCommand.Guid = new System.Guid("ad174944-edcd-4f35-ac02-6c3a875b35bc");
			this.m_ungroupCommand.Hint = resources.GetString("m_ungroupCommand.Hint");
			// 
			// m_groupByBoxCommand
			// 
			this.m_groupByBoxCommand.Caption = resources.GetString("m_groupByBoxCommand.Caption");
			this.m_groupByBoxCommand.Description = resources.GetString("m_groupByBoxCommand.Description");
			this.m_groupByBoxCommand.Guid = new System.Guid("5d69f289-833b-4a90-b909-6eae08d0007b");
			this.m_groupByBoxCommand.Hint = resources.GetString("m_groupByBoxCommand.Hint");
			// 
			// m_autoColSizeCommand
			// 
			this.m_autoColSizeCommand.Caption = resources.GetString("m_autoColSizeCommand.Caption");
			this.m_autoColSizeCommand.Description = resources.GetString("m_autoColSizeCommand.Description");
			this.m_autoColSizeCommand.Guid = new System.Guid("7224af38-c78a-4200-a518-75ce744f4099");
			this.m_autoColSizeCommand.Hint = resources.GetString("m_autoColSizeCommand.Hint");
			// 
			// PropertyEditingViewResultsMenu
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "PropertyEditingViewResultsMenu";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));

		}
		#endregion
		/// <summary>
		/// Wraps the designer-built menu for display; only menus made through the other constructor
		/// carry working commands.
		/// </summary>
		public ExplorerContextMenu PopupMenu()
		{
			return ExplorerContextMenu.GetMenu(m_contextMenu);
		}
	}
	#region Explorer Commands
	#region copy command
	public class GridCopyCommand : ExplorerCommand
	{
		/// <summary>
		/// Set once by the constructor and dereferenced without a check in OnExecute.
		/// </summary>
		PropertyEditingViewResultsUserControl m_userControl = null;
		public GridCopyCommand(PropertyEditingViewResultsUserControl userControl ) : base()
		{
			m_userControl = userControl;
		}

		public override void OnExecute( ExplorerCommandContext context )
		{
			m_userControl.CopyToClipboard();
		}

		public override void OnUpdate( ExplorerCommandContext context ,ref ExplorerCommand.CommandState commandState )
		{
			commandState.Visible = true;
			commandState.Enabled = true;
		}
	}
	#endregion
	#region group command
	public class GridGroupCommand: ExplorerCommand
	{
		PropertyEditingViewResultsUserControl m_userControl = null;
		public GridGroupCommand(PropertyEditingViewResultsUserControl userControl ) : base()
		{
			m_userControl = userControl;
		}

		public override void OnExecute( ExplorerCommandContext context )
		{
			m_userControl.GroupColumn();
		}

		public override void OnUpdate( ExplorerCommandContext context ,ref ExplorerCommand.CommandState commandState )
		{
			// Visible whenever a column is active, enabled only if that column is not grouped yet:
			// GroupIndex -1 enables it, GroupIndex 0 disables it.
			commandState.Visible = (m_userControl.ActiveColumn != null);
			commandState.Enabled = (m_userControl.ActiveColumn != null) && (m_userControl.ActiveColumn.GroupIndex < 0);
		}
	}
	#endregion
	#region ungroup command
	public class GridUngroupCommand: ExplorerCommand
	{
		PropertyEditingViewResultsUserControl m_userControl = null;
		public GridUngroupCommand(PropertyEditingViewResultsUserControl userControl) : base()
		{
			m_userControl = userControl;
		}

		public override void OnExecute( ExplorerCommandContext context )
		{
			m_userControl.UnGroupColumn();
		}

		public override void OnUpdate( ExplorerCommandContext context ,ref ExplorerCommand.CommandState commandState )
		{
			commandState.Visible = (m_userControl.ActiveColumn != null);
			// The opposite test to GridGroupCommand, so for any active column exactly one of group
			// and ungroup is enabled.
			commandState.Enabled = (m_userControl.ActiveColumn != null) && (m_userControl.ActiveColumn.GroupIndex >= 0);
		}
	}
	#endregion
	#region group by box command
	public class GridGroupByBoxCommand: ExplorerCommand
	{
		PropertyEditingViewResultsUserControl m_userControl = null;
		public GridGroupByBoxCommand(PropertyEditingViewResultsUserControl userControl) : base()
		{
			m_userControl = userControl;
		}

		public override void OnExecute( ExplorerCommandContext context )
		{
			m_userControl.GroupByBox();
		}

		public override void OnUpdate( ExplorerCommandContext context ,ref ExplorerCommand.CommandState commandState )
		{
			commandState.Visible = (m_userControl.ActiveColumn != null);
			commandState.Enabled = (m_userControl.ActiveColumn != null);
		}
	}
	#endregion
	#region automatic column sizing
	/// <summary>
	/// Enable automatic column sizing.
	/// </summary>
	public class AutomaticColumnSizingCommand : ExplorerCommand
	{
		PropertyEditingViewResultsUserControl m_userControl = null;
		public AutomaticColumnSizingCommand( PropertyEditingViewResultsUserControl userControl)
		{
			m_userControl = userControl;
		}

		public override void OnExecute( ExplorerCommandContext context )
		{
			// Flips the setting; OnUpdate reads the same property back as Checked, so the menu's
			// check mark tracks the current state.
			m_userControl.AutomaticColumnSizing = !m_userControl.AutomaticColumnSizing;
		}

		public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
		{
			commandState.Visible = true;
			commandState.Enabled = true;
			commandState.Checked = m_userControl.AutomaticColumnSizing;
		}
	}
	#endregion
	#region file lock command
	public class FileLockCommand : ExplorerCommand
	{
		public FileLockCommand()
		{
		}

		private ArrayList LockPreCheck(ExplorerCommandContext context)
		{
			// Master ids of the selected files (a version stands for its file) that are not locked yet.
			ArrayList masteridArray = new ArrayList();
			// Returns an empty list when there is no current selection or when the current
			// selection is the navigation selection set itself (a reference comparison).
			if (context.CurrentSelectionSet == null || context.CurrentSelectionSet == context.NavSelectionSet)
				return masteridArray;
			foreach (object obj in context.CurrentSelectionSet.Objects)
			{
				FILES.File file = obj as FILES.File;
				if (file == null && obj is FILES.FileVersion)
					file = ((FILES.FileVersion)obj).File;
				// Already locked files are skipped, and the Contains check removes duplicates: two
				// versions of one file plus the file itself add its master id once.
				if (file != null && !file.Locked && !masteridArray.Contains(file.MasterId))
					masteridArray.Add(file.MasterId);
			}
			return masteridArray;
		}


		public override void OnExecute( ExplorerCommandContext context )
		{
			ArrayList shortList = LockPreCheck(context);
			// An empty list means nothing is sent to the server and nothing is refreshed.
			if(shortList != null && shortList.Count >0)
			{
				ArrayList selectedFileIds = null;
				try
				{
					//Call static method in Files class to lock selected files
					selectedFileIds = Files.LockFilesByMasterIds((long[])shortList.ToArray(typeof(long)), true); 
				}
				catch(System.Web.Services.Protocols.SoapException ex)
				{			
					// On a SOAP failure the error is shown, the form is refreshed and the change
					// list is not touched.
					Common.CommonMessageBox.Show(ex);
					ExplorerApp.Application.RefreshForm();
					return;						
				}
				if(selectedFileIds != null && selectedFileIds.Count>0)
				{	
					try
					{
						// Each returned element is cast to FILES.File; any exception while
						// notifying the change list falls back to a full form refresh.
						foreach(FILES.File selectedFile in selectedFileIds)						
						{
							context.ChangeList.OnUpdate(selectedFile as IExplorerObject,true);
						}						
					}
					catch
					{
						ExplorerApp.Application.RefreshForm();
					}
				}
			}
		}

		public override void OnUpdate( ExplorerCommandContext context ,ref ExplorerCommand.CommandState commandState )
		{
			// Always visible; enabled only for a non-null selection with at least one object and
			// no object that HasInvalidObjsInSelectionList rejects. Lock state is not checked here
			// because LockPreCheck filters locked files out.
			commandState.Visible = true;
			ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
			if(selectionSet != null)
			{
				if(selectionSet.Objects == null || selectionSet.Objects.Count == 0)
				{
					commandState.Enabled = false;
					return;
				}
				else if(Connectivity.Common.Utilities.HasInvalidObjsInSelectionList(context))
				{
					commandState.Enabled = false;
					return;
				}
				else
				{
					commandState.Enabled = true;
				}
			}
			else
			{
				commandState.Enabled = false;
			}
		}
	}
	#endregion
	#endregion
}
