/*
 * Declares three string attached properties, for a corp static variable id, a label and a corp id
 * code id, each defaulting to empty. Extension methods set and read them on any DependencyObject.
 */
using System.Windows;
namespace PRIVARA.Controls
{


    public static class StaticVarEx
    {



        public static readonly DependencyProperty CorpStaticVariableIdProperty =
            DependencyProperty.RegisterAttached("CorpStaticVariableId", typeof(string),
                typeof(StaticVarEx), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.RegisterAttached("Label", typeof(string),
                typeof(StaticVarEx), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// This is separate from IdCodesEx.CorpIdCodeIdProperty because each is registered under
        /// its own owner, so setting one leaves the other unchanged.
        /// </summary>
        public static readonly DependencyProperty CorpIdCodeIdProperty =
            DependencyProperty.RegisterAttached("CorpIdCodeId", typeof(string),
                typeof(StaticVarEx), new UIPropertyMetadata(string.Empty));


        public static void SetCorpStaticVariableId(this DependencyObject obj, string value)
        {
            obj.SetValue(CorpStaticVariableIdProperty, value);
        }
        public static void SetCorpIdCodeId(this DependencyObject obj, string value)
        {
            obj.SetValue(CorpIdCodeIdProperty, value);
        }


        public static void SetLabel(this DependencyObject obj, string value)
        {
            obj.SetValue(LabelProperty, value);
        }

        /// <summary>
        /// The getters return the stored value as text, which is the empty default when nothing has
        /// been set.
        /// </summary>
        public static string Label(this DependencyObject obj)
        {
            return obj.GetValue(LabelProperty).ToString();
        }

        public static string CorpStaticVariableId(this DependencyObject obj)
        {
            return obj.GetValue(CorpStaticVariableIdProperty).ToString();
        }

        public static string CorpIdCodeId(this DependencyObject obj)
        {
            return obj.GetValue(CorpIdCodeIdProperty).ToString();
        }
    }
}
