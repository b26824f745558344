/*
 * Matches the whole statement with one regex, then reads its clauses in a fixed order. FROM comes
 * first: it fills mgr.Tables with clones of the database's tables, which every later column
 * reference resolves against. Then the select list, WHERE, HAVING, GROUP BY and ORDER BY fill one
 * shared collection of field records. FindOrAddField reuses a column's existing record, so a
 * column that is selected, filtered and ordered ends up as one record. Top-level splitting of
 * lists and AND-ed conditions ignores separators inside parentheses and quotes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;

namespace VisualQueryBuilder.SqlQueryParser
{
    /// <summary>
    /// Reads a plain SELECT statement back into the designer: the tables of its FROM clause (with
    /// their aliases) go into the data source, the equalities of its JOIN ... ON conditions become
    /// relations, and each select item, AND-ed WHERE/HAVING condition, GROUP BY and ORDER BY item
    /// becomes a field record. Sub-queries, OR, IN and expressions other than one column or one
    /// aggregate of a column are not read: they raise a QueryBuilderException.
    /// </summary>
    public static class QueryParser
    {
        /// <summary>
        /// IgnoreCase accepts keywords in any case, and Singleline lets "." cross newlines so
        /// multi-line statements match.
        /// </summary>
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// Each lazy group stops at the next clause keyword, and the optional clauses must come in
        /// the order WHERE, GROUP BY, HAVING, ORDER BY. For "SELECT a FROM t WHERE x = 1 ORDER BY
        /// a" this gives from "t", where "x = 1" and order "a".
        /// </summary>
        private static readonly Regex Statement = new Regex(
            @"^\s*SELECT\s+(?<distinct>DISTINCT\s+)?(?:TOP\s+(?<top>\d+)\s+)?(?<select>.*?)\s+FROM\s+(?<from>.*?)" +
            @"(?:\s+WHERE\s+(?<where>.*?))?(?:\s+GROUP\s+BY\s+(?<group>.*?))?(?:\s+HAVING\s+(?<having>.*?))?" +
            @"(?:\s+ORDER\s+BY\s+(?<order>.*?))?\s*;?\s*$", Options);

        /// <summary>
        /// The join kind is discarded, so each piece left by Split is "table [alias] [ON
        /// condition]".
        /// </summary>
        private static readonly Regex Join = new Regex(@"\s+(?:INNER\s+|(?:LEFT|RIGHT|FULL)(?:\s+OUTER)?\s+|CROSS\s+)?JOIN\s+", Options);

        /// <summary>
        /// Only a whole expression that is one call matches. "COUNT(DISTINCT o.id)" gives fn COUNT,
        /// the distinct group, and arg "o.id".
        /// </summary>
        private static readonly Regex Aggregate = new Regex(@"^(?<fn>AVG|COUNT|MAX|MIN|SUM|RANK)\s*\(\s*(?<distinct>DISTINCT\s+)?(?<arg>.*?)\s*\)$", Options);

        /// <summary>
        /// col runs up to the first space or comparison character, and rest keeps the operator with
        /// its value: "price &gt;= 10" gives col "price" and rest "&gt;= 10".
        /// </summary>
        private static readonly Regex Condition = new Regex(@"^(?<col>[^\s=<>!]+)\s*(?<rest>(?:<>|!=|>=|<=|=|<|>|LIKE\s|BETWEEN\s).*)$", Options);

        public static ParserResult ParseSql(string sql, ConnectionType connectionType, DataSourcesManager mgr, DataBaseEntity dataBase)
        {
            // A null statement is matched as empty text, so it fails the match and raises the same
            // exception.
            Match statement = Statement.Match(sql ?? string.Empty);
            if (!statement.Success)
                throw new QueryBuilderException("Only SELECT ... FROM ... statements can be read into the designer.");

            var fields = new ObservableCollection<BuilderFieldRecord>();

            // FROM: "a x, b" or "a x JOIN b y ON x.c = y.c ..."
            foreach (string part in Join.Split(statement.Groups["from"].Value).SelectMany(p => SplitTopLevel(p, ",")))
            {
                // Index 0 is the table reference; index 1, when present, is the join condition.
                string[] tableAndOn = Regex.Split(part, @"\s+ON\s+", Options);
                // Dropping AS makes "Orders AS o" and "Orders o" both give ["Orders", "o"].
                string[] reference = tableAndOn[0].Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(w => !w.Equals("AS", StringComparison.OrdinalIgnoreCase)).ToArray();
                // The last name is the table and the one before it the schema: "[dbo].[Orders]"
                // gives schema "dbo" and table "Orders".
                string[] names = reference[0].Split('.').Select(Unquote).ToArray();
                string tableName = names.Last();
                string schema = names.Length > 1 ? names[names.Length - 2] : null;
                // The schema is compared only when both the query and the table have one.
                TableEntity found = dataBase.Tables.FirstOrDefault(t => Same(Unquote(t.Name), tableName)
                    && (schema == null || string.IsNullOrEmpty(t.TableSchema) || Same(t.TableSchema, schema)));
                if (found == null)
                    throw new QueryBuilderException("The table " + reference[0] + " is not in the database.");
                // The alias is set on a clone, not on the database's entity, so one table used
                // twice under two aliases gives two data-source entries.
                var table = (TableEntity)found.Clone();
                table.TableAlias = reference.Length > 1 ? Unquote(reference[1]) : string.Empty;
                mgr.Tables.Add(table);

                // The ON condition is read after this table is added, so it can reference this
                // table and any earlier one.
                if (tableAndOn.Length > 1)
                {
                    foreach (string equality in SplitTopLevel(tableAndOn[1], " AND "))
                    {
                        // Both sides must resolve to columns, as in "o.cust_id = c.id"; each
                        // equality becomes one relation.
                        string[] sides = equality.Split('=');
                        if (sides.Length != 2)
                            throw new QueryBuilderException("Only equalities can join tables: " + equality);
                        mgr.Relations.Add(new Relation(ResolveColumn(mgr, sides[0]), ResolveColumn(mgr, sides[1])));
                    }
                }
            }

            // SELECT list
            foreach (string item in SplitTopLevel(statement.Groups["select"].Value, ","))
            {
                string[] exprAndAlias = Regex.Split(item.Trim(), @"\s+AS\s+", Options);
                string expression = exprAndAlias[0].Trim();
                // A bare "*" adds no field record.
                if (expression == "*")
                    continue;
                // ClauseType.Where marks a plain column; an aggregate replaces it with its
                // function's member.
                var clauseType = ClauseType.Where;
                Match aggregate = Aggregate.Match(expression);
                if (aggregate.Success)
                {
                    // The member name is built from an optional "Distinct" plus the function,
                    // case-insensitively: "count(distinct x)" parses the name "Distinctcount", and
                    // Enum.Parse throws if no member has that name.
                    clauseType = (ClauseType)Enum.Parse(typeof(ClauseType),
                        (aggregate.Groups["distinct"].Success ? "Distinct" : "") + aggregate.Groups["fn"].Value, true);
                    expression = aggregate.Groups["arg"].Value;
                }
                // "t.*" with no "*" column in the table: the builder writes t.* itself for a
                // table that has no field.
                if (expression.EndsWith(".*") && !mgr.Tables.Any(t => t.Columns != null && t.Columns.Any(c => c.Name == "*")))
                    continue;
                // Select items are output; columns met only in later clauses are added with output
                // false.
                BuilderFieldRecord record = AddField(fields, mgr, expression, true);
                record.ClauseType = clauseType;
                if (exprAndAlias.Length > 1)
                    record.Alias = Unquote(exprAndAlias[1].Trim());
            }

            // Conditions come after the select list, so a condition on a selected column is stored
            // on that column's record.
            AddConditions(fields, mgr, statement.Groups["where"].Value, ClauseType.Where);
            AddConditions(fields, mgr, statement.Groups["having"].Value, ClauseType.Having);

            // GROUP BY and ORDER BY run after the conditions, so they find records already made
            // rather than adding duplicates.
            foreach (string item in SplitTopLevel(statement.Groups["group"].Value, ","))
                FindOrAddField(fields, mgr, item).Output_GroupBy = true;

            foreach (string item in SplitTopLevel(statement.Groups["order"].Value, ","))
            {
                string[] words = item.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Only the word right after the column is checked, so anything other than DESC
                // sorts ascending.
                bool descending = words.Length > 1 && Same(words[1], "DESC");
                FindOrAddField(fields, mgr, words[0]).OrderByEnumVal = descending ? OrderByEnumeration.DESC : OrderByEnumeration.ASC;
            }

            // GroupRecords is set when there is a GROUP BY or any record is aggregated.
            // RecordCount 0 stands for no TOP.
            return new ParserResult
            {
                Fields = fields,
                GroupRecords = statement.Groups["group"].Success || fields.Any(f => f.ClauseType != ClauseType.Where && f.ClauseType != ClauseType.Having),
                RecordCount = statement.Groups["top"].Success ? int.Parse(statement.Groups["top"].Value) : 0,
                RestrictionType = statement.Groups["distinct"].Success ? QueryRestrictionType.Distinct : QueryRestrictionType.All
            };
        }

        /// <summary>
        /// Each AND-ed "column operator value" becomes the column's criteria; a column that is not
        /// selected gets a field record that is not output.
        /// </summary>
        private static void AddConditions(ObservableCollection<BuilderFieldRecord> fields, DataSourcesManager mgr, string conditions, ClauseType clauseType)
        {
            // An absent clause is empty text, which splits into no parts, so nothing is added.
            foreach (string condition in SplitTopLevel(conditions, " AND "))
            {
                Match match = Condition.Match(condition.Trim());
                if (!match.Success)
                    throw new QueryBuilderException("The condition cannot be read into the designer: " + condition);
                BuilderFieldRecord record = FindOrAddField(fields, mgr, match.Groups["col"].Value);
                // A second condition on the same column throws instead of overwriting the first.
                if (!string.IsNullOrEmpty(record.ClauseValue))
                    throw new QueryBuilderException("Only one condition per column can be read into the designer: " + condition);
                record.ClauseValue = match.Groups["rest"].Value.Trim();
                record.ClauseType = clauseType;
            }
        }

        /// <summary>
        /// Looks only among plain (Where or Having) records with the column's qualified name and
        /// alias. Without such a record it adds a record that is not output.
        /// </summary>
        private static BuilderFieldRecord FindOrAddField(ObservableCollection<BuilderFieldRecord> fields, DataSourcesManager mgr, string columnReference)
        {
            ColumnEntity column = ResolveColumn(mgr, columnReference);
            // An aggregated field holds no criteria, grouping or order of its own column.
            return fields.FirstOrDefault(f => f.FieldName == column.Table.FullName + "." + column.Name && f.TableAlias == column.Table.TableAlias
                                              && (f.ClauseType == ClauseType.Where || f.ClauseType == ClauseType.Having))
                   ?? AddField(fields, mgr, columnReference, false);
        }

        /// <summary>
        /// A field record as the designer makes it for a ticked column, and the column ticked.
        /// </summary>
        private static BuilderFieldRecord AddField(ObservableCollection<BuilderFieldRecord> fields, DataSourcesManager mgr, string columnReference, bool output)
        {
            ColumnEntity column = ResolveColumn(mgr, columnReference);
            var record = new BuilderFieldRecord
            {
                ColName = column.Name,
                FieldExpression = column.Table.FullName + "." + column.Name,
                TableAlias = column.Table.TableAlias,
                Output = output,
                Output_Show = output,
                Output_GroupBy = false,
                OrderByEnumVal = OrderByEnumeration.None,
                ClauseType = ClauseType.Where
            };
            fields.Add(record);
            // Each name, table and alias combination is ticked once, however many clauses use the
            // column.
            if (!mgr.SelectedColumns.Any(c => c.Name == column.Name && c.Table.Name == column.Table.Name && c.Table.TableAlias == column.Table.TableAlias))
                mgr.SelectedColumns.Add(column);
            return record;
        }

        /// <summary>
        /// "column", "table.column", "alias.column" or "schema.table.column" of a table in the
        /// data source; the result is a copy of the column whose Table is that table (with alias).
        /// </summary>
        private static ColumnEntity ResolveColumn(DataSourcesManager mgr, string reference)
        {
            // "o.price" gives qualifier "o" and column "price"; "dbo.Orders.id" gives qualifier
            // "Orders".
            string[] names = reference.Trim().Split('.').Select(Unquote).ToArray();
            string columnName = names.Last();
            string qualifier = names.Length > 1 ? names[names.Length - 2] : null;
            // Tables are tried in data-source order, so an unqualified column found in two tables
            // resolves to the first.
            foreach (TableEntity table in mgr.Tables)
            {
                // The qualifier matches a table's alias, or its name when the table has no alias.
                if (qualifier != null && !Same(table.TableAlias, qualifier) && !(string.IsNullOrEmpty(table.TableAlias) && Same(Unquote(table.Name), qualifier)))
                    continue;
                ColumnEntity column = table.Columns?.FirstOrDefault(c => Same(c.Name, columnName));
                if (column == null)
                    continue;
                // The copy's Table points at the aliased data-source table without changing the
                // database column.
                var copy = (ColumnEntity)column.Clone();
                copy.Table = table;
                return copy;
            }
            throw new QueryBuilderException("The column " + reference.Trim() + " is not in the tables of the query.");
        }

        /// <summary>
        /// Splits on the separator where it is outside parentheses and quotes; empty text gives no
        /// parts.
        /// </summary>
        private static IEnumerable<string> SplitTopLevel(string text, string separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Inside quotes only the closing quote counts, so separators and parentheses there
                // are ignored.
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0 && string.Compare(text, i, separator, 0, separator.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + separator.Length;
                    // Setting i to start - 1 makes the loop's increment resume scanning right
                    // after the separator.
                    i = start - 1;
                }
            }
            parts.Add(text.Substring(start));
            // Whitespace-only parts are dropped, so empty text or a trailing separator gives no
            // empty part.
            return parts.Where(p => p.Trim().Length > 0);
        }

        private static string Unquote(string name)
        {
            // Strips brackets, double quotes and backticks from both ends: "[Order Details]"
            // becomes "Order Details".
            return name.Trim().Trim('"', '[', ']', '`');
        }

        private static bool Same(string a, string b)
        {
            // Null counts as empty, so a null alias equals an empty one.
            return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}
