// Stands in for DevExpress.Xpf.Docking: a layout manager over nested groups (rows or columns of equal share) and
// captioned panels.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
        public bool HideDragHints { get; set; }
    }

    public class LayoutGroup : UniformGrid
    {
        private Orientation orientation = Orientation.Horizontal;

        public LayoutGroup()
        {
            Rows = 1;
        }

        public Orientation Orientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                Rows = value == Orientation.Horizontal ? 1 : 0;
                Columns = value == Orientation.Vertical ? 1 : 0;
            }
        }

        public bool DestroyOnClosingChildren { get; set; }
    }

    public class LayoutPanel : GroupBox
    {
        public object Caption { get { return Header; } set { Header = value; } }

        public bool ShowBorder { get; set; }

        /// <summary>
        /// Only stored: this stub panel shows no close button, unlike a DevExpress panel with
        /// AllowClose set.
        /// </summary>
        public bool AllowClose { get; set; }

        public bool DestroyOnClosingChildren { get; set; }
    }
}
