/*
 * Wraps the document service extension's markup calls for a file version, converting server Markup
 * objects into MarkupRowData rows and rows back into MarkupRow objects. Every call reads the
 * connection from the ConnectionManager singleton at call time, so nothing is cached between
 * calls. Create and update send only each row's data and thumbnail, and the rows the service
 * returns are converted back with permissions computed for the current user. Helpers also check
 * product support, map a visualization file to its design parent, and fetch the latest version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
using Connectivity.Services.Job;

namespace Connectivity.Explorer.Document
{
	public static class MarkupUtils
	{
		/// <summary>
		/// Markups are looked up by the version id, and allowModifyOnFile is passed on as the
		/// file-level gate for every row's permission flags.
		/// </summary>
		public static MarkupRowData[] GetMarkups(FileVersion fileVersion, bool allowModifyOnFile)
		{
			return ConvertToRowData(DocumentServiceExt.GetMarkupsByFileId(fileVersion.VersionId), allowModifyOnFile);
		}

		public static void DeleteMarkups(FileVersion fileVersion, MarkupRowData[] markupRows)
		{
			long fileId = fileVersion.VersionId;
			// Only the ids are sent, so the other fields of the rows play no part in the delete.
			string[] markupsIds = markupRows.Select(t => t.Id).ToArray();

			DocumentServiceExt.DeleteMarkups(fileId, markupsIds);
		}

		public static MarkupRowData[] UpdateMarkups(FileVersion fileVersion, MarkupRowData[] markupRows)
		{
			long fileId = fileVersion.VersionId;

			// Ids and rows are filled in the same loop, so the i-th id belongs to the i-th row
			// sent to the service.
			List<string> markupsIds = new List<string>(markupRows.Length);
			List<MarkupRow> updateMarkupRows = new List<MarkupRow>(markupRows.Length);

			for (int n = 0; n < markupRows.Length; n++)
			{
				updateMarkupRows.Add(ConvertToServerObjects(markupRows[n]));
				markupsIds.Add(markupRows[n].Id);
			}

			// Passing true means the returned rows' flags depend only on who created each markup
			// and whether the user is an administrator.
			return ConvertToRowData(DocumentServiceExt.UpdateMarkups(fileId, markupsIds.ToArray(), updateMarkupRows.ToArray()), true);
		}

		public static MarkupRowData[] CreateMarkups(FileVersion fileVersion, MarkupRowData[] markupRows)
		{
			long fileId = fileVersion.VersionId;

			// Only data and thumbnail are sent, so any Id on an input row is dropped; the returned
			// rows take their ids from the service response.
			List<MarkupRow> updateMarkupRows = new List<MarkupRow>(markupRows.Length);

			for (int n = 0; n < markupRows.Length; n++)
			{
				updateMarkupRows.Add(ConvertToServerObjects(markupRows[n]));
			}

			return ConvertToRowData(DocumentServiceExt.CreateMarkupsForFile(fileId, updateMarkupRows.ToArray()), true);
		}

		private static MarkupRowData[] ConvertToRowData(Markup[] markups, bool allowModifyOnFile)
		{
			// A null or empty response gives an empty array, never null.
			if (markups == null || markups.Length == 0)
			{
				return new MarkupRowData[0];
			}

			List<MarkupRowData> lst = new List<MarkupRowData>(markups.Length);

			for (int n = 0; n < markups.Length; n++)
			{
				MarkupRowData item = new MarkupRowData();
				item.Id = markups[n].Id;
				item.CreateDate = markups[n].CreateDateTime;
				item.UpdateDate = markups[n].UpdateDateTime;

				item.CreatedByUserId = markups[n].CreatedByUserId;
				item.CreatedByUserName = markups[n].CreatedByUserName;
				item.UpdatedByUserId = markups[n].UpdatedByUserId;
				item.UpdatedByUserName = markups[n].UpdatedByUserName;

				item.Data = markups[n].Data;
				item.Thumbnail = markups[n].Thumbnail;

				// For example, with allowModifyOnFile true, a creator id of 5, a current user id
				// of 7 and an administrator user, AllowModify is false and AllowDelete is true.
				item.AllowModify = allowModifyOnFile && item.CreatedByUserId == Connection.UserID;
				item.AllowDelete = allowModifyOnFile && (item.AllowModify || ConnectionManager.Instance.IsActiveUserAdministrator);

				lst.Add(item);
			}

			return lst.ToArray();
		}

		/// <summary>
		/// Ids, users and dates are not copied.
		/// </summary>
		private static MarkupRow ConvertToServerObjects(MarkupRowData markupRow)
		{
			MarkupRow row = new MarkupRow();
			row.Data = markupRow.Data;
			row.Thumbnail = markupRow.Thumbnail;

			return row;
		}

		private static Connection Connection
		{
			get { return ConnectionManager.Instance.Connection; }
		}

		/// <summary>
		/// Yields null when no connection is active.
		/// </summary>
		private static DocumentServiceExtensions DocumentServiceExt
		{
			get
			{
				if (Connection == null)
				{
					return null;
				}

				return Connection?.WebServiceManager.DocumentServiceExtensions;
			}
		}

		/// <summary>
		/// True only with an active connection whose server supports the Manufacturing product.
		/// </summary>
		public static bool IsMarkupSupport()
		{
			return (Connection!=null) &&
				   VaultConnectionManager.IsProductSupported(Connection,
					   VaultConnectionManager.VaultProducts.Manufacturing);
		}

		/// <summary>
		/// A DesignVisualization file maps to the parent dependency whose full name equals its own
		/// name without extension, ignoring case, so "Bracket.ipt.dwf" matches "bracket.ipt". If no
		/// parent matches, the result is null, and other files are returned unchanged.
		/// </summary>
		public static FileVersion FindDesignFileState(FileVersion fileVersion)
		{
			if (fileVersion.FileClass == FileClassification.DesignVisualization)
			{
				string parentName = System.IO.Path.GetFileNameWithoutExtension(fileVersion.EntityName);

				List<FileVersion.Dependency> dependencies = RequestWrapper.GetParentDependenciesRequestWrapper(fileVersion, Connectivity.Services.Document.File.Attributes.Default);

				FileVersion out_ver = dependencies.FirstOrDefault(t =>
						string.Equals(t.Parent.EntityName, parentName, StringComparison.OrdinalIgnoreCase))
					?.Parent;

				return out_ver;
			}

			return fileVersion;
		}

		/// <summary>
		/// Runs a GetLatestVersion request for the file through the shared request executor, then
		/// returns that request's Result.
		/// </summary>
		public static FileVersion GetLatestVersion(FileVersion fileVersion)
		{
			GetLatestVersion getLatestVersion = new GetLatestVersion(Connection, fileVersion.File, false);
			RequestRuntimeManager.Instance.RequestExecutor.Execute(getLatestVersion);
			return getLatestVersion.Result;
		}
	}
}
