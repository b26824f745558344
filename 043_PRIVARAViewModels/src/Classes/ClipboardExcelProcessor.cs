/*
 * Reads tab-separated text from the clipboard, as a spreadsheet copy produces, into rows of cell
 * strings, then cleans those rows in place. ParseClipboardExcelData splits the text into lines on
 * CRLF and each line into cells on tabs. It then passes the grid to CleanClipboardData, which runs
 * every cell through CleanCell and drops rows left blank. Cleaning turns blank cells into empty
 * strings, keeps numbers as pasted, and rewrites dates to the first of their month using
 * DateTimeFormatString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PRIVARA.ViewModels.Classes
{
  public class ClipboardExcelProcessor
  {
    private const string DefaultDateTimeFormatString = "MM/dd/yyyy";

    public ClipboardExcelProcessor()
    {
      DateTimeFormatString = DefaultDateTimeFormatString;
    }

    public string DateTimeFormatString { get; set; }

    public List<List<string>> ParseClipboardExcelData()
    {
      var pastedRows = new List<List<string>>();

      if (!Clipboard.ContainsText()) return pastedRows;

      // Text ending in a line break leaves an empty final entry. Empty clipboard text splits into
      // one empty entry, which the removal below also clears, so the method returns no rows.
      var pastedData = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();

      // remove the last item of this list because it will always be an empty string
      if (string.IsNullOrWhiteSpace(pastedData[pastedData.Count - 1]))
        pastedData.RemoveAt(pastedData.Count - 1);

      foreach (var pastedRow in pastedData)
      {
        var excelRow = new List<string>();
        var pastedCells = pastedRow.Split('\t');
        excelRow.AddRange(pastedCells);
        pastedRows.Add(excelRow);
      }
      CleanClipboardData(pastedRows);
      return pastedRows;
    }

    public void CleanClipboardData(List<List<string>> data)
    {
      if (data == null || data.Count == 0)
        return;

      // has to be looped this way because it's iterating backwards from the end of the list, removing empty rows
      for (var currentRowIndex = data.Count - 1; currentRowIndex >= 0; currentRowIndex--)
      {
        var row = data[currentRowIndex];

        CleanRow(row);

        if (RowIsEmpty(row))
          data.RemoveAt(currentRowIndex);
      }
    }

    private void CleanRow(IList<string> row)
    {
      if (row == null || row.Count == 0)
        return;

      var rowLength = row.Count;
      for (var currentCellIndex = 0; currentCellIndex < rowLength; currentCellIndex++)
        row[currentCellIndex] = CleanCell(row[currentCellIndex]);
    }

    private string CleanCell(string cell)
    {
      if (string.IsNullOrWhiteSpace(cell))
        return string.Empty;

      // Numbers are checked before dates, so a value that parses as both stays exactly as pasted.
      if (double.TryParse(cell, out var maybeANumber))
        return cell;

      if (DateTime.TryParse(cell, out var maybeADate))
      {
        // Day and time are dropped, so every date in the same month formats to the same string.
        var firstOfTheMonthDate = new DateTime(maybeADate.Year, maybeADate.Month, 1);
        return firstOfTheMonthDate.ToString(DateTimeFormatString);
      }

      return cell;
    }

    private bool RowIsEmpty(ICollection<string> row)
    {
      if (row == null || row.Count == 0)
        return true;

      return row.All(string.IsNullOrWhiteSpace);
    }
  }
}
