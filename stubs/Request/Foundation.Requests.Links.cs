// Stand-in for the client request layer: link requests (Connectivity.Request.Foundation.Requests.Links).
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation.Services;
using EntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Foundation.Requests.Links
{
    /// <summary>The entity classes that can hold links: folders and every custom entity class of the server
    /// (with includeBase also the CUSTENT base class).</summary>
    public class GetDerivedEntityClassesThatSupportLinks : RequestBase<List<EntityClass>>
    {
        readonly bool m_includeBase;
        public GetDerivedEntityClassesThatSupportLinks(Connection connection, bool includeBaseClass) { m_includeBase = includeBaseClass; }
        protected override List<EntityClass> Run()
        {
            var list = new List<EntityClass> { VdfEntToReqEnt.EntityClassOf("FLDR") };
            if (m_includeBase) list.Add(VdfEntToReqEnt.EntityClassOf("CUSTENT"));
            list.AddRange(Store.EntityClasses.Values.Where(c => c.Active).OrderBy(c => c.Id).Select(c => VdfEntToReqEnt.EntityClassOf(c.Name)));
            return list;
        }
    }
}
