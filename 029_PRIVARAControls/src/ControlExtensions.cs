using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Small helpers of the controls: text formatting and finding elements in the visual tree.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// The format string with the arguments filled in, for the current culture.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// The text as a name is stored: without leading or trailing blanks and with each run of
        /// blanks inside it made one space. Null stays null.
        /// </summary>
        public static string ToSysName(this string text)
        {
            return text == null ? null : Regex.Replace(text.Trim(), @"\s+", " ");
        }

        public static bool NullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool IsTypeOf<T>(this object obj)
        {
            return obj is T;
        }

        /// <summary>
        /// The first element of the type below the element in the visual tree, searched breadth first.
        /// </summary>
        public static T GetDescendantByType<T>(this DependencyObject element) where T : DependencyObject
        {
            var pending = new Queue<DependencyObject>(VisualChildren(element));
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                if (current is T found)
                {
                    return found;
                }

                foreach (DependencyObject child in VisualChildren(current))
                {
                    pending.Enqueue(child);
                }
            }

            return null;
        }

        /// <summary>
        /// The first direct visual child of the type.
        /// </summary>
        public static T GetDirectDescendantByType<T>(this DependencyObject element) where T : DependencyObject
        {
            return VisualChildren(element).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The direct visual children of the type.
        /// </summary>
        public static IList<T> GetDirectDescendantsByType<T>(this DependencyObject element) where T : DependencyObject
        {
            return VisualChildren(element).OfType<T>().ToList();
        }

        private static IEnumerable<DependencyObject> VisualChildren(DependencyObject element)
        {
            if (!(element is Visual) && !(element is System.Windows.Media.Media3D.Visual3D))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(element, i);
            }
        }
    }
}
