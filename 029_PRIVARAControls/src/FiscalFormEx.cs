/*
 * Defines two attached properties, a string ModelTemplateId that defaults to empty and an int
 * QualifierTypeId that defaults to 0, with extension methods to set and read them on any
 * DependencyObject.
 */
using System.Windows;


namespace PRIVARA.Controls
{


    public static class FiscalFormEx
    {

        public static readonly DependencyProperty ModelTemplateIdProperty =
            DependencyProperty.RegisterAttached("ModelTemplateId", typeof(string),
                typeof(FiscalFormEx), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty QualifierTypeIdProperty =
            DependencyProperty.RegisterAttached("QualifierTypeId", typeof(int),
                typeof(FiscalFormEx), new UIPropertyMetadata(0));

        public static void SetModelTemplateId(this DependencyObject obj, string value)
        {
            obj.SetValue(ModelTemplateIdProperty, value);
        }
        public static string ModelTemplateId(this DependencyObject obj)
        {
            // Returns null, rather than throwing, when the stored value is null.
            return obj.GetValue(ModelTemplateIdProperty)?.ToString();
        }

        public static void SetQualifierTypeId(this DependencyObject obj, int value)
        {
            obj.SetValue(QualifierTypeIdProperty, value);
        }
        public static int QualifierTypeId(this DependencyObject obj)
        {
            // Converts the value to text and parses it back. If parsing fails, TryParse leaves
            // result at 0.
            int.TryParse(obj.GetValue(QualifierTypeIdProperty).ToString(), out var result);
            return result;
        }
    }
}
