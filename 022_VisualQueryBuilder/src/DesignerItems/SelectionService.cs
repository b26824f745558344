/*
 * Keeps the selected items of one canvas in a list and sets each item's IsSelected flag to match.
 * Select, add and remove pass through Members, so an IGroupable item brings in its whole group:
 * the code walks ParentID links up to the root, then collects the root's descendants. Other items
 * act alone. SelectAll takes every selectable child of the canvas directly and does not expand
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualQueryBuilder.DesignerItems
{
    /// <summary>
    /// Keeps the selected items of one designer canvas. Selecting a grouped item selects its
    /// whole group.
    /// </summary>
    public class SelectionService
    {
        private readonly DesignerCanvas _designerCanvas;

        public SelectionService(DesignerCanvas designerCanvas)
        {
            _designerCanvas = designerCanvas;
        }

        public List<ISelectable> CurrentSelection { get; } = new List<ISelectable>();

        public void SelectItem(ISelectable item)
        {
            // Clears the selection first, so only the item and its group remain selected.
            ClearSelection();
            AddToSelection(item);
        }

        public void AddToSelection(ISelectable item)
        {
            foreach (ISelectable member in Members(item))
            {
                member.IsSelected = true;
                CurrentSelection.Add(member);
            }
        }

        public void RemoveFromSelection(ISelectable item)
        {
            foreach (ISelectable member in Members(item))
            {
                member.IsSelected = false;
                CurrentSelection.Remove(member);
            }
        }

        public void ClearSelection()
        {
            // The flags are reset before the list is emptied, so no item stays marked as selected.
            CurrentSelection.ForEach(item => item.IsSelected = false);
            CurrentSelection.Clear();
        }

        public void SelectAll()
        {
            ClearSelection();
            CurrentSelection.AddRange(_designerCanvas.Children.OfType<ISelectable>());
            CurrentSelection.ForEach(item => item.IsSelected = true);
        }

        /// <summary>
        /// The root of the item's group (followed up through ParentID) and all items below it.
        /// </summary>
        public List<IGroupable> GetGroupMembers(IGroupable item)
        {
            var list = _designerCanvas.Children.OfType<IGroupable>().ToList();
            IGroupable root = item;
            // If a ParentID names no item on the canvas, root becomes null and the group is
            // returned empty.
            while (root != null && root.ParentID != Guid.Empty)
                root = list.FirstOrDefault(i => i.ID == root.ParentID);
            return root == null ? new List<IGroupable>() : GetGroupMembers(list, root);
        }

        private static List<IGroupable> GetGroupMembers(List<IGroupable> list, IGroupable parent)
        {
            var members = new List<IGroupable> { parent };
            // Goes depth first. For a root A with child B, where B has child C, the result is [A,
            // B, C].
            foreach (IGroupable child in list.Where(i => i.ParentID == parent.ID))
                members.AddRange(GetGroupMembers(list, child));
            return members;
        }

        private IEnumerable<ISelectable> Members(ISelectable item)
        {
            // Groupable items expand to every selectable member of their group. Any other item is
            // returned alone.
            return item is IGroupable groupable ? GetGroupMembers(groupable).OfType<ISelectable>() : new[] { item };
        }
    }
}
