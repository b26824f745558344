/*
 * Decides where a dragged field, or a dragged list of filter attributes, may be dropped relative
 * to a filter group, answering None, Left, Over or Right. The dragged data must be a
 * FieldViewModel or a non-empty attribute list, and the target must be a FilterGroupViewModel. A
 * group can't be dropped onto itself, and the filter's first attribute never accepts a drop. A
 * group dragged onto the second attribute goes Left, other groups go Over, and fields go Right.
 */
using System;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Editing
{
	public class FilterAttributeDropLocationValidator : IDropLocationValidator
	{
		private FilterEditorViewModel _filter;

		public FilterAttributeDropLocationValidator(FilterEditorViewModel filter)
		{
			if (filter == null) 
				throw new ArgumentNullException("filter");

			_filter = filter;
		}

		public DropLocation GetValidLocations(DropCommandParameterNew parameter)
		{
			if (parameter == null || parameter.Data == null || parameter.TargetObject == null) return DropLocation.None;
			var field = parameter.Data as FieldViewModel;
			var attributes = parameter.Data as System.Collections.Generic.IList<FilterAttributeViewModel>;
			if (attributes == null || attributes.Count == 0)
			{
				if (field == null) return DropLocation.None;
			}
	
			var targetGroup = parameter.TargetObject as FilterGroupViewModel;
			if (targetGroup == null) return DropLocation.None;

			if (attributes != null
					&& attributes.OfType<FilterGroupViewModel>().Any(group => group == targetGroup))
				return DropLocation.None;

			var attributeCount = _filter.Attributes.Count;
			if (attributeCount > 0 && targetGroup == _filter.Attributes[0])
				return DropLocation.None;

			// The earlier checks leave field null only when the attribute list is non-empty, so
			// First() always has an element here.
			var isDraggingGroup = field == null && attributes.First() is FilterGroupViewModel;
			if (attributeCount > 1
						&& targetGroup == _filter.Attributes[1]
						&& isDraggingGroup)
				return DropLocation.Left;

			return isDraggingGroup? DropLocation.Over : DropLocation.Right;
		}
	}
}
