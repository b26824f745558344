/*
 * Builds SQL text from the query designer's state, which is the field records passed in plus the
 * tables and relations held by a DataSourcesManager. BuildQuerySelect is the core path: it writes
 * the column list, gets the FROM text from BuildFromClause (which calls JoinTable for the join
 * lines), and then adds WHERE, GROUP BY, HAVING and ORDER BY. The crosstab, append and make-table
 * builders call BuildQuerySelect and keep only its text from FROM onward. The update and delete
 * builders work from the records alone. The builders read the shared
 * UcVisualQueryBuilder.Connection to drop double quotes for Oracle and MySQL, and some write to
 * the main window's query box or clear values on the records they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder
{
    /// <summary>
    /// Holds no instance state. The builders share only the static Error property, the connection
    /// type read from UcVisualQueryBuilder.Connection and the main window reached through
    /// GlobalAccess. Each builder returns its SQL, or a message for the user, as a string.
    /// </summary>
    public static class QueryBuilder
    {
        /// <summary>
        /// Static, so every caller shares one value. In this class it is only written by
        /// BuildQuerySelect, which sets it to empty at the start of each call.
        /// </summary>
        public static string Error { get; set; }
        /// <summary>
        /// Builds a PIVOT query from three passes over the records. Fields marked ROWHEADING become
        /// the inner select's leading columns. The last VALUE field supplies the value column and
        /// its aggregate. The last COLHEADING field supplies the pivot column and a DISTINCT query
        /// that lists that column's values. The FROM text comes from BuildQuerySelect. The result
        /// is the DISTINCT query, a newline, the PIVOT query and its ORDER BY; when any of the
        /// three parts is missing, a rules message for the user is returned in place of SQL.
        /// </summary>
        public static string BuildQueryCrosstab(DataSourcesManager mgr, IEnumerable<BuilderFieldRecord> fieldRecords, string _SQL, string selTable)
        {
            string resultSQL = string.Empty;
            string ColumnHeadings = string.Empty;
            string ColumnHeading = string.Empty;
            string ColAlias = string.Empty;
            string FullColAliasWithValue = string.Empty;
            string TotVar = string.Empty;
            string OrderBy = string.Empty;
            string SchemaName = string.Empty;
            string BuildTableIn = string.Empty;
            string TempResultSQL = string.Empty;
            string pivotTable = string.Empty;
            string SelectRow = string.Empty;

            // Shows the incoming SQL text in the main window's query box before anything is built.
            // The crosstab text itself is only returned, not written there.
            GlobalAccess.MainUserInterface.queryText.Text = _SQL;

            // First get the rows
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                // A field expression with three dot-separated parts is taken to start with a
                // schema, which is written as a quoted name plus a dot. After this loop SchemaName
                // keeps the last record's value, and that value is the one the DISTINCT query
                // later puts in front of the table name.
                if (fieldRecord.FieldExpression.Split('.').Count() == 3)
                {
                    SchemaName = "\"" + fieldRecord.FieldExpression.Split('.')[0] + "\".";
                }
                else
                {
                    SchemaName = string.Empty;
                }
                // With a table alias, the record's ColName is used as is. Otherwise each dot in
                // FieldName becomes a quote boundary, so Orders.Region becomes "Orders"."Region".
                // The trailing comma and space let the next column follow directly.
                if (!string.IsNullOrEmpty(fieldRecord.TableAlias))
                {
                    SelectRow = fieldRecord.ColName + ", ";
                }
                else
                {
                    SelectRow = "\"" + fieldRecord.FieldName.Replace(".", "\".\"") + "\", ";
                }
                // CrosstabEnumeration is matched as text with Contains, so any value that includes
                // ROWHEADING counts. Records with a null crosstab role are left out of every pass.
                if (fieldRecord.CrosstabEnumeration != null)
                {
                    if (fieldRecord.CrosstabEnumeration.Contains("ROWHEADING"))
                    {
                        ColumnHeadings += SelectRow;
                    }
                }
            }
            // With no records, resultSQL stays empty here and the rules message is returned
            // further down.
            if (fieldRecords.Count() > 0)
            {
                resultSQL = " SELECT * \n FROM (SELECT " + ColumnHeadings;
            }
            // Then get the value
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                // Each VALUE record overwrites ColAlias and TotVar, so when there are several
                // VALUE fields only the last one reaches the query.
                if (fieldRecord.CrosstabEnumeration != null)
                {
                    if (fieldRecord.CrosstabEnumeration.ToString().Contains("VALUE"))
                    {
                        if (!string.IsNullOrEmpty(fieldRecord.TableAlias))
                        {
                            ColAlias = fieldRecord.ColName + ",";
                        }
                        else
                        {
                            ColAlias = "\"" + fieldRecord.FieldName.Replace(".", "\".\"") + "\",";
                        }
                        // The aggregate defaults to SUM when no total is chosen or the choice
                        // contains None; any other choice is used as the function name. Example: a
                        // total of AVG on column Qty gives AVG("Qty"). The argument is the bare
                        // ColumnName with no table prefix, because the PIVOT reads from the
                        // derived table __A.
                        if (fieldRecord.TotalCrosstabEnumeration == null)
                        {
                            TotVar = "SUM(\"" + fieldRecord.ColumnName + "\")";
                        }
                        else if (fieldRecord.TotalCrosstabEnumeration.Contains("None"))
                        {
                            TotVar = "SUM(\"" + fieldRecord.ColumnName + "\")";
                        }
                        else
                        {
                            TotVar = fieldRecord.TotalCrosstabEnumeration + "(\"" + fieldRecord.ColumnName + "\")";
                        }
                    }
                }
            }
            // The value column goes right after the row headings. Its trailing comma is what
            // separates it from the column heading added later.
            resultSQL = resultSQL + ColAlias;
            // Now get the column heading
            FullColAliasWithValue = string.Empty;
            // As with VALUE, only the last COLHEADING record is kept, both for the inner select
            // column and for the FOR column of the PIVOT.
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                if (fieldRecord.CrosstabEnumeration != null)
                {
                    if (fieldRecord.CrosstabEnumeration.ToString().Contains("COLHEADING"))
                    {
                        if (!string.IsNullOrEmpty(fieldRecord.TableAlias))
                        {
                            ColumnHeading = fieldRecord.ColName;
                        }
                        else
                        {
                            ColumnHeading = "\"" + fieldRecord.FieldName.Replace(".", "\".\"") + "\"";
                        }
                        FullColAliasWithValue = "\"" + fieldRecord.ColumnName + "\"";
                        // The DISTINCT query lists every value of the heading column, cast to
                        // VARCHAR and wrapped in square brackets followed by a comma, so each row
                        // is one bracketed pivot column name. Example: FieldName Orders.Year on
                        // table Orders with no schema gives SELECT DISTINCT ('[' +
                        // CAST("Orders"."Year" AS VARCHAR) + '],') AS P FROM "Orders";
                        pivotTable = " SELECT DISTINCT ('[' + CAST(\"" + fieldRecord.FieldName.Replace(".", "\".\"") + "\" AS VARCHAR) + '],') AS P FROM " + SchemaName + "\"" + fieldRecord.TableName + "\";";
                    }
                }
            }
            // Let's build the crosstab with our query
            BuildTableIn = BuildQuerySelect(mgr, fieldRecords, true);
            // BuildQuerySelect writes its FROM as a newline, a space and FROM. Cutting at that
            // marker therefore keeps the FROM, join, WHERE and GROUP BY text and drops the column
            // list. With no tables the select text is empty, and so is this.
            BuildTableIn = BuildTableIn.IndexOf("\n FROM ") < 0 ? string.Empty : BuildTableIn.Substring(BuildTableIn.IndexOf("\n FROM "));
            // ORDER BY is not allowed inside a derived table, so it is cut off here and rebuilt
            // after the PIVOT from the records' own order settings.
            if (BuildTableIn.ToUpper().Contains(" ORDER BY "))
            {
                BuildTableIn = BuildTableIn.Substring(0, BuildTableIn.IndexOf(" ORDER BY ")).Trim();
            }
            if (fieldRecords.Count() > 0)
            {
                // Wraps everything as SELECT * FROM (inner select) AS __A PIVOT (aggregate FOR
                // heading IN (...)) AS __B. Example: row Region, value Qty with SUM and heading
                // Year give FROM (SELECT "Orders"."Region", "Orders"."Qty","Orders"."Year" FROM
                // "Orders") AS __A PIVOT (SUM("Qty") FOR "Year" IN ([-pivot marker-])) AS __B.
                // Commas are removed from the aggregate text first.
                resultSQL = resultSQL + ColumnHeading + BuildTableIn + ") AS __A\n PIVOT (" + TotVar.Replace(",", "") + " FOR " + FullColAliasWithValue + " IN ([-pivot marker-])) AS __B";
                // Get all orderbys
                foreach (BuilderFieldRecord fieldRecord in fieldRecords)
                {
                    // Sort columns come from records whose order setting reads ASC or DESC. They
                    // are named by bare ColumnName, since after the PIVOT only the derived columns
                    // are in scope. Each entry ends in a comma and space that the final Replace
                    // removes.
                    if (fieldRecord.OrderByEnumVal.ToString().Contains("ASC") || fieldRecord.OrderByEnumVal.ToString().Contains("DESC"))
                    {
                        OrderBy = OrderBy + "\"" + fieldRecord.ColumnName + "\" " + fieldRecord.OrderByEnumVal.ToString() + ", ";
                    }
                }
                // Without sort fields, the statement simply ends with a semicolon.
                if (string.IsNullOrEmpty(OrderBy))
                {
                    OrderBy = ";";
                }
                else
                {
                    OrderBy = "\n ORDER BY " + OrderBy + ";";
                }
                // Joins the DISTINCT query and the PIVOT query with a newline. Replacing a comma,
                // space and semicolon with a semicolon drops the comma left by the last sort
                // entry. Example: ORDER BY "Region" ASC, ; becomes ORDER BY "Region" ASC;
                TempResultSQL = pivotTable + "\n" + resultSQL + OrderBy.Replace(", ;", ";");

                // Remove quotes from Oracle and MySql queries
                if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                    || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
                {
                    // For Oracle and MySQL, every double quote is removed, and then any space
                    // followed by a dot loses the dot, so "dbo"."Orders" becomes dbo.Orders. The
                    // same two replacements recur in every builder below.
                    TempResultSQL = TempResultSQL.Replace("\"", string.Empty).Replace(" .", " ");
                }
                // Reset Alias to blank, if a column name doesn't exist
                if (string.IsNullOrEmpty(ColAlias) || string.IsNullOrEmpty(ColumnHeading) || string.IsNullOrEmpty(ColumnHeadings))
                {
                    // Only emptiness is checked. A missing VALUE, COLHEADING or ROWHEADING
                    // replaces the SQL with the rules text. Extra VALUE or COLHEADING records are
                    // not refused; the last of each simply wins.
                    TempResultSQL = "Please remember these rules: \n" +
                "  - There can only be one VALUE with an aggregate (SUM, AVG, etc)\n" +
                "  - There can only be one COLUMN HEADER\n" +
                "  - There can be many ROW HEADERS (with filtering)";
                }
            }
            else
            {
                // Reached with an empty record list, and returns the same rules text.
                TempResultSQL = "Please remember these rules: \n" +
                "  - There can only be one VALUE with an aggregate (SUM, AVG, etc)\n" +
                "  - There can only be one COLUMN HEADER\n" +
                "  - There can be many ROW HEADERS (with filtering))";
            }
            return TempResultSQL;
        }
        /// <summary>
        /// Builds INSERT INTO the selTable table from a SELECT over the designer's tables. Target
        /// columns come from each record's AppendToEnumeration and source columns from the matching
        /// records. WHERE lines come from records with both a clause value and a WhereEnumeration,
        /// and ORDER BY from records set to ASC or DESC. The FROM and join text is taken from
        /// BuildQuerySelect.
        /// </summary>
        public static string BuildQueryAppend(DataSourcesManager mgr, IEnumerable<BuilderFieldRecord> fieldRecords, string _SQL, string selTable)
        {

            // Begin building the WHERE string
            string colNames = string.Empty;
            string clauseStatement = string.Empty;
            string orderByStatement = string.Empty;
            string Name = string.Empty;
            string ColAlias = string.Empty;
            string schemaName = string.Empty;
            string resultSQL = string.Empty;

            // First get the table in
            string TableIn = BuildQuerySelect(mgr, fieldRecords, true);
            // Takes the text from " FROM " on, flattens it to one line, and puts each JOIN on its
            // own line. Select text with no FROM gives an empty string.
            TableIn = (TableIn.IndexOf(" FROM ") < 0 ? string.Empty : TableIn.Substring(TableIn.IndexOf(" FROM ")))
                .Replace("\n", "")
                .Replace(" INNER JOIN ", "\n  INNER JOIN ")
                .Replace(" FULL JOIN ", "\n  FULL JOIN ")
                .Replace(" LEFT JOIN ", "\n  LEFT JOIN ")
                .Replace(" RIGHT JOIN ", "\n  RIGHT JOIN ");
            // Newlines were removed above, so the WHERE that BuildQuerySelect put on its own line
            // now reads as space WHERE space. It is cut here together with everything after it,
            // GROUP BY included. When there is no WHERE, a GROUP BY survives in TableIn and the
            // final Replace puts it on its own line.
            if (TableIn.ToUpper().Contains(" WHERE "))
            {
                TableIn = TableIn.Substring(0, TableIn.IndexOf(" WHERE "));
            }
            // The select's ORDER BY is dropped because this builder writes its own from the
            // records.
            if (TableIn.ToUpper().Contains(" ORDER BY "))
            {
                TableIn = TableIn.Substring(0, TableIn.IndexOf(" ORDER BY "));
            }
            // replace all columnanmes with table info
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                // The target column is the text after the first dot of AppendToEnumeration, so a
                // value needs at least one dot. Example: Target.Amount adds Amount, to the list.
                if (!string.IsNullOrEmpty(fieldRecord.AppendToEnumeration))
                {
                    ColAlias = ColAlias + fieldRecord.AppendToEnumeration.Split('.')[1] + ",";
                }
            }
            // ColAlias always begins with a double quote, because it closes the quoted target
            // table name in the INSERT line. Example: the collected text Amount,Qty, becomes "
            // (Amount,Qty,)". Replacing the comma-and-paren pair removes the last comma and the
            // paren, and a new paren is added, giving the quote followed by (Amount,Qty).
            if (string.IsNullOrEmpty(ColAlias))
            {
                ColAlias = "\"";
            }
            else
            {
                ColAlias = "\"" + (" (" + ColAlias + ")").Replace(",)", "") + ")";
            }

            // Now do get the wheres
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                // Name is the table prefix for this record's columns: the schema and table from a
                // three-part expression, the quoted table name otherwise, and the quoted alias
                // when the record has one. After the loop, Name and schemaName hold the last
                // record's values.
                if (fieldRecord.FieldExpression.Split('.').Count() == 3)
                {
                    schemaName = "\"" + fieldRecord.FieldExpression.Split('.')[0] + "\".";
                    Name = schemaName + "\"" + fieldRecord.FieldExpression.Split('.')[1] + "\"";
                }
                else
                {
                    schemaName = string.Empty;
                    Name = "\"" + fieldRecord.TableName + "\"";
                }
                if (!string.IsNullOrEmpty(fieldRecord.TableAlias))
                {
                    Name = "\"" + fieldRecord.TableAlias + "\"";
                }
                // With no append targets, every record supplies a source column. Otherwise only
                // records that name a target do, so the source and target lists line up in record
                // order.
                if (ColAlias == "\"" || !string.IsNullOrEmpty(fieldRecord.AppendToEnumeration))
                {
                    colNames = colNames + Name + ".\"" + fieldRecord.ColumnName + "\", ";
                }

                // Clause values 
                if (!string.IsNullOrEmpty(fieldRecord.ClauseValue))
                {
                    // A value beginning with character code 8 (backspace) is treated as cleared.
                    // The change is written back to the record the caller passed in.
                    if (Convert.ToChar(fieldRecord.ClauseValue[0]) == 8)
                    {
                        fieldRecord.ClauseValue = string.Empty;
                    }
                }
                string Clause = fieldRecord.ClauseValue;
                if (!string.IsNullOrEmpty(fieldRecord.ClauseValue))
                {
                    // A value with no comparison character and no LIKE or BETWEEN is treated as a
                    // plain literal. One surrounding single quote is trimmed from each end, and
                    // the value is requoted unless the original text parses as a double. Examples:
                    // 'abc' and abc both give 'abc'; 42 stays 42; '42' fails the parse because of
                    // its quotes and becomes '42'. Values containing an operator are kept as
                    // typed.
                    if ((fieldRecord.ClauseValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1) 
                        && (fieldRecord.ClauseValue.ToUpper().IndexOf("LIKE ") == -1)
                        && (fieldRecord.ClauseValue.ToUpper().IndexOf("BETWEEN ") == -1))
                    {
                        if (Clause.Length > 1)
                        {
                            if (Clause.Substring(0, 1) == "'")
                            {
                                Clause = Clause.Substring(1);
                            }
                            if (Clause.Substring(Clause.Count() - 1) == "'")
                            {
                                Clause = Clause.Substring(0, Clause.Count() - 1);
                            }
                        }
                        double clauseCheck;
                        if (!double.TryParse(fieldRecord.ClauseValue, out clauseCheck))
                        {
                            Clause = "'" + Clause + "'";
                        }
                        else
                        {
                            Clause = fieldRecord.ClauseValue;
                        }
                    }
                }

                // A WHERE line is added only when both the clause and the WhereEnumeration are
                // set. The WhereEnumeration text is the left side, with a quoted star turned into
                // a bare star. Each line starts with two spaces and AND, so the WHERE fix-up below
                // can find the first one.
                if (!(string.IsNullOrEmpty(fieldRecord.ClauseValue))
                    && !(string.IsNullOrEmpty(fieldRecord.WhereEnumeration)))
                {
                    clauseStatement = clauseStatement + "  AND "
                    + fieldRecord.WhereEnumeration.Replace("\"*\"", "*") + " = "
                    + Clause + "\n";
                }
                // Each sort entry is preceded by a comma and space, including the first one.
                if ((fieldRecord.OrderByEnumVal == OrderByEnumeration.ASC) || (fieldRecord.OrderByEnumVal == OrderByEnumeration.DESC))
                {
                    orderByStatement = orderByStatement + ", " + Name + ".\"" + fieldRecord.ColumnName.Replace("\"*\"", "*") + "\" " + fieldRecord.OrderByEnumVal.ToString();
                }
            }
            // When no record supplied a column, for example with an empty record list, every
            // designer table is selected with .*, each prefixed by the schemaName left from the
            // last record.
            if (string.IsNullOrEmpty(colNames))
            {
                foreach (TableEntity madeTable in mgr.Tables)
                {
                    colNames = colNames + schemaName + "\"" + madeTable.Name + "\".*, ";
                }
            }
            // Example: the lines "  AND a = 1" and "  AND b = 2" become WHERE followed by three
            // spaces and AND a = 1. The Replace then turns that opening into "  WHERE a = 1" and
            // keeps the rest as AND lines, and a leading newline puts WHERE on its own line.
            if (!string.IsNullOrEmpty(clauseStatement))
            {
                clauseStatement = " WHERE " + clauseStatement;
                clauseStatement = "\n" + clauseStatement.Replace(" WHERE   AND ", "  WHERE ");
            }
            else
            {
                // With no conditions, a lone newline still separates the FROM text from what
                // follows.
                clauseStatement = "\n";
            }
            // One entry gives "  ORDER BY , X ASC". The Replace of ORDER BY plus comma in the
            // INSERT line removes that first comma.
            if (!string.IsNullOrEmpty(orderByStatement))
            {
                orderByStatement = "  ORDER BY " + orderByStatement;
            }
            // Appending a newline and then removing comma, space and newline drops the trailing
            // comma and space of the last column, along with the added newline.
            colNames = (colNames + "\n").Replace(", \n", "");
            // Both a column list and FROM text are needed. Otherwise resultSQL stays empty and the
            // FROM text is shown in the query box instead.
            if (!string.IsNullOrEmpty(colNames) && !string.IsNullOrEmpty(TableIn))
            {
                // The opening quote before selTable is closed by ColAlias, which carries either
                // the bare quote or the quote plus the target column list.
                resultSQL = "  INSERT INTO "+ schemaName + "\"" + selTable + ColAlias + "\n  SELECT "
                    + colNames + "\n "
                    + TableIn + "" + clauseStatement + orderByStatement.Replace(" ORDER BY ,", " ORDER BY ");
            }
            // Show the table list in the results textbox if producing no results
            if (string.IsNullOrEmpty(resultSQL))
            {
                GlobalAccess.MainUserInterface.queryText.Text = TableIn;
            }
            // Remove quotes from Oracle and MySql queries
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                resultSQL = resultSQL.Replace("\"", string.Empty).Replace(" .", " ");
            }
            // Final clean-up: a comma left before a newline is removed, quoted stars become bare
            // stars, and a GROUP BY that survived in the FROM text moves to its own line.
            return resultSQL.Replace(", \n", "\n").Replace("\"*\"","*").Replace(" GROUP BY ", " \n  GROUP BY ");
        }
        /// <summary>
        /// Builds SELECT ... INTO a new table named by selTable, following BuildQueryAppend's steps
        /// with three differences. Columns come from records with Output_Show. WHERE lines compare
        /// the record's own table and column rather than a WhereEnumeration. The fallback column
        /// list uses table aliases where tables have them.
        /// </summary>
        public static string BuildQueryMake(DataSourcesManager mgr, IEnumerable<BuilderFieldRecord> fieldRecords, string _SQL, string selTable)
        {
            // Begin building the WHERE string
            string colNames = string.Empty;
            string clauseStatement = string.Empty;
            string orderByStatement = string.Empty;
            string tabAlias = string.Empty;
            string schemaName = string.Empty;
            string resultSQL = string.Empty;

            // First get the table in
            string TableIn = BuildQuerySelect(mgr, fieldRecords, true);
            // Uses the same FROM extraction as BuildQueryAppend, including the WHERE and ORDER BY
            // cuts that follow, because this builder writes both clauses itself.
            TableIn = (TableIn.IndexOf(" FROM ") < 0 ? string.Empty : TableIn.Substring(TableIn.IndexOf(" FROM ")))
                .Replace("\n", "")
                .Replace(" INNER JOIN ", "\n  INNER JOIN ")
                .Replace(" FULL JOIN ", "\n  FULL JOIN ")
                .Replace(" LEFT JOIN ", "\n  LEFT JOIN ")
                .Replace(" RIGHT JOIN ", "\n  RIGHT JOIN ");
            if (TableIn.ToUpper().Contains(" WHERE "))
            {
                TableIn = TableIn.Substring(0, TableIn.IndexOf(" WHERE "));
            }
            if (TableIn.ToUpper().Contains(" ORDER BY "))
            {
                TableIn = TableIn.Substring(0, TableIn.IndexOf(" ORDER BY "));
            }
            // Now do get the wheres
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                if (fieldRecord.FieldExpression.Split('.').Count() == 3)
                {
                    schemaName = "\"" + fieldRecord.FieldExpression.Split('.')[0] + "\".";
                    tabAlias = schemaName + "\"" + fieldRecord.FieldExpression.Split('.')[1] + "\"";
                }
                else
                {
                    schemaName = string.Empty;
                    tabAlias = "\"" + fieldRecord.TableName + "\"";
                }
                // An alias replaces the table prefix and, unlike in BuildQueryAppend, is used
                // without added quotes.
                if (!string.IsNullOrEmpty(fieldRecord.TableAlias))
                {
                    tabAlias = fieldRecord.TableAlias;
                }

                // Only records flagged Output_Show become columns of the new table. Each entry
                // ends in a comma and space, which the Replace on return removes.
                if (fieldRecord.Output_Show)
                {
                    colNames = colNames + tabAlias + ".\"" + fieldRecord.ColumnName + "\", ";
                }
                // Clause values 
                if (!string.IsNullOrEmpty(fieldRecord.ClauseValue))
                {
                    // Backspace-cleared values are emptied on the caller's record, as in
                    // BuildQueryAppend.
                    if (Convert.ToChar(fieldRecord.ClauseValue[0]) == 8)
                    {
                        fieldRecord.ClauseValue = string.Empty;
                    }
                }
                string Clause = fieldRecord.ClauseValue;
                if (!string.IsNullOrEmpty(fieldRecord.ClauseValue))
                {
                    // Same literal handling as in BuildQueryAppend: unquoted values become quoted
                    // text unless they parse as a number, and values with an operator pass
                    // unchanged.
                    if ((fieldRecord.ClauseValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1) 
                        && (fieldRecord.ClauseValue.ToUpper().IndexOf("LIKE ") == -1)
                        && (fieldRecord.ClauseValue.ToUpper().IndexOf("BETWEEN ") == -1))
                    {
                        if (Clause.Length > 1)
                        {
                            if (Clause.Substring(0, 1) == "'")
                            {
                                Clause = Clause.Substring(1);
                            }
                            if (Clause.Substring(Clause.Count() - 1) == "'")
                            {
                                Clause = Clause.Substring(0, Clause.Count() - 1);
                            }
                        }
                        double clauseCheck;
                        if (!double.TryParse(fieldRecord.ClauseValue, out clauseCheck))
                        {
                            Clause = "'" + Clause + "'";
                        }
                        else
                        {
                            Clause = fieldRecord.ClauseValue;
                        }
                    }
                }

                // Every non-empty clause adds one AND line on this record's own column, with a
                // quoted star in the column name turned into a bare star.
                if (!string.IsNullOrEmpty(fieldRecord.ClauseValue))
                {
                    clauseStatement = clauseStatement + "  AND " + tabAlias + ".\"" + fieldRecord.ColumnName.Replace("\"*\"", "*") + "\" = " + Clause + "\n";
                }
                if ((fieldRecord.OrderByEnumVal == OrderByEnumeration.ASC) || (fieldRecord.OrderByEnumVal == OrderByEnumeration.DESC))
                {
                    orderByStatement = orderByStatement + ", " + tabAlias + ".\"" + fieldRecord.ColumnName.Replace("\"*\"", "*") + "\" " + fieldRecord.OrderByEnumVal.ToString();
                }
            }
            // Fallback: every designer table is selected with .*, by its quoted alias when it has
            // one, else by schemaName and name, the schemaName being the one left from the last
            // record.
            if (string.IsNullOrEmpty(colNames))
            {
                foreach (TableEntity madeTable in mgr.Tables)
                {
                    if (string.IsNullOrEmpty(madeTable.TableAlias))
                    {
                        colNames = colNames + schemaName + "\"" + madeTable.Name + "\".*, ";
                    }
                    else
                    {
                        colNames = colNames + "\"" + madeTable.TableAlias + "\".*, ";
                    }

                }
            }
            // Turns the first AND line into WHERE, as in BuildQueryAppend.
            if (!string.IsNullOrEmpty(clauseStatement))
            {
                clauseStatement = " WHERE " + clauseStatement;
                clauseStatement = "\n" + clauseStatement.Replace(" WHERE   AND ", "  WHERE ");
            }
            else
            {
                clauseStatement = "\n";
            }
            if (!string.IsNullOrEmpty(orderByStatement))
            {
                orderByStatement = "  ORDER BY " + orderByStatement;
            }
            if (!string.IsNullOrEmpty(colNames) && !string.IsNullOrEmpty(TableIn))
            {
                // The column list still ends in a comma and space just before the newline of the
                // INTO line, and the Replace on return removes it. Example: "T"."A", then newline
                // and INTO becomes "T"."A", then newline and INTO.
                resultSQL = "  SELECT " + colNames + "\n  INTO \"" + selTable + "\"\n "
                    + TableIn + "" + clauseStatement + orderByStatement.Replace(" ORDER BY ,", " ORDER BY ");
            }
            // Show the table list in the results textbox if producing no results
            if (string.IsNullOrEmpty(resultSQL))
            {
                // The FROM text is shown in the query box when no statement could be built.
                GlobalAccess.MainUserInterface.queryText.Text = TableIn;
            }
            // Remove quotes from Oracle and MySql queries
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                resultSQL = resultSQL.Replace("\"", string.Empty).Replace(" .", " ");
            }
            return resultSQL.Replace(", \n", "\n").Replace("\"*\"", "*");
        }
        /// <summary>
        /// Writes one UPDATE statement per record that has an UpdateToValue, each ending with a
        /// semicolon and newline. A record without a clause value gets no WHERE. A record with a
        /// clause value gets a WHERE on its WhereEnumeration, or on its own column when that is
        /// empty, plus up to two OR terms from Or1Value and Or2Value.
        /// </summary>
        public static string BuildQueryUpdate(DataSourcesManager mgr, IEnumerable<BuilderFieldRecord> fieldRecords, bool group)
        {
            // Begin building the WHERE string
            string updateStatement = string.Empty;
            string SQLStatement = string.Empty;
            string tabAlias = string.Empty;
            string schemaName = string.Empty;
            foreach (BuilderFieldRecord fieldRecord in fieldRecords)
            {
                // Both are reset for each record, so each statement uses only its own record's
                // table.
                schemaName = string.Empty;
                tabAlias = string.Empty;
                if (fieldRecord.FieldExpression.Split('.').Count() == 3)
                {
                    schemaName = "\"" + fieldRecord.FieldExpression.Split('.')[0] + "\".";
                    tabAlias = schemaName + "\"" + fieldRecord.FieldExpression.Split('.')[1] + "\"";
                }
                else
                {
                    schemaName = string.Empty;
                    tabAlias = "\"" + fieldRecord.TableName + "\"";
                }
                // The new value gets the same literal handling as clause values elsewhere: trim
                // one surrounding single quote, then requote unless the original parses as a
                // double. Example: an UpdateToValue of done gives 'done', and 10 stays 10.
                string UpdateTo = fieldRecord.UpdateToValue;
                if (!string.IsNullOrEmpty(fieldRecord.UpdateToValue))
                {
                    if ((fieldRecord.UpdateToValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1) 
                        && (fieldRecord.UpdateToValue.ToUpper().IndexOf("LIKE ") == -1)
                        && (fieldRecord.UpdateToValue.ToUpper().IndexOf("BETWEEN ") == -1))
                    {
                        if (UpdateTo.Length > 1)
                        {
                            if (UpdateTo.Substring(0, 1) == "'")
                            {
                                UpdateTo = UpdateTo.Substring(1);
                            }
                            if (UpdateTo.Substring(UpdateTo.Count() - 1) == "'")
                            {
                                UpdateTo = UpdateTo.Substring(0, UpdateTo.Count() - 1);
                            }
                        }
                        double clauseCheck;
                        if (!double.TryParse(fieldRecord.UpdateToValue, out clauseCheck))
                        {
                            UpdateTo = "'" + UpdateTo + "'";
                        }
                        else
                        {
                            UpdateTo = fieldRecord.UpdateToValue;
                        }
                    }
                }
                // These two ifs have no braces, so the else further down belongs to the
                // ClauseValue test. Records without an update value are skipped entirely, and the
                // else handles records with both an update value and a clause.
                if (!string.IsNullOrEmpty(fieldRecord.UpdateToValue))
                    if (string.IsNullOrEmpty(fieldRecord.ClauseValue))
                    {
                        // An update value starting with character code 8 (backspace) writes no
                        // statement for this record.
                        if (Convert.ToChar(fieldRecord.UpdateToValue[0]) == 8)
                        {
                            UpdateTo = string.Empty;
                        }
                        else
                        {
                            // Without a clause, every row of the table is updated, e.g. UPDATE
                            // "Orders" SET "Status" = 'done';
                            updateStatement = updateStatement + 
                                        "UPDATE " + tabAlias + " SET \"" + fieldRecord.ColumnName 
                                        + "\" = " + UpdateTo + ";\n";
                        }
                    }
                    else
                    {
                        // A clause starting with character code 8 (backspace) is emptied on the
                        // caller's record before the statement is built.
                        if (Convert.ToChar(fieldRecord.ClauseValue[0]) == 8)
                        {
                            fieldRecord.ClauseValue = string.Empty;
                        }
                        string or;
                        // OR terms are built only when a WhereEnumeration names the column to
                        // compare. A value that does not parse as a double is wrapped in single
                        // quotes, without trimming any quotes already there. Example: an Or1Value
                        // of 6 adds OR, the WhereEnumeration, = 6.
                        if (!string.IsNullOrEmpty(fieldRecord.Or1Value) && !string.IsNullOrEmpty(fieldRecord.WhereEnumeration))
                        {
                            if (Convert.ToChar(fieldRecord.Or1Value[0]) == 8)
                            {
                                fieldRecord.Or1Value = string.Empty;
                            }

                            double or1Check;
                            string Or1;
                            if (!double.TryParse(fieldRecord.Or1Value, out or1Check))
                            {
                                Or1 = "'" + fieldRecord.Or1Value + "'";
                            }
                            else
                            {
                                Or1 = fieldRecord.Or1Value;
                            }
                            or = " OR " + fieldRecord.WhereEnumeration + " = " + Or1;
                        }
                        else
                        {
                            or = string.Empty;
                        }
                        // The second OR term is appended after the first in the same way, so the
                        // WHERE can end with two OR comparisons.
                        if (!string.IsNullOrEmpty(fieldRecord.Or2Value) && !string.IsNullOrEmpty(fieldRecord.WhereEnumeration))
                        {
                            if (Convert.ToChar(fieldRecord.Or2Value[0]) == 8)
                            {
                                fieldRecord.Or2Value = string.Empty;
                            }
                            double or2Check;
                            string Or2;
                            if (!double.TryParse(fieldRecord.Or2Value, out or2Check))
                            {
                                Or2 = "'" + fieldRecord.Or2Value + "'";
                            }
                            else
                            {
                                Or2 = fieldRecord.Or2Value;
                            }
                            or = or + " OR " + fieldRecord.WhereEnumeration + " = " + Or2;
                        }
                        string Clause = fieldRecord.ClauseValue;
                        // The clause gets the same literal handling as the update value above.
                        if ((fieldRecord.ClauseValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1)
                            && (fieldRecord.ClauseValue.ToUpper().IndexOf("LIKE ") == -1)
                            && (fieldRecord.ClauseValue.ToUpper().IndexOf("BETWEEN ") == -1))
                        {
                            if (Clause.Length > 1)
                            {
                                if (Clause.Substring(0, 1) == "'")
                                {
                                    Clause = Clause.Substring(1);
                                }
                                if (Clause.Substring(Clause.Count() - 1) == "'")
                                {
                                    Clause = Clause.Substring(0, Clause.Count() - 1);
                                }
                            }
                            double clauseCheck;
                            if (!double.TryParse(fieldRecord.ClauseValue, out clauseCheck))
                            {
                                Clause = "'" + Clause + "'";
                            }
                            else
                            {
                                Clause = fieldRecord.ClauseValue;
                            }
                        }
                        // Without a WhereEnumeration the WHERE compares the record's own column; a
                        // cleared (backspace) clause gives no WHERE. SQLStatement is always empty here.
                        if (string.IsNullOrEmpty(fieldRecord.WhereEnumeration))
                        {                            updateStatement = updateStatement +
                            "UPDATE " + tabAlias + " SET \"" + fieldRecord.ColumnName + "\" = " + UpdateTo + SQLStatement
                            + (string.IsNullOrEmpty(fieldRecord.ClauseValue) ? string.Empty : " WHERE \"" + fieldRecord.ColumnName + "\" = " + Clause) + ";\n";
                        }
                        else
                        {
                            // Example: WhereEnumeration Id, clause 5, Or1Value 6 and update value
                            // done on table Orders give UPDATE "Orders" SET "Status" = 'done'
                            // WHERE Id = 5 OR Id = 6;
                            updateStatement = updateStatement +
                            "UPDATE " + tabAlias + " SET \"" + fieldRecord.ColumnName + "\" = " + UpdateTo +
                            " WHERE " + fieldRecord.WhereEnumeration + " = " + Clause + or + ";\n";
                        }
                    }
            }

            // Remove quotes from Oracle and MySql queries
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                // Quote removal for Oracle and MySQL applies to all collected statements at once.
                updateStatement = updateStatement.Replace("\"", string.Empty).Replace(" .", " ");
            }
            return updateStatement;
        }
        /// <summary>
        /// Builds one DELETE statement for a single table. Every record with a clause value adds an
        /// AND condition on its own column, optionally with two OR values, and the table is the one
        /// named by the last record. The whole build runs inside a try block, and any exception
        /// gives an empty string. When the designer holds more than one table, a message for the
        /// user is returned in place of the statement.
        /// </summary>
        public static string BuildQueryDelete(DataSourcesManager mgr, IEnumerable<BuilderFieldRecord> fieldRecords, bool group)
        {
            try
            {


                // Begin building the WHERE string
                string clauseStatement = string.Empty;
                string Name = string.Empty;

                foreach (BuilderFieldRecord fieldRecord in fieldRecords)
                {
                    string schemaName = string.Empty;
                    // Name is overwritten by every record, so the last record decides which table
                    // rows are deleted from.
                    if (fieldRecord.FieldExpression.Split('.').Count() == 3)
                    {
                        schemaName = "\"" + fieldRecord.FieldExpression.Split('.')[0] + "\".";
                        Name = schemaName + "\"" + fieldRecord.FieldExpression.Split('.')[1] + "\"";
                    }
                    else
                    {
                        schemaName = string.Empty;
                        Name = "\"" + fieldRecord.TableName + "\"";
                    }
                    // Only records with a clause value take part. A value that starts with
                    // character code 8 (backspace) is emptied on the caller's record first.
                    if (!string.IsNullOrEmpty(fieldRecord.ClauseValue))
                    {
                        if (Convert.ToChar(fieldRecord.ClauseValue[0]) == 8)
                        {
                            fieldRecord.ClauseValue = string.Empty;
                        }
                        string or;
                        // Unlike in BuildQueryUpdate, OR values compare against the record's own
                        // ColumnName, so no WhereEnumeration is needed. Non-numeric values are
                        // wrapped in single quotes as typed.
                        if (!string.IsNullOrEmpty(fieldRecord.Or1Value))
                        {
                            if (Convert.ToChar(fieldRecord.Or1Value[0]) == 8)
                            {
                                fieldRecord.Or1Value = string.Empty;
                            }
                            double or1Check;
                            string Or1;
                            if (!double.TryParse(fieldRecord.Or1Value, out or1Check))
                            {
                                Or1 = "'" + fieldRecord.Or1Value + "'";
                            }
                            else
                            {
                                Or1 = fieldRecord.Or1Value;
                            }
                            or = " OR \"" + fieldRecord.ColumnName + "\" = " + Or1;
                        }
                        else
                        {
                            or = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(fieldRecord.Or2Value))
                        {
                            if (Convert.ToChar(fieldRecord.Or2Value[0]) == 8)
                            {
                                fieldRecord.Or2Value = string.Empty;
                            }
                            double or2Check;
                            string Or2;
                            if (!double.TryParse(fieldRecord.Or2Value, out or2Check))
                            {
                                Or2 = "'" + fieldRecord.Or2Value + "'";
                            }
                            else
                            {
                                Or2 = fieldRecord.Or2Value;
                            }
                            or = or + " OR \"" + fieldRecord.ColumnName + "\" = " + Or2;
                        }
                        string Clause = fieldRecord.ClauseValue;
                        // Same literal handling as the other builders: trim one surrounding quote
                        // from each end, then requote unless the original parses as a double.
                        if ((fieldRecord.ClauseValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1)
                            && (fieldRecord.ClauseValue.ToUpper().IndexOf("LIKE ") == -1)
                            && (fieldRecord.ClauseValue.ToUpper().IndexOf("BETWEEN ") == -1))
                        {
                            if (Clause.Length > 1)
                            {
                                if (Clause.Substring(0, 1) == "'")
                                {
                                    Clause = Clause.Substring(1);
                                }
                                if (Clause.Substring(Clause.Count() - 1) == "'")
                                {
                                    Clause = Clause.Substring(0, Clause.Count() - 1);
                                }
                            }
                            double clauseCheck;
                            if (!double.TryParse(fieldRecord.ClauseValue, out clauseCheck))
                            {
                                Clause = "'" + Clause + "'";
                            }
                            else
                            {
                                Clause = fieldRecord.ClauseValue;
                            }
                        }
                        // Column names containing a star are skipped, so an all-columns field
                        // never becomes a condition.
                        if (!(fieldRecord.ColumnName.Contains("*")))
                        {
                            if (string.IsNullOrEmpty(or))
                            {
                                // Each condition starts with AND and ends with a newline. With OR
                                // values, the group is parenthesised so it binds as one term.
                                // Example: clause 5 and Or1Value 6 on Id give AND ("Id" = 5 OR
                                // "Id" = 6).
                                clauseStatement = clauseStatement + "AND \"" + fieldRecord.ColumnName + "\" = " + Clause + "\n";
                            }
                            else
                            {
                                clauseStatement = clauseStatement + "AND (\"" + fieldRecord.ColumnName + "\" = " + Clause + or + ")\n";
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(clauseStatement))
                {
                    // Concatenation puts WHERE directly before the first AND, and the Replace
                    // turns that pair into a newline and WHERE. Example: DELETE FROM "T" WHEREAND
                    // "Id" = 5 becomes DELETE FROM "T", then WHERE "Id" = 5 on the next line. This
                    // form has no closing semicolon.
                    clauseStatement = "DELETE FROM " + Name + " WHERE" + clauseStatement;
                    clauseStatement = clauseStatement.Replace(" WHEREAND ", " \nWHERE ");
                }
                else
                {
                    // With no conditions, the statement deletes every row of the table.
                    clauseStatement = "DELETE FROM " + Name + ";";
                }
                // Remove quotes from Oracle and MySql queries
                if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                    || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
                {
                    clauseStatement = clauseStatement.Replace("\"", string.Empty).Replace(" .", " ");
                }
                // This check runs after the statement is built and replaces it with the message
                // whenever mgr holds more than one table.
                if (mgr.Tables.Count > 1)
                {
                    clauseStatement = "You can only truncate one table at a time, please keep one table inside the designer";
                }
                return clauseStatement; 
            }
            catch (Exception)
            {

                // Any exception during the build, from any record, yields an empty string rather
                // than a partial statement.
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds the main SELECT in this order: the column list from records marked Output, plus
        /// .* entries for tables with no field records; the FROM text from BuildFromClause; WHERE
        /// and HAVING from clause values; GROUP BY from Output_GroupBy records; and ORDER BY from
        /// ASC or DESC records. The other builders search this text for the FROM, WHERE and ORDER
        /// BY markers, so those keywords must keep the capitals and spacing used here.
        /// </summary>
        public static string BuildQuerySelect(DataSourcesManager mgr, IEnumerable<BuilderFieldRecord> fieldRecords, bool group)
        {
            Error = string.Empty;
            string modifiedQuery = string.Empty;
            // Returns an empty string when the designer has no tables; the callers that cut this
            // text at " FROM " then use an empty string.
            if(mgr.Tables.Count < 1 )
            {
                return modifiedQuery;
            }

            // A table counts as used when some record in mgr.QueryFieldRecords, not the
            // fieldRecords argument, has the same table name plus alias. The remaining tables get
            // a .* entry after the chosen columns, and Union joins the two lists while dropping
            // duplicate column texts. Example: tables Orders and Customers with fields only from
            // Orders add "Customers".* to the list.
            IEnumerable<TableEntity> tabFrom = mgr.Tables.Where(t =>
                !mgr.QueryFieldRecords.Select(c => (c.TableName + c.TableAlias))
                    .Contains(t.Name + t.TableAlias)
            );

            // build the columns
            string columns = " SELECT\n  " + string.Join(",\n  ", fieldRecords.Where(r => r.Output).Select(r =>
            {
                // With a table alias, the record's ColName is written. Otherwise the column is
                // rebuilt from FieldExpression, using schema, table and column for three parts and
                // the first two parts otherwise. An opening quote is put before each part, but no
                // closing quote is added after the last one.
                if (!string.IsNullOrEmpty(r.TableAlias))
                {
                    if (!string.IsNullOrEmpty(r.Alias))
                    {
                        // An alias that is exactly one character code 8 (backspace) counts as no
                        // alias. Longer text is written as AS "alias", even if it starts with that
                        // character.
                        if (!((Convert.ToChar(r.Alias[0]) == 8) && (r.Alias.Count() == 1)))
                        {
                            return r.ColName + " AS \"" + r.Alias + "\"";
                        }
                        else
                        {
                            return r.ColName;
                        }
                    }
                    else
                    {
                        return r.ColName;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(r.Alias))
                    {
                        if (!((Convert.ToChar(r.Alias[0]) == 8) && (r.Alias.Count() == 1)))
                        {
                            return string.Format
                            (
                                "{0} AS \"{1}\"",
                                r.FieldExpression.Split('.').Count() == 3 ?
                                    "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1] + "\".\"" + r.FieldExpression.Split('.')[2] :
                                    "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1],
                                r.Alias
                            );
                        }
                        else
                        {
                            if (r.FieldExpression.Split('.').Count() != 3)
                            {
                                return "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1];
                            }
                            else
                            {
                                return "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1] + "\".\"" + r.FieldExpression.Split('.')[2];
                            }
                        }
                    }
                    else
                    {
                        if (r.FieldExpression.Split('.').Count() != 3)
                        {
                            return "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1];
                        }
                        else
                        {
                            return "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1] + "\".\"" + r.FieldExpression.Split('.')[2];
                        }
                    }
                }
            }).Union(
                tabFrom.Select(t =>
                    string.IsNullOrEmpty(t.TableAlias) ?
                        string.IsNullOrEmpty(t.TableSchema) ?
                        "\"" + t.Name + "\".*" :
                        "\"" + t.TableSchema + "\".\"" + t.Name + "\".*" :
                        "\"" + t.TableAlias + "\".*"
                    )
                ).ToArray())
            + "\n FROM  " + BuildFromClause(mgr.Relations.ToList(), mgr.Tables);

            // Remove quotes from Oracle and MySql queries
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                // Quotes are removed from the columns and FROM text here, and again from the whole
                // query at the end.
                columns = columns.Replace("\"", string.Empty).Replace(" .", " ");
            }

            // Sort names drop the schema: three-part expressions use the table and column parts,
            // others use the first two, and a table alias replaces the table part. A quote
            // followed by a closing parenthesis in the column part is cut to just the quote. The
            // sort direction follows after a space.
            Func<BuilderFieldRecord, string> orderByCompilerFunction = r => string.Format("{0} {1}",
                    string.IsNullOrEmpty(r.TableAlias) ?
                        r.FieldExpression.Split('.').Count() == 3 ?
                            "\"" + r.FieldExpression.Split('.')[1] + "\".\"" + r.FieldExpression.Split('.')[2].Replace("\")", "\"") :
                            "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1].Replace("\")", "\"") :
                        r.FieldExpression.Split('.').Count() == 3 ?
                            "\"" + r.TableAlias + "\".\"" + r.FieldExpression.Split('.')[2].Replace("\")", "\"") :
                            "\"" + r.TableAlias + "\".\"" + r.FieldExpression.Split('.')[1].Replace("\")", "\"")
                    , r.OrderByEnumVal);
            // GROUP BY lists the same kind of names for records with Output_GroupBy, separated by
            // commas with no spaces.
            string groupBy = string.Join(",", fieldRecords.Where(r => r.Output_GroupBy).Select(r =>
                string.IsNullOrEmpty(r.TableAlias) ?
                    r.FieldExpression.Split('.').Count() == 3 ?
                        "\"" + r.FieldExpression.Split('.')[1] + "\".\"" + r.FieldExpression.Split('.')[2].Replace("\")", "\"") :
                        "\"" + r.FieldExpression.Split('.')[0] + "\".\"" + r.FieldExpression.Split('.')[1].Replace("\")", "\"") :
                    r.FieldExpression.Split('.').Count() == 3 ?
                        "\"" + r.TableAlias + "\".\"" + r.FieldExpression.Split('.')[2].Replace("\")", "\"") :
                        "\"" + r.TableAlias + "\".\"" + r.FieldExpression.Split('.')[1].Replace("\")", "\"")
            ).ToArray());

            // Both start as null. Using += on a null string concatenates as if it were empty, so
            // the first condition needs no special case.
            string clauseStatement = null;
            string havingStatementalStatement = null;
            foreach (BuilderFieldRecord fr in fieldRecords)
            {
                // Condition names follow the same rule as the sort names: schema dropped, alias in
                // place of the table, and no closing quote added.
                string name;
                if (string.IsNullOrEmpty(fr.TableAlias))
                    name = fr.FieldExpression.Split('.').Count() == 3 ?
                        "\"" + fr.FieldExpression.Split('.')[1] + "\".\"" + fr.FieldExpression.Split('.')[2] :
                        "\"" + fr.FieldExpression.Split('.')[0] + "\".\"" + fr.FieldExpression.Split('.')[1];
                else
                    name = fr.FieldExpression.Split('.').Count() == 3 ?
                        "\"" + fr.TableAlias + "\".\"" + fr.FieldExpression.Split('.')[2] :
                        "\"" + fr.TableAlias + "\".\"" + fr.FieldExpression.Split('.')[1];

                // Clauses longer than one character, and single-character clauses other than
                // backspace, go through the same formatting; a lone backspace character is
                // ignored. A clause with a comparison operator, LIKE or BETWEEN is written after
                // the name as typed, so > 5 gives name > 5; otherwise an equals sign is put
                // between them.
                if (!string.IsNullOrEmpty(fr.ClauseValue)
                    && fr.ClauseValue.Count() > 1)
                {
                    string clause = fr.ClauseValue;
                    string y = "{0} {1}";
                    // Without an operator, the value is a literal: trim one surrounding quote from
                    // each side, then requote unless the original parses as a double. Example:
                    // Smith gives name = 'Smith', and 12 gives name = 12.
                    if ((fr.ClauseValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1)
                        && (fr.ClauseValue.ToUpper().IndexOf("LIKE ") == -1)
                        && (fr.ClauseValue.ToUpper().IndexOf("BETWEEN ") == -1))
                    {
                        y = "{0} = {1}";
                        if (clause.Substring(0, 1) == "'")
                        {
                            clause = clause.Substring(1);
                        }
                        if (clause.Substring(clause.Count() - 1) == "'")
                        {
                            clause = clause.Substring(0, clause.Count() - 1);
                        }
                        double clauseCheck;
                        if (!double.TryParse(fr.ClauseValue, out clauseCheck))
                        {
                            clause = "'" + clause + "'";
                        }
                        else
                        {
                            clause = fr.ClauseValue;
                        }
                    }

                    // ClauseType decides which list the condition joins; clauses of any other type
                    // are dropped.
                    if (fr.ClauseType == ClauseType.Where)
                        clauseStatement += "\n AND " + string.Format(y, name, clause);
                    else if (fr.ClauseType == ClauseType.Having)
                        havingStatementalStatement += "\n AND " + string.Format(y, name, clause);
                }
                else if (!string.IsNullOrEmpty(fr.ClauseValue)
                    && fr.ClauseValue.Count() == 1
                    && Convert.ToChar(fr.ClauseValue) != 8)
                {

                    // One-character clauses take the same path: 7 gives name = 7, and x gives name
                    // = 'x'.
                    string clause = fr.ClauseValue;
                    string y = "{0} {1}";
                    if ((fr.ClauseValue.IndexOfAny(new char[] { '=', '>', '<', '!' }) == -1
                        && (fr.ClauseValue.ToUpper().IndexOf("LIKE ") == -1)
                        && (fr.ClauseValue.ToUpper().IndexOf("BETWEEN ") == -1)))
                    {
                        y = "{0} = {1}";
                        if (clause.Substring(0, 1) == "'")
                        {
                            clause = clause.Substring(1);
                        }
                        if (clause.Substring(clause.Count() - 1) == "'")
                        {
                            clause = clause.Substring(0, clause.Count() - 1);
                        }
                        double clauseCheck;
                        if (!double.TryParse(fr.ClauseValue, out clauseCheck))
                        {
                            clause = "'" + clause + "'";
                        }
                        else
                        {
                            clause = fr.ClauseValue;
                        }
                    }

                    if (fr.ClauseType == ClauseType.Where)
                        clauseStatement += "\n AND " + string.Format(y, name, clause);
                    else if (fr.ClauseType == ClauseType.Having)
                        havingStatementalStatement += "\n AND " + string.Format(y, name, clause);
                }
            }
            if (!string.IsNullOrEmpty(clauseStatement))
            {
                // Every condition was added with a newline, a space, AND and a space, six
                // characters in all, so cutting six characters removes the first AND. Example:
                // newline AND a = 1, newline AND b = 2 becomes a = 1, then a newline and AND b =
                // 2.
                clauseStatement = clauseStatement.Substring(6).Trim();
            }
            if (!string.IsNullOrEmpty(havingStatementalStatement))
            {
                // The same six-character cut is applied to the HAVING conditions.
                havingStatementalStatement = havingStatementalStatement.Substring(6).Trim();
            }
            // Order entries are joined with a comma and space, in record order.
            string orderByStatement = string.Join(", ", fieldRecords
                .Where(r => r.OrderByEnumVal == OrderByEnumeration.ASC || r.OrderByEnumVal == OrderByEnumeration.DESC)
                .Select(orderByCompilerFunction).ToArray());

            modifiedQuery = columns;

            if (!string.IsNullOrEmpty(clauseStatement))
            {
                modifiedQuery += "\n WHERE " + clauseStatement;
            }
            // HAVING is written only when there is a GROUP BY, so Having clauses on a query with
            // no grouped field are left out.
            if (!string.IsNullOrEmpty(groupBy))
            {
                modifiedQuery += "\n GROUP BY " + groupBy;
                if (!string.IsNullOrEmpty(havingStatementalStatement))
                {
                    modifiedQuery += "\n HAVING " + havingStatementalStatement;
                }
            }
            if (!string.IsNullOrEmpty(orderByStatement))
            {
                modifiedQuery += "\n ORDER BY " + orderByStatement.Replace("=", string.Empty);
            }

            // Remove quotes from Oracle and MySql queries
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                modifiedQuery = modifiedQuery.Replace("\"", string.Empty).Replace(" .", " ");
            }

            return modifiedQuery;
        }
        #region Building Table List
        /// <summary>
        /// Returns the text after FROM: the first table in the designer's list, then the joins and
        /// remaining tables from JoinTable. It calls tables.First(), so the list must not be empty;
        /// BuildQuerySelect returns before calling it when there are no tables.
        /// </summary>
        private static string BuildFromClause(IEnumerable<Relation> relations, IEnumerable<TableEntity> tables)
        {
            string modifiedQuery = string.Empty;
            TableEntity mainTable = tables.First();
            string firstTable = string.Empty;
            // The first table is written with its schema when one is set, and with AS and its
            // alias when one is set. Example: schema dbo, name Orders and alias o give
            // "dbo"."Orders" AS "o".
            if (string.IsNullOrEmpty(mainTable.TableSchema))
            {
                if (!string.IsNullOrEmpty(mainTable.TableAlias))
                {
                    firstTable = "\"" + mainTable.Name + "\" AS \"" + mainTable.TableAlias + "\"";
                }
                else
                {
                    firstTable = "\"" + mainTable.Name + "\"";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(mainTable.TableAlias))
                {
                    firstTable = "\"" + mainTable.TableSchema + "\".\"" + mainTable.Name + "\" AS \"" + mainTable.TableAlias + "\"";
                }
                else
                {
                    firstTable = "\"" + mainTable.TableSchema + "\".\"" + mainTable.Name + "\"";
                }
            }
            List<Relation> relationsActual = relations.ToList();
            List<TableEntity> tablesActual = tables.ToList();

            // Despite its name, this holds all the join lines plus the comma-separated unjoined
            // tables, and it is appended directly after the first table.
            string unmatchedTables = JoinTable(mainTable, relationsActual, tablesActual);

            modifiedQuery = firstTable + unmatchedTables;

            // Remove quotes from Oracle and MySql queries
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                // Join lines write a schema as a quoted name and a dot even when the schema is
                // empty, which gives a pair of quotes and a dot. Once the quotes are removed, a
                // space and a dot remain, and the second Replace turns them into a single space.
                // Example: JOIN "".Customers becomes JOIN Customers.
                modifiedQuery = modifiedQuery.Replace("\"", string.Empty).Replace(" .", " ");
            }
            return modifiedQuery;
        }
        /// <summary>
        /// Builds the join lines and then the list of tables that no join brought in. Tables are
        /// sorted by name and relations by source table name, so the output order follows names,
        /// not designer order. Each relation is checked against the tables from its source back to
        /// the start of the sorted list, and each candidate join text is added only when that exact
        /// text is not already present. Tables are matched by name plus alias, so one table added
        /// twice with different aliases counts as two.
        /// </summary>
        private static string JoinTable(TableEntity mainTable, List<Relation> relations, List<TableEntity> tables)
        {
            string modifiedQuery = string.Empty;
            string joinModifiedQuery = string.Empty;
            string tabSource = string.Empty;
            string tabSourceName = string.Empty;
            string tabDest = string.Empty;
            string tabDestName = string.Empty;
            List<TableEntity> tablesActual = new List<TableEntity>();

            tablesActual = tables.OrderBy(v => v.Name).ToList();
            foreach (Relation d in relations.OrderBy(j => j.Source.Table.Name).ToList())
            {
                // Relations whose source is the main table are only used while their destination
                // has not been joined yet, because the main table is already the first FROM entry
                // written by BuildFromClause.
                if (d.Source.Table.Name + d.Source.Table.TableAlias != mainTable.Name + mainTable.TableAlias
                    || (d.Destination.Table.Name + d.Destination.Table.TableAlias != mainTable.Name + mainTable.TableAlias
                        && !modifiedQuery.Contains("\"" + d.Destination.Table.Name + "\"" + (String.IsNullOrEmpty(d.Destination.Table.TableAlias) ? "" : " AS \"" + d.Destination.Table.TableAlias + "\"") + " ON ")))
                {
                    // Finds each sorted-list entry whose name and alias match the relation's
                    // source.
                    for (int indexJ = 0; indexJ < tablesActual.Count; indexJ++)
                    {
                        if (tablesActual[indexJ].Name + tablesActual[indexJ].TableAlias == d.Source.Table.Name + d.Source.Table.TableAlias)
                        {
                            // Scans from the source entry back to the first entry. The first step,
                            // with indexN at zero, looks at the source entry itself, so a relation
                            // whose source is found is handled there at least once, even when its
                            // destination sorts after the source.
                            for (int indexN = 0; indexN <= indexJ; indexN++)
                            {
                                // Destination found at or before the source. This branch and the
                                // source branch below build the join text in the same way.
                                if (tablesActual[indexJ - indexN].Name + tablesActual[indexJ - indexN].TableAlias == d.Destination.Table.Name + d.Destination.Table.TableAlias)
                                {
                                    if (String.IsNullOrEmpty(d.Source.Table.TableAlias))
                                    {
                                        tabSource = "\"" + d.Source.Table.Name + "\"";
                                        tabSourceName = "\"" + d.Source.Table.Name + "\"";
                                    }
                                    else

                                    {
                                        tabSource = "\"" + d.Source.Table.TableAlias + "\"";
                                        tabSourceName = "\"" + d.Source.Table.Name + "\" AS \"" + d.Source.Table.TableAlias + "\"";
                                    }
                                    if (String.IsNullOrEmpty(d.Destination.Table.TableAlias))
                                    {
                                        tabDest = "\"" + d.Destination.Table.Name + "\"";
                                        tabDestName = "\"" + d.Destination.Table.Name + "\"";
                                    }
                                    else
                                    {
                                        tabDest = "\"" + d.Destination.Table.TableAlias + "\"";
                                        tabDestName = "\"" + d.Destination.Table.Name + "\" AS \"" + d.Destination.Table.TableAlias + "\"";
                                    }
                                    // When the source table already appears after JOIN and the
                                    // destination text is present, both sides are already in the
                                    // FROM. The relation then becomes an extra AND JOIN equality
                                    // line, unless that equality already appears in either order.
                                    // The schema written before a joined table is always the
                                    // source table's schema.
                                    if (modifiedQuery.Contains(" JOIN \"" + d.Source.Table.TableSchema + "\"." + tabSourceName) && modifiedQuery.Contains(tabDest))
                                    {
                                        if (!(modifiedQuery.Contains(tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\""))
                                            && !(modifiedQuery.Contains(tabDest + ".\"" + d.Destination.Name + "\" = " + tabSource + ".\"" + d.Source.Name + "\"")))
                                        {
                                            joinModifiedQuery = "\n AND JOIN " + tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\"";
                                        }
                                        else
                                        {
                                            joinModifiedQuery = string.Empty;
                                        }
                                    }
                                    else if (!(modifiedQuery.Contains(tabDest)) && (d.Destination.Table.Name + d.Destination.Table.TableAlias != mainTable.Name + mainTable.TableAlias))
                                    {
                                        // Destination not yet present and not the main table, so
                                        // the destination is joined using the relation's JoinType
                                        // in capitals. Example: a JoinType that prints as Inner,
                                        // from Orders.CustId to Customers.Id with schema dbo,
                                        // gives INNER JOIN "dbo"."Customers" ON "Orders"."CustId"
                                        // = "Customers"."Id".
                                        joinModifiedQuery = "\n " + d.JoinType.ToString().ToUpper() + " JOIN "
                                            + "\"" + d.Source.Table.TableSchema + "\"." + tabDestName + " ON " + tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\"";
                                    }
                                    else
                                    {
                                        // Otherwise the destination is already in the FROM or is
                                        // the main table, so the source table is joined instead,
                                        // with the same ON condition.
                                        joinModifiedQuery = "\n " + d.JoinType.ToString().ToUpper() + " JOIN "
                                           + "\"" + d.Source.Table.TableSchema + "\"." + tabSourceName + " ON " + tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\"";
                                    }
                                    // An exact-text check, so the same relation met twice in the
                                    // scan is written only once.
                                    if (!(modifiedQuery.Contains(joinModifiedQuery)))
                                    {
                                        modifiedQuery = modifiedQuery + joinModifiedQuery;
                                    }
                                }
                                else
                                {
                                    // Source entry reached, either at indexN zero or at an earlier
                                    // entry with the same name and alias. The join text is built
                                    // exactly as in the destination branch.
                                    if (tablesActual[indexJ - indexN].Name + tablesActual[indexJ - indexN].TableAlias == d.Source.Table.Name + d.Source.Table.TableAlias)
                                    {
                                        if (String.IsNullOrEmpty(d.Source.Table.TableAlias))
                                        {
                                            tabSource = "\"" + d.Source.Table.Name + "\"";
                                            tabSourceName = "\"" + d.Source.Table.Name + "\"";
                                        }
                                        else

                                        {
                                            tabSource = "\"" + d.Source.Table.TableAlias + "\"";
                                            tabSourceName = "\"" + d.Source.Table.Name + "\" AS \"" + d.Source.Table.TableAlias + "\"";
                                        }
                                        if (String.IsNullOrEmpty(d.Destination.Table.TableAlias))
                                        {
                                            tabDest = "\"" + d.Destination.Table.Name + "\"";
                                            tabDestName = "\"" + d.Destination.Table.Name + "\"";
                                        }
                                        else
                                        {
                                            tabDest = "\"" + d.Destination.Table.TableAlias + "\"";
                                            tabDestName = "\"" + d.Destination.Table.Name + "\" AS \"" + d.Destination.Table.TableAlias + "\"";
                                        }
                                        if (modifiedQuery.Contains(" JOIN \"" + d.Source.Table.TableSchema + "\"." + tabSourceName) && modifiedQuery.Contains(tabDest))
                                        {
                                            if (!(modifiedQuery.Contains(tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\""))
                                                && !(modifiedQuery.Contains(tabDest + ".\"" + d.Destination.Name + "\" = " + tabSource + ".\"" + d.Source.Name + "\"")))
                                            {
                                                joinModifiedQuery = "\n AND JOIN " + tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\"";
                                            }
                                            else
                                            {
                                                joinModifiedQuery = string.Empty;

                                            }
                                        }
                                        else if (!(modifiedQuery.Contains(tabDest)) && (d.Destination.Table.Name + d.Destination.Table.TableAlias != mainTable.Name + mainTable.TableAlias))
                                        {
                                            joinModifiedQuery = "\n " + d.JoinType.ToString().ToUpper() + " JOIN "
                                                + "\"" + d.Source.Table.TableSchema + "\"." + tabDestName + " ON " + tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\"";
                                        }
                                        else
                                        {
                                            joinModifiedQuery = "\n " + d.JoinType.ToString().ToUpper() + " JOIN "
                                               + "\"" + d.Source.Table.TableSchema + "\"." + tabSourceName + " ON " + tabSource + ".\"" + d.Source.Name + "\" = " + tabDest + ".\"" + d.Destination.Name + "\"";
                                        }
                                        if (!(modifiedQuery.Contains(joinModifiedQuery)))
                                        {
                                            modifiedQuery = modifiedQuery + joinModifiedQuery;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Tables that no relation brought in are appended as comma-separated entries, so they
            // sit after all JOINs. Example: unjoined tables C and D, scanned in name order, each
            // appended, give ", C, D" after the join lines.
            for (int indexJ = 0; indexJ < tablesActual.Count; indexJ++)
            {
                // The main table is skipped in both branches because BuildFromClause already wrote
                // it first.
                if (string.IsNullOrEmpty(tablesActual[indexJ].TableAlias))
                {
                    // A table counts as present when its quoted name is followed by " ON ", which
                    // is how the join lines write a joined table.
                    if (!(modifiedQuery.Contains("\"" + tablesActual[indexJ].Name + "\" ON ")) && (tablesActual[indexJ].Name + tablesActual[indexJ].TableAlias != mainTable.Name + mainTable.TableAlias))
                    {
                        string scheme;
                        if (string.IsNullOrEmpty(tablesActual[indexJ].TableSchema))
                        {
                            scheme = string.Empty;
                        }
                        else
                        {
                            scheme = "\"" + tablesActual[indexJ].TableSchema + "\".";
                        }
                        // Example: a table Notes in schema dbo that no join reached adds a comma
                        // and "dbo"."Notes".
                        modifiedQuery = modifiedQuery + ", " + scheme + "\"" + tablesActual[indexJ].Name + "\"";
                    }
                }
                else
                {
                    string scheme;
                    if (string.IsNullOrEmpty(tablesActual[indexJ].TableSchema))
                    {
                        scheme = string.Empty;
                    }
                    else
                    {
                        scheme = "\"" + tablesActual[indexJ].TableSchema + "\".";
                    }
                    // Aliased tables count as present when their quoted name, AS and quoted alias
                    // appear, which is how join lines write them.
                    if (!(modifiedQuery.Contains("\"" + tablesActual[indexJ].Name + "\" AS \"" + tablesActual[indexJ].TableAlias + "\""))
                        && (tablesActual[indexJ].Name + tablesActual[indexJ].TableAlias != mainTable.Name + mainTable.TableAlias))
                    {
                        // Here the alias follows AS without quotes, unlike in join lines.
                        modifiedQuery = modifiedQuery + ", " + scheme + "\"" + tablesActual[indexJ].Name + "\" AS " + tablesActual[indexJ].TableAlias;
                    }
                }
            }
            // The text starts with a newline for a join line or a comma for an unjoined table, so
            // it can follow the first table directly. It is empty when the designer holds only the
            // main table.
            return modifiedQuery;
        }
        #endregion
    }
}
