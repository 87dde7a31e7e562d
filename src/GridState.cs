/*
 * Builds per-column display metadata for a document grid. BaseGridState empties the inherited
 * ColumnSetupInfo table and fills it with entries keyed by "name!GUID!type" strings. Most are
 * narrow icon columns whose image list maps cell values to images; one is an image column, and a
 * preview key is also set. ResetMetaData fills the vault status column's images in large or normal
 * size, and the constructor calls it right after that column is registered. AttachmentsGridState
 * and FileViewGridState override Reset to replace the visible Columns list with the same five
 * defaults, then align the int column through SetDefaultColumnProperties. AttachmentsGridState
 * also registers that int column as editable and supplies a combo-box editor for it.
 */
using System.Windows.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Proxies.Document;
using Connectivity.Proxies.Security;

using DevExpress.XtraEditors.Repository;

using Microsoft.Win32;

using Utilities;
using Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This class deals with the state variables associated with the document grid control.
	/// </summary>
	public class BaseGridState : GridState
	{
		public BaseGridState()
		{
			// The table is cleared first, so after this constructor only the keys added below,
			// plus any added by a derived constructor, have metadata.
			ColumnSetupInfo.Clear();

			GridState.ColumnMetaData colData;

			// Only the two attachment strings are used below. Each is the second AddImage argument
			// of the attachments column, the position where other columns pass value strings such
			// as "True" or "CF".
			string hasAttachmentsToolTip = ResourceUtil.GetString("gridHasAttachmentsToolTip");
			string hasNoAttachmentsToolTip = ResourceUtil.GetString("gridNoAttachmentsToolTip");
			string isLinkedToolTip = ResourceUtil.GetString("gridIsLinkedToolTip");
			string isNotLinkedToolTip = ResourceUtil.GetString("gridNotLinkedToolTip");

			// The vault status entry starts with an empty image list. ResetMetaData looks this
			// entry up by key and fills it, so this Add must stay before the ResetMetaData call or
			// that lookup fails.
			colData = new GridState.ColumnMetaData();
			colData.FixedWidth = 20;
			// Grouping and filtering are turned off only for the vault status column and the image
			// column. The other icon columns allow both.
			colData.CanBeGrouped = false;
			colData.CanBeFiltered = false;
			colData.ExplorerImageList = new ExplorerImageList();
			ColumnSetupInfo.Add("VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string", colData);

			ResetMetaData();

			colData = new GridState.ColumnMetaData();
			colData.FixedWidth = 20;
			colData.CanBeGrouped = true;
			colData.CanBeFiltered = true;
			colData.ExplorerImageList = new ExplorerImageList();
			// Images are keyed by the enum member name from ToString(), so FileStatus.CheckedOut
			// becomes "CheckedOut". A cell matches only if it holds one of the three names
			// CheckedOut, CheckedIn or Exclusive.
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.Inventor264Normal),  ((DocumentServiceProxy.FileStatus)DocumentServiceProxy.FileStatus.CheckedOut).ToString());
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.Inventor265Increment),((DocumentServiceProxy.FileStatus)DocumentServiceProxy.FileStatus.CheckedIn).ToString());
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.Inventor263Try),   ((DocumentServiceProxy.FileStatus)DocumentServiceProxy.FileStatus.Exclusive).ToString());
			ColumnSetupInfo.Add("5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar", colData);

			colData = new GridState.ColumnMetaData();
			colData.FixedWidth = 20;
			colData.CanBeGrouped = true;
			colData.CanBeFiltered = true;
			colData.ExplorerImageList = new ExplorerImageList();
			// bool.ToString() gives "True" and "False", so cells of this bit column pick the
			// checked or unchecked image by those exact strings.
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.CheckedTrue),  true.ToString());
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.CheckedFalse), false.ToString());
			ColumnSetupInfo.Add("3!4b42be8a-137a-401c-b9b2-2eaf8619224a!bit", colData);
			// This column gets metadata only when the connection reports the item service proxy as
			// discovered. Otherwise its key has no ColumnSetupInfo entry.
			if (VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered("Connectivity.Proxies.Item","Connectivity.Proxies.Item.ItemServiceMethods"))
			{
				colData = new GridState.ColumnMetaData();
				colData.FixedWidth = 20;
				colData.CanBeGrouped = true;
				colData.CanBeFiltered = true;
				colData.ExplorerImageList = new ExplorerImageList();
				colData.ExplorerImageList.AddImage (VaultImages.GetImage (VaultImages.ImageIds16.CheckedOut),  true.ToString());
				colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.CheckedFalse), false.ToString());
				ColumnSetupInfo.Add("3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit", colData);
			}

			colData = new GridState.ColumnMetaData();
			colData.FixedWidth = 20;
			colData.CanBeGrouped = true;
			colData.CanBeFiltered = true;
			// A FileTypeImageList is stored in the ExplorerImageList property, so it must derive
			// from ExplorerImageList. Its two entries are keyed by the codes "CF" and "CM".
			colData.ExplorerImageList = new FileTypeImageList();
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.InventorFile),  "CF");
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.InventorModel),  "CM");
			ColumnSetupInfo.Add("FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string", colData);

			colData = new GridState.ColumnMetaData();
			colData.FixedWidth = 20;
			colData.CanBeGrouped = true;
			colData.CanBeFiltered = true;
			colData.ExplorerImageList = new ExplorerImageList();
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.Attachment),  hasAttachmentsToolTip);
			colData.ExplorerImageList.AddImage (FrameworkImages.GetImage (FrameworkImages.ImageIds16.CheckedFalse),  hasNoAttachmentsToolTip);
			ColumnSetupInfo.Add("Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string", colData);

			colData = new GridState.ColumnMetaData();
			colData.FixedWidth = 20;
			colData.CanBeGrouped = true;
			colData.CanBeFiltered = true;
			colData.ExplorerImageList = new ExplorerImageList();
			// Uses the same "True"/"False" key scheme as the bit column above, with a different
			// image for true.
			colData.ExplorerImageList.AddImage(FrameworkImages.GetImage(FrameworkImages.ImageIds16.OnSite), true.ToString());
			colData.ExplorerImageList.AddImage(FrameworkImages.GetImage(FrameworkImages.ImageIds16.CheckedFalse), false.ToString());
			ColumnSetupInfo.Add("OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit", colData);

            // This column uses an initial width instead of a fixed one and has no image list. A
            // height-to-width ratio of 1 means a width of 96 gives a height of 96. Sorting,
            // grouping and filtering are all off.
            colData = new GridState.ColumnMetaData();
            colData.InitialWidth = 96;
            colData.AspectHeightToWidthRatio = 1;
            colData.CanBeSorted = false;
			colData.CanBeGrouped = false;
			colData.CanBeFiltered = false;
            ColumnSetupInfo.Add("17!f29f85e0-4ff9-1068-ab91-08002b27b3d9!image", colData);
        
            // The preview key uses the same name!GUID!type form, but this constructor adds no
            // ColumnSetupInfo entry for it.
            PreviewColumn = "1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar";
            PreviewLineCount = 3;


		}
		#region overrides
		/// <summary>
		/// Clears the vault status image list before refilling it, so repeated calls do not stack
		/// duplicate entries. Each entry maps a two-letter code to an image and to a description
		/// read from the resource "VaultStatus_&lt;code&gt;_Description". Both branches register
		/// the same 24 codes in the same order and differ only in image size. The lookup needs the
		/// vault status entry to exist, so a call before the constructor adds it fails.
		/// </summary>
		public override void ResetMetaData()
		{
			GridState.ColumnMetaData colData = ColumnSetupInfo["VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string"] as GridState.ColumnMetaData;
			colData.ExplorerImageList.Clear();
			ExplorerImageList imageList = colData.ExplorerImageList;
			// The setting is read on every call, so the icon size follows whatever the setting was
			// when ResetMetaData last ran.
			if (UseLargeStatusIcons.Setting)
			{
				// Codes pair a first letter (M, O, N or L) with a second letter (C, N, O, X, F or
				// L). Within each group, X, F and L share one image and differ only in their
				// description.
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutCurrentBigger),   "MC",  ResourceUtil.GetString ("VaultStatus_MC_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutNewBigger),       "MN",  ResourceUtil.GetString ("VaultStatus_MN_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutOldBigger),       "MO",  ResourceUtil.GetString ("VaultStatus_MO_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutMissingBigger),   "MX",  ResourceUtil.GetString ("VaultStatus_MX_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutMissingBigger),   "MF",  ResourceUtil.GetString ("VaultStatus_MF_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutMissingBigger),   "ML",  ResourceUtil.GetString ("VaultStatus_ML_Description"));  

				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutCurrentBigger),   "OC",  ResourceUtil.GetString ("VaultStatus_OC_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutNewBigger),       "ON",  ResourceUtil.GetString ("VaultStatus_ON_Description"));    
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutOldBigger),       "OO",  ResourceUtil.GetString ("VaultStatus_OO_Description"));    
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutMissingBigger),   "OX",  ResourceUtil.GetString ("VaultStatus_OX_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutMissingBigger),   "OF",  ResourceUtil.GetString ("VaultStatus_OF_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutMissingBigger),   "OL",  ResourceUtil.GetString ("VaultStatus_OL_Description"));  

				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutCurrentBigger), "NC", ResourceUtil.GetString ("VaultStatus_NC_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutNewBigger),     "NN", ResourceUtil.GetString ("VaultStatus_NN_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutOldBigger),     "NO", ResourceUtil.GetString ("VaultStatus_NO_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissingBigger), "NX", ResourceUtil.GetString ("VaultStatus_NX_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissingBigger), "NF", ResourceUtil.GetString ("VaultStatus_NF_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissingBigger), "NL", ResourceUtil.GetString ("VaultStatus_NL_Description"));  

				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedCurrentBigger),        "LC", ResourceUtil.GetString ("VaultStatus_LC_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedNewBigger),            "LN", ResourceUtil.GetString ("VaultStatus_LN_Description"));      
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedOldBigger),            "LO", ResourceUtil.GetString ("VaultStatus_LO_Description"));      
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedMissingBigger),        "LX", ResourceUtil.GetString ("VaultStatus_LX_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedMissingBigger),        "LF", ResourceUtil.GetString ("VaultStatus_LF_Description"));   
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedMissingBigger),        "LL", ResourceUtil.GetString ("VaultStatus_LL_Description"));     
			}
			else
			{
				// This branch uses the normal-size images, with the same codes and descriptions as
				// the large branch above.
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutCurrent),          "MC",  ResourceUtil.GetString ("VaultStatus_MC_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutNew),              "MN",  ResourceUtil.GetString ("VaultStatus_MN_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckOutOld),              "MO",  ResourceUtil.GetString ("VaultStatus_MO_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckedOutMissing),        "MX",  ResourceUtil.GetString ("VaultStatus_MX_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckedOutMissing),        "MF",  ResourceUtil.GetString ("VaultStatus_MF_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusMyCheckedOutMissing),        "ML",  ResourceUtil.GetString ("VaultStatus_ML_Description"));  

				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckOutCurrent),            "OC",  ResourceUtil.GetString ("VaultStatus_OC_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckOutNew),                "ON",  ResourceUtil.GetString ("VaultStatus_ON_Description"));    
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckOutOld),                "OO",  ResourceUtil.GetString ("VaultStatus_OO_Description"));    
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutMissing),          "OX",  ResourceUtil.GetString ("VaultStatus_OX_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutMissing),          "OF",  ResourceUtil.GetString ("VaultStatus_OF_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusCheckedOutMissing),          "OL",  ResourceUtil.GetString ("VaultStatus_OL_Description"));  

				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutCurrent),       "NC",  ResourceUtil.GetString ("VaultStatus_NC_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutNew),           "NN",  ResourceUtil.GetString ("VaultStatus_NN_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutOld),           "NO",  ResourceUtil.GetString ("VaultStatus_NO_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissing),       "NX",  ResourceUtil.GetString ("VaultStatus_NX_Description"));
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissing),       "NF",  ResourceUtil.GetString ("VaultStatus_NF_Description")); 
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusNotCheckedOutMissing),       "NL",  ResourceUtil.GetString ("VaultStatus_NL_Description"));  

				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedCurrent),              "LC",  ResourceUtil.GetString ("VaultStatus_LC_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedNew),                  "LN",  ResourceUtil.GetString ("VaultStatus_LN_Description"));      
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedOld),                  "LO",  ResourceUtil.GetString ("VaultStatus_LO_Description"));      
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedMissing),              "LX",  ResourceUtil.GetString ("VaultStatus_LX_Description"));  
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedMissing),              "LF",  ResourceUtil.GetString ("VaultStatus_LF_Description"));   
				imageList.AddImage (DocumentImages.GetImage (DocumentImages.ImageIds16.VaultStatusLockedMissing),              "LL",  ResourceUtil.GetString ("VaultStatus_LL_Description"));     
			}
		}

		/// <summary>
		/// Finds the int column by key in the visible Columns list, not in ColumnSetupInfo, and
		/// sets it to Far alignment. If the column is not shown, Find yields null and nothing
		/// changes, so callers must run this after Columns has been filled.
		/// </summary>
		protected void SetDefaultColumnProperties()
		{
			// find all item grid revision column and make it right aligned
			GridState.GridColumnData selectedColumn = (GridState.GridColumnData) Columns.Find ("0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int");
			if (selectedColumn != null)
			{
				(selectedColumn).Alignment = GridState.GridColumnData.ColumnAlignment.Far;
			}
		}	



		#endregion overrides
	}

	public class AttachmentsGridState : BaseGridState
	{

		/// <summary>
		/// Runs after the base constructor has cleared and filled ColumnSetupInfo, so this entry
		/// survives. A duplicate of this key would also have to come after that point.
		/// </summary>
		public AttachmentsGridState()
		{
			// for hidden revision column
			GridState.ColumnMetaData colData = new GridState.ColumnMetaData();
			// Only the Editable flag is set here. Width, image list and grouping are left as a new
			// ColumnMetaData has them.
			colData.Editable = true;
			ColumnSetupInfo.Add("0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int", colData);
		}

		/// <summary>
		/// Returns an editor only for the int column. It is a DevExpress combo box whose text
		/// editor is hidden, so the value is chosen from the drop-down rather than typed. Every
		/// other key gets null.
		/// </summary>
		public override object CreateUIElement(string propertyKey)
		{
			if (propertyKey == "0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int")
			{
				RepositoryItemComboBox box = new RepositoryItemComboBox();
				box.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
				return box;
			}

			return null;
		}

		/// <summary>
		/// Resets GridState with the default columns.
		/// </summary>
		public override void Reset()
		{
			// base.Reset runs first and Columns is then cleared. Whatever columns the base Reset
			// added are therefore replaced by exactly these five, in this order.
			base.Reset();
            Columns.Clear();
			Columns.Add("0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar");
			Columns.Add("0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int");
			Columns.Add("0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar");
            Columns.Add("1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime");
            Columns.Add("1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar");

			// Alignment is applied last, because SetDefaultColumnProperties can only find the int
			// column once it is in Columns.
			SetDefaultColumnProperties();
        }
	}
	/// <summary>
	/// Maintains grid state based on configuration.  
	/// </summary>
	public class FileViewGridState : BaseGridState 
	{
		/// <summary>
		/// Adds nothing to the base setup. Unlike AttachmentsGridState, it gives the int column no
		/// ColumnSetupInfo entry and does not override CreateUIElement.
		/// </summary>
		public FileViewGridState() : base() { }

		/// <summary>
		/// Resets GridState with the default columns.
		/// </summary>
		public override void Reset()
		{
			// Builds the same five default columns as AttachmentsGridState.Reset. The two lists
			// are separate, so editing one does not change the other.
			base.Reset();
            Columns.Clear();
			Columns.Add("0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar");
			Columns.Add("0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int");
			Columns.Add("0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar");
            Columns.Add("1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime");
            Columns.Add("1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar");

			SetDefaultColumnProperties();
			
        }
	}
}
