/*
 * Shows or hides columns by matching a per-column key against a bindable list of visible keys.
 * Each column may carry a ColumnKey attached value. Every column is re-evaluated in three cases:
 * VisibleColumnKeys is replaced, the list it holds raises a collection change, or the grid's
 * Columns change. A keyed column is Visible when the list is null or contains its key, and
 * Collapsed otherwise. Columns without a key keep whatever Visibility they had.
 */
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public class TelvonexDataGrid : DataGrid
    {
        public static readonly DependencyProperty BrandingProperty;
        /// <summary>
        /// Read and written on DataGridColumn objects through GetColumnKey and SetColumnKey. It has
        /// no change callback, so setting a key on a column already in the grid takes effect only
        /// at the next re-evaluation.
        /// </summary>
        public static readonly DependencyProperty ColumnKeyProperty;
        public static readonly DependencyProperty VisibleColumnKeysProperty;

        static TelvonexDataGrid()
        {
            BrandingProperty = DependencyProperty.Register(
                "Branding",
                typeof(Brandings),
                typeof(TelvonexDataGrid),
                new FrameworkPropertyMetadata() { DefaultValue = Brandings.Blue });

            ColumnKeyProperty = DependencyProperty.RegisterAttached(
                "ColumnKey",
                typeof(object),
                typeof(TelvonexDataGrid),
                new PropertyMetadata(null));

            VisibleColumnKeysProperty = DependencyProperty.Register(
                "VisibleColumnKeys",
                typeof(IList),
                typeof(TelvonexDataGrid),
                new PropertyMetadata(null, OnVisibleColumnKeysChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(TelvonexDataGrid), new FrameworkPropertyMetadata(typeof(TelvonexDataGrid)));
        }

        public TelvonexDataGrid()
        {
            // Re-evaluating whenever the columns change gives columns added later the right
            // visibility for the current key list.
            Columns.CollectionChanged += OnColumnsCollectionChanged;
        }

        public Brandings Branding
        {
            get { return (Brandings)GetValue(BrandingProperty); }
            set { SetValue(BrandingProperty, value); }
        }

        public IList VisibleColumnKeys
        {
            get { return (IList)GetValue(VisibleColumnKeysProperty); }
            set { SetValue(VisibleColumnKeysProperty, value); }
        }

        public static object GetColumnKey(DataGridColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            return column.GetValue(ColumnKeyProperty);
        }

        public static void SetColumnKey(DataGridColumn column, object value)
        {
            if (column == null) throw new ArgumentNullException("column");
            column.SetValue(ColumnKeyProperty, value);
        }

        private static void OnVisibleColumnKeysChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TelvonexDataGrid grid = (TelvonexDataGrid)sender;

            // The weak event manager keeps the list from holding the grid alive. Detaching from
            // the old list first stops a replaced list from still driving this grid. A plain IList
            // without change notification is read only when it is assigned, so in-place edits to
            // it go unnoticed.
            if (e.OldValue is INotifyCollectionChanged oldCollection)
                CollectionChangedEventManager.RemoveHandler(oldCollection, grid.OnVisibleColumnKeysCollectionChanged);

            if (e.NewValue is INotifyCollectionChanged newCollection)
                CollectionChangedEventManager.AddHandler(newCollection, grid.OnVisibleColumnKeysCollectionChanged);

            grid.ApplyColumnVisibility();
        }

        private static void ApplyColumnVisibility(DataGridColumn column, IList visibleKeys)
        {
            object key = GetColumnKey(column);
            if (key == null)
                return;

            // Example: with keys {"Name"}, a column keyed "Name" is Visible and one keyed "Size"
            // is Collapsed; setting the list to null makes both Visible again. Contains uses the
            // list's own equality, so a boxed 1 does not match the string "1".
            bool visible = visibleKeys == null || visibleKeys.Contains(key);
            column.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ApplyColumnVisibility()
        {
            foreach (DataGridColumn column in Columns)
                ApplyColumnVisibility(column, VisibleColumnKeys);
        }

        private void OnVisibleColumnKeysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ApplyColumnVisibility();
        }

        private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ApplyColumnVisibility();
        }
    }
}
