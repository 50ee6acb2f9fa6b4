namespace WellaNor.VS.Addin
{
    /// <summary>
    /// Object that represents an item in a ListView/ListBox
    /// </summary>
    public class CustomListItem
    {
        /// <summary>
        /// The Display Value for the CustomListItem
        /// </summary>
        public string Name { get; set; } 
    }

    /// <summary>
    /// Reference Type
    /// </summary>
    public enum ReferenceType
    {
        /// <summary>
        /// MS Reference
        /// </summary>
        Microsoft,  

        /// <summary>
        /// WellaNor Reference
        /// </summary>
        WellaNor  
    }

    /// <summary>
    /// Layout constants used by the WPF window
    /// </summary>
    public static class WpfApp
    {
        /// <summary>
        /// Panel heights in device-independent pixels; the state-change panel is far taller than
        /// the single-line script panel.
        /// </summary>
        public const double StackPanelStateChangeHeight = 180;
        /// <summary>
        /// Height of one text row, roughly the height of a single default-sized control.
        /// </summary>
        public const double StackPanelScriptHeight = 24;
    }
}
