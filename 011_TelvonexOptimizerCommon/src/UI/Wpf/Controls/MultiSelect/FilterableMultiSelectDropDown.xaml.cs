/*
 * Drop-down multi-select whose inner filter list either edits the bound SelectedItems collection
 * directly (AutoApply) or edits a private working copy that is written back into SelectedItems
 * when the drop-down closes. Opening refreshes that copy and snapshots the inner list's selection;
 * closing compares the current selection with the snapshot, commits the copy, and runs
 * SelectionAppliedCommand only if they differ. Cancel restores the snapshot before closing, while
 * Apply just closes. Outside changes to SelectedItems reach the working copy through a weak
 * collection-changed subscription, except while the drop-down is open or a commit is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telvonex.ApplicationTracking;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls.MultiSelect
{
    /// <summary>
    /// Interaction logic for FilterableMultiSelectDropDown.xaml
    /// </summary>
    public partial class FilterableMultiSelectDropDown
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable),
                typeof(FilterableMultiSelectDropDown));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate),
                typeof(FilterableMultiSelectDropDown));

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register(nameof(DisplayMemberPath), typeof(string),
                typeof(FilterableMultiSelectDropDown));

        public static readonly DependencyProperty ItemFilterProperty =
            DependencyProperty.Register(nameof(ItemFilter), typeof(MultiSelectItemFilter),
                typeof(FilterableMultiSelectDropDown));

        /// <summary>
        /// Two-way by default; replacing the collection moves the collection-changed subscription
        /// to the new one and points the inner list at the right selection again.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList),
                typeof(FilterableMultiSelectDropDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedItemsChanged));

        public static readonly DependencyProperty SelectionAppliedCommandProperty =
            DependencyProperty.Register(nameof(SelectionAppliedCommand), typeof(ICommand),
                typeof(FilterableMultiSelectDropDown));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string),
                typeof(FilterableMultiSelectDropDown));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object),
                typeof(FilterableMultiSelectDropDown));

        public static readonly DependencyProperty AutoApplyProperty =
            DependencyProperty.Register(nameof(AutoApply), typeof(bool),
                typeof(FilterableMultiSelectDropDown),
                new PropertyMetadata(false, OnAutoApplyChanged));

        /// <summary>
        /// Two-way by default; the buttons close the drop-down with SetCurrentValue, which keeps
        /// any binding on this property in place.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool),
                typeof(FilterableMultiSelectDropDown),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Selection the inner list edits when AutoApply is false; the instance never changes,
        /// CopySelection only rewrites its contents.
        /// </summary>
        private readonly ObservableCollection<object> workingSelection = new ObservableCollection<object>();
        /// <summary>
        /// Inner list selection captured on open; null when no open is pending, which makes the
        /// change check report false.
        /// </summary>
        private List<object> savedSelection;
        /// <summary>
        /// True only while CommitWorkingSelection writes into SelectedItems, so the events those
        /// writes raise are not copied back.
        /// </summary>
        private bool isCommittingSelection;

        public FilterableMultiSelectDropDown()
        {
            InitializeComponent();
            // SelectedItems is still null here, so the working copy starts empty and becomes the
            // inner list's selection.
            UpdateListSelectionSource();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public MultiSelectItemFilter ItemFilter
        {
            get { return (MultiSelectItemFilter)GetValue(ItemFilterProperty); }
            set { SetValue(ItemFilterProperty, value); }
        }

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public ICommand SelectionAppliedCommand
        {
            get { return (ICommand)GetValue(SelectionAppliedCommandProperty); }
            set { SetValue(SelectionAppliedCommandProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public MultiSelectListBox InnerList
        {
            get { return FilterList.InnerList; }
        }

        public bool AutoApply
        {
            get { return (bool)GetValue(AutoApplyProperty); }
            set { SetValue(AutoApplyProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterableMultiSelectDropDown control = (FilterableMultiSelectDropDown)d;

            // The weak event manager keeps the collection from holding this control alive;
            // removing the old handler stops the old collection's later edits from reaching this
            // control.
            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection,
                    control.OnSelectedItemsCollectionChanged);
            }

            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                CollectionChangedEventManager.AddHandler(newCollection,
                    control.OnSelectedItemsCollectionChanged);
            }

            control.UpdateListSelectionSource();
        }

        private static void OnAutoApplyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FilterableMultiSelectDropDown)d).UpdateListSelectionSource();
        }

        /// <summary>
        /// Rewrites target in place to hold the items of source, removing first and then adding, so
        /// only differing items raise changes. Existing items keep their positions, new ones are
        /// appended in source order, and duplicates in source are added once because targetSet.Add
        /// returns false for repeats. Example: target [A, B, C] with source [B, D, D] becomes [B]
        /// after removal and [B, D] after adding. Matching uses the items' default Equals and
        /// GetHashCode.
        /// </summary>
        private static void CopySelection(IEnumerable<object> source, IList target)
        {
            List<object> sourceItems = source.ToList();
            HashSet<object> sourceSet = new HashSet<object>(sourceItems);

            // The ToList snapshot lets items be removed from target during the loop.
            foreach (object item in target.Cast<object>().Where(item => !sourceSet.Contains(item)).ToList())
            {
                target.Remove(item);
            }

            HashSet<object> targetSet = new HashSet<object>(target.Cast<object>());
            foreach (object item in sourceItems.Where(targetSet.Add))
            {
                target.Add(item);
            }
        }

        /// <summary>
        /// With AutoApply the inner list edits SelectedItems itself, even when that is null;
        /// otherwise it gets the working copy, refreshed from SelectedItems first.
        /// </summary>
        private void UpdateListSelectionSource()
        {
            if (AutoApply)
            {
                FilterList.SelectedItems = SelectedItems;
                return;
            }

            SyncWorkingSelection();
            FilterList.SelectedItems = workingSelection;
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Outside edits are skipped while open, so they do not overwrite choices in progress,
            // and during a commit, whose own writes raise these events.
            if (!AutoApply && !isCommittingSelection && !IsDropDownOpen)
            {
                SyncWorkingSelection();
            }
        }

        private void SyncWorkingSelection()
        {
            // A null SelectedItems empties the working copy.
            CopySelection(SelectedItems?.Cast<object>() ?? Enumerable.Empty<object>(), workingSelection);
        }

        private void CommitWorkingSelection()
        {
            // With AutoApply the edits are already in SelectedItems; with no bound collection
            // there is nothing to write into.
            if (AutoApply || SelectedItems == null)
            {
                return;
            }

            isCommittingSelection = true;
            try
            {
                CopySelection(workingSelection, SelectedItems);
            }
            finally
            {
                isCommittingSelection = false;
            }
        }

        private bool HasSelectionChangedSinceOpened()
        {
            if (savedSelection == null)
            {
                return false;
            }

            List<object> currentSelection = FilterList.InnerList.CaptureSelection();
            // A set comparison ignores order and duplicates, so [A, B] against [B, A] counts as
            // unchanged.
            return !new HashSet<object>(savedSelection).SetEquals(currentSelection);
        }

        private void OnDropDownOpened(object sender, EventArgs e)
        {
            try
            {
                if (!AutoApply)
                {
                    SyncWorkingSelection();
                }

                // The snapshot is taken before ResetFilter runs; Cancel restores it and the close
                // handler compares against it.
                savedSelection = FilterList.InnerList.CaptureSelection();
                FilterList.InnerList.ResetFilter();
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the tracker and not rethrown, here and in the other
                // handlers.
                Tracker.Instance.TrackException(ex);
            }
        }

        private void OnDropDownClosed(object sender, EventArgs e)
        {
            try
            {
                FilterList.InnerList.ResetFilter();

                // Worked out before savedSelection is cleared, because the check needs the
                // snapshot and returns false once it is null.
                bool selectionChanged = HasSelectionChangedSinceOpened();
                CommitWorkingSelection();

                savedSelection = null;

                ICommand appliedCommand = SelectionAppliedCommand;
                // The command runs with a null parameter, only when the selection changed and
                // CanExecute returns true.
                if (selectionChanged && appliedCommand?.CanExecute(null) == true)
                {
                    appliedCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Apply commits nothing itself; it only closes the drop-down.
                SetCurrentValue(IsDropDownOpenProperty, false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                FilterList.InnerList.ResetFilter();
                // Putting back the open-time snapshot means the selection later compared and
                // committed on close is the one the drop-down started with.
                if (savedSelection != null)
                {
                    FilterList.InnerList.RestoreSelection(savedSelection);
                }

                SetCurrentValue(IsDropDownOpenProperty, false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
