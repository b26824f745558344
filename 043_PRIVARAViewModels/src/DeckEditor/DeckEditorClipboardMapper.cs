using System;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.DeckEditor
{
    /// <summary>
    /// Maps pasted spreadsheet cells onto segment clipboard data, accepting "ECL" text for end date
    /// and length.
    /// </summary>
    public class DeckEditorClipboardMapper : ClipboardExcelMapper<SegmentClipboardData>
    {
        #region - [Event Handling]

        /// <summary>
        /// Gets whether or not the specified property name can be set using the
        /// cell value. This is mainly because odd/hipster Excel users may prefer
        /// the label "ECL" over the integer -1.
        /// </summary>
        /// <param name="propertyName">Name of the property to try setting.</param>
        /// <param name="cell">Value of the cell to try to pass.</param>
        /// <returns>True if the value of the cell can be used to set the current
        /// property name, otherwise false.</returns>
        protected override bool GetPropertyMatch(string propertyName, string cell)
        {
            bool canMap = true;
            switch (propertyName)
            {
                case "AdjustedValue":
                    // AdjustedValue property requires a double value.
                    double dResult;
                    // Parsing uses the current culture, so decimal and date formats follow the
                    // user's regional settings.
                    if (!double.TryParse(cell, out dResult))
                    {
                        canMap = false;
                    }
                    break;
                case "StartDate":
                    // StartDate property requires a date-time value.
                    DateTime dateResult;
                    if (!DateTime.TryParse(cell, out dateResult))
                    {
                        canMap = false;
                    }
                    break;
                case "EndDate":
                    // EndDate property requires a date-time value or the word "ECL"
                    if (!DateTime.TryParse(cell, out dateResult) && !cell.ToLower().Contains("ecl"))
                    {
                        canMap = false;
                    }
                    break;
                case "Length":
                    // Length property requires an integer value or the word "ECL" which
                    // is be equivalent to -1.
                    int iResult;
                    if (!int.TryParse(cell, out iResult) && !cell.ToLower().Contains("ecl"))
                    {
                        canMap = false;
                    }
                    break;
            }

            return canMap;
        }

        /// <summary>
        /// Sets the specified property name to the value of the specified cell.
        /// </summary>
        /// <param name="propertyName">Name of the property which matches one of the
        /// spreadsheet data mapped properties.</param>
        /// <param name="cell">Value of the cell which may be set to the property.</param>
        /// <param name="mappingObject">Data mapping object containing the property to set
        /// with the cell value.</param>
        protected override void SetPropertyValue(string propertyName, string cell, SegmentClipboardData mappingObject)
        {
            switch (propertyName)
            {
                case "AdjustedValue":
                    // AdjustedValue requires a double value.
                    double dResult;
                    if (double.TryParse(cell, out dResult))
                    {
                        mappingObject.SegmentValue = dResult;
                    }
                    else
                    {
                        // A failed parse sets the flag rather than throwing, so one bad cell does
                        // not abort the paste.
                        mappingObject.ParseError = true;
                    }
                    break;
                case "StartDate":
                    // StartDate requires a date-time value.
                    DateTime dateResult;
                    if (DateTime.TryParse(cell, out dateResult))
                    {
                        mappingObject.StartDate = dateResult;
                    }
                    else
                    {
                        mappingObject.ParseError = true;
                    }
                    break;
                case "EndDate":
                    // EndDate property requires a date-time value or the word "ECL"
                    if (DateTime.TryParse(cell, out dateResult))
                    {
                        mappingObject.EndDate = dateResult;
                    }
                    else if (cell.ToLower().Contains("ecl"))
                    {
                        // The end date is left unchanged when ECL is chosen.
                        mappingObject.IsEcl = true;
                    }
                    else
                    {
                        mappingObject.ParseError = true;
                    }
                    break;
                case "Length":
                    // Length property requires an integer value or the word "ECL" which
                    // is be equivalent to -1.
                    int iResult;
                    if (int.TryParse(cell, out iResult))
                    {
                        mappingObject.Length = iResult;
                        // An explicit -1 means ECL; any other integer clears IsEcl, even if the
                        // end date cell set it earlier.
                        mappingObject.IsEcl = (iResult == -1);
                    }
                    else if (cell.ToLower().Contains("ecl"))
                    {
                        // Length is left unchanged when the text form of ECL is used.
                        mappingObject.IsEcl = true;
                    }
                    else
                    {
                        mappingObject.ParseError = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Create a new instance of the data mapping object from which the properties
        /// are being derived.
        /// </summary>
        /// <returns>Data mapping object to map with.</returns>
        protected override SegmentClipboardData CreateNewObject()
        {
            return new SegmentClipboardData();
        }

        #endregion
    }
}
