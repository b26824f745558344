/*
 * Defines the attached ResizeDirection property, which defaults to None and marks which edge or
 * corner an element stands for. RectangleResizeWindowBehavior reads it to pick the resize command
 * and the cursor.
 */
using System.Windows;

namespace PRIVARA.Behaviors.Window
{
    public class ResizeDirectionHelper
    {
        public static readonly DependencyProperty ResizeDirectionProperty = DependencyProperty.RegisterAttached("ResizeDirection", typeof(ResizeDirection), typeof(ResizeDirectionHelper), new PropertyMetadata(ResizeDirection.None));

        public static void SetResizeDirection(UIElement element, ResizeDirection value)
        {
            element.SetValue(ResizeDirectionProperty, value);
        }

        public static ResizeDirection GetResizeDirection(UIElement element)
        {
            return (ResizeDirection)element.GetValue(ResizeDirectionProperty);
        }
    }
}
