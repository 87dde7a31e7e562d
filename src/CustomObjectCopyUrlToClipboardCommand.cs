/*
 * Ties the inherited copy-URL-to-clipboard behaviour to custom entity objects through the
 * attribute and adds no logic of its own.
 */
using System;
using Connectivity.ClientShared.Doc.Request;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
    public class CustomObjectCopyUrlToClipboardCommand : CopyUrlToClipboardCommand
    {
    }
}
