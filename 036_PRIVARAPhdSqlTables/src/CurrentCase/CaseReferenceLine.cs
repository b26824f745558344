/*
 * Holds one reference line of a case: its line type, x-axis style, indicator and visibility flags,
 * record status and two value lists, which CaseReferenceLines fills with two numbers each when
 * reading.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class CaseReferenceLine
    {
        public int caseId { get; set; }
        public ReferenceLineType LineType { get; set; }
        public RTXAxisStyleEnum XAxisType { get; set; }
        public Boolean DrawLineIndicator { get; set; }
        List<Double> xValues;
        public List<Double> XValues
        {
            get { return xValues; } 
            // Internal setters stop outside code from replacing the lists, but it can still add to
            // or change their contents.
            internal set { xValues = value; }            
        }
        List<double> yValues;
        public List<Double> YValues
        {
            get { return yValues; }
            internal set { yValues = value; }
        }
        public Boolean IsVisible { get; set; }
        public RecordStatus Status { get; set; }

        
        public CaseReferenceLine()
        {
            // Defaults are Quarter and MonthsOfs, with no indicator and hidden, until set from the
            // database.
            this.LineType = PRIVARA.Common.ReferenceLineType.Quarter;
            this.XAxisType = PRIVARA.Common.RTXAxisStyleEnum.MonthsOfs;
            this.DrawLineIndicator = false;
            this.XValues = new List<double>();
            this.YValues = new List<double>();
            this.IsVisible = false;
        }
        
    }
}
