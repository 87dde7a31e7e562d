/*
 * Keeps one shared table that maps each command ID to a CommandInfo. Each entry holds whether
 * running that command breaks design visualization links, whether it is offered to the user, and
 * its display name. The first read of Instance fetches the server's break-link settings and seeds
 * one unavailable entry per listed command. It then marks a fixed subset available with localized
 * names. Callers read or change flags through BreakLink, SetBreakLink and UpdateBreakLinks, get
 * copies of the offered entries from AvailableCommands, and call ClearCache to force a rebuild
 * from the server.
 */
using System;
using System.Collections.Generic;
using Connectivity.Explorer.Framework;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Autodesk.DataManagement.Client.Framework;

namespace Connectivity.Explorer.Document
{
    public class BreakLinkCmdsCache
    {
        //member variables
        private static BreakLinkCmdsCache m_instance;
             
        /// <summary>
        /// Keyed by CommandId, so each command has at most one entry; indexer lookups throw
        /// KeyNotFoundException for IDs never added.
        /// </summary>
        private Dictionary<CommandId, CommandInfo> m_mapCmdIdToCommandInfo = new Dictionary<CommandId, CommandInfo>();

        //constructor
        public BreakLinkCmdsCache()
        {
        }

        /// <summary>
        /// The first read builds the table. CreateCache assigns the instance before fetching, so a
        /// failed fetch still leaves a non-null instance whose table may be empty or partial, kept
        /// until ClearCache.
        /// </summary>
        public static BreakLinkCmdsCache Instance
        {
            get
            {
                if (m_instance == null)
                {
                    CreateCache();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Seeds fifteen entries, each with an empty display name, its break-link flag from the
        /// server result and Available false. Dictionary.Add throws on a repeated ID, so this runs
        /// once per instance.
        /// </summary>
        private void InitializeCache(Connectivity.Services.Document.BreakVisualizationLinks breakLinks)
        {
            m_mapCmdIdToCommandInfo.Add(CommandId.ChangeCategory, new CommandInfo(CommandId.ChangeCategory, string.Empty, breakLinks.CategoryChange, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.CopyDesign, new CommandInfo(CommandId.CopyDesign, string.Empty, breakLinks.CopyDesign, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.CheckIn, new CommandInfo(CommandId.CheckIn, string.Empty, breakLinks.Checkin, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.EditProperties, new CommandInfo(CommandId.EditProperties, string.Empty, breakLinks.EditProperties, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.SynchronizeProperties, new CommandInfo(CommandId.SynchronizeProperties, string.Empty, breakLinks.SyncronizeProperties, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.ChangeLifeCycleDef, new CommandInfo(CommandId.ChangeLifeCycleDef, string.Empty, breakLinks.LifeCycleDefinitionChange, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.ChangeLifeCycleState, new CommandInfo(CommandId.ChangeLifeCycleState, string.Empty, breakLinks.LifeCycleStateChange, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.ModifyAttachments, new CommandInfo(CommandId.ModifyAttachments, string.Empty, breakLinks.ModifyAttachments, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.Move, new CommandInfo(CommandId.Move, string.Empty, breakLinks.MoveFile, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.MoveFolder, new CommandInfo(CommandId.MoveFolder, string.Empty, breakLinks.MoveFolder, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.Rename, new CommandInfo(CommandId.Rename, string.Empty, breakLinks.RenameFile, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.RenameFolder, new CommandInfo(CommandId.RenameFolder, string.Empty, breakLinks.RenameFolder, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.Replace, new CommandInfo(CommandId.Replace, string.Empty, breakLinks.Replace, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.ChangeRevisionScheme, new CommandInfo(CommandId.ChangeRevisionScheme, string.Empty, breakLinks.RevisionSchemeChange, false));
            m_mapCmdIdToCommandInfo.Add(CommandId.ReviseRevision, new CommandInfo(CommandId.ReviseRevision, string.Empty, breakLinks.RevisionChange, false));
        }

        private static void CreateCache()
        {
            m_instance = new BreakLinkCmdsCache();
            try
            {
                Connectivity.Services.Document.BreakVisualizationLinks breakLinks = RequestWrapper.GetBreakDesignVisualizationLinkCommandListRequestWrapper();
                m_instance.InitializeCache(breakLinks);

                // Nine of the fifteen seeded commands are offered. The category, lifecycle,
                // revision and property-sync entries keep Available false and stay out of
                // AvailableCommands, though BreakLink still answers for them.
                Dictionary<CommandId, string> availableCmds = new Dictionary<CommandId, string>();
                availableCmds.Add(CommandId.CheckIn, Resource.CheckIn);
                availableCmds.Add(CommandId.CopyDesign, Resource.CopyDesign);
                availableCmds.Add(CommandId.EditProperties, Resource.EditProperties);
                availableCmds.Add(CommandId.ModifyAttachments, Resource.ModifyAttachments);
                availableCmds.Add(CommandId.Move, Resource.Move);
                availableCmds.Add(CommandId.MoveFolder, Resource.MoveFolder);
                availableCmds.Add(CommandId.Rename, Resource.Rename);
                availableCmds.Add(CommandId.RenameFolder, Resource.RenameFolder);
                availableCmds.Add(CommandId.Replace, Resource.Replace);

                m_instance.MakeCommandsAvailable(availableCmds);
            }
            catch (VaultServiceErrorException vaultsvcex)
            {
                // Code 303 is swallowed silently; any other service error or exception is shown to
                // the user. In every case the instance created above is kept.
                if (vaultsvcex.ErrorCode != 303) // not a reportable error.
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(vaultsvcex, Resource.errorRetrievingBreakLinksCommandCache);
                }
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.errorRetrievingBreakLinksCommandCache);
            }
        }

        /// <summary>
        /// Only drops the static reference; the next Instance read rebuilds the whole table from
        /// the server.
        /// </summary>
        public static void ClearCache()
        {
            m_instance = null;
        }

        /// <summary>
        /// Changes only the in-memory flag; the ID must already be in the table or the indexer
        /// throws.
        /// </summary>
        public void SetBreakLink(CommandId cmd, bool breakLink)
        {
            m_mapCmdIdToCommandInfo[cmd].BreakLinks = breakLink;
        }

        public bool BreakLink(CommandId cmd)
        {
            return m_mapCmdIdToCommandInfo[cmd].BreakLinks;
        }

        /// <summary>
        /// Returns new CommandInfo copies, so a caller can edit the list freely; edits reach the
        /// table only through UpdateBreakLinks.
        /// </summary>
        public List<CommandInfo> AvailableCommands()
        {
            List<CommandInfo> cmdInfos = new List<CommandInfo>();
            foreach (CommandInfo cmdInfo in m_mapCmdIdToCommandInfo.Values)
            {
                if (cmdInfo.Available)
                {
                    CommandInfo info = new CommandInfo(cmdInfo.Id, cmdInfo.DisplayName, cmdInfo.BreakLinks, cmdInfo.Available);
                    cmdInfos.Add(info);
                }
            }

            return cmdInfos;
        }


        /// <summary>
        /// Copies back only each entry's BreakLinks flag by ID, ignoring DisplayName and Available.
        /// A typical round trip is AvailableCommands, edit the flags, then UpdateBreakLinks.
        /// </summary>
        public void UpdateBreakLinks(List<CommandInfo> commands)
        {
            foreach (CommandInfo cmdInfo in commands)
            {
                m_mapCmdIdToCommandInfo[cmdInfo.Id].BreakLinks = cmdInfo.BreakLinks;
            }
        }

        /// <summary>
        /// Existing entries keep their server break-link flag and get Available true plus the given
        /// name. An ID not seeded is added with BreakLinks true and Available true.
        /// </summary>
        public void MakeCommandsAvailable(Dictionary<CommandId, string> cmds)
        {
            foreach (CommandId cmdId in cmds.Keys)
            {
                if (m_mapCmdIdToCommandInfo.ContainsKey(cmdId))
                {
                    m_mapCmdIdToCommandInfo[cmdId].Available = true;
                    m_mapCmdIdToCommandInfo[cmdId].DisplayName = cmds[cmdId];
                }
                else
                {
                    m_mapCmdIdToCommandInfo[cmdId] = new CommandInfo(cmdId, cmds[cmdId], true, true);
                }
            }
        }

        /// <summary>
        /// Mutable record for one command; Id is fixed at construction, and the other three fields
        /// can be changed.
        /// </summary>
        public class CommandInfo
        {
            private CommandId m_id;
            private string m_displayName;
            private bool m_breakLinks;
            private bool m_available;
            public CommandInfo(CommandId id, string displayName, bool breakLinks, bool available)
            {
                m_id = id;
                m_displayName = displayName;
                m_breakLinks = breakLinks;
                m_available = available;
            }

            public CommandId Id
            {
                get
                {
                    return m_id;
                }
            }

            public string DisplayName
            {
                get
                {
                    return m_displayName;
                }
                set
                {
                    m_displayName = value;
                }
            }

            public bool BreakLinks
            {
                get
                {
                    return m_breakLinks;
                }
                set
                {
                    m_breakLinks = value;
                }
            }

            public bool Available
            {
                get
                {
                    return m_available;
                }
                set
                {
                    m_available = value;
                }
            }
        }
    }
}
