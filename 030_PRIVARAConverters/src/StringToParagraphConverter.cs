using System;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using PRIVARA.Resources;
using System.Windows;
using System.Globalization;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Wraps a bound string in a paragraph for rich text display.
    /// </summary>
    public class StringToParagraphConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Not used by Convert, which builds a new paragraph for every conversion.
        /// </summary>
        private Paragraph myParagraph = new Paragraph();
        //static property
        private static StringToParagraphConverter _converter = null;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        static Random randomAngle = new Random();

        //provide value
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new StringToParagraphConverter();
            }
            return _converter;
        }

        #region IValueConverter Members
        #region Convert
        /// <summary>
        /// Returns a value from the object that binds to this control
        /// </summary>
        /// <param name="value">default object</param>
        /// <param name="targetType">Type of the value (could be interface, generic or class</param>
        /// <param name="parameter">Parameter (this is set in declaration of the converter within the control that binds to this component)</param>
        /// <param name="culture">Culture (language, region specific , e.g. en-US</param>
        /// <returns></returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws for a non-string value; a null value gives a run with no text.
            Run section = new Run((string) value);
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(section);
            return paragraph;
        }
        #endregion

        #region ConvertBack
        /// <summary>
        /// Converts a changed value back to the input datatype the control uses
        /// </summary>
        /// <param name="value">the value that needs to be converted</param>
        /// <param name="targetType">unused datatype of the element</param>
        /// <param name="parameter">unused parameter, see Convert</param>
        /// <param name="culture">unused culture, see Convert</param>
        /// <returns></returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits are never written back; the source keeps its value.
            return null;
        }
        #endregion
        #endregion
    }
}
