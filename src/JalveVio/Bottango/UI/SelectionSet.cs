/*
 * Holds the current selection as a list. SetSelection and ClearSelection swap in a new list, so a
 * list read earlier keeps its old contents, while DeregisterSelectables removes entries from the
 * current list in place.
 */
using System.Collections.Generic;

namespace JalveVio.Bottango.UI
{
    public class SelectionSet
    {
        public List<ISelectable> CurrentSelection { get; private set; } = new List<ISelectable>();

        public void SetSelection(List<ISelectable> selection)
        {
            CurrentSelection = new List<ISelectable>(selection);
        }

        /// <summary>
        /// Selectables that no longer exist leave the selection.
        /// </summary>
        public void DeregisterSelectables(List<ISelectable> selectables)
        {
            CurrentSelection.RemoveAll(selectables.Contains);
        }

        public void ClearSelection()
        {
            CurrentSelection = new List<ISelectable>();
        }
    }
}
