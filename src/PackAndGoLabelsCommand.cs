/*
 * Supplies the pack-and-go command base with a label-specific view model and extension handler.
 * Both are built from the SelectedLabel property, which must be set before either override runs.
 */
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document.GetFiles;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Services.Document;


namespace Connectivity.Explorer.Document
{
    public class PackAndGoLabelsCommand : PackAndGoCommand
    {
        public PackAndGoLabelsCommand()
        {
        }
        public Label SelectedLabel { get; set; }

        protected override IPackAndGo GetViewModel(ExplorerCommandContext context)
        {
            return new PackAndGoLabelImpl(SelectedLabel, false);
        }

        protected override IPackAndGoExtensionHandler GetHandler()
        {
            return new PackAndGoLabelsHandler { Context = SelectedLabel };
        }
    }
}
