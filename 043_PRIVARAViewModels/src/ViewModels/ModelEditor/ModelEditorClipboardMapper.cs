/*
 * Turns clipboard text cells into ModelSegmentData objects through the ClipboardExcelMapper base.
 * GetPropertyMatch tests whether a cell fits a property, SetPropertyValue parses it into the
 * target object, and CreateNewObject supplies that object. Three properties are handled: adjusted
 * value as a double, start date, and length as an integer or text containing "ecl"; any other
 * property name matches and is ignored. ModelSegmentData starts with marker values so its Has…
 * properties can tell which fields were filled.
 */
using System;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ViewModels.ModelEditor
{
    public class ModelEditorClipboardMapper : ClipboardExcelMapper<ModelSegmentData>
    {
        #region Public Methods

        protected override bool GetPropertyMatch(string propertyName, string cell)
        {
            // Starts true, so a property name not listed below always matches.
            bool valid = true;
            switch (propertyName)
            {
                case ModelSegmentData.ValuePropertyName:
                    // Does this cell contain the default adjusted value?  Return false if it is not a double.
                    double tmpValue;
                    if (!double.TryParse(cell, out tmpValue))
                        valid = false;
                    break;
                case ModelSegmentData.StartDatePropertyName:
                    // Does this cell contain the expected adjusted start date?  Return false if it is not a date.
                    DateTime tmpDate;
                    if (!DateTime.TryParse(cell, out tmpDate))
                        valid = false;
                    break;
                case ModelSegmentData.LengthPropertyName:
                    // Does this cell contain a number or ECL?  Return false if it is neither. 
                    int tmpLength;
                    // Case-insensitive: "ECL" and "5" both match, "abc" does not.
                    if (!int.TryParse(cell, out tmpLength) && !(cell.ToLower().Contains(ModelSegmentData.EclString)))
                        valid = false;
                    break;
            }
            return valid;
        }

        /// <summary>
        /// A bad cell sets ParseError instead of throwing, and fields set from earlier cells are
        /// kept.
        /// </summary>
        protected override void SetPropertyValue(string propertyName, string cell, ModelSegmentData mappingObject)
        {
            switch (propertyName)
            {
                case ModelSegmentData.ValuePropertyName:
                    double tmpValue;
                    if (double.TryParse(cell, out tmpValue))
                        mappingObject.SegmentValue = tmpValue;
                    else
                        mappingObject.ParseError = true;
                    break;
                case ModelSegmentData.StartDatePropertyName:
                    DateTime tmpDate;
                    if (DateTime.TryParse(cell, out tmpDate))
                        mappingObject.StartDate = tmpDate;
                    else
                        mappingObject.ParseError = true;
                    break;
                case ModelSegmentData.LengthPropertyName:
                    int tmpLength;
                    if (int.TryParse(cell, out tmpLength))
                    {
                        mappingObject.Length = tmpLength;
                        // A numeric -1 also counts as ECL: "-1" gives Length -1 with IsEcl true,
                        // and "12" gives IsEcl false.
                        mappingObject.IsEcl = tmpLength == ModelSegmentData.EclLength;
                    }
                    else if (cell.ToLower().Contains(ModelSegmentData.EclString))
                    {
                        // Length stays at InvalidLength (-2) here, so HasLength is false for a
                        // text "ECL" cell.
                        mappingObject.IsEcl = true;
                    }
                    else
                    {
                        mappingObject.ParseError = true;
                    }
                    break;
            }
        }
        protected override ModelSegmentData CreateNewObject()
        {
            return new ModelSegmentData();
        }

        #endregion

    }

    public class ModelSegmentData : Interfaces.IParseResult
    {
        #region Constants

        public const string ValuePropertyName = "AdjustedValue";
        public const string StartDatePropertyName = "StartDate";
        public const string LengthPropertyName = "Length";
        public const string EclString = "ecl";
        public const int EclLength = -1;
        /// <summary>
        /// Equal to default(DateTime), so HasStartDate is false until a date is parsed without the
        /// constructor setting StartDate.
        /// </summary>
        private static readonly DateTime InvalidStartDate = DateTime.MinValue;
        private static readonly DateTime InvalidEndDate = DateTime.MinValue;
        /// <summary>
        /// Kept apart from EclLength (-1) so an ECL length still counts as present.
        /// </summary>
        private const int InvalidLength = -2;
        private const double InvalidSegmentValue = -1.00;

        #endregion

        #region Constructor

        public ModelSegmentData()
        {
            Length = InvalidLength;
            SegmentValue = InvalidSegmentValue;
        }

        #endregion

        #region Correlation Scenario Mapping

        public double SegmentValue { get; set; }

        public DateTime StartDate { get; set; }

        public int Length { get; set; }

        #endregion

        #region Paste From Clipboard Mapping

        public bool ParseError { get; set; }

        public bool IsEcl { get; set; }

        public bool HasSegmentValue
        {
            // Any negative value counts as missing, not just -1: a parsed -3.5 gives false.
            get { return SegmentValue >= 0; }
        }
        public bool HasLength
        {
            get { return Length != InvalidLength; }
        }

        public bool HasStartDate
        {
            get { return StartDate != InvalidStartDate; }
        }

        #endregion
    }
}
