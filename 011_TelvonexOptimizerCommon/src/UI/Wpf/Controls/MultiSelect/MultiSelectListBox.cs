/*
 * Extends a WPF list box so that a search filter and a selected-only toggle can hide items without
 * losing their selection. A full selection list, either the bound list or a private one, holds
 * every chosen item, while the list box's own selection only mirrors the items currently shown.
 * The given items source is wrapped in a private collection view, and filtering sets a predicate
 * on that view. After each filter change the visible selection is rebuilt from the full selection.
 * Flags mark the control's own updates so the events they raise are not written back into the full
 * selection.
 */
namespace Telvonex.OptimizerCommon.UI.Wpf.Controls.MultiSelect
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    using Telvonex.OptimizerCommon.Properties;

    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// Interaction logic for ListBox multi-select control.
    /// </summary>
    public class MultiSelectListBox : ListBox
    {
        /// <summary>
        /// Changing the filter delegate reapplies filtering, but the delegate is only consulted
        /// while the search text is not blank.
        /// </summary>
        public static readonly DependencyProperty ItemFilterProperty =
            DependencyProperty.Register(
                nameof(ItemFilter),
                typeof(MultiSelectItemFilter),
                typeof(MultiSelectListBox),
                new PropertyMetadata(null, OnFilterPropertyChanged));

        /// <summary>
        /// Two-way by default so a bound view model also sees values the control sets itself, such
        /// as ResetFilter or switching selected-only off when the selection empties.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register(
                nameof(SearchText),
                typeof(string),
                typeof(MultiSelectListBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFilterPropertyChanged));

        public static readonly DependencyProperty ShowSelectedOnlyProperty =
            DependencyProperty.Register(
                nameof(ShowSelectedOnly),
                typeof(bool),
                typeof(MultiSelectListBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFilterPropertyChanged));

        /// <summary>
        /// When set, this list becomes the full selection and the control adds and removes items in
        /// it directly, which is why the validator rejects read-only and fixed-size lists; when
        /// null the private list is used instead.
        /// </summary>
        public static readonly DependencyProperty BoundSelectedItemsProperty =
            DependencyProperty.Register(
                nameof(BoundSelectedItems),
                typeof(IList),
                typeof(MultiSelectListBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundSelectedItemsChanged),
                IsValidBoundSelectedItems);

        /// <summary>
        /// Read-only outputs, written only by UpdateState through their keys.
        /// </summary>
        private static readonly DependencyPropertyKey SelectionButtonTextPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(SelectionButtonText),
                typeof(string),
                typeof(MultiSelectListBox),
                new PropertyMetadata(string.Empty));

        private static readonly DependencyPropertyKey SelectedCountPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(SelectedCount),
                typeof(int),
                typeof(MultiSelectListBox),
                new PropertyMetadata(0));

        private static readonly DependencyPropertyKey TotalCountPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(TotalCount),
                typeof(int),
                typeof(MultiSelectListBox),
                new PropertyMetadata(0));

        public static readonly DependencyProperty SelectionButtonTextProperty = SelectionButtonTextPropertyKey.DependencyProperty;
        public static readonly DependencyProperty SelectedCountProperty = SelectedCountPropertyKey.DependencyProperty;
        public static readonly DependencyProperty TotalCountProperty = TotalCountPropertyKey.DependencyProperty;

        /// <summary>
        /// Full selection used while no bound list is set; it keeps items selected even after
        /// filtering hides them.
        /// </summary>
        private readonly ObservableCollection<object> localSelection = new ObservableCollection<object>();
        /// <summary>
        /// Supplies a view owned by this control, so the filter predicate is set on it rather than
        /// on the source's default view.
        /// </summary>
        private readonly CollectionViewSource collectionViewSource = new CollectionViewSource();

        /// <summary>
        /// Each flag is true only while the control itself is changing the view, the visible
        /// selection, the full selection or the items source; handlers check them to ignore the
        /// events those changes raise.
        /// </summary>
        private bool isApplyingFilter;
        private bool isRestoringSelection;
        private bool isUpdatingFullSelection;
        private bool isChangingItemsSource;
        private bool isSettingPrivateItemsSource;
        /// <summary>
        /// The items source as given, never the private view; used for totals, pruning and the
        /// all-shown check.
        /// </summary>
        private IEnumerable sourceItems;

        static MultiSelectListBox()
        {
            // Makes the theme style keyed on this type apply instead of the plain list box style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectListBox), new FrameworkPropertyMetadata(typeof(MultiSelectListBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSelectListBox"/> class.
        /// </summary>
        public MultiSelectListBox()
        {
            this.ToggleSelectAllCommand = new RelayCommand(this.ToggleSelectAll);
            // Stays subscribed even after a bound list is set; the handler's reference check then
            // ignores events from this list.
            CollectionChangedEventManager.AddHandler(this.localSelection, this.OnBoundSelectedItemsCollectionChanged);
        }

        /// <summary>
        /// Gets or sets the method used to match an item to the current search text.
        /// </summary>
        /// <remarks>
        /// The matching logic is still kept in the plugin-specific caller because available filter fields differ per control and object type.
        /// The reusable list control owns the filtering lifecycle and selection preservation.
        /// </remarks>
        public MultiSelectItemFilter ItemFilter
        {
            get { return (MultiSelectItemFilter)this.GetValue(ItemFilterProperty); }
            set { this.SetValue(ItemFilterProperty, value); }
        }

        public string SearchText
        {
            get { return (string)this.GetValue(SearchTextProperty); }
            set { this.SetValue(SearchTextProperty, value); }
        }

        public bool ShowSelectedOnly
        {
            get { return (bool)this.GetValue(ShowSelectedOnlyProperty); }
            set { this.SetValue(ShowSelectedOnlyProperty, value); }
        }

        public IList BoundSelectedItems
        {
            get { return (IList)this.GetValue(BoundSelectedItemsProperty); }
            set { this.SetValue(BoundSelectedItemsProperty, value); }
        }

        public string SelectionButtonText
        {
            get { return (string)this.GetValue(SelectionButtonTextProperty); }
        }

        public int SelectedCount
        {
            get { return (int)this.GetValue(SelectedCountProperty); }
        }

        public int TotalCount
        {
            get { return (int)this.GetValue(TotalCountProperty); }
        }

        public ICommand ToggleSelectAllCommand { get; }

        private IList FullSelection
        {
            // Every read and write of the selection goes through this, so swapping the bound list
            // switches storage without copying items.
            get { return this.BoundSelectedItems ?? this.localSelection; }
        }

        private bool AllShownItemsSelected
        {
            get
            {
                var shownItems = this.Items.Cast<object>().ToList();
                var selectedItems = new HashSet<object>(this.SelectedItems.Cast<object>());
                // False when nothing is shown, so an empty view never offers to deselect.
                return shownItems.Count > 0 && shownItems.All(selectedItems.Contains);
            }
        }

        private bool AllItemsShown
        {
            get
            {
                // Without a predicate everything is shown; with one, items count as all shown only
                // if every source item passes it, so a search matching every item, or an empty
                // source, still yields true.
                if (this.Items.Filter == null)
                {
                    return true;
                }

                var selection = new HashSet<object>(this.FullSelection.Cast<object>());
                return (this.sourceItems?.Cast<object>() ?? Enumerable.Empty<object>()).All(item => this.IsItemVisible(item, selection));
            }
        }

        public List<object> CaptureSelection()
        {
            // Merges the visible selection first so the returned copy also holds items selected
            // but not yet tracked.
            this.TrackCurrentSelection();
            return this.FullSelection.Cast<object>().ToList();
        }

        public void RestoreSelection(IEnumerable<object> selection)
        {
            // Items no longer in the current source are dropped; the full selection is replaced,
            // not merged, and ApplyFilter then rebuilds the visible selection and counts.
            var sourceItemSet = new HashSet<object>(this.sourceItems?.Cast<object>() ?? Enumerable.Empty<object>());
            this.UpdateFullSelection(fullSelection =>
            {
                fullSelection.Clear();
                foreach (var item in selection.Where(sourceItemSet.Contains))
                {
                    fullSelection.Add(item);
                }
            });

            this.ApplyFilter();
        }

        public void ResetFilter()
        {
            // SetCurrentValue keeps any bindings on these properties; each change reapplies the
            // filter through its callback.
            this.SetCurrentValue(SearchTextProperty, string.Empty);
            this.SetCurrentValue(ShowSelectedOnlyProperty, false);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.UpdateState();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Reached when the code below swaps in the private view; only the base handling is
            // wanted then.
            if (this.isSettingPrivateItemsSource)
            {
                base.OnItemsSourceChanged(oldValue, newValue);
                return;
            }

            // Selection changes raised while the base class swaps sources must not be treated as
            // user deselections.
            this.isChangingItemsSource = true;
            try
            {
                base.OnItemsSourceChanged(oldValue, newValue);
            }
            finally
            {
                this.isChangingItemsSource = false;
            }

            if (this.sourceItems is INotifyCollectionChanged oldCollection)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, this.OnSourceCollectionChanged);
            }

            this.sourceItems = newValue;

            if (newValue is INotifyCollectionChanged newCollection)
            {
                CollectionChangedEventManager.AddHandler(newCollection, this.OnSourceCollectionChanged);
            }

            this.collectionViewSource.Source = newValue;
            if (newValue != null)
            {
                this.isChangingItemsSource = true;
                this.isSettingPrivateItemsSource = true;
                try
                {
                    // SetCurrentValue leaves any binding on ItemsSource in place, so a later
                    // binding update comes back through this method with the real collection.
                    this.SetCurrentValue(ItemsControl.ItemsSourceProperty, this.collectionViewSource.View);
                }
                finally
                {
                    this.isSettingPrivateItemsSource = false;
                    this.isChangingItemsSource = false;
                }
            }

            // Order matters: pruning drops items not in the new source, tracking merges what is
            // still visibly selected, and filtering then rebuilds the visible selection from the
            // result.
            this.PruneSelection(newValue);
            this.TrackCurrentSelection();
            this.ApplyFilter();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Keeps counts and button text current whenever the shown items change.
            this.UpdateState();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // These events come from the control's own filtering, restoring or source swap and
            // would otherwise erase hidden selections.
            if (this.isApplyingFilter || this.isRestoringSelection || this.isChangingItemsSource)
            {
                return;
            }

            // Removals are applied before additions, and additions are checked against a hash set,
            // so an item already held is never added twice.
            this.UpdateFullSelection(fullSelection =>
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    fullSelection.Remove(removedItem);
                }

                var selectedItems = new HashSet<object>(fullSelection.Cast<object>());
                foreach (var addedItem in e.AddedItems.Cast<object>())
                {
                    if (selectedItems.Add(addedItem))
                    {
                        fullSelection.Add(addedItem);
                    }
                }
            });

            // The selected-only filter holds a snapshot of the selection, so it is reapplied to
            // hide newly deselected items; if nothing remains selected the toggle is turned off,
            // which reapplies the filter through its callback.
            if (this.ShowSelectedOnly)
            {
                if (this.FullSelection.Count == 0)
                {
                    this.SetCurrentValue(ShowSelectedOnlyProperty, false);
                }
                else
                {
                    this.ApplyFilter();
                }
            }

            this.UpdateState();
        }

        private static void OnFilterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiSelectListBox)d).ApplyFilter();
        }

        private static void OnBoundSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listBox = (MultiSelectListBox)d;
            // Rewires change tracking to the new list; its current contents become the selection
            // once ApplyFilter restores the visible selection from it, and the old list's items
            // are not copied over.
            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, listBox.OnBoundSelectedItemsCollectionChanged);
            }

            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                CollectionChangedEventManager.AddHandler(newCollection, listBox.OnBoundSelectedItemsCollectionChanged);
            }

            listBox.ApplyFilter();
        }

        private static bool IsValidBoundSelectedItems(object value)
        {
            return value == null || (value is IList list && !list.IsReadOnly && !list.IsFixedSize);
        }

        private void OnBoundSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reacts only to outside changes of the list currently in use, ignoring the private
            // list while a bound one is set and the control's own batched updates.
            if (!this.isUpdatingFullSelection && ReferenceEquals(sender, this.FullSelection))
            {
                this.ApplyFilter();
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removes selections of items deleted from the source; the view updates itself, so
            // only counts and text need refreshing.
            this.PruneSelection(this.sourceItems);
            this.UpdateState();
        }

        private void PruneSelection(IEnumerable source)
        {
            var sourceItems = new HashSet<object>(source?.Cast<object>() ?? Enumerable.Empty<object>());
            this.UpdateFullSelection(fullSelection =>
            {
                // Iterates a copy because removing from the list being enumerated would throw.
                foreach (var item in fullSelection.Cast<object>().ToList())
                {
                    if (!sourceItems.Contains(item))
                    {
                        fullSelection.Remove(item);
                    }
                }
            });
        }

        private void ToggleSelectAll()
        {
            var shownItems = this.Items.Cast<object>().ToList();
            // Select-all makes no sense in single mode, and an empty view has nothing to toggle.
            if (shownItems.Count == 0 || this.SelectionMode == SelectionMode.Single)
            {
                return;
            }

            // Only the visible selection is replaced, and OnSelectionChanged carries the
            // difference into the full selection: with 3 of 5 items shown and all 3 selected,
            // those 3 are deselected while hidden selected items stay selected.
            this.SetSelectedItems(this.AllShownItemsSelected ? Enumerable.Empty<object>() : shownItems);
            this.UpdateState();
        }

        private void ApplyFilter()
        {
            // A view that cannot filter still needs its counts and button text updated.
            if (!this.Items.CanFilter)
            {
                this.UpdateState();
                return;
            }

            // A filter is installed only when it can hide something: a delegate with non-blank
            // search text, or the selected-only toggle.
            bool applyFilter = (this.ItemFilter != null && !string.IsNullOrWhiteSpace(this.SearchText)) || this.ShowSelectedOnly;
            this.isApplyingFilter = true;
            try
            {
                if (applyFilter)
                {
                    // The predicate reads this snapshot, so later selection changes do not affect
                    // visibility until the filter is reapplied.
                    var selection = new HashSet<object>(this.FullSelection.Cast<object>());
                    this.Items.Filter = item => this.IsItemVisible(item, selection);
                }
                else
                {
                    this.Items.Filter = null;
                }
            }
            finally
            {
                this.isApplyingFilter = false;
            }

            // Filtering changes which items are shown, so the visible selection is rebuilt from
            // the full selection.
            this.RestoreVisibleSelection();
            this.UpdateState();
        }

        private bool IsItemVisible(object item, HashSet<object> selection)
        {
            if (this.ShowSelectedOnly && !selection.Contains(item))
            {
                return false;
            }

            // With no delegate or blank search text every item passes the text test.
            return string.IsNullOrWhiteSpace(this.SearchText) || this.ItemFilter == null || this.ItemFilter(item, this.SearchText);
        }

        private void RestoreVisibleSelection()
        {
            // First unselects visible items missing from the full selection, then selects each
            // full-selection item that is shown; the flag stops OnSelectionChanged from writing
            // these changes back.
            var fullSelection = this.FullSelection.Cast<object>().ToList();
            var fullSelectionSet = new HashSet<object>(fullSelection);
            var visibleItems = new HashSet<object>(this.Items.Cast<object>());
            this.isRestoringSelection = true;
            try
            {
                foreach (var item in this.SelectedItems.Cast<object>().ToList())
                {
                    if (!fullSelectionSet.Contains(item))
                    {
                        this.SelectedItems.Remove(item);
                    }
                }

                var selectedItems = new HashSet<object>(this.SelectedItems.Cast<object>());
                foreach (var item in fullSelection)
                {
                    if (visibleItems.Contains(item) && selectedItems.Add(item))
                    {
                        this.SelectedItems.Add(item);
                    }
                }
            }
            finally
            {
                this.isRestoringSelection = false;
            }
        }

        private void UpdateFullSelection(Action<IList> update)
        {
            // The flag suppresses the collection-changed handler so a batch of edits does not
            // refilter once per item.
            this.isUpdatingFullSelection = true;
            try
            {
                update(this.FullSelection);
            }
            finally
            {
                this.isUpdatingFullSelection = false;
            }
        }

        private void TrackCurrentSelection()
        {
            this.UpdateFullSelection(fullSelection =>
            {
                // Adds visibly selected items missing from the full selection; it never removes
                // anything.
                var selectedItems = new HashSet<object>(fullSelection.Cast<object>());
                foreach (var item in this.SelectedItems.Cast<object>())
                {
                    if (selectedItems.Add(item))
                    {
                        fullSelection.Add(item);
                    }
                }
            });
        }

        private void UpdateState()
        {
            this.SetValue(SelectedCountPropertyKey, this.FullSelection.Count);
            // Counts the unfiltered source, while SelectedCount includes hidden selections, so
            // both stay stable across filtering.
            this.SetValue(TotalCountPropertyKey, this.sourceItems?.Cast<object>().Count() ?? 0);
            this.UpdateSelectionButtonText();
        }

        private void UpdateSelectionButtonText()
        {
            bool allItemsShown = this.AllItemsShown;
            bool allShownItemsSelected = this.AllShownItemsSelected;
            // Whole-list wording applies when nothing is hidden, visible-only wording otherwise;
            // the deselect form is chosen when every shown item is selected, so with no filter and
            // 4 of 4 selected it reads deselect all.
            var text = allItemsShown && allShownItemsSelected
                ? Telvonex.OptimizerCommon.Properties.Resources.MultiSelectListDeselectAll
                : allItemsShown
                    ? Telvonex.OptimizerCommon.Properties.Resources.MultiSelectListSelectAll
                    : allShownItemsSelected
                        ? Telvonex.OptimizerCommon.Properties.Resources.MultiSelectListDeselectVisible
                        : Telvonex.OptimizerCommon.Properties.Resources.MultiSelectListSelectVisible;
            this.SetValue(SelectionButtonTextPropertyKey, text);
        }
    }
}
