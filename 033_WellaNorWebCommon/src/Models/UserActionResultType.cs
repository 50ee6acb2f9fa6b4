namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// Controls how a workflow's result is shown to the user.
    /// </summary>
    public enum UserActionResultType
    {
        /// <summary>
        /// Shows the workflow in a modal window.
        /// </summary>
        Default,
        /// <summary>
        /// Shows the workflow in a modal window large enough to see many input elements.
        /// </summary>
        Popup,
        /// <summary>
        /// Takes the user to a new tab where they can interact with the workflow on a larger scale
        /// and see the workflow status as it changes over time.
        /// </summary>
        Tab,
        PartialView,
        ModalPopup,
        Standard
    }
}
