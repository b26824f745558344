namespace PRIVARA.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using PRIVARA.PhdSql.Tables.Projects;
    using PRIVARA.ViewModels.ViewModels;

    /// <summary>
    /// Converts a Corporate Scenario ID Code to its label in the active project's scenarios.
    /// </summary>
    public class CorpScenarioIdToCorpScenarioLabelConverter : MarkupExtension, IValueConverter
    {
            /// <summary>
            /// Shared instance returned from ProvideValue.
            /// </summary>
            static CorpScenarioIdToCorpScenarioLabelConverter _converter;

            /// <summary>
            /// Static method to implement the singleton pattern.
            /// </summary>
            /// <param name="serviceProvider">The service Provider.</param>
            /// <returns>corpscenarioid to corpscenariolabel converter.</returns>
            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                return _converter ?? (_converter = new CorpScenarioIdToCorpScenarioLabelConverter());
            }

            /// <summary>
            ///     Converts a Corporate Scenario ID Code to the scenario label.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>the label as an object.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The designer gets an empty label, so the view model is not touched there.
                if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                {
                    return string.Empty;
                }

                if (value != null && value is int)
                {
                    // Looks the scenario up in the project properties view model. The Label read
                    // below relies on this lookup returning a scenario for the id.
                    var scenario = ProjectPropertiesViewModel.Instance.GetScenarioById((int)value);
                    return  scenario.Label;
                }

                // Null or a non-int value gives null, which shows as blank text.
                return null;
            }

            /// <summary>
            ///     Converts the back.  Used for binding from GUI to ViewModel.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>backs the convert.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                {
                    return null;
                }

                // Without an active project there is no scenario list to search, so null is
                // returned.
                if (ProjectPropertiesViewModel.Instance.ActiveProject != null && value != null && value is string)
                {
                    for (var i = 0; i < ProjectPropertiesViewModel.Instance.ActiveProject.ScenariosList.Count; i++)
                    {
                        var scenario = ProjectPropertiesViewModel.Instance.ActiveProject.ScenariosList[i];
                        // The match ignores case and surrounding whitespace: " base " matches
                        // "BASE". The first matching scenario wins.
                        if (scenario.Label.Trim().ToUpper() == ((string)value).Trim().ToUpper())
                        {
                            return scenario.CorpScenarioId;
                        }
                    }
                }

                return null;
            }
        }
}
