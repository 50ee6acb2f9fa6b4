using System.Activities.Presentation.Toolbox;

namespace WellaNor.Cdk.Tooling.Services {
    /// <summary>
    /// Service to support toolbox functions (adding skills hook functions, template, and operations to the activity panel toolbox.
    /// </summary>
    public interface IToolboxService {
        /// <summary>
        /// Reference to the toolbox UI element.
        /// </summary>
        ToolboxControl Toolbox { get; }

    }
}
