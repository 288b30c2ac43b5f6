using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// ObservableCollection does not support adding a list without notifying observers, one add at a time. This class expands upon that.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Localizable(false)]
    public class RangedObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// By setting this to be true, OnCollectionChanged will not be called.
        /// </summary>
        private bool suppressOnCollectionChanged = false;

        /// <summary>
        /// Adds a list of objects at once, firing only one onCollectionChanged event after the list has been added.
        /// </summary>
        /// <param name="list">The list to be added.</param>
        public void AddRange(IEnumerable<T> list)
        {
            // This check runs before suppression is switched on, so a null list leaves
            // notifications enabled.
            if (list == null)
            {
                throw new ArgumentNullException("List can't be null");
            }

            suppressOnCollectionChanged = true;
            foreach (T item in list)
            {
                base.Add(item);
            }

            suppressOnCollectionChanged = false;

            // One Reset is raised in place of the per-item Add events. Observers must reload the
            // whole collection, not apply a delta.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppressOnCollectionChanged)
                base.OnCollectionChanged(e);
        }
    }
}
