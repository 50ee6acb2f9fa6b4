namespace WellaNor.Cdk.Tooling.Model {
    /// <summary>
    /// Where a workflow was loaded from.
    /// </summary>
    public enum WorkflowSource {
        /// <summary>
        /// A new, unsaved workflow
        /// </summary>
        New = 0,

        /// <summary>
        /// A workflow loaded from a local file
        /// </summary>
        File = 1,

        /// <summary>
        /// A workflow loaded from the repository
        /// </summary>
        Repository = 2,
    }
}
