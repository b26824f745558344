using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels.Classes {
    /// <summary>
    /// Contains all of the Values for a single cell being copied
    /// </summary>
    public struct DataGridClipboardCellData {
        /// <summary>
        /// When built from a grid cell, ColumnIndex is the field's index and ColumnDisplayIndex is
        /// its on-screen column position. When built from pasted text, both hold the value's
        /// position within its row.
        /// </summary>
        public int ColumnIndex;
        public int ColumnDisplayIndex;
        public string ColumnName;
        public string ColumnLabel;
        public object CellValue;
        public TypeCode DataType;

        /// <summary>
        /// Contains the start of some default date formats
        /// </summary>
        public static string[] DefaultDateFormats = new string[] {
            // M/D/N, with zero padding on MM, and variable length on M
            "M/dd/yyyy", "M/d/yyyy", "MM/dd/yyyy", "MM/d/yyyy",
            // MM/DD/YY, with zero padding on MM and DD, and variable length on M and D
            "MM/dd/yy", "MM/d/yy", "M/dd/yy", "M/d/yy",
            // MON-Y, MON Y, MON-YYYY, MON YYYY
            "MMM-y", "MMM y", "MMM-yyyy", "MMM yyyy",
            // M-Y, MM-Y, M-YYYY, MM-YYYY
            "M-y", "MM-y", "M-yyyy", "MM-yyyy",
            // M/Y, MM/Y, M/YYYY, MM/YYYY
            "M/y", "MM/y", "M/yyyy", "MM/yyyy",
            "yyyy-MM-dd",
            // D/M/N, with zero padding on MM and DD, and variable length on M and D
            "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy",
            // DD/MM/YY, with zero padding on MM and DD, and variable length on M and D
            "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy"
       };

        #region Constructor Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridClipboardCellData"/> struct.
        /// Initialization method for copying data off the DataGrid to another location
        /// </summary>
        /// <param name="cell">Cell with the data to load into the clipboard data</param>
        public DataGridClipboardCellData(Cell cell) {
            // This constructor captures one grid cell for copying. The type code is recorded
            // before the value is converted to text.
            this.ColumnIndex = cell.Field.Index;
            this.ColumnDisplayIndex = cell.Field.ActualPosition.Column;
            this.ColumnName = cell.Field.Name;
            // Label is an object, so only a string label is kept. Any other label becomes empty,
            // and header output then falls back to ColumnName.
            this.ColumnLabel = cell.Field.Label is string ? (string)cell.Field.Label : string.Empty;
            this.DataType = DataGridClipboardHelper.GetCellDataType(cell);
            // A custom copy action takes priority over the link-date and TimeSpan conversions
            // below.
            if(DataGridClipboardHelper.HasCustomCopyAction(cell)) {
                this.CellValue = DataGridClipboardHelper.GetCustomDataForClipboard(cell);
            } else if(cell.Field.DataType == typeof(CorpLinkDateCl) && cell.Value is CorpLinkDateCl) {
                this.CellValue = CorpLinkDateCl.GetLinkDateString((CorpLinkDateCl)cell.Value);
            } else if(cell.Field.DataType == typeof(TimeSpan) && cell.Value != null && cell.Value != DBNull.Value) {
                // A TimeSpan is stored as its text form. Null and DBNull fall through to the raw
                // value so that IsEmpty still detects them.
                this.CellValue = cell.Value.ToString();
            } else {
                this.CellValue = cell.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridClipboardCellData"/> struct.
        /// Initialization method for a value parsed from the clipboard text
        /// </summary>
        public DataGridClipboardCellData(int index, string value) {
            // This constructor handles one pasted text value. ColumnName stays empty, so a
            // read-only target whose field has a name makes OverwriteCell return null rather than
            // false.
            this.ColumnIndex = index;
            this.ColumnDisplayIndex = index;
            this.ColumnName = string.Empty;
            this.ColumnLabel = string.Empty;
            this.CellValue = value;
            this.DataType = DataGridClipboardHelper.GetDataType(value);
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="DataGridClipboardCellData"/> struct.
        /// </summary>
        /// <param name="index">Index value even if this is a skipped index</param>
        /// <param name="value">Clipboard value</param>
        public DataGridClipboardCellData(int index, string columnName, object value) {
            this.ColumnIndex = index;
            this.ColumnDisplayIndex = index;
            // A null column name is normalised to empty so that name comparisons in OverwriteCell
            // never see null.
            this.ColumnName = string.IsNullOrEmpty(columnName) ? string.Empty : columnName;
            this.ColumnLabel = string.Empty;
            this.CellValue = value;
            this.DataType = DataGridClipboardHelper.GetDataType(value);
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="DataGridClipboardCellData"/> struct.
        ///  This constuctor copies an existing clipboard value.
        /// </summary>
        public DataGridClipboardCellData(DataGridClipboardCellData data) {
            this.ColumnIndex = data.ColumnIndex;
            this.ColumnDisplayIndex = data.ColumnDisplayIndex;
            this.ColumnName = data.ColumnName;
            this.ColumnLabel = data.ColumnLabel;
            this.CellValue = data.CellValue;
            this.DataType = data.DataType;
        }
        #endregion

        #region General Use Methods
        /// <summary>
        /// Returns the constained version of the new value if constraints are set, otherwise returns the new value
        /// </summary>
        /// <typeparam name="T">Must implement IComparable</typeparam>
        /// <param name="newValue">Value to constrain</param>
        /// <param name="cell">Cell the props will be set into</param>
        /// <returns>Constrained Value, NewValue if no constraints found</returns>
        public static T ConstrainValue<T>(T newValue, Cell cell) where T: IComparable {
            // A bound is applied only when the constraint's boxed value is exactly of type T. An
            // int MinInclusive therefore never clamps a long or double. Example: with Min 1 and
            // Max 10, 15 becomes 10 and -3 becomes 1. Min is applied before Max, so if Min > Max
            // the result is Max.
            if(CanConstrainValue(cell)) {
                Field field = cell.Field;
                if(field.ValueConstraint.HasMinInclusive && field.ValueConstraint.MinInclusive is T) {
                    if(newValue.CompareTo((T)field.ValueConstraint.MinInclusive) < 0) {
                        newValue = (T)field.ValueConstraint.MinInclusive;
                    }
                }
                if(field.ValueConstraint.HasMaxInclusive && field.ValueConstraint.MaxInclusive is T) {
                    if(newValue.CompareTo((T)field.ValueConstraint.MaxInclusive) > 0) {
                        newValue = (T)field.ValueConstraint.MaxInclusive;
                    }
                }
            }
            return newValue;
        }

        /// <summary>
        /// Returns true if the cell can be constrained
        /// </summary>
        /// <param name="cell">Cell to check if it can be constrained</param>
        /// <returns>True is the cell can be constrained by a value, false is not</returns>
        private static bool CanConstrainValue(Cell cell) {
            return cell != null && cell.Field != null && cell.Field.ValueConstraint != null;
        }

        /// <summary>
        /// Returns true if the clipboard value is empty
        /// </summary>
        /// <returns>True if Cell Value is null, DBNull.Value or an empty string</returns>
        public bool IsEmpty() {
            // ToString is used, so whitespace-only text such as "  " also counts as empty.
            return this.CellValue == null || this.CellValue == DBNull.Value || string.IsNullOrWhiteSpace(this.CellValue.ToString());
        }

        /// <summary>
        /// Attempts to overwrite a single cell.
        /// </summary>
        /// <returns>Null indicates that the value was not set because the cell is read only and belongs to another column, False indicates that the value was not copied or an exception was thrown while copying</returns>
        public bool? OverwriteCell(Cell cell, bool overwriteReadOnlyCells, bool clearCellToNull) {
            // A null result means the read-only cell belongs to a different column than this value
            // came from. False means it is the same column. This lets callers treat a skipped
            // foreign column differently from a refused paste.
            if(!overwriteReadOnlyCells && !cell.Field.AllowEditResolved) {
                if(cell.Field.Name != this.ColumnName) {
                    return null;
                } else {
                    return false;
                }
            }
            // Any exception from conversion or assignment is swallowed and reported as false.
            try {
                if(this.IsEmpty()) {
                    // The flag is inverted: clearCellToNull true writes DBNull, false writes the
                    // type's default value.
                    return ClearCellData(cell, !clearCellToNull);
                } else {
                    return CopyCellData(cell, this.CellValue, this.DataType);
                }
            } catch { }
            return false;
        }

        /// <summary>
        /// In this method the cellValue will be copied in to cell, converted according to the data type of the cell.
        /// Cells with a custom copy action are set through that action.
        /// </summary>
        /// <param name="cell">Cell to paste the value into</param>
        /// <param name="cellValue">Value to paste into the cell</param>
        /// <param name="defaultType">Type of object that cellValue is</param>
        /// <returns>True if cell value was set, false otherwise</returns>
        public static bool CopyCellData(Cell cell, object cellValue, TypeCode defaultType) {
            bool valueCopied = false;

            // A custom action bypasses type conversion and value constraints, and always reports
            // success.
            if(DataGridClipboardHelper.HasCustomCopyAction(cell)) {
                cell.Value = DataGridClipboardHelper.GetCustomDataToPaste(cell, cellValue);
                return true;
            }

            // If no type code can be resolved for the field, nothing is written and false is
            // returned.
            TypeCode? cellType = DataGridClipboardHelper.GetCellDataType(cell.Field);
            if(cellType.HasValue) {
                switch(cellType.Value) {
                    case TypeCode.Int64:
                        long longValue;
                        // cellValue must be non-null here, because ToString is called on it.
                        // OverwriteCell guarantees this through IsEmpty. Boxed int or long is
                        // taken directly; anything else is parsed as text in the current culture.
                        if(cellValue is int || cellValue is long) {
                            longValue = Convert.ToInt64(cellValue);
                            valueCopied = true;
                        } else if(long.TryParse(cellValue.ToString(), out longValue)) {
                            valueCopied = true;
                        }
                        if(valueCopied) {
                            if(CanConstrainValue(cell)) {
                                longValue = ConstrainValue(longValue, cell);
                            }
                            cell.Value = longValue;
                        }
                        break;
                    // Int16 fields receive an Int32 value; no short is produced.
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                        int intValue;
                        // A boxed long is not taken directly here. It goes through text parsing,
                        // so a value outside the int range leaves the cell untouched and returns
                        // false.
                        if(cellValue is int) {
                            intValue = (int)cellValue;
                            valueCopied = true;
                        } else {
                            if(int.TryParse(cellValue.ToString(), out intValue)) {
                                valueCopied = true;
                            }
                        }
                        if(valueCopied) {
                            if(CanConstrainValue(cell)) {
                                intValue = ConstrainValue(intValue, cell);
                            }
                            cell.Value = intValue;
                        }
                        break;
                    case TypeCode.Double:
                        double doubleValue;
                        if(cellValue is double) {
                            doubleValue = (double)cellValue;
                            valueCopied = true;
                        } else {
                            // Parsing uses the current culture, so "1,5" and "1.5" are read
                            // differently depending on the culture. Exponent text such as "1e3"
                            // parses to 1000.
                            if(Double.TryParse(cellValue.ToString(), out doubleValue)) {
                                valueCopied = true;
                            }
                        }
                        if(valueCopied) {
                            if(CanConstrainValue(cell)) {
                                doubleValue = ConstrainValue(doubleValue, cell);
                            }
                            cell.Value = doubleValue;
                        }
                        break;
                    case TypeCode.DateTime:
                        DateTime dateValue;
                        if(cellValue is DateTime) {
                            dateValue = (DateTime)cellValue;
                            valueCopied = true;
                        } else {
                            // Parsing uses the current culture only, unlike GetDateFromCell, which
                            // tries DefaultDateFormats first.
                            if(DateTime.TryParse(cellValue.ToString(), out dateValue)) {
                                valueCopied = true;
                            }
                        }
                        if(valueCopied) {
                            if(CanConstrainValue(cell)) {
                                dateValue = ConstrainValue(dateValue, cell);
                            }
                            cell.Value = dateValue;
                        }
                        break;
                    case System.TypeCode.Object:
                        // Only a cell that already holds a link date instance is handled. That
                        // instance is passed as the target, and cell.Value itself is not
                        // reassigned.
                        if(cell.Field.DataType == typeof(CorpLinkDateCl) && cell.Value is CorpLinkDateCl) {
                            valueCopied = CopyLinkDateData((CorpLinkDateCl)cell.Value, cellValue);
                        } else if(cell.Field.DataType == typeof(TimeSpan)) {
                            if(cellValue is TimeSpan) {
                                cell.Value = ((TimeSpan)cellValue);
                                valueCopied = true;
                            } else {
                                TimeSpan timespan;
                                if(TimeSpan.TryParse(cellValue.ToString(), out timespan)) {
                                    cell.Value = timespan;
                                    valueCopied = true;
                                }
                            }
                        }
                        break;
                    default:
                        // Other types are assigned without conversion. This happens only when the
                        // field is a String or the source type code matches exactly. For example,
                        // a Decimal field accepts only a value recorded as Decimal.
                        if(cellType == System.TypeCode.String || cellType == defaultType) {
                            cell.Value = cellValue;
                            valueCopied = true;
                        }
                        break;
                }
            }
            return valueCopied;
        }

        /// <summary>
        /// This method will assign a value to a link date object
        /// </summary>
        /// <param name="targetDate">LinkDate to assign the date to</param>
        /// <param name="data">Data value to cast to a date</param>
        /// <returns>True if the date string can be deserialized into a link date, false if data is null or bad</returns>
        public static bool CopyLinkDateData(CorpLinkDateCl targetDate, object data) {
            // DateTime, string and link date inputs return true. Null or any other type returns
            // false and leaves targetDate untouched.
            if(data is DateTime) {
                CorpLinkDateCl.CopyLinkDateData((DateTime)data, targetDate);
                return true;
            } else if(data is string) {
                CorpLinkDateCl.CopyLinkDateData((string)data, targetDate);
                return true;
            } else if(data is CorpLinkDateCl) {
                CorpLinkDateCl.CopyLinkDateData((CorpLinkDateCl)data, targetDate);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the passed cell
        /// </summary>
        /// <param name="cell">Cell to clear the data from</param>
        /// <returns>True if the value of the cell is changed, false is no change</returns>
        public static bool ClearCellData(Cell cell, bool useDefaultValue) {
            // This method returns false when the cell already holds the target value, so callers
            // can tell whether anything changed.
            bool valueCopied = false;
            if(useDefaultValue) {
                // Types not listed, such as Int64 or DateTime, are left unchanged when clearing to
                // defaults, and false is returned.
                switch(DataGridClipboardHelper.GetCellDataType(cell)) {
                    case TypeCode.Boolean:
                        valueCopied = !(cell.Value is bool) || (bool)cell.Value; // false if cell value is already equal to false
                        if(valueCopied) {
                            cell.Value = false;
                        }
                        break;
                    case TypeCode.Int32:
                        valueCopied = !(cell.Value is int) || (int)cell.Value != 0; // false if cell value is already equal to 0
                        if(valueCopied) {
                            // The zero default is clamped. For example, an int MinInclusive of 1
                            // makes the cleared value 1.
                            cell.Value = ConstrainValue(0, cell);
                        }
                        break;
                    case TypeCode.Double:
                        valueCopied = !(cell.Value is double) || (double)cell.Value != 0; // false if cell value is already equal to 0
                        if(valueCopied) {
                            cell.Value = ConstrainValue(0.0, cell);
                        }
                        break;
                    case TypeCode.Decimal:
                        valueCopied = !(cell.Value is decimal) || (decimal)cell.Value != Decimal.Zero; // false if cell value is already equal to 0
                        if(valueCopied) {
                            // Decimal zero is written without applying constraints.
                            cell.Value = Decimal.Zero;
                        }
                        break;
                    case TypeCode.String:
                        valueCopied = !(cell.Value is string) || (string)cell.Value != string.Empty; // false if cell value is already equal to an empty string
                        if(valueCopied) {
                            cell.Value = string.Empty;
                        }
                        break;
                    case System.TypeCode.Object:
                        if(cell.Field.DataType == typeof(TimeSpan)) {
                            cell.Value = new TimeSpan(0, 0, 0);
                        }
                        break;
                    default:
                        break;
                }
            } else if(cell.Value != DBNull.Value) {
                cell.Value = DBNull.Value;
                valueCopied = true;
            }
            return valueCopied;
        }

        /// <summary>
        /// Converts the passed value into a nullable DateTime object
        /// </summary>
        public static DateTime? GetDateFromCell(object cellValue) {
            // TimeSpan values, and strings that parse as one, return null. Without this check,
            // "10:30" would become today's date at 10:30. A bare "12" parses as twelve days, so
            // plain integers also return null.
            if(cellValue is TimeSpan) {
                return null;
            }
            DateTime? dataValue = null;
            if(cellValue is DateTime) {
                dataValue = (DateTime)cellValue;
            } else if(cellValue is string) {
                TimeSpan timeVal;
                if(TimeSpan.TryParse((string)cellValue, out timeVal)) {
                    return null;
                }
                DateTime val;
                // The invariant exact formats are tried in array order, and the first match wins.
                // So "03/04/2020" is read month-first as March 4, while "13/04/2020" only matches
                // "dd/MM/yyyy" and becomes April 13. Reordering DefaultDateFormats changes how
                // ambiguous dates are read.
                if(DateTime.TryParseExact((string)cellValue, DefaultDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out val)) {
                    dataValue = val;
                } else if(DateTime.TryParse((string)cellValue, out val)) {
                    dataValue = val;
                }
            }
            return dataValue;
        }

        /// <summary>
        /// Converts the passed value into a nullable TimeSpan object
        /// </summary>
        public static TimeSpan? GetTimeFromCell(object cellValue) {
            // Only a TimeSpan or a parsable string is accepted. For example, "1.02:03:04" gives 1
            // day, 2 h, 3 min, 4 s. A DateTime or any other type returns null.
            TimeSpan? dataValue = null;
            if(cellValue is TimeSpan) {
                dataValue = (TimeSpan)cellValue;
            } else {
                TimeSpan val;
                if(cellValue is string && TimeSpan.TryParse((string)cellValue, out val)) {
                    dataValue = val;
                }
            }
            return dataValue;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridClipboardCellData"/> struct.
        /// Initialization method for restoring clipboard data from its serializable form
        /// </summary>
        /// <param name="data">Serializable data to load into the clipboard data</param>
        public DataGridClipboardCellData(SerializableDataGridClipboardCellData data) {
            this.ColumnIndex = data.ColumnIndex;
            this.ColumnDisplayIndex = data.ColumnDisplayIndex;
            this.ColumnName = data.ColumnName;
            this.ColumnLabel = data.ColumnLabel;
            // TypeCode values run from 0 to 18, so the byte round-trip is lossless.
            this.DataType = (TypeCode)data.DataType;
            this.CellValue = data.CellValue;
        }
    }

    /// <summary>
    /// Serializable struct object for DataGridClipboardCellData
    /// </summary>
    [Serializable]
    public struct SerializableDataGridClipboardCellData {
        public int ColumnIndex;
        public int ColumnDisplayIndex;
        public string ColumnName;
        public string ColumnLabel;
        public object CellValue;
        public byte DataType;

        public SerializableDataGridClipboardCellData(DataGridClipboardCellData data) {
            this.ColumnIndex = data.ColumnIndex;
            this.ColumnDisplayIndex = data.ColumnDisplayIndex;
            this.ColumnName = data.ColumnName ?? string.Empty;
            this.ColumnLabel = data.ColumnLabel ?? string.Empty;
            // The byte cast cannot lose data, because TypeCode values fit within 0 to 18.
            this.DataType = (byte)data.DataType;
            switch(data.DataType) {
                // Empty and DBNull values are stored as null, so the restored value still
                // satisfies IsEmpty.
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    this.CellValue = null;
                    break;
                //If a possible serializable object, copy it, otherwise default to null
                case TypeCode.Object:
                    // A value already converted to text, as the Cell constructor does for link
                    // dates and TimeSpans, survives here.
                    if(data.CellValue is string) {
                        this.CellValue = data.CellValue;
                    } else {
                        this.CellValue = null;
                    }
                    break;
                default:
                    // Values with primitive type codes are copied as they stand.
                    this.CellValue = data.CellValue;
                    break;
            }
        }

    }
}
