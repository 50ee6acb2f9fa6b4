namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using System.Windows.Controls;
    using WellaNor.Cdk.Tooling.Services;

    /// <summary>
    /// Shows the workflow toolbox the toolbox service built. The toolbox is one control, so a new
    /// view takes it over from the view that showed it before.
    /// </summary>
    public class ToolboxControlView : ContentControl
    {
        public ToolboxControlView(IToolboxService toolboxService)
        {
            if (toolboxService == null)
            {
                throw new ArgumentNullException("toolboxService");
            }

            var previous = toolboxService.Toolbox.Parent as ContentControl;
            if (previous != null)
            {
                previous.Content = null;
            }

            Content = toolboxService.Toolbox;
        }
    }
}
