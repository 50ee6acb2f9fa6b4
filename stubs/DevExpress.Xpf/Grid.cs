// Stands in for DevExpress.Xpf.Grid and DevExpress.Xpf.Editors: a grid control shown as a WPF DataGrid with one
// text column per grid column, its table view settings, and a text editor that is a TextBox.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }

    public enum NewItemRowPosition { None, Top, Bottom }

    public class GridControl : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(GridControl),
            new PropertyMetadata(null, (d, e) => ((GridControl)d).dataGrid.ItemsSource = (IEnumerable)e.NewValue));

        /// <summary>The rows selected in the grid, kept in step with the list bound here.</summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems", typeof(IList), typeof(GridControl));

        private readonly GridColumnCollection columns = new GridColumnCollection();
        private readonly DataGrid dataGrid = new DataGrid { IsReadOnly = true, AutoGenerateColumns = false };

        public GridControl()
        {
            AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
            Content = dataGrid;
            dataGrid.SelectionChanged += (sender, e) =>
            {
                var selected = SelectedItems;
                if (selected == null)
                {
                    return;
                }

                foreach (var item in e.RemovedItems)
                {
                    selected.Remove(item);
                }

                foreach (var item in e.AddedItems)
                {
                    selected.Add(item);
                }
            };
        }

        public GridColumnCollection Columns { get { return columns; } }

        public TableView View { get; set; }

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

        public bool EnableSmartColumnsGeneration { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Any mode other than None turns on the DataGrid's own column generation, so AddNew,
            // KeepOld and RemoveOld act alike in this stub, unlike DevExpress, where they differ
            // in which existing columns are kept.
            dataGrid.AutoGenerateColumns = AutoGenerateColumns != AutoGenerateColumnsMode.None;
            foreach (GridColumn column in Columns)
            {
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = column.FieldName,
                    Binding = new Binding(column.FieldName),
                    Width = column.Width.IsStar ? new DataGridLength(column.Width.Value, DataGridLengthUnitType.Star) : DataGridLength.Auto
                });
            }
            if (View != null)
            {
                // Only IndicatorWidth is read from the view; its other settings, such as
                // ShowGroupPanel and NewItemRowPosition, have no effect in this stub.
                dataGrid.RowHeaderWidth = View.IndicatorWidth;
            }
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
    }

    public class GridColumn
    {
        public string FieldName { get; set; }

        public GridLength Width { get; set; }
    }

    public class TableView : FrameworkElement
    {
        public bool AutoWidth { get; set; }

        public bool UseFixedNewItemRow { get; set; }

        public NewItemRowPosition NewItemRowPosition { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool AllowScrollToRowOnFocusedRowChanged { get; set; }

        public double IndicatorWidth { get; set; }
    }
}

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : TextBox
    {
    }
}
