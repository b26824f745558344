using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIVARA.Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// The nearest parent of the element (visual, or logical where there is no visual one) that
        /// is of the type or implements it; null when there is none.
        /// </summary>
        public static DependencyObject FindAncestor(Type type, DependencyObject element)
        {
            DependencyObject parent = element;
            while ((parent = (parent is Visual ? VisualTreeHelper.GetParent(parent) : null) ?? LogicalTreeHelper.GetParent(parent)) != null)
            {
                if (type.IsInstanceOfType(parent))
                    return parent;
            }
            return null;
        }

        /// <summary>
        /// The first data binding set on the element, or null for an element without one.
        /// </summary>
        public static BindingExpression GetBindingExpression(object element)
        {
            if (!(element is DependencyObject dependencyObject))
                return null;

            LocalValueEnumerator values = dependencyObject.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                BindingExpression expression = BindingOperations.GetBindingExpression(dependencyObject, values.Current.Property);
                if (expression != null)
                    return expression;
            }
            return null;
        }
    }
}
