/*
 * Lists presets as ActionListItem tiles in the actionTiles panel, passes on each tile's select and
 * delete events, and turns the add button's click into AddAction. The tiles in
 * actionTiles.Controls are the only list state: ListItems rebuilds a list from them on every
 * access, and selection is just the IsSelected flag of tiles matched by preset Id. A tile for an
 * unsaved preset (Id Guid.Empty) can be in the list; SelectActionInList removes it before
 * selecting.
 */
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI
{
    internal partial class ActionListControl : UserControl
    {
        public event EventHandler SelectAction;
        public event EventHandler DeleteAction;
        public event EventHandler AddAction;

        public ActionType ActionType { get; set; }
        public int ItemCount => ListItems?.Count ?? 0;
        public ActionListItem SelectedItem
        {
            // Returns the first selected tile, or null if none is selected.
            get => ListItems.FirstOrDefault(li => li.IsSelected);

            // Selects every tile whose preset Id equals the Id of the given item's preset and
            // clears the rest.
            set => ListItems.ForEach(li => li.IsSelected = li.ActionPreset.Id == value.ActionPreset.Id);
        }

        /// <summary>
        /// A new list is built from the panel's controls on each access, in panel order, so changes
        /// to it do not change the panel.
        /// </summary>
        private List<ActionListItem> ListItems => actionTiles.Controls?.OfType<ActionListItem>()?.ToList();

        public ActionListControl()
        {
            InitializeComponent();

            addActionButton.ClickButton += (o, e) => AddAction?.Invoke(this, EventArgs.Empty);
        }

        public void ClearSelection()
        {
            ListItems.ForEach(li => li.IsSelected = false);
        }

        /// <summary>
        /// Removes any unsaved tile, adds a tile for the preset if its Id is not already listed (a
        /// new Guid.Empty preset is added back this way), then selects by Id.
        /// </summary>
        public void SelectActionInList(ActionPreset actionPreset)
        {
            ClearUnsavedControl();
            if (!ListItems.Any(li => li.ActionPreset.Id == actionPreset.Id))
            {
                AddActionToList(actionPreset);
            }

            ListItems.ForEach(li => li.IsSelected = li.ActionPreset.Id == actionPreset.Id);
        }

        /// <summary>
        /// Replaces every tile with one per preset in list order, and none of them is selected.
        /// </summary>
        public void UpdateList(IList<ActionPreset> presetList)
        {
            actionTiles.Controls.Clear();

            foreach (var preset in presetList)
            {
                AddActionToList(preset);
            }

            actionTiles.Show();
        }

        /// <summary>
        /// Changes only which preset the selected tile shows; without a selection it does nothing.
        /// </summary>
        public void UpdateSelectedItem(ActionPreset actionPreset)
        {
            var selectedControl = ListItems.FirstOrDefault(li => li.IsSelected);
            if (selectedControl != null)
            {
                selectedControl.ActionPreset = actionPreset;
            }
        }

        /// <summary>
        /// Gives -1 when no tile has the preset's Id.
        /// </summary>
        public int GetListIndex(ActionPreset actionPreset)
        {
            var selectedControl = ListItems.FirstOrDefault(li => li.ActionPreset.Id == actionPreset.Id);
            return ListItems.IndexOf(selectedControl);
        }

        public void SelectItem(int index)
        {
            if (ListItems.Any())
            {
                // An index past the end is clamped to the last tile: with 5 tiles, 7 selects index
                // 4.
                index = ListItems.Count > index ? index : ListItems.Count - 1;
                ListItems.ForEach(li => li.IsSelected = false);
                ListItems[index].IsSelected = true;
            }
        }

        /// <summary>
        /// Removes only the first tile whose preset Id is Guid.Empty.
        /// </summary>
        public void ClearUnsavedControl()
        {
            var unsaved = ListItems.FirstOrDefault(item => item.ActionPreset.Id == Guid.Empty);
            if (unsaved != null)
            {
                actionTiles.Controls.Remove(unsaved);
            }
        }

        /// <summary>
        /// The tile itself is passed on as the event sender, so handlers can read its ActionPreset.
        /// </summary>
        private ActionListItem AddActionToList(ActionPreset actionPreset, bool selected = false)
        {
            var presetItem = new ActionListItem(actionPreset);
            presetItem.SelectAction += (o, e) =>
            {
                SelectAction?.Invoke(o, e);
            };
            presetItem.DeleteAction += (o, e) =>
            {
                DeleteAction?.Invoke(o, e);
            };
            presetItem.IsSelected = selected;

            actionTiles.Controls.Add(presetItem);

            return presetItem;
        }
    }
}
