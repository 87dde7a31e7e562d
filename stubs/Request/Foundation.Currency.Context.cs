// Stand-in for the client request layer: numbering scheme contexts (Connectivity.Request.Foundation.Currency.Context).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Connectivity.Request.Foundation.Currency.Context
{
    /// <summary>Gives the numbering schemes the server defines for files.</summary>
    public class NumberSchemeContext
    {
        public NumberSchemeContext(string entityClassId) { EntityClassId = entityClassId; }
        public string EntityClassId { get; }

        /// <summary>The schemes of the server (read each time, so changes show at once).</summary>
        public List<INumberingScheme> GetSchemes(global::Connectivity.Explorer.Foundation.ExtensionMethods.SchemeCategory category) => NumberingScheme.ReadAll();

        /// <summary>A new scheme without fields (id 0), e.g. for the "None" entry.</summary>
        public INumberingScheme CreateNumberScheme() => new NumberingScheme();
    }

    /// <summary>The registered contexts and the default context per dialog type.</summary>
    public class NumberSchemeContextManager
    {
        public static NumberSchemeContextManager Instance { get; } = new NumberSchemeContextManager();
        readonly List<NumberSchemeContext> m_contexts = new List<NumberSchemeContext>();
        readonly Dictionary<Type, NumberSchemeContext> m_defaults = new Dictionary<Type, NumberSchemeContext>();

        public IList<NumberSchemeContext> Contexts => m_contexts.AsReadOnly();
        public void RegisterNumberSchemeContext(NumberSchemeContext context) { if (context != null && !m_contexts.Contains(context)) m_contexts.Add(context); }
        public void SetDefaultContext(Type type, NumberSchemeContext context) => m_defaults[type] = context;
        public NumberSchemeContext GetDefaultContext(Type type) => type != null && m_defaults.TryGetValue(type, out var c) ? c : m_contexts.FirstOrDefault();
    }

    /// <summary>Creates the numbering scheme context of files.</summary>
    public class CreateFileNumberSchemeContext : RequestBase<NumberSchemeContext>
    {
        protected override NumberSchemeContext Run() => new NumberSchemeContext("FILE");
    }
}
