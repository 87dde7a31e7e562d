/*
 * Wraps a property definition as a search option item. It passes empty display and system names to
 * the base constructor, then fills both from the definition, so the item shows and matches by that
 * property.
 */
using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
using Connectivity.Request.Foundation.Currency;


namespace Connectivity.Explorer.Document.Services
{
    public class PropertySearchItem : SearchOptionItem
    {
        public PropertyDefinition PropertyDefinition { get; private set; }

        public PropertySearchItem(PropertyDefinition propertyDefinition, string keyword, SearchOptionGroup group)
            :
                base(string.Empty, string.Empty, keyword, group)
        {
            PropertyDefinition = propertyDefinition;
            DisplayName = propertyDefinition.DisplayName; 
            this.SystemName = propertyDefinition.SystemName;
        }
    }
}
