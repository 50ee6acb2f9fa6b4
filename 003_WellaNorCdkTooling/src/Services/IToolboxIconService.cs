using System.Activities.Presentation.Metadata;

namespace WellaNor.Cdk.Tooling.Services {
    /// <summary>
    /// Extracts icons from selected activities to render them in the toolbox UI element.
    /// </summary>
    public interface IToolboxIconService {
        /// <summary>
        /// Builds the attribute table with the icons of the built-in activities.
        /// </summary>
        /// <returns></returns>
        AttributeTable BuildBuiltInIconAttributeTable();
    }
}
