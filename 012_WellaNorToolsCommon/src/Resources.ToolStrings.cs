namespace WellaNor.Tools.Common.Resources {
    /// <summary>
    /// The helpers name the tool strings both as ToolStrings and as Resources.ToolStrings; this
    /// name reaches the same strings (WellaNor.Tools.Common.ToolStrings, ToolStrings.resx).
    /// </summary>
    internal class ToolStrings : WellaNor.Tools.Common.ToolStrings {
    }
}
