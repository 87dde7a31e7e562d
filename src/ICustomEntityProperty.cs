using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A tab of the custom entity properties dialog: it gets the entity's properties, says
    /// whether it shows, and commits on OK (false keeps the dialog open).
    /// </summary>
    public interface ICustomEntityProperty
    {
        void InitializeControl(CustomEntityProperties viewModel);

        bool UpdateInformation();

        bool IsVisible();
    }
}
