/*
 * Records copy-design usage through the CIPService singleton, and skips recording when no instance
 * is available. The start-command recorder reads the common command context from the explorer
 * context's dynamic dictionary and maps it to a menu-specific command name. It falls back to the
 * generic ribbon name when that entry is absent. The launch recorder sends a custom waypoint that
 * carries the design kind and the product name.
 */
using System;
using System.Collections.Generic;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    internal class ADPUtils
    {
        internal static void RecordCopyDesignCommand(string commandName, CommandContext context = CommandContext.RibbonContext)
        {
            CIPService cipService = CIPService.GetInstance();
            cipService?.RecordCommandExecuted(commandName, context);
        }

        internal static void RecordCopyDesignStartCommand(ExplorerCommandContext context)
        {
            // A null context, a missing dynamic dictionary or a missing common-context entry all
            // record the generic name under the default ribbon context.
            if (context == null || context.DynamicContext == null
                || !context.DynamicContext.ContainsKey(CommandManager.CommonCommandContext))
            {
                RecordCopyDesignCommand("VaultClient.StartCopyDesign");
                return;
            }

            // The stored object is unboxed directly, so a value of another type throws
            // InvalidCastException here.
            CommandContext commandContext = (CommandContext)(context.DynamicContext[CommandManager.CommonCommandContext]);

            if (commandContext == CommandContext.EditMenuContext)
            {
                RecordCopyDesignCommand("VaultClient.EditMenu.StartCopyDesign", commandContext);
            }
            else if (commandContext == CommandContext.ProjectExplorerContext)
            {
                RecordCopyDesignCommand("VaultClient.ProjectExplorer.ContextMenu.StartCopyDesign", commandContext);
            }
            else
            {
                // Other contexts reuse the generic name but still pass the real context, unlike
                // the fallback above.
                RecordCopyDesignCommand("VaultClient.StartCopyDesign", commandContext);
            }
        }

        internal static void RecordCopyDesignLaunchInfo(bool isNewCopyDesign)
        {
            CIPService cipService = CIPService.GetInstance();
            if (cipService == null)
            {
                return;
            }

            var customData = new Dictionary<string,string>();
            // For example, passing true records "New Copy Design".
            customData["CDLW.LI.Type"] = isNewCopyDesign ? "New Copy Design" : "Old Copy Design";
            customData["CDLW.LI.VaultEdition"] = ExplorerApp.Instance.ProductName;

            cipService.RecordCustomWaypoint("CopyDesignLaunchedWaypoint", customData, "CDLW.LaunchInfo", false);
        }
    }
}
