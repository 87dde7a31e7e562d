using System;
using System.Collections.Generic;
using System.Drawing;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// The module's button and page images, looked up by enum id. Each id maps to one bitmap of
	/// Resource; the bitmap is read once and kept.
	/// </summary>
	public static class DocImages
	{
		public enum ImageIds16
		{
			Add,
			AssociatedDrawingFile,
			ComboArrow,
			Copy,
			Create,
			Delete,
			FolderView,
			ListView,
			Remove,
			SearchMasterEntity
		}

		public enum ImageIds32
		{
			JobServer,
			PropertyTypeGeneral,
			Report,
			Settings,
			TrashBin,
			VaultSettings
		}

		/// <summary>
		/// Each id needs an entry here, or GetImage returns null for it.
		/// </summary>
		private static readonly Dictionary<ImageIds16, Func<Image>> Map16 = new Dictionary<ImageIds16, Func<Image>>
		{
			{ ImageIds16.Add, () => Resource.Add_16 },
			{ ImageIds16.AssociatedDrawingFile, () => Resource.AssociatedDrawingFile_16 },
			{ ImageIds16.ComboArrow, () => Resource.ComboArrow_16 },
			{ ImageIds16.Copy, () => Resource.Copy_16 },
			{ ImageIds16.Create, () => Resource.Create_16 },
			{ ImageIds16.Delete, () => Resource.Delete_16 },
			{ ImageIds16.FolderView, () => Resource.FolderView_16 },
			{ ImageIds16.ListView, () => Resource.ListView_16 },
			{ ImageIds16.Remove, () => Resource.Remove_16 },
			{ ImageIds16.SearchMasterEntity, () => Resource.SearchMasterEntity }
		};

		/// <summary>
		/// The module has no 32x32 recycle bin or vault settings picture; those pages show the
		/// bin and settings pictures it has.
		/// </summary>
		private static readonly Dictionary<ImageIds32, Func<Image>> Map32 = new Dictionary<ImageIds32, Func<Image>>
		{
			{ ImageIds32.JobServer, () => Resource.Job_server_32 },
			{ ImageIds32.PropertyTypeGeneral, () => Resource.PropertyTypeGeneral_32 },
			{ ImageIds32.Report, () => Resource.Report_32 },
			{ ImageIds32.Settings, () => Resource.Settings_32 },
			{ ImageIds32.TrashBin, () => Resource.EmptyBin_16 },
			{ ImageIds32.VaultSettings, () => Resource.Settings_32 }
		};

		private static readonly Dictionary<ImageIds16, Image> Cache16 = new Dictionary<ImageIds16, Image>();
		private static readonly Dictionary<ImageIds32, Image> Cache32 = new Dictionary<ImageIds32, Image>();

		public static Image GetImage(ImageIds16 imageId)
		{
			return Get(Cache16, Map16, imageId);
		}

		public static Image GetImage(ImageIds32 imageId)
		{
			return Get(Cache32, Map32, imageId);
		}

		private static Image Get<T>(Dictionary<T, Image> cache, Dictionary<T, Func<Image>> map, T imageId)
		{
			lock (cache)
			{
				Image image;
				if (!cache.TryGetValue(imageId, out image))
				{
					Func<Image> load;
					image = map.TryGetValue(imageId, out load) ? load() : null;
					cache[imageId] = image;
				}
				return image;
			}
		}
	}
}
