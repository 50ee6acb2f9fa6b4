// Stands in for DevExpress.Xpf.Bars and DevExpress.Xpf.Ribbon: a bar manager that docks its bars as menus above
// its content, bar items as menu items, and a ribbon as nested item lists.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
    public enum MergeStyle { None, Merge }

    public enum BarContainerType { None, Top, Bottom, Left, Right }

    /// <summary>Docks each bar on top of the content it holds.</summary>
    public class BarManager : DockPanel
    {
        private readonly BarCollection bars = new BarCollection();

        public BarManager()
        {
            LastChildFill = true;
        }

        public BarCollection Bars { get { return bars; } }

        /// <summary>
        /// MergeStyle and IsMDIMergeMenu are only stored in this stub; no menus are merged, unlike
        /// DevExpress, where these settings control menu merging.
        /// </summary>
        public MergeStyle MergeStyle { get; set; }

        public bool IsMDIMergeMenu { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            int index = 0;
            foreach (Bar bar in Bars)
            {
                SetDock(bar, bar.DockInfo != null && bar.DockInfo.ContainerType == BarContainerType.Bottom ? Dock.Bottom : Dock.Top);
                Children.Insert(index++, bar);
            }
        }
    }

    public class BarCollection : ObservableCollection<Bar>
    {
    }

    public class BarDockInfo
    {
        public BarContainerType ContainerType { get; set; }
    }

    /// <summary>A bar is a menu of its item links.</summary>
    public class Bar : Menu
    {
        public ItemCollection ItemLinks { get { return Items; } }

        public BarDockInfo DockInfo { get; set; }

        /// <summary>
        /// ShowInCustomizing and IsMainMenu are only stored here and change nothing about how the
        /// bar is shown.
        /// </summary>
        public bool ShowInCustomizing { get; set; }

        public bool IsMainMenu { get; set; }
    }

    public class BarSubItem : MenuItem
    {
        public object Content { get { return Header; } set { Header = value; } }

        public bool CloseSubMenuOnClick { get; set; }
    }

    public class BarButtonItem : MenuItem
    {
        private KeyGesture keyGesture;

        public object Content { get { return Header; } set { Header = value; } }

        /// <summary>Shown beside the item; the window binds the gesture to the item's command.</summary>
        public KeyGesture KeyGesture
        {
            get { return keyGesture; }
            set
            {
                keyGesture = value;
                InputGestureText = value == null ? null : value.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        public ImageSource LargeGlyph
        {
            get { return (Icon as Image) == null ? null : ((Image)Icon).Source; }
            set { Icon = value == null ? null : new Image { Source = value, Width = 16, Height = 16 }; }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (keyGesture != null && Command != null)
            {
                Loaded += (sender, args) =>
                {
                    var window = Window.GetWindow(this);
                    if (window != null)
                    {
                        window.InputBindings.Add(new KeyBinding(Command, keyGesture));
                    }
                };
            }
        }
    }

    public class BarItemLinkSeparator : Separator
    {
    }
}

namespace DevExpress.Xpf.Ribbon
{
    public enum PageHeadersMode { Hide, Show }

    public enum RibbonMDIMergeStyle { Default, Always, Never }

    /// <summary>The ribbon: its page categories, each a list of pages of groups.</summary>
    public class RibbonControl : ItemsControl
    {
        /// <summary>
        /// These three settings are only stored here; this stub draws no application button and no
        /// page headers, while the DevExpress ribbon uses them to show or hide those parts.
        /// </summary>
        public bool ShowApplicationButton { get; set; }

        public PageHeadersMode ShowPageHeadersMode { get; set; }

        public RibbonMDIMergeStyle MDIMergeStyle { get; set; }
    }

    public class RibbonDefaultPageCategory : HeaderedItemsControl
    {
        public object Caption { get { return Header; } set { Header = value; } }
    }

    public class RibbonPage : HeaderedItemsControl
    {
        public object Caption { get { return Header; } set { Header = value; } }
    }

    public class RibbonPageGroup : HeaderedItemsControl
    {
        public object Caption { get { return Header; } set { Header = value; } }

        public bool ShowCaptionButton { get; set; }
    }
}
