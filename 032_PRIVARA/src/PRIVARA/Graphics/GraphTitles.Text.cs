using System;

namespace PRIVARA.Graphics
{
    public partial class GraphTitles
    {
        /// <summary>
        /// Puts a bottom title whose value is already formatted text; an empty label shows the
        /// text alone. Units are added when <paramref name="unitsID"/> is set.
        /// </summary>
        private void FormatBottomTitle(ref String[,] titlesArray, ref Int32 rowIndex, Int32 columnIndex, String label, String text, Double scaleFactor, Int32 unitsID)
        {
            if (rowIndex >= TitlesRowNumber)
            {
                return;
            }

            string title = string.IsNullOrEmpty(label) ? text : label + LabelSeparator + text;
            if (unitsID > 0)
            {
                title += " " + UnitsCls.GetUnits(scaleFactor, unitsID);
            }

            titlesArray[rowIndex, columnIndex] = title;
            rowIndex += 1;
        }
    }
}
