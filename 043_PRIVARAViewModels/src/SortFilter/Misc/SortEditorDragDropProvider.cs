/*
 * Decides where dragged items may land in a sort editor and then carries out the drop. The dragged
 * data is either a single FieldViewModel or a list whose first element's runtime type picks the
 * handler. The target is the editor itself (empty space), a SortAttributeViewModel or a
 * SortSubTotalViewModel, which gives nine data and target pairs. GetValidLocations sends each pair
 * to a validation method that returns a DropLocation flag set, and DoDropOperation sends the same
 * pair to a drop method that acts on the one location chosen. Drop methods call the SortData
 * helper and then apply the matching change to the editor's Attributes, each attribute's SubTotals
 * and ExpandedItems. Adding or promoting a sort attribute is refused for column 176 while 8 or 9
 * is an attribute, and for 8 or 9 while 176 is one; validation never offers subtotal places under
 * attributes on columns 8, 9, 176 or 290.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.Common.Utilities;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Misc
{
    /// <summary>
    /// Holds no drag state of its own: every call reads the editor's current collections afresh, so
    /// validation always reflects the tree as it stands at that moment.
    /// </summary>
    public class SortEditorDragDropProvider : IDropLocationValidator
    {
        #region Private Members

        /// <summary>
        /// Model-side counterpart of each drop; every drop method passes it the same item, parent
        /// and position that it then applies to the editor's collections.
        /// </summary>
        private readonly SortData _dataHelper;
        /// <summary>
        /// Source of the Attributes list, each attribute's SubTotals and the ExpandedItems set;
        /// validation reads them and drops mutate them.
        /// </summary>
        private readonly SortEditorViewModel _editor;

        /// <summary>
        /// Key passed to RegFunc.GetValue once, in the constructor.
        /// </summary>
        private const string _allowCatSubCatKey = "AllowCatSubcat";
        /// <summary>
        /// When true, column 176 may be offered as a subtotal, whether dragged as a field or as an
        /// attribute. It is set only in the constructor, so a later change to the stored value has
        /// no effect on an existing instance.
        /// </summary>
        private bool _allowCatSubCatAsSubTotals;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Both arguments are required and the option flag is read here, so a provider must be
        /// built after the editor and helper exist.
        /// </summary>
        public SortEditorDragDropProvider(SortEditorViewModel editor, SortData dataHelper)
        {
            if (editor == null) { throw new System.ArgumentNullException("editor"); }
            if (dataHelper == null) { throw new System.ArgumentNullException("dataHelper"); }
            _editor = editor;
            _dataHelper = dataHelper;
            // Only the exact string "1" enables the option; a missing value or any other text
            // leaves it false, because string.Equals accepts null without throwing.
            _allowCatSubCatAsSubTotals = string.Equals(RegFunc.GetValue(_allowCatSubCatKey), "1");
        }

        #endregion Constructor

        #region IDropLocationValidator Implementation

        /// <summary>
        /// Returns None when data or target is missing. Dispatch compares exact runtime types with
        /// ==, so a subclass of one of the three view models matches no branch and yields None.
        /// GetDragDataType throws InvalidOperationException when data is neither a FieldViewModel
        /// nor a non-empty IList&lt;object&gt;, and that exception reaches the caller.
        /// </summary>
        public DropLocation GetValidLocations(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return DropLocation.None;
            }
            DropLocation result = DropLocation.None;
            Type targetType = parameter.TargetObject.GetType();
            Type dataType = GetDragDataType(parameter.Data);
            if (targetType == typeof(SortEditorViewModel))
            {
                if (dataType == typeof(FieldViewModel))
                {
                    result = GetFieldOnSpace(parameter);
                }
                else if (dataType == typeof(SortAttributeViewModel))
                {
                    result = GetAttributeOnSpace(parameter);
                }
                else if (dataType == typeof(SortSubTotalViewModel))
                {
                    result = GetSubTotalOnSpace(parameter);
                }
            }
            else if (targetType == typeof(SortAttributeViewModel))
            {
                if (dataType == typeof(FieldViewModel))
                {
                    result = GetFieldOnAttribute(parameter);
                }
                else if (dataType == typeof(SortAttributeViewModel))
                {
                    result = GetAttributeOnAttribute(parameter);
                }
                else if (dataType == typeof(SortSubTotalViewModel))
                {
                    result = GetSubTotalOnAttribute(parameter);
                }
            }
            else if (targetType == typeof (SortSubTotalViewModel))
            {
                if (dataType == typeof(FieldViewModel))
                {
                    result = GetFieldOnSubTotal(parameter);
                }
                else if (dataType == typeof(SortAttributeViewModel))
                {
                    result = GetAttributeOnSubTotal(parameter);
                }
                else if (dataType == typeof(SortSubTotalViewModel))
                {
                    result = GetSubTotalOnSubTotal(parameter);
                }
            }

            return result;
        }

        /// <summary>
        /// The generic argument must equal the target's exact runtime type, otherwise nothing
        /// happens. Validation is not re-run here: each drop method acts on parameter.Location as
        /// given. Any data type and target pair outside the nine handled ones does nothing.
        /// </summary>
        public void DoDropOperation<TTargetType>(DropCommandParameterNew parameter) where TTargetType : class
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null || parameter.TargetObject.GetType() != typeof(TTargetType))
            {
                return;
            }
            // The same classification as in GetValidLocations, so both methods route a given drag
            // to the matching pair of validation and drop methods.
            Type dataType = GetDragDataType(parameter.Data);
            if (dataType == typeof(FieldViewModel))
            {
                if (typeof(TTargetType) == typeof(SortEditorViewModel))
                {
                    DropFieldOnSpace(parameter);
                    return;
                }

                if (typeof(TTargetType) == typeof(SortAttributeViewModel))
                {
                    DropFieldOnAttribute(parameter);
                    return;
                }

                if (typeof(TTargetType) == typeof(SortSubTotalViewModel))
                {
                    DropFieldOnSubTotal(parameter);
                    return;
                }
            }
            else if (dataType == typeof(SortAttributeViewModel))
            {
                if (typeof(TTargetType) == typeof(SortEditorViewModel))
                {
                    DropAttributeOnSpace(parameter);
                    return;
                }

                if (typeof(TTargetType) == typeof(SortAttributeViewModel))
                {
                    DropAttributeOnAttribute(parameter);
                    return;
                }

                if (typeof (TTargetType) == typeof (SortSubTotalViewModel))
                {
                    DropAttributeOnSubTotal(parameter);
                    return;
                }
            }
            else if (dataType == typeof(SortSubTotalViewModel))
            {
                if (typeof(TTargetType) == typeof(SortEditorViewModel))
                {
                    DropSubTotalOnSpace(parameter);
                    return;
                }

                if (typeof(TTargetType) == typeof(SortAttributeViewModel))
                {
                    DropSubTotalOnAttribute(parameter);
                    return;
                }

                if (typeof(TTargetType) == typeof(SortSubTotalViewModel))
                {
                    DropSubTotalOnSubTotal(parameter);
                }
            }
        }      

        #endregion IDropLocationValidator Implementation

        #region Utility Functions

        /// <summary>
        /// A lone FieldViewModel is recognised directly. Anything else must be a non-empty
        /// IList&lt;object&gt;, and only its first element decides the type, so a mixed selection
        /// is classified by its first item; the handlers then filter with OfType and skip the other
        /// elements.
        /// </summary>
        private Type GetDragDataType(object data)
        {
            if (data == null) { throw new ArgumentNullException("data"); }
            if (data is FieldViewModel) { return typeof(FieldViewModel); }
            IList<object> typedData = data as IList<object>;
            if (typedData == null || typedData.Count == 0)
            {
                throw new InvalidOperationException("data is not a valid type");
            }

            return typedData.First().GetType();
        }

        /// <summary>
        /// Combines the collected locations into one flag value: the first one is taken as is and
        /// each later one is ORed in, so [Below, Above] becomes Below | Above. An empty or null
        /// list yields None, and duplicates change nothing because OR is idempotent.
        /// </summary>
        private DropLocation GetEnumValue(IList<DropLocation> locations)
        {
            if (locations == null || locations.Count == 0)
            {
                return DropLocation.None;
            }
            DropLocation result = DropLocation.None;
            foreach (DropLocation location in locations)
            {
                if (result == DropLocation.None)
                {
                    result = location;
                }
                else
                {
                    result |= location;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search over the editor's attributes for the first one whose SubTotals contains
        /// the given subtotal. It returns null when no attribute holds it.
        /// </summary>
        private SortAttributeViewModel GetParentAttribute(SortSubTotalViewModel subTotal)
        {
            if (subTotal == null) { throw new ArgumentNullException("subTotal"); }
            return _editor.Attributes.FirstOrDefault(attribute => attribute.SubTotals.Contains(subTotal));
        }

        /// <summary>
        /// Expands only when the attribute has at least one subtotal and is not already in
        /// ExpandedItems, so the set never gains duplicates. Callers invoke it after adding
        /// subtotals so that Any() is already true.
        /// </summary>
        private void ExpandAttribute(SortAttributeViewModel attribute)
        {
            if (attribute.SubTotals.Any() && !_editor.ExpandedItems.Contains(attribute))
            {
                _editor.ExpandedItems.Add(attribute);
            }
        }

        /// <summary>
        /// Tolerates null and a non-expanded attribute. Drop methods call it when the last subtotal
        /// is taken away from a parent.
        /// </summary>
        private void CollapseAttribute(SortAttributeViewModel attribute)
        {
            if (attribute == null){ return; }
            if (_editor.ExpandedItems.Contains(attribute))
            {
                _editor.ExpandedItems.Remove(attribute);
            }
        }

        #endregion Utility Functions

        #region Validation Functions

        /// <summary>
        /// Offers only Over, which means appending the field as a new sort attribute. It is refused
        /// when the field's column is already an attribute, or when the 176 versus 8/9 exclusion
        /// applies. For example, with an attribute on column 8 present, dragging field 176 sets
        /// existingColumn true and the result is None.
        /// </summary>
        private DropLocation GetFieldOnSpace(DropCommandParameterNew parameter)
        {
            FieldViewModel field = parameter.Data as FieldViewModel;
            if (field == null) { return DropLocation.None; }

            bool existingColumn = _editor.Attributes.Any(attribute => attribute.ColumnId == field.Id);
            // The three exclusion checks run only while existingColumn is still false, so the
            // first match decides. Column 176 is blocked by 8 or 9, and either 8 or 9 is blocked
            // by 176.
            if (field.Id == 176 && !existingColumn)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 8 || a.ColumnId == 9);
            }
            if (field.Id == 8 && !existingColumn)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
            }
            if (field.Id == 9 && !existingColumn)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
            }

            if (!existingColumn)
            {
                return DropLocation.Over;
            }
            
            return DropLocation.None;
        }

        /// <summary>
        /// Returns Over when Data is not a single SortAttributeViewModel. Otherwise only the 176
        /// versus 8/9 exclusion is applied to that attribute's column.
        /// </summary>
        private DropLocation GetAttributeOnSpace(DropCommandParameterNew parameter)
        {
            SortAttributeViewModel attribute = parameter.Data as SortAttributeViewModel;
            if (attribute == null) { return DropLocation.Over; }

            bool existingColumn = false;

            if (attribute.ColumnId == 176)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 8 || a.ColumnId == 9);
            }

            if (attribute.ColumnId == 8)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
            }

            if (attribute.ColumnId == 9)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
            }

            if (!existingColumn)
            {
                return DropLocation.Over;
            }

            return DropLocation.None;
        }

        /// <summary>
        /// Offers Over, promoting subtotals to sort attributes, only if at least one dragged
        /// subtotal's column is not yet an attribute and no exclusion conflict is found. For
        /// example, with subtotals on columns 5 and 7 where 5 is already an attribute,
        /// existingAttributes is false and Over is offered; DropSubTotalOnSpace then deletes the 5
        /// subtotal and promotes 7.
        /// </summary>
        private DropLocation GetSubTotalOnSpace(DropCommandParameterNew parameter)
        {
            IList<object> data = parameter.Data as IList<object>;
            if (data == null || data.Count == 0) { return DropLocation.None; }

            List<SortSubTotalViewModel> subTotals = data.OfType<SortSubTotalViewModel>().ToList();
            // True only when every dragged subtotal's column is already a sort attribute. If
            // OfType finds no subtotals, All over the empty list is true and the method returns
            // None.
            bool existingAttributes = subTotals.All(subTotal => _editor.Attributes.Any(attribute => attribute.ColumnId == subTotal.ColumnId));
            bool existingColumn = false;
            // Once any dragged subtotal hits the exclusion, the !existingColumn guards stop
            // further checks and the whole drop is refused.
            foreach (SortSubTotalViewModel subTotal in subTotals)
            {
                if (subTotal.ColumnId == 176 && !existingColumn)
                {
                    existingColumn = _editor.Attributes.Any(a => a.ColumnId == 8 || a.ColumnId == 9);
                }
                if (subTotal.ColumnId == 8 && !existingColumn)
                {
                    existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
                }
                if (subTotal.ColumnId == 9 && !existingColumn)
                {
                    existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
                }
            }

            if (!existingAttributes && !existingColumn)
            {
                return DropLocation.Over;
            }

            return DropLocation.None;
        }

        /// <summary>
        /// Above and Below insert the field as a new sort attribute beside the target. Over adds it
        /// as a subtotal of the target. Above and Below need the column to be unused as an
        /// attribute, clear of the exclusion, and not already a subtotal of the target. A
        /// grand-total target gets Below but never Above.
        /// </summary>
        private DropLocation GetFieldOnAttribute(DropCommandParameterNew parameter)
        {
            FieldViewModel field = parameter.Data as FieldViewModel;
            if (field == null) { return DropLocation.None; }

            SortAttributeViewModel targetAttribute = parameter.TargetObject as SortAttributeViewModel;
            if (targetAttribute == null) { return DropLocation.None; }

            List<DropLocation> locations = new List<DropLocation>();

            bool existingColumn = _editor.Attributes.Any(attribute => attribute.ColumnId == field.Id);
            if (field.Id == 176 && !existingColumn)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 8 || a.ColumnId == 9);
            }
            if (field.Id == 8 && !existingColumn)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
            }
            if (field.Id == 9 && !existingColumn)
            {
                existingColumn = _editor.Attributes.Any(a => a.ColumnId == 176);
            }

            bool existingSubTotalColumn = targetAttribute.SubTotals.Any(subTotal => subTotal.ColumnId == field.Id);
            if (!existingColumn && !existingSubTotalColumn)
            {
                locations.Add(DropLocation.Below);
                if (!targetAttribute.IsGrandTotal) 
                { 
                    locations.Add(DropLocation.Above); 
                }
            }

            // The Over check looks only at the target's own subtotals. A column that is already a
            // sort attribute elsewhere can still become a subtotal here: field 5, with attribute 5
            // present, gets Over but no Above or Below.
            bool existingAttribute = targetAttribute.SubTotals.Any(subTotal => subTotal.ColumnId == field.Id);
            // Attributes on columns 8, 9, 176 or 290 take no subtotals, so Over is never offered
            // on them.
            bool isCatSubCat = targetAttribute.ColumnId == 8 || targetAttribute.ColumnId == 9 || targetAttribute.ColumnId == 176 || targetAttribute.ColumnId == 290;
            if (!existingAttribute && !isCatSubCat)
            {
                // Field 176 may become a subtotal only when the option flag is on. Both the target
                // and the field must allow grouping, and the field must be marked as a subtotal
                // column.
                if (field.Id != 176 || _allowCatSubCatAsSubTotals)
                {
                    if (targetAttribute.CanGroup && field.CanGroup && field.SubTotalColumn)
                    {
                        locations.Add(DropLocation.Over);
                    }
                }
            }

            return GetEnumValue(locations);
        }

        /// <summary>
        /// When any dragged attribute has the target's own column, which is the case when the
        /// target itself is in the selection, the method returns None. Otherwise Below, Above and
        /// Over are each gated by existingSubTotals, which is true when every dragged column
        /// already exists as a subtotal of the target.
        /// </summary>
        private DropLocation GetAttributeOnAttribute(DropCommandParameterNew parameter)
        {
            SortAttributeViewModel targetAttribute = parameter.TargetObject as SortAttributeViewModel;
            if (targetAttribute == null) { return DropLocation.None; }

            IList<object> draggedAttributes = parameter.Data as IList<object>;
            if (draggedAttributes == null || draggedAttributes.Count == 0) { return DropLocation.None; }

            List<SortAttributeViewModel> attributes = draggedAttributes.OfType<SortAttributeViewModel>().ToList();
            List<DropLocation> locations = new List<DropLocation>();

            if (!attributes.Any(attribute => attribute.ColumnId == targetAttribute.ColumnId))
            {
                bool existingSubTotals = attributes.All(attribute => targetAttribute.SubTotals.Any(subTotal => attribute.ColumnId == subTotal.ColumnId));
                if (!existingSubTotals)
                {
                    locations.Add(DropLocation.Below);
                }

                if (!targetAttribute.IsGrandTotal && !existingSubTotals) 
                {
                    locations.Add(DropLocation.Above); 
                }

                // True when a dragged attribute is on column 176 and the option is off; that
                // blocks Over for the whole selection.
                bool hasSubCat = !_allowCatSubCatAsSubTotals && attributes.Any(attribute => attribute.ColumnId == 176);

                bool isCatSubCat = targetAttribute.ColumnId == 8 || targetAttribute.ColumnId == 9 || targetAttribute.ColumnId == 176 || targetAttribute.ColumnId == 290;
                // Over requires every dragged attribute to allow grouping and to be a subtotal
                // column; a single failing attribute removes Over for the whole selection.
                if (!existingSubTotals && !isCatSubCat && !hasSubCat && targetAttribute.CanGroup &&
                    attributes.All(a => a.CanGroup) && attributes.All(a => a.SubTotalColumn))
                {
                    locations.Add(DropLocation.Over);
                }
            }

            return GetEnumValue(locations);
        }

        /// <summary>
        /// Over either moves subtotals to the end of the target's list or re-parents them. Below
        /// and Above promote them to sort attributes beside the target. The ?. guards a dragged
        /// subtotal that has no parent: its null column differs from the target's and it fails the
        /// first test.
        /// </summary>
        private DropLocation GetSubTotalOnAttribute(DropCommandParameterNew parameter)
        {
            SortAttributeViewModel targetAttribute = parameter.TargetObject as SortAttributeViewModel;
            if (targetAttribute == null) { return DropLocation.None; }

            bool isCatSubCat = targetAttribute.ColumnId == 8 || targetAttribute.ColumnId == 9 ||
                               targetAttribute.ColumnId == 176 || targetAttribute.ColumnId == 290;

            IList<object> dragged = parameter.Data as IList<object>;
            if (dragged == null || dragged.Count == 0) { return DropLocation.None; }

            List<DropLocation> locations = new List<DropLocation>();
            List<SortSubTotalViewModel> subTotals = dragged.OfType<SortSubTotalViewModel>().ToList();
            if (subTotals.Count > 0)
            {
                // The first branch covers subtotals whose parents are on the same column as the
                // target, which is a reorder. The second branch offers Over if any dragged
                // subtotal has a column that is neither the target's nor already among the
                // target's subtotals.
                if (subTotals.All(subTotal => GetParentAttribute(subTotal)?.ColumnId == targetAttribute.ColumnId) && !isCatSubCat)
                {
                    locations.Add(DropLocation.Over);
                }
                else if (subTotals.Any(subTotal => subTotal.ColumnId != targetAttribute.ColumnId &&
                                                   targetAttribute.SubTotals.All(sub => sub.ColumnId != subTotal.ColumnId)) && !isCatSubCat)
                {
                    locations.Add(DropLocation.Over);
                }
            }

            IEnumerable<SortSubTotalViewModel> allSubTotals = _editor.Attributes.SelectMany(attribute => attribute.SubTotals);
            // Promotion is offered unless every dragged subtotal's column appears in the tree more
            // times than in the selection. For example, if column 5 is a subtotal under two
            // attributes and one of them is dragged, 2 > 1 holds and no Below or Above is offered.
            // If only one exists and it is dragged, 1 > 1 fails and promotion is offered. An empty
            // selection makes All true, so nothing is added.
            if (!subTotals.All(subTotal => allSubTotals.Count(sub => sub.ColumnId == subTotal.ColumnId) > subTotals.Count(sub => sub.ColumnId == subTotal.ColumnId)))
            {
                locations.Add(DropLocation.Below);
                if (!targetAttribute.IsGrandTotal)
                {
                    locations.Add(DropLocation.Above);
                }
            }

            return GetEnumValue(locations);
        }

        /// <summary>
        /// Offers Above and Below together, which inserts the field as a sibling subtotal. It is
        /// refused for field 176 unless the option is on, for non-subtotal fields, for an orphan
        /// target, when the parent already has this column as a subtotal, and when the parent is on
        /// column 8, 9, 176 or 290.
        /// </summary>
        private DropLocation GetFieldOnSubTotal(DropCommandParameterNew parameter)
        {
            SortSubTotalViewModel targetSubTotal = parameter.TargetObject as SortSubTotalViewModel;
            if (targetSubTotal == null) { return DropLocation.None; }

            FieldViewModel field = parameter.Data as FieldViewModel;
            if (field == null) { return DropLocation.None; }

            if ((field.Id == 176 && !_allowCatSubCatAsSubTotals) || !field.SubTotalColumn)
            {
                return DropLocation.None;
            }

            SortAttributeViewModel targetParent = GetParentAttribute(targetSubTotal);
            if (targetParent == null) { return DropLocation.None; }

            bool existingSubTotal = targetParent.SubTotals.Any(subTotal => subTotal.ColumnId == field.Id);
            bool isCatSubCat = targetParent.ColumnId == 8 || targetParent.ColumnId == 9 || targetParent.ColumnId == 176 || targetParent.ColumnId == 290;
            if (!existingSubTotal && !isCatSubCat)
            {
                return DropLocation.Above | DropLocation.Below;
            }

            return DropLocation.None;
        }

        /// <summary>
        /// Turns dragged attributes into subtotals beside the target subtotal. Every dragged
        /// attribute must be a subtotal column, and none may be on 176 unless the option is on.
        /// Both sides are then offered only if no dragged attribute is the parent's own column and
        /// at least one is not already a subtotal of that parent.
        /// </summary>
        private DropLocation GetAttributeOnSubTotal(DropCommandParameterNew parameter)
        {
            SortSubTotalViewModel targetSubTotal = parameter.TargetObject as SortSubTotalViewModel;
            if (targetSubTotal == null) { return DropLocation.None; }

            IList<object> dragged = parameter.Data as IList<object>;
            if (dragged == null || dragged.Count == 0) { return DropLocation.None; }
            
            if (!_allowCatSubCatAsSubTotals)
            {
                if (dragged.OfType<SortAttributeViewModel>().ToList().Any(a => a.ColumnId == 176))
                {
                    return DropLocation.None;
                }
            }

            if (dragged.OfType<SortAttributeViewModel>().ToList().Any(a => !a.SubTotalColumn))
            {
                return DropLocation.None;
            }

            SortAttributeViewModel targetParentAttribute = GetParentAttribute(targetSubTotal);
            if (targetParentAttribute == null) { return DropLocation.None; }

            bool isCatSubCat = targetParentAttribute.ColumnId == 8 || targetParentAttribute.ColumnId == 9 ||
                               targetParentAttribute.ColumnId == 176 || targetParentAttribute.ColumnId == 290;

            List<DropLocation> locations = new List<DropLocation>();
            List<SortAttributeViewModel> attributes = dragged.OfType<SortAttributeViewModel>().ToList();
            if (!attributes.Any(attribute => attribute.ColumnId == targetParentAttribute.ColumnId) && !attributes.All(attribute => targetParentAttribute.SubTotals.Any(subTotal => subTotal.ColumnId == attribute.ColumnId)) && !isCatSubCat)
            {
                locations.Add(DropLocation.Below);
                locations.Add(DropLocation.Above);
            }

            return GetEnumValue(locations);
        }

        /// <summary>
        /// Reorders or moves subtotals beside the target. A selection containing a subtotal on the
        /// target's own column returns None. Both branches offer Above and Below: the first when
        /// every dragged subtotal's parent shares the target parent's column, the second when any
        /// dragged column is neither the parent's column nor already under it.
        /// </summary>
        private DropLocation GetSubTotalOnSubTotal(DropCommandParameterNew parameter)
        {
            SortSubTotalViewModel targetSubTotal = parameter.TargetObject as SortSubTotalViewModel;
            if (targetSubTotal == null) { return DropLocation.None; }

            IList<object> data = parameter.Data as IList<object>;
            if (data == null || data.Count == 0) { return DropLocation.None; }

            List<SortSubTotalViewModel> subTotals = data.OfType<SortSubTotalViewModel>().ToList();
            if (subTotals.Count == 0) { return DropLocation.None; }

            List<DropLocation> locations = new List<DropLocation>();
            if (!subTotals.Any(subTotal => subTotal.ColumnId == targetSubTotal.ColumnId))
            {
                SortAttributeViewModel targetParent = GetParentAttribute(targetSubTotal);
                bool isCatSubCat = targetParent.ColumnId == 8 || targetParent.ColumnId == 9 || targetParent.ColumnId == 176 || targetParent.ColumnId == 290;
                if (subTotals.All(subTotal => GetParentAttribute(subTotal).ColumnId == targetParent.ColumnId) && !isCatSubCat)
                {
                    locations.Add(DropLocation.Below);
                    locations.Add(DropLocation.Above);
                }
                else if (subTotals.Any(subTotal =>
                    subTotal.ColumnId != targetParent.ColumnId &&
                    targetParent.SubTotals.All(sub => sub.ColumnId != subTotal.ColumnId)) && !isCatSubCat)
                {
                    locations.Add(DropLocation.Below);
                    locations.Add(DropLocation.Above);
                }
            }

            return GetEnumValue(locations);
        }

        #endregion Validation Functions

        #region Drop Operations

        /// <summary>
        /// Appends the field as a new last sort attribute. The helper receives -1 here, whereas
        /// insert drops pass the real position.
        /// </summary>
        private void DropFieldOnSpace(DropCommandParameterNew parameter)
        {
            FieldViewModel field = parameter.Data as FieldViewModel;
            if (field != null)
            {
                SortAttributeViewModel newAttribute = _dataHelper.AddFieldToAttributes(field, _editor, -1);
                _editor.Attributes.Add(newAttribute);
            }            
        }

        /// <summary>
        /// Moves each dragged attribute to the end in selection order, so the selection ends up at
        /// the bottom in that order. For example, dragging [A, C] in A, B, C, D first gives B, C,
        /// D, A and then B, D, A, C.
        /// </summary>
        private void DropAttributeOnSpace(DropCommandParameterNew parameter)
        {
            IList<object> attributes = parameter.Data as IList<object>;
            if (attributes != null && attributes.Count > 0)
            {
                foreach (SortAttributeViewModel attribute in attributes.OfType<SortAttributeViewModel>())
                {
                    _dataHelper.MoveAttributeToEnd(attribute, _editor);
                    _editor.Attributes.Move(_editor.Attributes.IndexOf(attribute), _editor.Attributes.Count - 1);
                }
            }
        }

        /// <summary>
        /// Removes each dragged subtotal from its parent and collapses the parent once it has no
        /// subtotals left. The subtotal is then promoted to an appended sort attribute if its
        /// column is not yet one; otherwise it is deleted through the helper. subTotalIndex is
        /// saved before removal so that the fallback can reinsert the subtotal at its old position.
        /// </summary>
        private void DropSubTotalOnSpace(DropCommandParameterNew parameter)
        {
            IList<object> subTotals = parameter.Data as IList<object>;
            if (subTotals != null && subTotals.Count > 0)
            {
                foreach (SortSubTotalViewModel subTotal in subTotals.OfType<SortSubTotalViewModel>().ToList())
                {
                    SortAttributeViewModel parent = GetParentAttribute(subTotal);
                    int subTotalIndex = parent.SubTotals.IndexOf(subTotal);
                    
                    parent.SubTotals.Remove(subTotal);
                    if (parent.SubTotals.Count == 0)
                    {
                        CollapseAttribute(parent);
                    }

                    if (_editor.Attributes.All(attribute => attribute.ColumnId != subTotal.ColumnId))
                    {
                        SortAttributeViewModel newAttribute = _dataHelper.MoveSubTotalToAttribute(subTotal, parent, _editor, -1);
                        // Null when its column cannot be a sort field; it then stays under its parent.
                        if (newAttribute != null)
                            _editor.Attributes.Add(newAttribute);
                        else
                            parent.SubTotals.Insert(subTotalIndex, subTotal);
                    }
                    else
                    {
                        _dataHelper.DeleteSubTotal(subTotal, parent);
                    }
                }
            }
        }

        /// <summary>
        /// The switch matches single location values only, so a combined flag value does nothing.
        /// For Above, the new attribute goes at the target's index and for Below just after it: a
        /// target at index 2 gives 2 or 3. The same index goes to the helper.
        /// </summary>
        private void DropFieldOnAttribute(DropCommandParameterNew parameter)
        {
            FieldViewModel field = parameter.Data as FieldViewModel;
            if (field != null)
            {
                SortAttributeViewModel targetAttribute = parameter.TargetObject as SortAttributeViewModel;
                if (targetAttribute != null)
                {
                    switch (parameter.Location)
                    {
                        case DropLocation.Above:
                        case DropLocation.Below:
                            int targetIndex = _editor.Attributes.IndexOf(targetAttribute);
                            int insertIndex = parameter.Location == DropLocation.Above ? targetIndex : targetIndex + 1;
                            SortAttributeViewModel newAttribute = _dataHelper.AddFieldToAttributes(field, _editor, insertIndex);
                            _editor.Attributes.Insert(insertIndex, newAttribute);
                            break;
                        // Over appends a new subtotal to the target, expands the target and marks
                        // it grouped, so the new subtotal is visible straight away.
                        case DropLocation.Over:
                            SortSubTotalViewModel newSubTotal = _dataHelper.AddFieldToSubTotals(field, targetAttribute, -1);
                            targetAttribute.SubTotals.Add(newSubTotal);
                            ExpandAttribute(targetAttribute);
                            if (!targetAttribute.IsGrouped)
                            {
                                targetAttribute.IsGrouped = true;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// For Below, the list is reversed and each attribute is inserted directly after the
        /// target. With target T and dragged [A, B], B goes in first and then A, giving T, A, B.
        /// For Above, each attribute is inserted at the target's index, pushing the target down: A,
        /// B, T. Either way the selection order is kept.
        /// </summary>
        private void DropAttributeOnAttribute(DropCommandParameterNew parameter)
        {
            IList<object> draggedAttributes = parameter.Data as IList<object>;
            if (draggedAttributes != null)
            {
                SortAttributeViewModel targetAttribute = parameter.TargetObject as SortAttributeViewModel;
                if (targetAttribute != null)
                {
                    List<SortAttributeViewModel> attributes = draggedAttributes.OfType<SortAttributeViewModel>().ToList();
                    switch (parameter.Location)
                    {
                        case DropLocation.Above:
                        case DropLocation.Below:
                            int insertAvoid = 0;
                            if (parameter.Location == DropLocation.Below)
                            {
                                attributes.Reverse();
                                insertAvoid = 1;
                            }
                            foreach (SortAttributeViewModel attribute in attributes)
                            {
                                // The helper receives the index measured before the dragged
                                // attribute is removed, while the collection insert uses the index
                                // measured after, because removing an attribute above the target
                                // shifts the target up by one.
                                int targetIndex = _editor.Attributes.IndexOf(targetAttribute) + insertAvoid;
                                _editor.Attributes.Remove(attribute);
                                _dataHelper.ReorderAttribute(attribute, _editor, targetIndex);
                                int insertIndex = _editor.Attributes.IndexOf(targetAttribute);
                                insertIndex += insertAvoid;
                                _editor.Attributes.Insert(insertIndex, attribute);
                            }
                            break;
                        case DropLocation.Over:
                            // Iterates backwards so that RemoveAt does not skip the element that
                            // follows a removed one. The loop drops attributes whose column is
                            // already a subtotal of the target.
                            for (int i = attributes.Count - 1; i >= 0; i--)
                            {
                                SortAttributeViewModel attribute = attributes[i];
                                // skip columns that already exist as subtotals of the target attribute
                                if (targetAttribute.SubTotals.Any(subTotal => subTotal.ColumnId == attribute.ColumnId))
                                {
                                    attributes.RemoveAt(i);
                                }
                            }

                            // Each remaining attribute is converted by the helper, removed from
                            // the sort list and appended under the target. The target is then
                            // marked grouped and expanded.
                            foreach (SortAttributeViewModel attribute in attributes)
                            {
                                SortSubTotalViewModel subTotal = _dataHelper.MoveAttributeToSubTotal(attribute, _editor, targetAttribute, -1);
                                _editor.Attributes.Remove(attribute);
                                targetAttribute.SubTotals.Add(subTotal);
                            }

                            if (!targetAttribute.IsGrouped)
                            {
                                targetAttribute.IsGrouped = true;
                            }

                            ExpandAttribute(targetAttribute);
                            break;
                    }
                }
            }
        }

        private void DropSubTotalOnAttribute(DropCommandParameterNew parameter)
        {
            IList<object> dragged = parameter.Data as IList<object>;
            if (dragged != null)
            {
                SortAttributeViewModel targetAttribute = parameter.TargetObject as SortAttributeViewModel;
                if (targetAttribute != null)
                {
                    List<SortSubTotalViewModel> subTotals = dragged.OfType<SortSubTotalViewModel>().ToList();
                    if (subTotals.Count > 0)
                    {
                        switch (parameter.Location)
                        {
                            case DropLocation.Above:
                            case DropLocation.Below:
                                List<SortSubTotalViewModel> allSubTotals = _editor.Attributes.SelectMany(attribute => attribute.SubTotals).ToList();
                                // Keeps only subtotals whose column appears in the tree solely
                                // within the selection and is not already a sort attribute; the
                                // others are skipped silently for Above and Below.
                                List<SortSubTotalViewModel> fromSelf =
                                    subTotals.ToList().Where(subTotal => allSubTotals.Count(sub => sub.ColumnId == subTotal.ColumnId) == subTotals.Count(sub => sub.ColumnId == subTotal.ColumnId)).ToList().Where(subTotal => _editor.Attributes.All(attribute => attribute.ColumnId != subTotal.ColumnId)).ToList();

                                int insertAvoid = 0;
                                if (parameter.Location == DropLocation.Below)
                                {
                                    fromSelf.Reverse();
                                    insertAvoid = 1;
                                }

                                // The 176 versus 8/9 exclusion is rechecked on every iteration
                                // because earlier promotions in this loop can add one of those
                                // columns.
                                foreach (SortSubTotalViewModel subTotal in fromSelf)
                                {
                                    if (subTotal.ColumnId == 176)
                                    {
                                        if (_editor.Attributes.Any(a => a.ColumnId == 8 || a.ColumnId == 9))
                                        {
                                            continue;
                                        }
                                    }
                                    if (subTotal.ColumnId == 8)
                                    {
                                        if (_editor.Attributes.Any(a => a.ColumnId == 176))
                                        {
                                            continue;
                                        }
                                    }                            
                                    if (subTotal.ColumnId == 9)
                                    {
                                        if (_editor.Attributes.Any(a => a.ColumnId == 176))
                                        {
                                            continue;
                                        }
                                    }
                                    SortAttributeViewModel parent = GetParentAttribute(subTotal);
                                    int subTotalIndex = parent.SubTotals.IndexOf(subTotal);
                                    parent.SubTotals.Remove(subTotal);
                                    if (parent.SubTotals.Count == 0)
                                    {
                                        CollapseAttribute(parent);
                                    }

                                    // Two selected subtotals on the same column from different
                                    // parents both pass the filter: the first is promoted, and for
                                    // the second the column is already an attribute, so it is
                                    // deleted.
                                    if (_editor.Attributes.All(attribute => attribute.ColumnId != subTotal.ColumnId))
                                    {
                                        // Read after the removal above so that the target's
                                        // current position is used; with the Below offset of 1 and
                                        // the reversed order, the promoted attributes end up in
                                        // selection order after the target.
                                        int newAttributeIndex = _editor.Attributes.IndexOf(targetAttribute);
                                        newAttributeIndex += insertAvoid;
                                        SortAttributeViewModel newAttribute = _dataHelper.MoveSubTotalToAttribute(subTotal, parent, _editor, newAttributeIndex);
                                        // Null when its column cannot be a sort field; it then stays under its parent.
                                        if (newAttribute != null)
                                            _editor.Attributes.Insert(newAttributeIndex, newAttribute);
                                        else
                                            parent.SubTotals.Insert(subTotalIndex, subTotal);
                                    }
                                    else
                                    {
                                        _dataHelper.DeleteSubTotal(subTotal, parent);
                                    }
                                }
                                break;
                            case DropLocation.Over:
                                // Backward pass that drops subtotals from other parents whose
                                // column the target already has. A subtotal already under the
                                // target is kept, so the loop below moves it to the end.
                                for (int i = subTotals.Count - 1; i >= 0; i--)
                                {
                                    SortSubTotalViewModel subTotal = subTotals[i];
                                    if (GetParentAttribute(subTotal) != targetAttribute &&
                                        targetAttribute.SubTotals.Any(sub => subTotal.ColumnId == sub.ColumnId))
                                    {
                                        subTotals.RemoveAt(i);
                                    }
                                }

                                // A subtotal whose parent is the target is removed and then
                                // re-added at the end, which reorders it. When two dragged
                                // subtotals from other parents share a column, the first moves
                                // under the target and the second is deleted because the target
                                // already has that column.
                                foreach (SortSubTotalViewModel subTotal in subTotals)
                                {
                                    SortAttributeViewModel parent = GetParentAttribute(subTotal);
                                    parent.SubTotals.Remove(subTotal);

                                    if (targetAttribute.SubTotals.All(sub => sub.ColumnId != subTotal.ColumnId))
                                    {
                                        _dataHelper.MoveSubTotalToParentAttribute(subTotal, parent, targetAttribute, -1);
                                        targetAttribute.SubTotals.Add(subTotal);
                                        if (!targetAttribute.IsGrouped)
                                        {
                                            targetAttribute.IsGrouped = true;
                                        }
                                    }
                                    else
                                    {
                                        _dataHelper.DeleteSubTotal(subTotal, parent);
                                    }
                                }

                                ExpandAttribute(targetAttribute);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts at the target subtotal's index for Above and one after it for any other
        /// location. The helper receives the same index, and the parent is expanded afterwards.
        /// </summary>
        private void DropFieldOnSubTotal(DropCommandParameterNew parameter)
        {
            FieldViewModel field = parameter.Data as FieldViewModel;
            if (field != null)
            {
                SortSubTotalViewModel targetSubTotal = parameter.TargetObject as SortSubTotalViewModel;
                if (targetSubTotal != null)
                {
                    SortAttributeViewModel targetAttribute = GetParentAttribute(targetSubTotal);
                    if (targetAttribute != null)
                    {
                        int targetIndex = targetAttribute.SubTotals.IndexOf(targetSubTotal);
                        int insertIndex = parameter.Location == DropLocation.Above ? targetIndex : targetIndex + 1;
                        SortSubTotalViewModel newSubTotal = _dataHelper.AddFieldToSubTotals(field, targetAttribute, insertIndex);
                        targetAttribute.SubTotals.Insert(insertIndex, newSubTotal);
                        ExpandAttribute(targetAttribute);
                    }
                }
            }
        }

        private void DropAttributeOnSubTotal(DropCommandParameterNew parameter)
        {
            IList<object> dragged = parameter.Data as IList<object>;
            if (dragged != null)
            {
                SortSubTotalViewModel targetSubTotal = parameter.TargetObject as SortSubTotalViewModel;
                if (targetSubTotal != null)
                {
                    List<SortAttributeViewModel> attributes = dragged.OfType<SortAttributeViewModel>().ToList();
                    if (attributes.Count > 0)
                    {
                        SortAttributeViewModel targetParentAttribute = GetParentAttribute(targetSubTotal);

                        // Backward pass that drops attributes already present as subtotals of the
                        // target's parent, so that no column appears twice under it.
                        for (int i = attributes.Count - 1; i >= 0; i--)
                        {
                            SortAttributeViewModel attribute = attributes[i];
                            if (targetParentAttribute.SubTotals.Any(subTotal => subTotal.ColumnId == attribute.ColumnId))
                            {
                                attributes.RemoveAt(i);
                            }
                        }

                        // Same ordering scheme as for attribute reordering: for Below the list is
                        // reversed and each item goes just after the target, so the selection
                        // order is preserved.
                        int insertAvoid = 0;
                        if (parameter.Location == DropLocation.Below)
                        {
                            attributes.Reverse();
                            insertAvoid = 1;
                        }

                        foreach (SortAttributeViewModel attribute in attributes)
                        {
                            _editor.Attributes.Remove(attribute);
                            // Recomputed on every iteration because each insert shifts the target
                            // subtotal's position.
                            int targetIndex = targetParentAttribute.SubTotals.IndexOf(targetSubTotal);
                            targetIndex += insertAvoid;
                            SortSubTotalViewModel newSubtotal = _dataHelper.MoveAttributeToSubTotal(attribute, _editor, targetParentAttribute, targetIndex);
                            targetParentAttribute.SubTotals.Insert(targetIndex, newSubtotal);
                        }
                    }
                }
            }
        }

        private void DropSubTotalOnSubTotal(DropCommandParameterNew parameter)
        {
            IList<object> dragged = parameter.Data as IList<object>;
            if (dragged != null)
            {
                SortSubTotalViewModel targetSubTotal = parameter.TargetObject as SortSubTotalViewModel;
                if (targetSubTotal != null)
                {
                    List<SortSubTotalViewModel> subTotals = dragged.OfType<SortSubTotalViewModel>().ToList();
                    if (subTotals.Count > 0)
                    {
                        SortAttributeViewModel targetAttribute = GetParentAttribute(targetSubTotal);
                        int insertAvoid = 0;
                        if (parameter.Location == DropLocation.Below)
                        {
                            subTotals.Reverse();
                            insertAvoid = 1;
                        }

                        // Subtotals from other parents are dropped when the target parent already
                        // has their column or is on that column itself. Subtotals already under
                        // the target parent are kept, so that they can be reordered.
                        for (int i = subTotals.Count - 1; i >= 0; i--)
                        {
                            SortSubTotalViewModel subTotal = subTotals[i];
                            if (GetParentAttribute(subTotal) != targetAttribute)
                            {
                                if (targetAttribute.SubTotals.Any(sub => subTotal.ColumnId == sub.ColumnId) ||
                                    subTotal.ColumnId == targetAttribute.ColumnId)
                                {
                                    subTotals.RemoveAt(i);
                                }
                            }
                        }

                        foreach (SortSubTotalViewModel subTotal in subTotals)
                        {
                            // Measured before the subtotal is detached and passed to the helper.
                            // insertIndex is then measured again after removal, because taking out
                            // a sibling above the target shifts the target up.
                            int targetIndex = targetAttribute.SubTotals.IndexOf(targetSubTotal);
                            targetIndex += insertAvoid;

                            SortAttributeViewModel parent = GetParentAttribute(subTotal);
                            parent.SubTotals.Remove(subTotal);

                            // False only when an earlier subtotal in this loop already brought the
                            // same column under the target parent; the duplicate is then deleted
                            // instead of being inserted.
                            if (targetAttribute.SubTotals.All(sub => sub.ColumnId != subTotal.ColumnId))
                            {                                
                                _dataHelper.MoveSubTotalToParentAttribute(subTotal, parent, targetAttribute, targetIndex);

                                int insertIndex = targetAttribute.SubTotals.IndexOf(targetSubTotal);
                                insertIndex += insertAvoid;
                                targetAttribute.SubTotals.Insert(insertIndex, subTotal);
                            }
                            else
                            {
                                _dataHelper.DeleteSubTotal(subTotal, parent);
                            }
                        }

                        // Expands the target parent last so that all moved subtotals are shown.
                        ExpandAttribute(targetAttribute);
                    }
                }
            } 
        }

        #endregion Drop Operations
    }
}
