/*
 * Shows a graph id in bold when the current case's graph list holds a graph with that id, and in
 * normal weight otherwise. Every conversion reads the CurrentCaseClass singleton. ConvertBack
 * throws, so only one-way bindings can use this converter.
 */
using System.Globalization;
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Linq;
using System.Windows;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Converters {
    public partial class SearchableViewToFontWeightConverter : MarkupExtension, IValueConverter {
        private static SearchableViewToFontWeightConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            return _converter ?? (_converter = new SearchableViewToFontWeightConverter());
        }

        /// <summary>
        /// Returns the list position of the first graph whose GraphId equals pGi, or -1 when none
        /// does. For example, graph ids 5, 9, 12 with pGi 9 give 1. The query is enumerated twice,
        /// once by Any and once by ToList.
        /// </summary>
        private int ControlIdFromGraphId(int pGi)
        {
            var result = -1;
            var query = CurrentCaseClass.CurrentCaseClassInstance.Graph.GraphList.Where(x => x.GraphId == pGi);
            if(query.Any())
            {
                var curGraph = query.ToList()[0];
                result = CurrentCaseClass.CurrentCaseClassInstance.Graph.GraphList.IndexOf(curGraph);
            }
            
            return result;
        }

        /// <summary>
        /// A graph id that the current case's graph list holds shows bold; anything else normal.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A non-int value skips the lookup and gives Normal.
            return value is int graphId && ControlIdFromGraphId(graphId) >= 0 ? FontWeights.Bold : FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
