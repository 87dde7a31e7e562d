using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using System.Collections.Generic;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Filter that labels versions for the version slider and maps a chosen label back to a version
    /// number.
    /// </summary>
    public interface IVersionSliderProvider
    {
        string DisplayName { get; }

        /// <summary>
        /// List of '\n' seperated labels for the version slider
        /// </summary>
        List<string> LabelsForSlider(List<FileVersionExplorerObject> allFileVersions);

        /// <summary>
        /// Takes one label from LabelsForSlider and returns its version number.
        /// </summary>
        int GetVersionNumberByVersionLabel(string selectedVersionLabel);
    }

    /// <summary>
    /// When the version slider is opened, it will poll the list of filters to prompt a user to select the one they wish to use.
    /// <remarks>
    /// Within the command processor can create an instance of a filter (i.e. CustomVersionSliderFilter, CreatedByVersionSliderFilter, etc.)
    /// and register it for inclusion.
    /// ex:     
    ///     VersionSliderProviderService sliderService = commandSite.GetService(typeof(VersionSliderProviderService)) as VersionSliderProviderService;
    ///     sliderService.AddFilter(new CreatedDateVersionSliderFilter());
    /// </remarks>
    /// </summary>
    public interface IVersionSliderProviderService
    {
        /// <summary>
        /// Method to call to add your own filter
        /// </summary>
        void AddFilter(IVersionSliderProvider versionSliderProvider);

        /// <summary>
        /// This property is call by Explorer to get all the filter we can use
        /// <remarks>
        /// For the selected file, the explorer will query the list of filters until it gets a non null result.
        /// </remarks>
        /// </summary>
        List<IVersionSliderProvider> Filters { get; }
    }
}
