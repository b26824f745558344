namespace PRIVARA.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using PRIVARA.ViewModels;

        /// <summary>
        /// Converts a Corporate Model ID Code to an index in the Corporate Model View Model Collection.
        /// </summary>
        public class CorpModelDeckIdToCorpModelDeckIndexConverter : MarkupExtension, IValueConverter
        {
            /// <summary>
            /// Shared instance returned from ProvideValue for every XAML use.
            /// </summary>
            private static CorpModelDeckIdToCorpModelDeckIndexConverter _converter;

            /// <summary>
            /// Static method to implement the singleton pattern.
            /// </summary>
            /// <param name="serviceProvider">The service Provider.</param>
            /// <returns>IValueConverter</returns>
            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                if (_converter == null)
                {
                    _converter = new CorpModelDeckIdToCorpModelDeckIndexConverter();
                }

                return _converter;
            }

            /// <summary>
            /// Converts a Corporate Model ID Code to an index in the Corporate Model View Model Collection.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>as object.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // In the designer, index 0 is returned without touching the ModelDeckViewModel
                // singleton.
                if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                {
                    return 0;
                }

                // Null, a non-int value, or an id missing from WorkList all fall through to 0, so
                // they select the first deck rather than nothing.
                if (value != null && value is int)
                {
                    for (var i = 0; i < ModelDeckViewModel.Instance.WorkList.Count; i++)
                    {
                        // With duplicate ids, the first match wins.
                        if (ModelDeckViewModel.Instance.WorkList[i].ModelDeckId == (int)value)
                        {
                            return i;
                        }
                    }
                }

                return 0;
            }

            /// <summary>
            /// Converts the back.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>converted back string.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                {
                    return null;
                }

                // Only negatives are filtered here. An index at or past WorkList.Count reaches the
                // indexer, which throws ArgumentOutOfRangeException.
                if (value != null && value is int && (int)value >= 0)
                {
                    return ModelDeckViewModel.Instance.WorkList[(int)value].ModelDeckId;
                }

                return null;
            }
        }
}
