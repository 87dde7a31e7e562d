// Stand-in for the client request layer: request contract, numbering schemes (Connectivity.Request.Foundation).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Request.Foundation
{
    /// <summary>A request the RequestExecutor runs; Execute does the work against the server store.</summary>
    public interface IRequest
    {
        void Execute();
    }

    /// <summary>A request with a Result, filled by Execute.</summary>
    public abstract class RequestBase<T> : IRequest
    {
        public T Result { get; protected set; }
        public bool Executed { get; private set; }
        public void Execute() { Result = Run(); Executed = true; }
        protected abstract T Run();
        protected static global::Stubs.Server.ServerStore Store => global::Stubs.Server.ServerStore.Instance;
    }

    /// <summary>A request without a result.</summary>
    public abstract class CommandBase : IRequest
    {
        public void Execute() => Run();
        protected abstract void Run();
        protected static global::Stubs.Server.ServerStore Store => global::Stubs.Server.ServerStore.Instance;
    }

    public enum NumberingSchemeDefaultStatus { None, DefaultForContextAndExecutableType, Project }

    public class NumberingSchemeField
    {
        public NumberingSchemeField(string defaultValue) { DefaultValue = defaultValue; }
        public string DefaultValue { get; set; }
    }

    public interface INumberingScheme
    {
        long SchemeID { get; }
        string Name { get; set; }
        bool ToUpperCase { get; }
        NumberingSchemeDefaultStatus DefaultStatus { get; }
        List<NumberingSchemeField> Fields { get; }
    }

    /// <summary>A numbering scheme: a server file naming scheme (prefix field, zero-padded counter, suffix), or one made by the client (id 0).</summary>
    public class NumberingScheme : INumberingScheme
    {
        public NumberingScheme() { }
        internal NumberingScheme(global::Connectivity.Services.Document.FileNamingScheme server)
        {
            Server = server; SchemeID = server.Id; Name = server.Name;
            DefaultStatus = server.IsDefault ? NumberingSchemeDefaultStatus.DefaultForContextAndExecutableType : NumberingSchemeDefaultStatus.None;
            Fields.Add(new NumberingSchemeField(server.Prefix ?? string.Empty));
        }
        internal global::Connectivity.Services.Document.FileNamingScheme Server { get; }
        public long SchemeID { get; set; }
        public string Name { get; set; }
        public bool ToUpperCase { get; set; }
        public NumberingSchemeDefaultStatus DefaultStatus { get; set; }
        public List<NumberingSchemeField> Fields { get; } = new List<NumberingSchemeField>();
        public override string ToString() => Name;

        /// <summary>The naming schemes the server defines.</summary>
        internal static List<INumberingScheme> ReadAll() =>
            global::Connectivity.Services.Document.Files.Instance.GetAllFileNamingSchemes().OfType<global::Connectivity.Services.Document.FileNamingScheme>()
                .Select(x => (INumberingScheme)new NumberingScheme(x)).ToList();
    }

    /// <summary>Orders schemes by name.</summary>
    public class NumberingSchemeCompare : IComparer<INumberingScheme>
    {
        public int Compare(INumberingScheme x, INumberingScheme y) => string.Compare(x?.Name, y?.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>A number made from a scheme's field values and the next counter value the server hands out for the scheme.</summary>
    public class GeneratedFileNumber
    {
        readonly INumberingScheme m_scheme;
        public GeneratedFileNumber(INumberingScheme scheme, List<string> fieldValues)
        {
            m_scheme = scheme;
            PartialNumber = string.Concat(fieldValues ?? new List<string>());
        }
        public string PartialNumber { get; }

        /// <summary>Reserves the next number of the scheme on the server: field values + zero-padded counter + the scheme's suffix.</summary>
        public string FinalNumber()
        {
            var server = (m_scheme as NumberingScheme)?.Server;
            if (server == null) return m_scheme != null && m_scheme.ToUpperCase ? PartialNumber.ToUpperInvariant() : PartialNumber;
            var d = global::Connectivity.Services.Document.Files.Instance.ReserveFileNamingDescriptions(server.Id, 1).OfType<global::Connectivity.Services.Document.FileNamingDescription>().First();
            string number = PartialNumber + d.Number.ToString().PadLeft(server.FieldLength, '0') + server.Suffix;
            return m_scheme.ToUpperCase ? number.ToUpperInvariant() : number;
        }
    }

    /// <summary>Dialog that lets the user fill the fields of a scheme.</summary>
    public class GenerateFileNumberForm : Form
    {
        public GenerateFileNumberForm(global::Connectivity.Explorer.Foundation.ViewModel.GenerateFileNumberViewModel viewModel)
        {
            Text = "Generate Number";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(ok);
            AcceptButton = ok;
            ViewModel = viewModel;
        }
        public global::Connectivity.Explorer.Foundation.ViewModel.GenerateFileNumberViewModel ViewModel { get; }
    }
}
