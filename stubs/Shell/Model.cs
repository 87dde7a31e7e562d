// Stand-in for the host explorer shell: the explorer object model (objects, tree nodes, object types, views) the plug-in implements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Framework
{
    public enum ImageType { Small, Large, NORMAL, OPEN_FOLDER, Default16, Open16, EXPLODER }

    /// <summary>An object the explorer shows (a file, a version, a folder, ...).</summary>
    public interface IExplorerObject
    {
        string Name { get; }
        object ContainedObject { get; }
        ImageInfo GetImage();
        void RefreshState();
    }

    public static class ExplorerObjectExtensions
    {
        /// <summary>The SDK entity of the object's request-layer entity (null when it has none).</summary>
        public static Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity ConvertToVdfIEntity(this IExplorerObject obj,
            Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection)
            => ((obj as IEntity) ?? (obj?.ContainedObject as IEntity))?.ConvertToVdfIEntity(connection);

        /// <summary>The object's image index in the shell's stock list (by its type name).</summary>
        public static int GetImageIndex(this IExplorerObject obj, ImageType type)
            => ExplorerApp.ImageManager.GetImageIndex("stock16x16", (obj is IExplorerTreenode ? "folder" : obj?.GetType().Name) + (type == ImageType.OPEN_FOLDER || type == ImageType.Open16 ? ".open" : ""));
    }

    /// <summary>An explorer object that sits in the navigation tree.</summary>
    public interface IExplorerTreenode : IExplorerObject
    {
        string DisplayName { get; }
        string HelpContext { get; }
        bool HasChildren { get; }
        bool SortChildren { get; }
        IExplorerDropHandler DropHandler { get; }
        IExplorerTreenode GetParent();
        ArrayList GetChildren();
        ArrayList GetChildHierarchy();
        ArrayList GetContainedObjects();
    }

    public interface IDragDropExplorerObject : IExplorerObject
    {
        bool DragSource { get; }
        IExplorerDropHandler DropHandler { get; }
    }

    public interface IExplorerDropHandler
    {
        DragDropEffects CanDrop(IDataObject data, out DragDropEffects allowedEffects);
        bool OnDrop(IDataObject data, DragDropEffects dropEffect);
        bool OnDrop(IDataObject data, DragDropEffects dropEffect, ExplorerSelectionContainer container, ref bool showMenu);
    }

    /// <summary>Roots of the navigation tree for an object type.</summary>
    public interface ITreenodeProvider
    {
        IExplorerTreenode GetRootnode();
    }

    public interface IViewProvider
    {
        IExplorerControl Control { get; }
    }

    /// <summary>A view (grid, preview pane) that shows an explorer object.</summary>
    public interface IExplorerControl
    {
        void Activate(IExplorerObject activator);
        void Deactivate();
        void SetSelection(IExplorerObject selection, SetSelectionCallback callback);
        ExplorerSelectionSet SelectionSet { get; }
        CommandProviderSet CommandProviders { get; }
        ICustomizer Customizer { get; }
        ISelectionProvider SelectionProvider { get; }
        Control Control { get; }
        void Refresh();
    }

    /// <summary>Told whether setting the selection succeeded.</summary>
    public delegate void SetSelectionCallback(bool success);

    /// <summary>Gives the view control for objects of a type; shared or one per object.</summary>
    public class ViewProvider : IViewProvider
    {
        public ViewProvider(IExplorerControl control, bool perInstance) { Control = control; PerInstance = perInstance; }
        public IExplorerControl Control { get; }
        public bool PerInstance { get; }
    }

    /// <summary>
    /// A kind of explorer object the plug-in registers (through ExplorerObjectTypes): its .NET type, menu, views and tree.
    /// The host asks it for the tree roots, the content and preview views, and the context menu.
    /// </summary>
    public abstract class IExplorerObjectType
    {
        public virtual Type Type => null;
        public virtual string Typename => Type?.Name;
        public virtual CommandMenu CommandMenu => null;
        public virtual ITreenodeProvider TreenodeProvider => null;
        public virtual ISearchProvider SearchProvider => null;
        public virtual IObjectResolver ObjectResolver => null;
        public virtual IViewProvider ViewProvider => null;
        public virtual IViewProvider ContentViewProvider(IExplorerObject instance) => ViewProvider;
        public virtual IViewProvider PreviewViewProvider(IExplorerObject instance) => null;
        public virtual bool IsDynamicType() => false;
        public override string ToString() => Typename;
    }
}
