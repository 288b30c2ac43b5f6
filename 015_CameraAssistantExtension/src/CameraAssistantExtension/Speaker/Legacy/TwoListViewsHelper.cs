/*
 * Moves DragListBox items between two BindingLists, one of objects not added and one of added
 * objects, driven by two list boxes through a button action, a double click or a right-click menu.
 * Each path decides the direction either from a ListAction or by comparing the clicked list box
 * with the not-added list box. It changes only the BindingLists, never the list boxes' items
 * directly. ListBox_MouseDown is the entry for mouse input and dispatches to the double-click or
 * right-click handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.Speaker.Legacy
{
    class TwoListViewsHelper
    {
        public Tuple<ListBox, IList<DragListBox>> DraggingItems { get; set; }

        internal void AddRemoveItems(BindingList<DragListBox> notAddedObjects, BindingList<DragListBox> addedObjects, ListBox listBox, ListAction action)
        {
            // Works on a separate list of the selected items, so changing the BindingLists cannot
            // disturb the iteration. listBox should show the list the items leave: Add appends
            // each selected item to addedObjects even if it is already there.
            var listBoxObjects = GetSelectedItems(listBox);

            if (action == ListAction.Add)
            {
                foreach (var item in listBoxObjects)
                {
                    addedObjects.Add(item as DragListBox);
                    notAddedObjects.Remove(item as DragListBox);
                }
            }
            else
            {
                foreach (var item in listBoxObjects)
                {
                    notAddedObjects.Add(item as DragListBox);
                    addedObjects.Remove(item as DragListBox);
                }
            }
        }

        internal List<DragListBox> GetSelectedItems(ListBox listBox)
        {
            var listBoxObjects = new List<DragListBox>();
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (listBox.GetSelected(i) == true)
                {
                    // An item that is not a DragListBox is added as null.
                    listBoxObjects.Add(listBox.Items[i] as DragListBox);
                }
            }

            return listBoxObjects;
        }

        internal void ListBox_MouseDown(object sender, MouseEventArgs e, BindingList<DragListBox> notAddedObjects, BindingList<DragListBox> addedObjects, ListBox notAddedObjectsListBox)
        {
            // Clicks is checked first, so a double click with the right button moves an item
            // instead of opening the menu; a single left click does nothing here.
            if (e.Clicks == 2)
            {
                ListBoxDoubleClick(sender, e, notAddedObjects, addedObjects, notAddedObjectsListBox);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ListBoxRightClick(sender, e, notAddedObjects, addedObjects, notAddedObjectsListBox);
            }
        }

        internal void ListBoxDoubleClick(object sender, MouseEventArgs e, BindingList<DragListBox> notAddedObjects, BindingList<DragListBox> addedObjects, ListBox notAddedObjectsListBox)
        {
            try
            {
                ListBox listBox = sender as ListBox;
                // A double click clears DraggingItems before moving the item.
                DraggingItems = null;
                int index = listBox.IndexFromPoint(e.X, e.Y);
                // IndexFromPoint gives -1 when the point is not over an item, so a double click on
                // empty space changes nothing.
                if (index != (-1))
                {
                    var item = listBox.Items[index] as DragListBox;
                    // Any list box other than notAddedObjectsListBox is treated as the added list.
                    if (listBox == notAddedObjectsListBox)
                    {
                        notAddedObjects.Remove(item);
                        addedObjects.Add(item);
                    }
                    else
                    {
                        notAddedObjects.Add(item);
                        addedObjects.Remove(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to the tracker and swallowed, not rethrown.
                Tracker.Instance.TrackException(ex);
            }
        }

        internal void ListBoxRightClick(object sender, MouseEventArgs e, BindingList<DragListBox> notAddedObjects, BindingList<DragListBox> addedObjects, ListBox notAddedObjectsListBox)
        {
            try
            {
                ListBox listBox = sender as ListBox;
                int index = listBox.IndexFromPoint(e.X, e.Y);

                if (index != -1)
                {
                    // -- Create the MenuStrip
                    ContextMenuStrip mnuStrip = new ContextMenuStrip();
                    // The selection is captured when the menu opens. The menu item moves these
                    // items even if the selection changes before it is clicked, and the
                    // right-clicked item moves only if it was selected.
                    List<DragListBox> selectedListBoxes = new List<DragListBox>();
                    for (int i = 0; i < listBox.Items.Count; i++)
                    {
                        if (listBox.GetSelected(i) == true)
                        {
                            selectedListBoxes.Add(listBox.Items[i] as DragListBox);
                        }
                    }

                    if (listBox == notAddedObjectsListBox)
                    {
                        ToolStripItem add = mnuStrip.Items.Add(Properties.Resources.Add);
                        add.Click += (o, args) => 
                        {
                            foreach (var item in selectedListBoxes)
                            {
                                addedObjects.Add(item as DragListBox);
                                notAddedObjects.Remove(item as DragListBox);
                            }
                        };
                    }
                    else
                    {
                        ToolStripItem remove = mnuStrip.Items.Add(Properties.Resources.Remove);
                        remove.Click += (o, args) =>
                        {
                            foreach (var item in selectedListBoxes)
                            {
                                addedObjects.Remove(item as DragListBox);
                                notAddedObjects.Add(item as DragListBox);
                            }
                        };
                    }
                    mnuStrip.Show(listBox, new Point(e.X, e.Y));
                }
            }
            catch (Exception ex)
            { 
                Tracker.Instance.TrackException(ex); 
            }
        }
    }
}
