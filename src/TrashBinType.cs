/*
 * Registers the trash bin as an explorer object type. It supplies the one TrashBin root node and a
 * content view, and it resolves "TrashBin:" URIs back to that node. Access is gated by
 * IsAvailableForUser: both the root node and the view provider come back null unless the bin is
 * enabled or the active user is an administrator. The view control and view provider are built on
 * first request and reused afterwards. URIs from ConstructSearchURI round-trip through
 * ResolveObject.
 */
using System;

using Connectivity;
using Connectivity.Explorer.ConnectedDrive;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests.Links;
using Connectivity.Services;
using Connectivity.Services.Base.Framework;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Connectivity.Request.Runtime;

namespace Connectivity.Explorer.Document
{
	public class TrashBinType : IExplorerObjectType, ITreenodeProvider, IObjectResolver
	{
		/// <summary>
		/// The single trash bin node, shared by the root-node lookup, URI resolution and the
		/// availability check.
		/// </summary>
		internal readonly static TrashBin TrashBinNode = TrashBin.Instance;

		public const string SERVICE_NAME = "TrashBin Grid";

		const string URIscheme = "TrashBin:";

		private IExplorerControl m_trashBinViewControl;

		private ViewProvider m_viewProvider;
		public TrashBinType()
		{
		}

		public override System.Type Type
		{
		    get { return typeof(TrashBin); }
		}

		public override IObjectResolver ObjectResolver
		{
			get { return this; }
		}

		public override IViewProvider ContentViewProvider(IExplorerObject instance)
		{
            // Checked on every call, before the cached provider is returned. A change in
            // enablement or user therefore takes effect even after the provider exists.
            if (!IsAvailableForUser())
            {
                return null;
            }
            
            if (m_viewProvider == null)
            {
                m_viewProvider = new ViewProvider(this.TrashBinViewControl, false);
                
            }
			return m_viewProvider;
		}

        public string[] URISchemes
        {
            // Published without the trailing colon, so "TrashBin:" is exposed as "TrashBin".
            get { return new string[] { URIscheme.TrimEnd(':') }; }
        }
        
        public IExplorerObjectType GetContainedType()
        {
            return ExplorerApp.Application.ExplorerTypeManager[typeof(TrashBin)];
        }
        
        public string GetObjectImageMetaData(IExplorerObject current, IExplorerObject container)
        {
            return string.Empty;
        }

        public string GetObjectURI(IExplorerObject current, IExplorerObject container)
        {
            // Delegates to ConstructSearchURI, so only TrashBin objects get a URI. The container
            // argument is not used.
            return ConstructSearchURI(current, container);
        }
        
        public IExplorerTreenode GetRootnode()
        {
            if (IsAvailableForUser())
            {
                return TrashBinNode;
            }
            // Not available, return null
            return null;

        }
        
        public IExplorerTreenode GetSearchFolder()
		{
			return null;
        }
        
         public IExplorerObject ResolveObject(string uri)
        {
            // Check if this uri has the designated scheme. If not, return null
            if (!uri.StartsWith(TrashBinType.URIscheme))
            {
                return null;
            }
            string suffix = uri.Substring(TrashBinType.URIscheme.Length);

            // "TrashBin:$" from ConstructSearchURI resolves, as does "TrashBin:TrashBin:",
            // whose suffix equals the scheme itself.
            if (suffix == "$" || suffix == URIscheme)
            {
               return TrashBinNode;
            }

            return null;
        }

        public ImageInfo ResolveObjectImage(string uri, string metaData)
        {
            return null;
        }

		public override ITreenodeProvider TreenodeProvider
		{
			get { return this; }
        }
        
		/// <summary>
		/// A TrashBin instance always maps to "TrashBin:$", which ResolveObject accepts. Any other
		/// object, null included, fails the cast below and raises ArgumentException.
		/// </summary>
		public static string ConstructSearchURI(IExplorerObject current, IExplorerObject container)
		{
        if(current is TrashBin)
				{
            return "TrashBin:$";
				}
				else
				{

          TrashBin trashBinObj = current as TrashBin;
          if (trashBinObj == null)
              throw new ArgumentException("Invalid object type");
					return (TrashBinType.URIscheme);
				}
		}

        #region Private Methods

        private IExplorerControl TrashBinViewControl
		{
		    get
		    {
		        // Created once on first access and reused by the view provider built in
		        // ContentViewProvider.
		        if (m_trashBinViewControl == null)
		            m_trashBinViewControl = new TrashBinMasterControl();
             
		        return m_trashBinViewControl;
		    }
		}

        /// <summary>
        /// Either condition grants access. For example, a disabled bin is still available to an
        /// administrator.
        /// </summary>
        public static bool IsAvailableForUser()
		{
			return (TrashBinNode.IsEnabled ||
				ConnectionManager.Instance.IsActiveUserAdministrator);
		}
        #endregion
    }
}
