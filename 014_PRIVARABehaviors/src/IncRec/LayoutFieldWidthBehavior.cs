/*
 * Keeps the column widths of the ParentCases and ChildCases layouts in step. Each layout is
 * remembered when the grid initializes it. When ChildCases arrives after ParentCases, the visible
 * fields of both are paired by position and each pair gets a property-change handler. A
 * CellWidthResolved change on one side is then written as a fixed width to the same-named field on
 * the other side, and two flags stop that write from echoing back. Only layouts keyed exactly
 * ParentCases and ChildCases take part.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace PRIVARA.Behaviors.IncRec
{
    public class LayoutFieldWidthBehavior : Behavior<XamDataGrid>
    {
        private FieldLayout _parentLayout;
        private FieldLayout _childLayout;
        /// <summary>
        /// _resizingChild and _resizingParent are set while a handler writes a width into the other
        /// layout, so the change notification this triggers there is ignored instead of being
        /// copied back.
        /// </summary>
        private bool _resizingChild;
        private bool _resizingParent;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.FieldLayoutInitialized += AssociatedObjectFieldLayoutInitialized;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.FieldLayoutInitialized -= AssociatedObjectFieldLayoutInitialized;
        }

        private void AssociatedObjectFieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            if (e.FieldLayout.Key.ToString() == "ParentCases")
            {
                // A re-initialized parent layout first drops the handlers attached to the previous
                // one.
                if (_parentLayout != null)
                {
                    foreach (var field in _parentLayout.Fields)
                    {
                        if (!string.IsNullOrWhiteSpace(field.Name))
                        {
                            field.PropertyChanged -= OnParentFieldPropertyChanged;
                        }
                    }
                }

                _parentLayout = e.FieldLayout;
                return;
            }

            // A ChildCases layout initialized before any ParentCases is not wired up.
            if (_parentLayout != null && e.FieldLayout.Key.ToString() == "ChildCases")
            {
                if (_childLayout != null)
                {
                    foreach (var field in _childLayout.Fields)
                    {
                        if (!string.IsNullOrWhiteSpace(field.Name))
                        {
                            field.PropertyChanged -= OnChildFieldPropertyChanged;
                        }
                    }
                }

                _childLayout = e.FieldLayout;

                var parentFields = _parentLayout.Fields
                    .Where(field => field.VisibilityResolved == Visibility.Visible)
                    .ToList();
                var childFields = _childLayout.Fields
                    .Where(field => field.VisibilityResolved == Visibility.Visible)
                    .ToList();

                // Pairs are matched by index among visible fields, and the extra fields of the
                // longer list get no handlers.
                var min = Math.Min(parentFields.Count, childFields.Count);

                for (var i = 0; i < min; ++i)
                {
                    // Unnamed fields and the DeleteField and ChildRows columns are not synced.
                    if (string.IsNullOrWhiteSpace(parentFields[i].Name)
                        || parentFields[i].Name == "DeleteField"
                        || parentFields[i].Name == "ChildRows")
                    {
                        continue;
                    }

                    parentFields[i].PropertyChanged += OnParentFieldPropertyChanged;
                    childFields[i].PropertyChanged += OnChildFieldPropertyChanged;
                }
            }
        }

        private void OnParentFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CellWidthResolved" || _resizingParent)
            {
                return;
            }

            _resizingChild = true;

            if (!(sender is Field parentField) || string.IsNullOrWhiteSpace(parentField.Name))
            {
                return;
            }

            // The child field is looked up by name, so the width goes to the child column that
            // shares the parent column's name.
            var correspondingChildField = _childLayout.Fields[parentField.Name];

            // Writing only when the widths really differ avoids setting a width that already
            // matches.
            if (Math.Abs(correspondingChildField.CellWidthResolved - parentField.CellWidthResolved) > double.Epsilon)
            {
                correspondingChildField.Width = new FieldLength(parentField.CellWidthResolved);
            }

            _resizingChild = false;
        }

        private void OnChildFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CellWidthResolved" || _resizingChild) {
                return;
            }

            _resizingParent = true;

            if (!(sender is Field childField) || string.IsNullOrWhiteSpace(childField.Name))
            {
                return;
            }

            // This mirrors the parent handler: the child's resolved width becomes the fixed width
            // of the same-named parent field.
            var correspondingParentField = _parentLayout.Fields[childField.Name];

            if (Math.Abs(correspondingParentField.CellWidthResolved - childField.CellWidthResolved) > double.Epsilon)
            {
                correspondingParentField.Width = new FieldLength(childField.CellWidthResolved);
            }

            _resizingParent = false;
        }
    }
}
