// Stand-in for the client request layer: the list of design file types (Connectivity.Request.Document.DesignFileListModel), kept in the server setting "DesignFileList".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Connectivity.Request.Foundation;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Document
{
    /// <summary>A group of design file extensions (the tree's parent rows) or one extension (its children).</summary>
    public class DesignFileGroup
    {
        public DesignFileGroup(string name, bool isChecked) { Name = name; IsChecked = isChecked; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
        public List<DesignFileGroup> Providers { get; } = new List<DesignFileGroup>();
        public override string ToString() => Name;
    }

    /// <summary>The file extensions the client treats as design files, by application group, with a user-defined group.</summary>
    public class DesignFileListModel
    {
        const string SettingKey = "DesignFileList";
        static readonly (string group, string[] exts)[] s_defaults =
        {
            ("Drawings", new[] { "dwg", "dwt", "dws", "dxf" }),
            ("3D Designs", new[] { "iam", "idw", "ipn", "ipt", "ide", "dwg" }),
            ("Building Models", new[] { "rvt", "rfa", "rte" }),
            ("Solid Models", new[] { "step", "stp", "iges", "igs", "sat" })
        };

        /// <summary>The groups; a tree bound to them hears of every change (ListChanged).</summary>
        readonly BindingList<DesignFileGroup> m_groups = new BindingList<DesignFileGroup>();

        public BindingList<DesignFileGroup> GetAllGroups() => m_groups;
        public DesignFileGroup UserDefined => m_groups.First(g => g.Name == Resource.userDefinedGroupName);

        /// <summary>The checked extensions (without "*." or dot, lower case).</summary>
        public IEnumerable<string> CheckedExtensions => m_groups.SelectMany(g => g.Providers).Where(p => p.IsChecked).Select(p => p.Name.TrimStart('*', '.').ToLowerInvariant()).Distinct();

        /// <summary>Adds the types under the names given ("*.xyz"), the names the tree shows and the plug-in then selects.</summary>
        public void AddExtension(IEnumerable<string> extensions)
        {
            foreach (string e in extensions ?? new string[0])
            {
                string ext = e.Trim().ToLowerInvariant();
                if (ext.TrimStart('*', '.').Length == 0 || UserDefined.Providers.Any(p => p.Name == ext)) continue;
                UserDefined.Providers.Add(new DesignFileGroup(ext, true));
            }
            UserDefined.Providers.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            m_groups.ResetBindings();
        }

        /// <summary>Removes user-defined extensions by name.</summary>
        public void RemoveExtension(IEnumerable<string> names)
        {
            var set = new HashSet<string>((names ?? new string[0]).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            UserDefined.Providers.RemoveAll(p => set.Contains(p.Name));
            m_groups.ResetBindings();
        }

        public void ResetToDefaults()
        {
            m_groups.Clear();
            foreach (var d in s_defaults)
            {
                var g = new DesignFileGroup(d.group, true);
                g.Providers.AddRange(d.exts.Select(x => new DesignFileGroup("*." + x, true)));
                m_groups.Add(g);
            }
            m_groups.Add(new DesignFileGroup(Resource.userDefinedGroupName, true));
        }

        /// <summary>Reads the list from the server ("group|checked|ext:checked,ext:checked" per line); defaults when it was never saved.</summary>
        internal static DesignFileListModel Load()
        {
            var m = new DesignFileListModel();
            string text = ServerStore.Instance.GetSetting(SettingKey, null);
            if (string.IsNullOrEmpty(text)) { m.ResetToDefaults(); return m; }
            foreach (string line in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = line.Trim().Split('|');
                var g = new DesignFileGroup(p[0], p.Length < 2 || p[1] == "1");
                if (p.Length > 2)
                    foreach (string e in p[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] x = e.Split(':');
                        g.Providers.Add(new DesignFileGroup(x[0], x.Length < 2 || x[1] == "1"));
                    }
                m.m_groups.Add(g);
            }
            if (!m.m_groups.Any(g => g.Name == Resource.userDefinedGroupName)) m.m_groups.Add(new DesignFileGroup(Resource.userDefinedGroupName, true));
            return m;
        }

        internal void Save() => ServerStore.Instance.SetSetting(SettingKey, string.Join("\n",
            m_groups.Select(g => g.Name + "|" + (g.IsChecked ? "1" : "0") + "|" + string.Join(",", g.Providers.Select(p => p.Name + ":" + (p.IsChecked ? "1" : "0"))))));
    }
}

namespace Connectivity.Request.Document.Request.KnowledgeVault
{
    public class GetDesignFileList : RequestBase<global::Connectivity.Request.Document.DesignFileListModel>
    {
        /// <summary>
        /// The connection is ignored here. The list is read from the local ServerStore setting, not
        /// from the vault the connection belongs to.
        /// </summary>
        public GetDesignFileList(Connection connection) { }
        protected override global::Connectivity.Request.Document.DesignFileListModel Run() => global::Connectivity.Request.Document.DesignFileListModel.Load();
    }

    public class SetDesignFileList : CommandBase
    {
        readonly global::Connectivity.Request.Document.DesignFileListModel m_model;
        public SetDesignFileList(Connection connection, global::Connectivity.Request.Document.DesignFileListModel model) { m_model = model; }
        protected override void Run() => m_model.Save();
    }

    public class GetRequiredWorkingFolderLocation : RequestBase<string>
    {
        /// <summary>
        /// The connection is ignored here. The folder comes from the KnowledgeVaults instance.
        /// </summary>
        public GetRequiredWorkingFolderLocation(Connection connection) { }
        protected override string Run() => global::Connectivity.Services.Document.KnowledgeVaults.Instance.GetRequiredWorkingFolderLocation();
    }
}
