/*
 * Decides where dragged items may land relative to a sort attribute row, returning a flag
 * combination of Above, Below and Over, or None. Three payloads are handled: a single field, a
 * list headed by sort attributes, or a list headed by subtotals. Each check compares column ids
 * against the editor's attributes, held from construction, and the target's subtotals, and reads
 * the target's grand-total and grouped flags. Over is only ever offered on a grouped target.
 */
using System;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Misc
{
    public class SortAttributeDropLocationValidator : IDropLocationValidator
    {
        private readonly SortEditorViewModel _sort;

        public SortAttributeDropLocationValidator(SortEditorViewModel sort)
        {
            if (sort == null)
            {
                throw new ArgumentNullException("sort");
            }

            _sort = sort;
        }

        public DropLocation GetValidLocations(DropCommandParameterNew parameter)
        {
            // An absent payload or target yields None rather than throwing.
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return DropLocation.None;
            }

            // Only sort attribute rows can receive a drop.
            var targetAttribute = parameter.TargetObject as SortAttributeViewModel;
            if (targetAttribute == null)
            {
                return DropLocation.None;
            }

            var field = parameter.Data as FieldViewModel;
            if (field != null)
            {
                // exists means the field is already sorted on anywhere in the editor;
                // isSubTotalled means it is already a subtotal of this target.
                var exists = _sort.Attributes.Any(att => att.ColumnId == field.Id);

                var isSubTotalled = targetAttribute.SubTotals.Any(sub => sub.ColumnId == field.Id);

                // A grouped grand-total row only takes Over, refused when the field is already one
                // of its subtotals.
                if (targetAttribute.IsGrandTotal && targetAttribute.IsGrouped)
                {
                    if (isSubTotalled)
                    {
                        return DropLocation.None;
                    }

                    return DropLocation.Over;
                }

                // Example: a new field dropped on a grouped target gives Below|Above|Over; on an
                // ungrouped target, Below|Above.
                if (!exists && !isSubTotalled)
                {
                    DropLocation dropLocation = DropLocation.Below | DropLocation.Above;
                    if (targetAttribute.IsGrouped)
                    {
                        dropLocation |= DropLocation.Over;
                    }
                    return dropLocation;
                }
                else if (exists && !isSubTotalled)
                {
                    // An already-sorted field cannot be inserted again, so only Over on a grouped
                    // row remains.
                    if (!targetAttribute.IsGrouped)
                    {
                        return DropLocation.None;
                    }
                    return DropLocation.Over;
                }
                else if (!exists)
                {
                    // Reached when the field is a subtotal of the target but not a sort attribute.
                    return DropLocation.Below | DropLocation.Above;
                }
                else
                {
                    // Field is both sorted on and already subtotalled here.
                    return DropLocation.None;
                }
            }

            // Any other payload must be a non-empty list, typed by its first element.
            var list = parameter.Data as System.Collections.Generic.IList<object>;
            if (list == null || list.Count == 0)
            {
                return DropLocation.None;
            }

            if (list[0] is SortAttributeViewModel)
            {
                // OfType drops items of other types, so mixed lists are judged on the matching
                // items only.
                var attributes = list.OfType<SortAttributeViewModel>().ToList();

                if (attributes.Count == 0)
                {
                    return DropLocation.None;
                }

                // True when at least one dragged attribute shares a column with a target subtotal.
                var allSubTotalled = attributes.Any(attribute => targetAttribute.SubTotals.Any(sub => sub.ColumnId == attribute.ColumnId));

                if (targetAttribute.IsGrandTotal && targetAttribute.IsGrouped)
                {
                    if (allSubTotalled)
                    {
                        return DropLocation.None;
                    }

                    return DropLocation.Over;
                }

                // An attribute cannot be dropped beside itself.
                if (attributes.Any(attribute => attribute.ColumnId == targetAttribute.ColumnId))
                {
                    return DropLocation.None;
                }

                var dropLocation = DropLocation.Below | DropLocation.Above;
                // Over needs a grouped target and no dragged attribute already subtotalled there.
                if (!allSubTotalled && targetAttribute.IsGrouped)
                {
                    dropLocation |= DropLocation.Over;
                }
                return dropLocation;
            }

            if (list[0] is SortSubTotalViewModel)
            {
                var subTotals = list.OfType<SortSubTotalViewModel>().ToList();

                if (subTotals.Count == 0)
                {
                    return DropLocation.None;
                }

                var allSubTotalled = subTotals.Any(subTotal => targetAttribute.SubTotals.Any(sub => sub.ColumnId == subTotal.ColumnId));

                if (targetAttribute.IsGrandTotal && targetAttribute.IsGrouped)
                {
                    if (allSubTotalled)
                    {
                        return DropLocation.None;
                    }

                    return DropLocation.Over;
                }

                // A subtotal on the target's own column cannot go Over it.
                var anyAreAttribute = subTotals.Any(subTotal => subTotal.ColumnId == targetAttribute.ColumnId);

                var dropLocation = DropLocation.Below | DropLocation.Above;
                if (!allSubTotalled && !anyAreAttribute && targetAttribute.IsGrouped)
                {
                    dropLocation |= DropLocation.Over;
                }
                return dropLocation;
            }
            // Lists headed by any other type accept no drop.
            return DropLocation.None;
        }
    }
}
