/*
 * Defines an attached property named Content that can hold any object on any UIElement.
 */
using System.Windows;

namespace PRIVARA.UiCore.Extensions
{
    public class ContentInjector
    {
        /// <summary>
        /// Registered without metadata, so its default value is null and changes trigger no
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
           DependencyProperty.RegisterAttached("Content",
                                               typeof(object),
                                               typeof(ContentInjector));

        private const string ContentControlName = "ContentTarget";

        public static void SetContent(UIElement element, object value)
        {
		    element.SetValue(ContentProperty, value);
        }

        public static object GetContent(UIElement element)
        {
		    return element.GetValue(ContentProperty);
        }
    }
}
