/*
 * Declares three string attached properties for case, case entry and corp id code identifiers,
 * each defaulting to an empty string, plus extension methods to set and read them. FieldTextBox
 * reads CorpIdCodeId to decide whether to check its content for a read-only code entry.
 */
using PRIVARA.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public static class IdCodesEx
    {


        public static readonly DependencyProperty CaseCaseIdProperty =
            DependencyProperty.RegisterAttached("CaseCaseId", typeof(string),
                typeof(IdCodesEx), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty CaseIdCodeEntryIdProperty =
            DependencyProperty.RegisterAttached("CaseIdCodeEntryId", typeof(string),
                typeof(IdCodesEx), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// This is a separate property from StaticVarEx's CorpIdCodeIdProperty of the same name,
        /// because each is registered under its own owner type.
        /// </summary>
        public static readonly DependencyProperty CorpIdCodeIdProperty =
            DependencyProperty.RegisterAttached("CorpIdCodeId", typeof(string),
                typeof(IdCodesEx), new UIPropertyMetadata(string.Empty));


        public static void SetCaseCaseId(this DependencyObject obj, string value)
        {
            obj.SetValue(CaseCaseIdProperty, value);
        }
        public static void SetCorpIdCodeId(this DependencyObject obj, string value)
        {
            obj.SetValue(CorpIdCodeIdProperty, value);
        }


        public static void SetCaseIdCodeEntryId(this DependencyObject obj, string value)
        {
            obj.SetValue(CaseIdCodeEntryIdProperty, value);
        }

        /// <summary>
        /// The getters return the stored value as text. An unset property gives the empty default.
        /// </summary>
        public static string CaseIdCodeEntryId(this DependencyObject obj)
        {
            return obj.GetValue(CaseIdCodeEntryIdProperty).ToString();
        }

        public static string CaseCaseId(this DependencyObject obj)
        {
            return obj.GetValue(CaseCaseIdProperty).ToString();
        }

        public static string CorpIdCodeId(this DependencyObject obj)
        {
            return obj.GetValue(CorpIdCodeIdProperty).ToString();
        }
    }
}
