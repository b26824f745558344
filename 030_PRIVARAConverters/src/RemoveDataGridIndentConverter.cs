/*
 * Produces a left margin for a grid record that grows with how deeply it is nested. Convert reads
 * the base indent from the parameter and hands the record to GetRecordIndent, which recurses up
 * through parent records adding a share of the indent per level. Root records get no indent, and
 * non-records or a zero or missing parameter give a zero margin.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Windows;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    public class RemoveDataGridIndentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int indent = 0;

            if (value is Record record)
            {
                // The parameter is read as text, so both "20" and a boxed 20 work; unparseable
                // parameters leave the indent at zero.
                if (parameter != null && int.TryParse(parameter.ToString(), out int parameterIndent))
                {
                    indent = parameterIndent;
                }

                if (indent != 0)
                {
                    // Example with indent 20: a data record without an expander, whose parent at
                    // depth 1 has one and whose grandparent is a root, gets 0 + 10 + 20 = 30.
                    indent = GetRecordIndent(record, indent, true);
                }
            }

            return new Thickness(indent, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sums one contribution per level from the record up to its root; isRoot is true only for
        /// the record the margin is for, which gets the full indent where intermediate levels with
        /// an expander get half.
        /// </summary>
        private int GetRecordIndent(Record record, int indent, bool isRoot)
        {
            if (record == null)
            {
                return 0;
            }

            if (record is HeaderRecord headerRecord)
            {
                // A header record is measured by the record it is attached to; a detached header
                // gets no indent.
                record = headerRecord.AttachedToRecord;

                if (record == null)
                {
                    return 0;
                }
            }

            if (record.NestingDepth == 0)
            {
                // Root records don't have any additional indent
                return 0;
            }

            // The recursion ends at a null parent or at a record with nesting depth 0.
            int totalIndent = GetRecordIndent(record.ParentRecord, indent, false);    // Get our indent for the parent record

            if (record.ExpansionIndicatorVisibility != Visibility.Collapsed)
            {
                // If this record has an expansion indicator then add an additional indent for this record
                if (isRoot)
                {
                    totalIndent += indent;
                }
                else
                {
                    // Integer division: an indent of 25 adds 12 for each expandable ancestor.
                    totalIndent += indent / 2;
                }
            }
            else if (record.RecordType == RecordType.DataRecord)
            {
                // Data records require additional indent. Summary records don't.
                totalIndent += indent;
            }

            return totalIndent;
        }
    }
}
