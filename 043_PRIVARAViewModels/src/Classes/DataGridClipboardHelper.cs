using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.GlobalEditor;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Keeps one shared registry of copy/paste converters for every grid, keyed by presenter and
    /// column name. Entries live until RemoveCustomCellTypeConverters is called for their
    /// presenter.
    /// </summary>
    public static class DataGridClipboardHelper
    {
        #region Clipboard Helper
        /// <summary>
        /// Class to store info about a cell's copy/paste methods
        /// </summary>
        private class CustomCellCopyAction
        {
            public DataPresenterBase Presenter { get; set; }
            public string ColumnName { get; set; }
            public Func<Cell, object> GetCustomDataForClipboardFunction { get; set; }
            public Func<Cell, object, object> GetCustomDataToPasteFunction { get; set; }
        }

        /// <summary>
        /// Store information about cells with custom copy/paste methods
        /// </summary>
        private static List<CustomCellCopyAction> _customCellCopyActions = new List<CustomCellCopyAction>();

        /// <summary>
        /// Determines if this cell has a custom data copy method
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static bool HasCustomCopyAction(this Cell cell)
        {
            // A null cell, an unnamed field or an empty registry all count as having no custom
            // action. The cell's Field is read without a null check.
            if (cell == null || string.IsNullOrEmpty(cell.Field.Name) || !_customCellCopyActions.Any())
            {
                return false;
            }

            // A converter matches only when both the presenter instance and the column name match,
            // so the same column name in another grid is unaffected.
            return _customCellCopyActions.Any(a => a.Presenter == cell.DataPresenter &&
                    a.ColumnName == cell.Field.Name);
        }

        /// <summary>
        /// Get the custom data from this cell that will get stored to the clipboard
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static object GetCustomDataForClipboard(this Cell cell)
        {
            // Null means no converter applies, so callers cannot tell a missing converter from a
            // converter that returned null.
            if (cell == null || string.IsNullOrEmpty(cell.Field.Name) || !_customCellCopyActions.Any())
            {
                return null;
            }

            CustomCellCopyAction cellCopyAction = _customCellCopyActions.FirstOrDefault(a => a.Presenter == cell.DataPresenter &&
                   a.ColumnName == cell.Field.Name);
            if (cellCopyAction == null)
            {
                return null;
            }

            // The stored delegate is called as is. If null was registered for this direction, this
            // call throws.
            return cellCopyAction.GetCustomDataForClipboardFunction(cell);
        }

        /// <summary>
        /// Format data that we are trying to paste into this cell
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="newData"></param>
        /// <returns></returns>
        public static object GetCustomDataToPaste(this Cell cell, object newData)
        {
            // Returns null when no converter is registered for this presenter and column, so the
            // caller must handle the paste itself.
            if (cell == null || string.IsNullOrEmpty(cell.Field.Name) || !_customCellCopyActions.Any())
            {
                return null;
            }

            CustomCellCopyAction cellCopyAction = _customCellCopyActions.FirstOrDefault(a => a.Presenter == cell.DataPresenter &&
                   a.ColumnName == cell.Field.Name);
            if (cellCopyAction == null)
            {
                return null;
            }

            // The converter receives the target cell and the raw clipboard value, and its result
            // is what gets pasted.
            return cellCopyAction.GetCustomDataToPasteFunction(cell, newData);
        }

        /// <summary>
        /// Sets the conversion methods for this cell for copy and paste.  Copy method will copy text to the clipboard and 
        /// paste method will receive data from the clipboard
        /// </summary>
        /// <param name="presenter"></param>
        /// <param name="columnName"></param>
        /// <param name="toClipboardFunction"></param>
        /// <param name="fromClipboardFunction"></param>
        public static void AddCustomCellTypeConverter(DataPresenterBase presenter, string columnName, Func<Cell, object> toClipboardFunction,
            Func<Cell, object, object> fromClipboardFunction)
        {
            // Registration is first-wins. A second call for the same presenter and column is
            // ignored and does not replace the earlier delegates.
            if (_customCellCopyActions.Any(a => a.Presenter == presenter && a.ColumnName == columnName))
            {
                return;
            }

            _customCellCopyActions.Add(new CustomCellCopyAction
            {
                Presenter = presenter,
                ColumnName = columnName,
                GetCustomDataForClipboardFunction = toClipboardFunction,
                GetCustomDataToPasteFunction = fromClipboardFunction
            });
        }

        /// <summary>
        /// Call this when a grid goes away. Otherwise its entries stay in the static list and keep
        /// the presenter referenced.
        /// </summary>
        public static void RemoveCustomCellTypeConverters(DataPresenterBase presenter)
        {
            // The matches are copied with ToList first, because removing items while enumerating
            // the same list would throw.
            var converters = _customCellCopyActions.Where(a => a.Presenter == presenter).ToList();

            foreach (var c in converters)
            {
                _customCellCopyActions.Remove(c);
            }
        }

        /// <summary>
        /// Determines if this cell type is a string value
        /// </summary>
        /// <param name="cellType"></param>
        /// <returns></returns>
        public static bool IsStringType(TypeCode cellType)
        {
            // Object counts as a string type, and GetDataType returns Object both for null values
            // and for values that parse as a TimeSpan.
            return (cellType == TypeCode.String || cellType == TypeCode.Object);
        }

        /// <summary>
        /// Determines if this cell type has a number
        /// </summary>
        /// <param name="cellType"></param>
        /// <returns></returns>
        public static bool IsNumberType(TypeCode cellType)
        {
            // Single, Byte and SByte are not in this list, so float and byte fields are not
            // treated as numbers here.
            switch (cellType)
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                    return true;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Determines if this cell type has an integer value
        /// </summary>
        /// <param name="cellType"></param>
        /// <returns></returns>
        public static bool IsIntegerType(TypeCode cellType)
        {
            // Same integer set as IsNumberType without Decimal and Double. Byte and SByte are
            // excluded here too.
            switch (cellType)
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Determines if this cell type has a date value
        /// </summary>
        /// <param name="cellType"></param>
        /// <returns></returns>
        public static bool IsDateTimeType(TypeCode cellType)
        {
            return cellType == TypeCode.DateTime;
        }

        /// <summary>
        /// Retrieves the value type of this cell
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static TypeCode GetCellDataType(Cell cell)
        {
            // First check the Field DataType or EditAsType
            TypeCode? fieldType = GetCellDataType(cell.Field);

            // Verify that we were able to get a proper field type
            if (fieldType != null)
            {
                // Only a String field with a non-null value is refined by its content. For
                // example, a String column holding "42" reports Int32.
                if (fieldType.Value == TypeCode.String && cell.Value != null)
                {
                    // String types can be too generic so we check the actual data type to provide a better case
                    TypeCode valueType = GetDataType(cell.Value);

                    // Object is rejected here because it stands for null or time-span text, which
                    // gives no better hint than String. Empty and DBNull are never produced by
                    // GetDataType but are guarded anyway.
                    if (valueType != TypeCode.Empty && valueType != TypeCode.Object && valueType != TypeCode.DBNull)
                    {
                        return valueType;
                    }
                }

                return fieldType.Value;
            }

            // Finally, fall back to looking up the data type of the value
            return GetDataType(cell.Value);
        }

        /// <summary>
        /// Gets the value type of this cell field
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static TypeCode? GetCellDataType(Field field)
        {
            // The declared DataType takes priority over EditAsTypeResolved.
            if (field.DataType != null)
            {
                return TypeToTypeCode(field.DataType);
            }

            if (field.EditAsTypeResolved != null)
            {
                return TypeToTypeCode(field.EditAsTypeResolved);
            }

            return null;
        }

        /// <summary>
        /// Convert this type to the TypeCode enum
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static TypeCode TypeToTypeCode(Type t)
        {
            return Type.GetTypeCode(t);
        }

        /// <summary>
        /// Looks up the object type of this value by checking if it can be parsed as a more specific type: Int, Double, TimeSpan, DateTime
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TypeCode GetDataType(object value)
        {
            // Null maps to Object, which GetCellDataType then ignores when refining a String
            // field.
            if (value == null)
            {
                return TypeCode.Object;
            }

            int intValue;
            double doubleValue;
            DateTime dateValue;
            TimeSpan timeValue;

            // Detection works only on the text form of the value, so an actual DateTime whose text
            // fails DateTime.TryParse, or is not after DefaultDate, falls through to String.
            string data = value.ToString();

            if (string.IsNullOrWhiteSpace(data))
            {
                return TypeCode.String;
            }
            // The order of checks matters. "5" is Int32 before it can be Double, and "1.5" is
            // Double before TimeSpan gets a chance. Parsing uses the current culture.
            if (int.TryParse(data, out intValue))
            {
                return TypeCode.Int32;
            }
            if (double.TryParse(data, out doubleValue))
            {
                return TypeCode.Double;
            }
            // Text that parses as a TimeSpan, such as "10:30", is reported as Object, not
            // DateTime, even though DateTime.TryParse would also accept it.
            if (TimeSpan.TryParse(data, out timeValue))
            {
                return TypeCode.Object;
            }
            // A parsed date must be later than the current user's DefaultDate to count as a date.
            // Otherwise it is treated as text.
            if (DateTime.TryParse(data, out dateValue) && dateValue > Common.CurrentUser.DefaultDate)
            {
                return TypeCode.DateTime;
            }

            return TypeCode.String;
        }

        /// <summary>
        /// Checks for valid cell types that are considered copyable and pasteable in a grid.  Returns false for hidden cells
        /// and unbound cells without a label or name.
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static bool IsValidCell(Cell cell)
        {
            if (cell == null)
            {
                return false;
            }

            return IsValidField(cell.Field);
        }

        /// <summary>
        /// Hidden fields are never valid. A visible bound field is always valid. A visible unbound
        /// field with no label text is valid only if it has a Name.
        /// </summary>
        public static bool IsValidField(Field field)
        {
            if (field.VisibilityResolved == Visibility.Visible)
            {
                if (field.BindingType == BindingType.Unbound &&
                    (field.Label == null || string.IsNullOrEmpty(field.Label.ToString())))
                {
                    return !string.IsNullOrEmpty(field.Name);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a list of all the column names of cells that are valid for copy/paste usage
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static List<string> GetColumnNames(this DataRecord record)
        {
            // Returns null rather than an empty list for a null record.
            if (record == null)
            {
                return null;
            }

            // Names come in on-screen column order, not in field definition order.
            return record.Cells.Where(c => IsValidCell(c))
                    .OrderBy(c => c.Field.ActualPosition.Column).Select(c => c.Field.Name).ToList();
        }

        /// <summary>
        /// Returns all cells that are valid for copy/paste usage
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static List<Cell> GetValidCells(this DataRecord record)
        {
            if (record == null)
            {
                return null;
            }

            return record.Cells.Where(c => IsValidCell(c))
                    .OrderBy(c => c.Field.ActualPosition.Column).ToList();
        }        

        /// <summary>
        /// Extracts a number from a string.  Goes from first valid number character to the last (stops at '-' or a second '.' if already past, or any other character once numbers are found)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double ExtractNumberInString(string data)
        {
            // Null, empty or blank text gives 0, the same as text with no digits, so callers
            // cannot tell "no number" from zero.
            if (string.IsNullOrWhiteSpace(data))
            {
                return 0.0d;
            }

            bool foundNumber = false;
            bool foundDecimal = false;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                char c = data[i];

                // A '.' is kept only once, only after a digit has been seen, and only when a digit
                // follows it. For example, "ab.5" gives 5 and "v1.2.3" gives 1.2.
                if (c == '.')
                {
                    if (foundDecimal)
                    {
                        break;
                    }

                    // A point before any digit is skipped and scanning continues.
                    if (foundNumber && i + 1 < data.Length && char.IsNumber(data[i + 1]))
                    {
                        foundDecimal = true;
                        sb.Append(c);
                    }
                }
                else if (c == '-')
                {
                    // A '-' is kept only before the first digit and only when a digit follows it.
                    // For example, "x-3kg" gives -3, and "12-5" stops at the dash and gives 12.
                    if (!foundNumber)
                    {
                        if (i + 1 < data.Length && char.IsNumber(data[i + 1]))
                        {
                            sb.Append(c);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (char.IsNumber(c))
                {
                    sb.Append(c);

                    if (!foundNumber)
                    {
                        foundNumber = true;
                    }
                }
                else if (foundNumber)
                {
                    break;
                }
            }

            double numberFound = 0.0d;

            string val = sb.ToString();

            // Several dashes before the digits, as in "--5", build "--5". That fails to parse and
            // returns 0.
            if (string.IsNullOrEmpty(val) || !double.TryParse(val, out numberFound))
            {
                return 0.0d;
            }

            return numberFound;
        }
        #endregion
    }
}
