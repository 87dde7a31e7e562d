/*
 * Registers the explorer's vault-status icons with the shared ExplorerApp.ImageManager under a
 * single category and retrieves them by enum member. Map16 pairs each ImageIds16 member with a
 * bitmap resource, and RegisterWithImageManager merges it into the "stock16x16" set. It merges the
 * empty Map32 into "stock32x32". The GetImageIndex and GetImage overloads turn an enum member into
 * its numeric value and query the same set name and category that registration used.
 */
using System;
using System.Drawing;
using System.Reflection;

using Connectivity.Common.ImageManager;
using Connectivity.Explorer.Framework;
using Utilities;
using DevExpress.XtraEditors;

namespace Connectivity.Explorer.Document
{
	public class DocumentImages
	{
		/// <summary>
		/// Members are numbered implicitly from 0 in declaration order, and that number is the
		/// image id passed to the image manager, so inserting a member shifts the id of every later
		/// one.
		/// </summary>
		public enum ImageIds16
		{
			VaultStatusNotCheckedOutCurrent,
			VaultStatusNotCheckedOutNew,
			VaultStatusNotCheckedOutOld,
			VaultStatusMyCheckOutCurrent,
			VaultStatusMyCheckOutNew,
			VaultStatusMyCheckOutOld,
			VaultStatusCheckOutCurrent,
			VaultStatusCheckOutNew,
			VaultStatusCheckOutOld,
			VaultStatusNotCheckedOutMissing,
			VaultStatusMyCheckedOutMissing,
			VaultStatusCheckedOutMissing,
			VaultStatusNotCheckedOutIndet,
			VaultStatusMyCheckOutIndet,
			VaultStatusCheckedOutIndet,
			VaultStatusLockedCurrent,
			VaultStatusLockedNew,
			VaultStatusLockedOld,
			VaultStatusLockedMissing,
			VaultStatusCheckedOutCurrentBigger,
			VaultStatusCheckedOutMissingBigger,
			VaultStatusCheckedOutNewBigger,
			VaultStatusCheckedOutOldBigger,
			VaultStatusLockedCurrentBigger,
			VaultStatusLockedMissingBigger,
			VaultStatusLockedNewBigger,
			VaultStatusLockedOldBigger,
			VaultStatusMyCheckOutCurrentBigger,
			VaultStatusMyCheckOutMissingBigger,
			VaultStatusMyCheckOutNewBigger,
			VaultStatusMyCheckOutOldBigger,
			VaultStatusNotCheckedOutCurrentBigger,
			VaultStatusNotCheckedOutMissingBigger,
			VaultStatusNotCheckedOutNewBigger,
			VaultStatusNotCheckedOutOldBigger,
			// The lock shown in the header of the vault status column.
			Image_Lock
		}

		/// <summary>
		/// Has no members, so the 32-pixel overloads can only be reached with a cast integer such
		/// as (ImageIds32)0.
		/// </summary>
		public enum ImageIds32
		{
		}

		/// <summary>
		/// Shared by registration and every lookup; changing it on one side alone would make
		/// lookups query a different category from the one registered.
		/// </summary>
		public const string ImageCategory = "DocumentImagesCategory";
		
		/// <summary>
		/// Holds one entry per ImageIds16 member, 36 in all, in the enum's order. The "Bigger" ids
		/// map to the _Bigger_16 resources, which are still registered in this 16-pixel map.
		/// Image_Lock reuses the locked-current bitmap rather than having its own resource.
		/// </summary>
		private static ResourceMap<ImageIds16>[] Map16 = new ResourceMap<ImageIds16>[]
		{
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutCurrent,Resource.VaultStatusNotCheckedOutCurrent_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutNew,Resource.VaultStatusNotCheckedOutNew_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutOld, Resource.VaultStatusNotCheckedOutOld_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutCurrent, Resource.VaultStatusMyCheckOutCurrent_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutNew, Resource.VaultStatusMyCheckOutNew_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutOld, Resource.VaultStatusMyCheckOutOld_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckOutCurrent, Resource.VaultStatusCheckedOutCurrent_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckOutNew, Resource.VaultStatusCheckedOutNew_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckOutOld, Resource.VaultStatusCheckedOutOld_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutMissing, Resource.VaultStatusNotCheckedOutMissing_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckedOutMissing, Resource.VaultStatusMyCheckOutMissing_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckedOutMissing, Resource.VaultStatusCheckedOutMissing_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutIndet, Resource.VaultStatusNotCheckedOutIndeterminate_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutIndet, Resource.VaultStatusMyCheckOutIndeterminate_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckedOutIndet, Resource.VaultStatusCheckedOutIndeterminate_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedCurrent, Resource.VaultStatusLockedCurrent_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedNew, Resource.VaultStatusLockedNew_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedOld, Resource.VaultStatusLockedOld_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedMissing, Resource.VaultStatusLockedMissing_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckedOutCurrentBigger, Resource.VaultStatusCheckedOutCurrent_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckedOutMissingBigger, Resource.VaultStatusCheckedOutMissing_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckedOutNewBigger, Resource.VaultStatusCheckedOutNew_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusCheckedOutOldBigger, Resource.VaultStatusCheckedOutOld_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedCurrentBigger, Resource.VaultStatusLockedCurrent_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedMissingBigger, Resource.VaultStatusLockedMissing_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedNewBigger, Resource.VaultStatusLockedNew_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusLockedOldBigger, Resource.VaultStatusLockedOld_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutCurrentBigger, Resource.VaultStatusMyCheckOutCurrent_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutMissingBigger, Resource.VaultStatusMyCheckOutMissing_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutNewBigger, Resource.VaultStatusMyCheckOutNew_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusMyCheckOutOldBigger, Resource.VaultStatusMyCheckOutOld_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutCurrentBigger, Resource.VaultStatusNotCheckedOutCurrent_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutMissingBigger, Resource.VaultStatusNotCheckedOutMissing_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutNewBigger, Resource.VaultStatusNotCheckedOutNew_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.VaultStatusNotCheckedOutOldBigger, Resource.VaultStatusNotCheckedOutOld_Bigger_16),
			new ResourceMap<ImageIds16>(ImageIds16.Image_Lock, Resource.VaultStatusLockedCurrent_16)
		};

		/// <summary>
		/// Empty, matching ImageIds32, so the 32-pixel merge is given no entries for this category.
		/// </summary>
		private static ResourceMap<ImageIds32>[] Map32 = new ResourceMap<ImageIds32>[]
		{
		};
		
		/// <summary>
		/// Both merges use ImageCategory. The set names "stock16x16" and "stock32x32" must stay
		/// identical to the ones the lookup methods pass.
		/// </summary>
		public static void RegisterWithImageManager()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			ExplorerApp.ImageManager.MergeAssemblyImages<ImageIds16>("stock16x16", ImageCategory, Map16);
			ExplorerApp.ImageManager.MergeAssemblyImages<ImageIds32>("stock32x32", ImageCategory, Map32);
		}

		/// <summary>
		/// Converts the member through Convert.ToInt16 to its numeric value and passes that as the
		/// image id. For example, VaultStatusMyCheckOutCurrent, the fourth member, becomes 3, and
		/// Image_Lock, the last of 36, becomes 35.
		/// </summary>
		public static int GetImageIndex(ImageIds16 imageId)
		{
			return ExplorerApp.ImageManager.GetImageIndex("stock16x16",ImageCategory, (int) Convert.ToInt16(imageId));
		}
		
		/// <summary>
		/// Same conversion against the "stock32x32" set; the id passed is whatever integer the
		/// caller cast into ImageIds32.
		/// </summary>
		public static int GetImageIndex(ImageIds32 imageId)
		{
			return ExplorerApp.ImageManager.GetImageIndex("stock32x32",ImageCategory, (int) Convert.ToInt16(imageId));
		}
		
		/// <summary>
		/// Uses the same set and numeric id as the matching GetImageIndex overload, but returns the
		/// Image object instead of an index.
		/// </summary>
		public static Image GetImage(ImageIds16 imageId)
		{
			return ExplorerApp.ImageManager.GetImage("stock16x16", ImageCategory, (int) Convert.ToInt16(imageId));
		}
		
		/// <summary>
		/// Mirrors the 16-pixel GetImage, querying "stock32x32" with the cast integer of the
		/// ImageIds32 value.
		/// </summary>
		public static Image GetImage(ImageIds32 imageId)
		{
			return ExplorerApp.ImageManager.GetImage("stock32x32",ImageCategory, (int) Convert.ToInt16(imageId));
		}
		
	} // class DocumentImages
	
} // namespace Connectivity.Explorer.Document
