// Stand-in for the client request layer: common requests (dependents of a view update, effective permissions, markups, grid set-up) of Connectivity.Request.Common.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Request.Common
{
    /// <summary>The version and the children a view update needs, from the context's handler.</summary>
    public class GetChildDependents : RequestBase<List<FileOperationRecord>>
    {
        readonly UpdateViewContext m_context; readonly FileVersion m_fileVersion; readonly bool m_supportsRevision, m_includeHidden;
        public GetChildDependents(Connection connection, UpdateViewContext context, FileVersion fileVersion, bool supportsRevision, bool includeHidden)
        { m_context = context; m_fileVersion = fileVersion; m_supportsRevision = supportsRevision; m_includeHidden = includeHidden; }
        protected override List<FileOperationRecord> Run() => m_context.Handler.GetChildDependents(m_context, m_fileVersion, m_supportsRevision, m_includeHidden);
    }

    /// <summary>Downloads the records gathered for a view update.</summary>
    public class DownloadDependents : CommandBase
    {
        readonly UpdateViewContext m_context; readonly string m_path;
        public DownloadDependents(Connection connection, UpdateViewContext context, string downloadPath) { m_context = context; m_path = downloadPath; }
        protected override void Run() => m_context.Handler.DownloadDependents(m_context, m_path);
    }

    /// <summary>The permissions each user or group ends up with from an ACL (the override ACL when it has entries):
    /// an entry counts for its user or group and for the members of a group; a deny wins over an allow.</summary>
    public class GetEffectivePermissions : RequestBase<List<Ace>>
    {
        readonly long[] m_ids; readonly Ace[] m_acl, m_override;
        public GetEffectivePermissions(Connection connection, long[] userOrGroupIds, Ace[] acl, Ace[] overrideAcl) { m_ids = userOrGroupIds ?? new long[0]; m_acl = acl; m_override = overrideAcl; }
        protected override List<Ace> Run()
        {
            Ace[] entries = m_override != null && m_override.Length > 0 ? m_override : m_acl ?? new Ace[0];
            var result = new List<Ace>();
            foreach (long id in m_ids)
            {
                var applying = entries.Where(e => e.GroupUserId == id || (Store.Groups.TryGetValue(e.GroupUserId, out GroupRec g) && g.Members.Contains(id))).ToList();
                var ace = new Ace { GroupUserId = id };
                for (long perm = 1; perm <= 4; perm++)
                {
                    var values = applying.SelectMany(a => a.AccessPermissions).Where(p => p.Id == perm).Select(p => p.Value).ToList();
                    if (values.Count > 0) ace.AccessPermissions.Add(new AccessPermission(perm, !values.Contains(false)));
                }
                result.Add(ace);
            }
            return result;
        }
    }

    /// <summary>Fonts of the request layer's controls.</summary>
    public static class CommonLookAndFeel
    {
        public static Font DefaultFont => SystemFonts.MessageBoxFont;
        public static void SetAppearanceFont(DevExpress.XtraTreeList.TreeListAppearanceCollection appearance)
        {
            foreach (DevExpress.Utils.AppearanceObject a in appearance) a.Font = DefaultFont;
        }
    }

    /// <summary>Default columns of the advanced search grid: the system properties every entity class has.</summary>
    public static class GridUtilities
    {
        static readonly List<string> s_defaultColumns = new List<string>();
        static readonly List<string> s_additionalColumns = new List<string>();
        public static IList<string> DefaultColumns => s_defaultColumns.AsReadOnly();
        public static IList<string> AdditionalColumns => s_additionalColumns.AsReadOnly();

        public static void AddDefaultColumnSetupInfoToAdvancedAnySearchGridStateStockMetaData()
        {
            foreach (string c in new[] { "Name", "EntityType", "CreateDate", "CreateUserName" }) if (!s_defaultColumns.Contains(c)) s_defaultColumns.Add(c);
        }

        /// <summary>Adds the file and folder properties defined on the server.</summary>
        public static void AddAdditionalColumnsToAdvancedAnySearchGridState_BaseVault()
        {
            foreach (PropDefRec p in ServerStore.Instance.PropDefs.Values.Where(p => p.Active && (p.EntityClass == "FILE" || p.EntityClass == "FLDR")))
                if (!s_additionalColumns.Contains(p.SysName) && !s_defaultColumns.Contains(p.SysName)) s_additionalColumns.Add(p.SysName);
        }
    }
}
