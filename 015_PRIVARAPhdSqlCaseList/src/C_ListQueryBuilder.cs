/*
 * Builds the SQL text and command parameters for a case list over one scenario: a select list, a
 * FROM clause with the fixed scenario joins, id-code entry joins, table joins collected in a
 * C_ListJoinList, a WHERE clause from nested filter groups, an ORDER BY, and, when leading sort
 * fields are grouping fields, dense_rank and windowed count columns. A build method
 * (buildSqlStatement or the report, group or case-scenario variants) must run first. It resets the
 * shared StringBuilders and the parameter list and fills them, and a get…Statement method then
 * joins the pieces into one statement. Every part shares paramCount, which numbers parameter
 * labels and join aliases, and sortParamsList, which addParameters copies into the SqlCommand.
 * NoParameters switches every filter and join from named parameters to inline literals.
 */
using PRIVARA.PhdSql.Framework.Dal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// One instance keeps its clause builders between calls, so a build call and the matching
    /// get…Statement or BuildCountSelect call must be made on the same instance, in that order.
    /// </summary>
    public class C_ListQueryBuilder
    {
        /// <summary>
        /// Padded with spaces on both sides so it can be appended straight after a column name, as
        /// in "cc.label is null ".
        /// </summary>
        private const string nullCheck = " is null ";
        private const string cteQuery = @"with cteIcons (CaseId, isincremental, caseattributes) as (
        select ss.CaseCaseId, ss.IsIncremental, ss.CaseAttributes
        from cases.ScenarioSettings ss
        where ss.CorpScenarioId = @inParentScenarioId
        ) ";
        /// <summary>
        /// The aliases bm, cc, ss, cp and sr are only defined by the FROM text from
        /// DefaultCaseScenarioJoin, which buildSqlStatement appends after this select list.
        /// BookMark becomes 0 when the user has no bookmark row, and Flags falls back to the
        /// scenario settings attributes when no CaseProperty row joins.
        /// </summary>
        private string notLinkedBaseSelect =
@"select cc.CaseCaseId, isnull(bm.bitFlag, 0) [BookMark], 
               cc.MajorPhaseId, ss.IsIncremental, isnull(cp.SumPlot, ss.CaseAttributes) [Flags], sr.ExcludeSum ";
        /// <summary>
        /// Set by buildSqlStatement to notLinkedBaseSelect on both the parent and the child
        /// scenario path.
        /// </summary>
        private string baseSelect;

        internal int parentScenarioId;
        private int idCodeCount;

        /// <summary>
        /// ORDER BY body without the keyword. Text already in it is checked by AddOrderByColumn so
        /// the same alias.column is not listed twice, and its emptiness decides whether
        /// getSelectStatement falls back to cc.CaseCaseId.
        /// </summary>
        internal StringBuilder orderStr;
        /// <summary>
        /// Cumulative order keys of the group fields: element i lists sort fields 1 to i+1, so each
        /// key extends the one before it. Only groupCount - 1 entries are filled.
        /// </summary>
        private StringBuilder[] rankStr;
        /// <summary>
        /// Sum of dense_rank expressions over the rankStr keys, aliased [BlindId]. When it is empty
        /// the select list gets the constant 1 instead.
        /// </summary>
        private StringBuilder blindIdStr;
        /// <summary>
        /// Select list of the grouping count query, written by BuildCountQuery; BuildCountSelect
        /// later appends FROM, joins, WHERE and ORDER BY to it.
        /// </summary>
        private StringBuilder countQuery;
        /// <summary>
        /// Holds the select list followed by the FROM clause; the get…Statement methods put id-code
        /// joins, other joins and WHERE after it.
        /// </summary>
        public StringBuilder selectStr;
        /// <summary>
        /// Table ids that the sort fields, subtotal fields and filter fields need.
        /// LoadJoinStatements and BuildJoinClause turn them into join text.
        /// </summary>
        private C_ListJoinList joins;
        /// <summary>
        /// Built from two sources in order: id-code join clauses that ProcessFields copies from
        /// filter fields, then the clause from the joins list.
        /// </summary>
        internal StringBuilder joinStr;
        /// <summary>
        /// Left outer joins to Cases.IdCodeEntry, one per id-code sort or subtotal field. It can be
        /// kept across builds when idCodeJoinBuilt is true.
        /// </summary>
        internal StringBuilder idCodeJoinStr;
        /// <summary>
        /// Starts empty and is replaced as a whole by fillWhereClause only when at least one filter
        /// group produced text.
        /// </summary>
        private StringBuilder whereStr;

        private CurrentUserClass currentUser = CurrentUserClass.Instance;
        private IPhdAdo ado;
        /// <summary>
        /// Read on every buildOrderBy call for the AlphaNumSort setting, so a change to that
        /// setting applies to the next ORDER BY that is built.
        /// </summary>
        PHDRegistryCurrentUser reg = new PHDRegistryCurrentUser(Phd_WinEnum.Case_List);

        private SortOrderStruc sort;
        private FilterStruc filter;
        /// <summary>
        /// Every named parameter the statement uses, in the order added. DefaultCaseScenarioJoin
        /// puts its five fixed entries at the front, and addParameters copies the list into the
        /// command.
        /// </summary>
        public List<SortParams> sortParamsList;

        /// <summary>
        /// Shared counter for parameter label suffixes and id-code aliases. Build methods reset it
        /// to 0, and DefaultCaseScenarioJoin sets it to 4, so filter labels built after the FROM
        /// clause start at _4.
        /// </summary>
        internal int paramCount;
        /// <summary>
        /// A value of zero or less is replaced by the current user's scenario the first time
        /// DefaultCaseScenarioJoin runs.
        /// </summary>
        internal int scenaroId;

        /// <summary>
        /// Number of consecutive GroupField flags from sort field 0, set by BuildRankFunction.
        /// BuildCountSelect needs at least 2 here when an ORDER BY exists, because it reads
        /// rankStr[groupCount - 2].
        /// </summary>
        public int groupCount { get; internal set; }
        /// <summary>
        /// When true, filters, id-code joins and the FROM clause put values into the SQL text as
        /// literals, and no parameters are collected for them.
        /// </summary>
        internal bool NoParameters { get; set; }
        /// <summary>
        /// When true, buildSqlStatement writes only the base columns, case id, case name and a
        /// constant BlindId, whatever the sort fields hold.
        /// </summary>
        internal bool CaseIdOnlyList { get; set; }

        /// <summary>
        /// Compared with SpecialValue of a CaseType integer filter; on a match buildIntegerFilter
        /// tests ss.IsIncremental instead of the field's own column.
        /// </summary>
        private static int incrementalId = 50;

        /// <summary>
        /// Initializes a new instance of the <see cref="C_ListQueryBuilder"/> class.
        /// </summary>
        /// <param name="scenId">The scen id.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="ado">The ado.</param>
        public C_ListQueryBuilder(int scenId, SortOrderStruc sort, FilterStruc filter, IPhdAdo ado)
        {
            // sort and filter are only stored here. Nothing is built until a build method runs, so
            // the clause builders stay null until then.
            setSortFilter(sort, filter);
            this.ado = ado;
            scenaroId = scenId;
            NoParameters = false;
            // The join list keeps its own reference to the data access object and uses it when
            // LoadJoinStatements resolves join text.
            joins = new C_ListJoinList(this.ado);
            paramCount = 0;
        }

        /// <summary>
        /// True when the list is built for the parent scenario itself. It chooses between the
        /// parent and child FROM clauses in DefaultCaseScenarioJoin.
        /// </summary>
        private bool OnParentScenario
        {
            get { return parentScenarioId == scenaroId; }
        }

        /// <summary>
        /// Sets the sort filter.
        /// </summary>
        /// <param name="sort">The sort.</param>
        /// <param name="filter">The filter.</param>
        public void setSortFilter(SortOrderStruc sort, FilterStruc filter)
        {
            this.sort = sort;
            this.filter = filter;
        }

        /// <summary>
        /// Gets the select statement.
        /// </summary>
        /// <param name="withHint">if set to <c>true</c> [with hint].</param>
        /// <returns></returns>
        public string getSelectStatement(bool withHint = false)
        {
            // Combines the pieces in a fixed order: select and FROM, id-code joins, other joins,
            // WHERE, ORDER BY, then the query hint. whereStr and orderStr must already be
            // non-null, so a build method must run first. With withHint true, the cs alias of
            // Cases.Scenario is pointed at the IDXC_PCS_ProjScenCase index.
            StringBuilder sb = new StringBuilder();
            sb.Append(selectStr.ToString());
            if (idCodeJoinStr != null && idCodeJoinStr.Length > 0)
                sb.Append(" " + idCodeJoinStr.ToString());
            if (joinStr != null && joinStr.Length > 0)
                sb.Append(" " + joinStr.ToString());
            if (whereStr.Length > 0)
            {
                sb.Append(whereStr.ToString());
            }
            if (orderStr.Length > 0) //do an order by only if a field was selected.
                sb.Append(" order by " + orderStr.ToString());
            else
                sb.Append(" order by cc.CaseCaseId ");

            if (withHint)
            {
                sb.Append(" option(recompile,TABLE HINT(cs, INDEX(IDXC_PCS_ProjScenCase)))");
            }
            else
            {
                sb.Append(" option(recompile)");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the cl current case select stmt.
        /// </summary>
        /// <returns></returns>
        public string getClCurrentCaseSelectStmt()
        {
            // Uses the same select, joins and filters, restricted to one case with no ORDER BY or
            // hint. The @inCurrentCaseId parameter is not added anywhere in this class, so the
            // caller must put it on the command.
            StringBuilder sb = new StringBuilder();
            sb.Append(selectStr.ToString());
            if (idCodeJoinStr != null && idCodeJoinStr.Length > 0)
                sb.Append(" " + idCodeJoinStr.ToString());
            if (joinStr != null && joinStr.Length > 0)
                sb.Append(" " + joinStr.ToString());
            if (whereStr.Length > 0)
            {
                sb.Append(whereStr.ToString());
                // whereStr always starts with " where", so the case condition is joined with
                // "and"; with no filter the WHERE keyword is written here instead.
                sb.Append(" and cc.CaseCaseId = @inCurrentCaseId ");
            }
            else
                sb.Append(" where cc.CaseCaseId = @inCurrentCaseId ");
            return sb.ToString();
        }

        /// <summary>
        /// Gets the select statement prospects.
        /// </summary>
        /// <returns></returns>
        public string getSelectStatementProspects()
        {
            // Same assembly as getSelectStatement, except that an empty orderStr sorts by the
            // [Case Eco Start] column alias, which the select list must then contain. No table
            // hint is added.
            StringBuilder sb = new StringBuilder();
            sb.Append(selectStr.ToString());
            if (idCodeJoinStr != null && idCodeJoinStr.Length > 0)
                sb.Append(" " + idCodeJoinStr.ToString());
            if (joinStr != null && joinStr.Length > 0)
                sb.Append(" " + joinStr.ToString());
            if (whereStr.Length > 0)
            {
                sb.Append(whereStr.ToString());
            }
            if (orderStr.Length > 0) //do an order by only if a field was selected.
                sb.Append(" order by " + orderStr.ToString());
            else
                sb.Append(" order by [Case Eco Start] ");
            sb.Append(" option(recompile)");
            return sb.ToString();
        }

        /// <summary>
        /// Gets the select statement.
        /// </summary>
        /// <returns></returns>
        public string getSelectStatementGlbEdit()
        {
            // Same as getSelectStatement called with withHint true: the index hint on cs is always
            // appended.
            StringBuilder sb = new StringBuilder();
            sb.Append(selectStr.ToString());
            if (idCodeJoinStr != null && idCodeJoinStr.Length > 0)
                sb.Append(" " + idCodeJoinStr.ToString());
            if (joinStr != null && joinStr.Length > 0)
                sb.Append(" " + joinStr.ToString());
            if (whereStr.Length > 0)
            {
                sb.Append(whereStr.ToString());
            }
            if (orderStr.Length > 0) //do an order by only if a field was selected.
                sb.Append(" order by " + orderStr.ToString());
            else
                sb.Append(" order by cc.CaseCaseId ");

            sb.Append(" option(recompile,TABLE HINT(cs, INDEX(IDXC_PCS_ProjScenCase)))");

            return sb.ToString();
        }

        /// <summary>
        /// Appends the FROM and join text for one subtotal level to sb; the caller has already
        /// written the select list into sb and supplies the group-by list and any subtotal id-code
        /// joins. It finishes with an ORDER BY and resets the command's parameters from
        /// sortParamsList. subTotalIndex picks the sort field whose SubTotalFields drive the extra
        /// joins and ordering.
        /// </summary>
        public void getSelectStatementSubTotal(
            ref StringBuilder sb, 
            ref StringBuilder groupBy, 
            ref StringBuilder subTotalIdCodeJoins, 
            SqlCommand cmd, 
            int subTotalIndex)
        {
            //first join any additional tables needed for the subtotal parameters
            C_ListJoinList joins2 = new C_ListJoinList(ado);
            // BinarySearch below gives reliable answers only on a sorted list, so the main join
            // list is sorted in place first. That also changes its order for later callers.
            joins.tabeIdList.Sort();
            // Only tables not already joined by the main list go into joins2. Its clause is added
            // before the main join text so no table is joined twice.
            for (int i = 0; i < sort.sortFields[subTotalIndex].SubTotalFields.Count; i++)
            {
                if ((joins.tabeIdList.BinarySearch(sort.sortFields[subTotalIndex].SubTotalFields[i].ActualListTablesId) < 0) &&
                    (joins.tabeIdList.BinarySearch(23) < 0))  //presume it will already be in the base select
                {
                    joins2.AddTableId(sort.sortFields[subTotalIndex].SubTotalFields[i].ActualListTablesId);
                }
            }

            // Also puts the five fixed parameters at the front of sortParamsList if they are not
            // already there, and sets paramCount to 4.
            sb.Append(DefaultCaseScenarioJoin(cmd));
            if (joins2.tabeIdList.Count > 0)
            {
                joins2.LoadJoinStatements(ado);
                sb.Append(joins2.BuildJoinClause());
            }

            if (idCodeJoinStr != null && idCodeJoinStr.Length > 0)
                sb.Append(" " + idCodeJoinStr.ToString());
            if (joinStr != null && joinStr.Length > 0)
                sb.Append(" " + joinStr.ToString());
            // subTotalIdCodeJoins supplies joins for subtotal id-code fields, such as the ones
            // buildSubtotalIdCodeJoin writes. They come after the main joins so their aliases do
            // not clash with the cidc_ aliases.
            if (subTotalIndex >= 0 && subTotalIdCodeJoins != null)
            {
                string temp = subTotalIdCodeJoins.ToString();
                sb.Append(temp);
            }
            
            if (whereStr.Length > 0)
            {
                sb.Append(whereStr.ToString());
            }
            // groupBy arrives without the keyword, like orderStr; an empty builder leaves the
            // query ungrouped.
            if (groupBy.Length > 0)
                sb.Append(" group by " + groupBy.ToString());

                //always have an order by, this sorts the top section and then orders the additional subtotals
                //in the following foreach loops.
            if (subTotalIndex == 0)
            {
                // At the top level only the subtotal fields order the rows, and id-code subtotal
                // fields go through the alias form that buildOrderBy produces.
                sb.Append(" order by ");
                for (int i = 0; i < sort.sortFields[subTotalIndex].SubTotalFields.Count; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    if (sort.sortFields[subTotalIndex].SubTotalFields[i].IdCodeId > 0)
                    {
                        buildOrderBy(ref sb, sort.sortFields[subTotalIndex].SubTotalFields[i]);
                    }
                    else
                        sb.Append(sort.sortFields[subTotalIndex].SubTotalFields[i].SortTableAlias + "." +
                            sort.sortFields[subTotalIndex].SubTotalFields[i].ActualSortColumn);
                }
            }
            // At deeper levels the group sort fields 1 to subTotalIndex come first, with their own
            // direction, and then the subtotal fields. With subTotalIndex 2, the order is field 1,
            // field 2, then each subtotal field of field 2.
            if (subTotalIndex > 0)
            {
                sb.Append(" order by ");
                for (int j = 1; j < subTotalIndex + 1; j++)
                {
                    if (j > 1)
                        sb.Append(", ");
                    if (sort.sortFields[j].SortDir == PhdSortDirEnum.Desc)
                        sb.Append(sort.sortFields[j].SortTableAlias + "." + sort.sortFields[j].ActualSortColumn + " desc ");
                    else
                        sb.Append(sort.sortFields[j].SortTableAlias + "." + sort.sortFields[j].ActualSortColumn);
                }
                // The comma only appears when subtotal fields follow, so the ORDER BY does not end
                // with a trailing comma.
                if (sort.sortFields[subTotalIndex].SubTotalFields.Count > 0)
                    sb.Append(", ");
                for (int i = 0; i < sort.sortFields[subTotalIndex].SubTotalFields.Count; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    if (sort.sortFields[subTotalIndex].SubTotalFields[i].IdCodeId > 0)
                        buildOrderBy(ref sb, sort.sortFields[subTotalIndex].SubTotalFields[i]);
                    else
                        sb.Append(sort.sortFields[subTotalIndex].SubTotalFields[i].SortTableAlias + "." +
                            sort.sortFields[subTotalIndex].SubTotalFields[i].ActualSortColumn);
                }
            }
            // addParameters clears the command's parameters before copying, so any parameters the
            // caller put on cmd earlier are dropped.
            sb.Append(" option(recompile)");
            addParameters(cmd);
        }
        /// <summary>
        /// Builds the order by.
        /// </summary>
        /// <param name="struc">The struc.</param>
        /// <param name="testStr">The test string.</param>
        /// <param name="direction">The direction.</param>
        internal void buildOrderBy(SortFieldsStruc struc, string testStr, string direction = "")
        {
            // The setting is read with a default of 1, so natural ordering of strings is on unless
            // the setting has been stored as something else.
            reg.openKey(Phd_WinEnum.Case_List);
            int isAlphaNumSort = reg.GetValue("AlphaNumSort", 1);
            reg.Close();
            // Only StringValue columns get natural ordering; any other column is ordered as
            // stored, with the direction appended directly.
            if (struc.ActualSortColumn == "StringValue")
            {
                if (isAlphaNumSort == 1)
                {
                    // Strings that contain a digit are left-padded with zeros to 60 characters.
                    // 'W9' becomes 58 zeros plus 'W9' and 'W10' becomes 57 zeros plus 'W10', so at
                    // position 58 '0' is compared with 'W' and W9 sorts before W10. For strings
                    // longer than 60 characters the count is negative, and SQL Server REPLICATE
                    // returns NULL for that.
                    orderStr.Append("case when " + testStr + " like '%[0-9]%' then replicate('0', 60 - Len(" +
                        testStr + ")) + " + testStr + " else " + testStr + " end " + direction);
                }
                else
                    orderStr.Append(struc.SortTableAlias + "." + struc.ActualSortColumn + direction);
            }
            else
            {
                orderStr.Append(struc.SortTableAlias + "." + struc.ActualSortColumn + direction);
            }
        }

        /// <summary>
        /// Builds the order by.
        /// </summary>
        internal void buildOrderBy(ref StringBuilder sb, SubTotalStruc sub)
        {
            // Same natural ordering as the other overload, but it writes to the caller's builder
            // and has no direction.
            reg.openKey(Phd_WinEnum.Case_List);
            int isAlphaNumSort = reg.GetValue("AlphaNumSort", 1);
            reg.Close();
            if (sub.ActualSortColumn == "StringValue")
            {
                if (isAlphaNumSort == 1)
                {
                    // The alias is SortTableAlias with IdCodeId appended, for example alias x with
                    // IdCodeId 12 gives x12.StringValue. The subtotal id-code joins must define
                    // that alias.
                    string stst = sub.SortTableAlias + sub.IdCodeId.ToString() + "." + sub.ActualSortColumn;
                    sb.Append(" case when " + stst + " like '%[0-9]%' then replicate('0', 60 - Len(" +
                        stst + ")) + " + stst + " else " + stst + " end ");
                }
                else
                    sb.Append(sub.SortTableAlias + sub.IdCodeId.ToString() + "." + sub.ActualSortColumn);
            }
            else
            {
                sb.Append(sub.SortTableAlias + sub.IdCodeId.ToString() + "." + sub.ActualSortColumn);
            }

        }

        /// <summary>
        /// Adds the PRMS tables to join.
        /// </summary>
        /// <param name="joins">The joins.</param>
        internal void AddPrmsTablesToJoin(ref C_ListJoinList joins)
        {
            // The ids are checked against the class's own join list, this.joins, and the missing
            // ones go into the joins argument. BinarySearch expects this.joins.tabeIdList to be
            // sorted already, as getSelectStatementSubTotal leaves it.
            int CE_Info = 4;
            int Cases_Info = 5;
            int ECON_INFO = 19;

            if (this.joins.tabeIdList.BinarySearch(ECON_INFO) < 0)
            {
                joins.AddTableId(ECON_INFO);
            }
            if (this.joins.tabeIdList.BinarySearch(CE_Info) < 0)
            {
                joins.AddTableId(CE_Info);
            }
            if (this.joins.tabeIdList.BinarySearch(Cases_Info) < 0)
            {
                joins.AddTableId(Cases_Info);
            }
        }

        /// <summary>
        /// Builds the count select.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <returns></returns>
        internal string BuildCountSelect(SqlCommand ado)
        {
            // countQuery already holds the select list that BuildCountQuery wrote during
            // buildSqlStatement, so this method only adds the FROM, joins, WHERE and ORDER BY and
            // must run after that build.
            countQuery.Append(DefaultCaseScenarioJoin(ado));
            if (idCodeJoinStr != null && idCodeJoinStr.Length > 0)
                countQuery.Append(" " + idCodeJoinStr.ToString());
            if (joinStr != null && joinStr.Length > 0)
                countQuery.Append(" " + joinStr.ToString());
            if (whereStr.Length > 0)
            {
                countQuery.Append(whereStr.ToString());
            }
            // When there is an ORDER BY, rows are ordered by the widest rank key, the one covering
            // all group fields, rather than by orderStr.
            if (orderStr.Length > 0) //do an order by only if a field was selected.
                countQuery.Append(" order by " + rankStr[groupCount - 2].ToString());
            else
                countQuery.Append(" order by cc.CaseCaseId ");
            countQuery.Append(" option(recompile)");
            // Resets the command's parameters, so they include the fixed ones that the
            // DefaultCaseScenarioJoin call above may have just inserted.
            addParameters(ado);
            return countQuery.ToString();
        }

        /// <summary>
        /// Builds the SQL statement.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="idCodeJoinBuilt">if set to <c>true</c> [id code join built].</param>
        public void buildSqlStatement(SqlCommand ado, bool idCodeJoinBuilt = false)
        {
            bool isCaseName = false;
            // With idCodeJoinBuilt true, idCodeJoinStr and sortParamsList survive, so the @inCidc
            // parameters stay in step with the joins that were kept.
            setupStringBuilders(false, idCodeJoinBuilt);
            paramCount = 0;
            if (OnParentScenario)
            {
                baseSelect = notLinkedBaseSelect;
            }
            else
            {
                //need cidcJoins for the id code columns to be accounted for.
                baseSelect = notLinkedBaseSelect;
            }

            // The join list is emptied and refilled below from the current sort and filter fields,
            // so tables from an earlier build do not carry over.
            joins.Clear();
            if (!idCodeJoinBuilt)
            {
                idCodeCount = 0;
            }
            // Runs before any select column is written, because it adds a suffix to the table
            // aliases of id-code sort fields that AddSelectColumn and AddOrderByColumn then use.
            buildIdCodeJoin(ado, idCodeJoinBuilt);
            groupCount = 0;
            #region setup select string
            if (!CaseIdOnlyList)
            {
                // Sort field 0 never becomes a select column; the loops start at 1, so more than
                // one field is needed for any chosen column to appear.
                if (sort.sortFields.Count > 1)
                {
                    selectStr.Append(baseSelect.Trim() + ", ");
                    for (int i = 1; i < sort.sortFields.Count; i++)
                    {
                        if (sort.sortFields[i].C_ListColumnsId == 7) //Case Name
                        { isCaseName = true; break; }
                    }
                    // The case name column is added once, either here or by AddSelectColumn when a
                    // chosen field has column id 7.
                    if (!isCaseName)
                        selectStr.Append(CaseNameDisplay() + ", ");
                    for (int i = 1; i < sort.sortFields.Count; i++)
                    {
                        AddSelectColumn(i);
                    }
                    // Must come after the columns are added, because it fills blindIdStr, which is
                    // appended next, and writes countQuery.
                    BuildRankFunction();
                    // Without at least two group fields blindIdStr stays empty and every row gets
                    // BlindId 1.
                    if (blindIdStr.Length > 0)
                        selectStr.Append(", " + blindIdStr.ToString());
                    else
                        selectStr.Append(", 1 [BlindId]");
                }
                else //no fields added to select
                {
                    // Select lists without chosen columns still have the same shape: base columns,
                    // Case Id, Case Name and BlindId.
                    selectStr.Append(baseSelect + ", cc.CaseCaseId [Case Id], " + CaseNameDisplay() + ", 1 [BlindId]");
                }
            }
            else //add the fields that will be needed by the RCL to know what it has in the list and how to display it.
            {
                selectStr.Append(baseSelect + ", cc.CaseCaseId [Case Id], " + CaseNameDisplay() + ", 1 [BlindId]");
            }
            // This call inserts the fixed parameters and sets paramCount to 4, so filter parameter
            // labels built later start at suffix _4.
            selectStr.Append(DefaultCaseScenarioJoin(ado));
            #endregion
            #region setup orderby string
            // AddOrderByColumn builds the ORDER BY from fields 1 onward, and each field's table is
            // registered so its join is generated.
            for (int i = 1; i < sort.sortFields.Count; i++)
            {
                AddOrderByColumn(i);
                joins.AddTableId(sort.sortFields[i].ActualListTablesId);
            }
            // if the sort in done from the subtotals, this will be trumped
            for (int j = 0; j < sort.sortFields.Count - 1; j++)
            {
                // Only group fields that have a next field get their subtotal tables joined,
                // because the loop stops one before the last sort field.
                if (sort.sortFields[j].GroupField)
                {
                    for (int k = 0; k < sort.sortFields[j].SubTotalFields.Count; k++)
                    {
                        joins.AddTableId(sort.sortFields[j].SubTotalFields[k].ActualListTablesId);
                    }
                }
            }
            #endregion
            // Must exist before buildWhereClause, because ProcessFields appends id-code filter
            // joins to it.
            joinStr = new StringBuilder();
            // Must run before LoadJoinStatements, because filter fields add their tables to joins
            // while the WHERE text is built.
            buildWhereClause();

            // The join clause is appended after any id-code filter joins that ProcessFields
            // already wrote into joinStr.
            joins.LoadJoinStatements(this.ado);
            joinStr.Append(joins.BuildJoinClause().ToString());
            // Clears the command's parameters and adds the full list: id-code parameters, the five
            // fixed ones, filter parameters and filter id-code parameters.
            addParameters(ado);
        }

        private string CaseNameDisplay()
        {
            // Needs the clm alias from the caselevelMsgs join in the FROM text. When a message
            // exists it is appended to the trimmed label, otherwise the label is shown as stored.
            return " case when(clm.lblMsg is null) then cc.label else rtrim(cc.label) + clm.lblMsg end [Case Name]";
        }

        /// <summary>
        /// Builds the RPT group SQL statement.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="sqlCode">The SQL code.</param>
        public void buildRptGrpSqlStatement(SqlCommand ado, string sqlCode)
        {
            // rptCall true keeps selectStr, so the caller's report select list survives, and the
            // id-code joins are always rebuilt.
            setupStringBuilders(true);
            paramCount = 0;

            joins.Clear();
            idCodeCount = 0;
            buildIdCodeJoin(ado);

            // Report rows are ordered by rg.Label first, which the caller's select and FROM text
            // must define, then by the sort fields.
            orderStr.Append(" rg.Label");
            for (int i = 1; i < sort.sortFields.Count; i++)
            {
                AddOrderByColumn(i);
                joins.AddTableId(sort.sortFields[i].ActualListTablesId);
            }
            joinStr = new StringBuilder();
            // sqlCode is inserted as raw SQL text inside parentheses and is not parameterized.
            if (sqlCode.Length > 0)
                whereStr.Append(" where (" + sqlCode + ") ");
            joins.LoadJoinStatements(this.ado);
            joinStr.Append(joins.BuildJoinClause().ToString());
            // clearPList is false, so these parameters are added next to the ones already on the
            // command.
            addParameters(ado, false);
        }

        /// <summary>
        /// Builds the group cases SQL statement.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="sqlCode">The SQL code.</param>
        public void buildGroupCasesSqlStatement(SqlCommand ado, string sqlCode)
        {
            // Only joins and parameters are built here; no ORDER BY is produced, and selectStr is
            // left to the caller.
            setupStringBuilders(true); //<-----groups call their own save and what not
            paramCount = 0;

            // build and setup the id code join
            joins.Clear();
            idCodeCount = 0;
            buildIdCodeJoin(ado);

            int specialFlds = sortParamsList.Count;
            for (int i = 1; i < sort.sortFields.Count; i++)
            {
                joins.AddTableId(sort.sortFields[i].ActualListTablesId);
            }
            joinStr = new StringBuilder();
            joins.LoadJoinStatements(this.ado);
            joinStr.Append(joins.BuildJoinClause().ToString());
            addParameters(ado, false);
            // Appended after the parameters have been copied, and without a where keyword, so
            // sqlCode must bring its own.
            if (sqlCode.Length > 0)
                whereStr.Append(sqlCode);
        }

        /// <summary>
        /// Builds the case scen SQL statement.
        /// </summary>
        /// <param name="ado">The ado.</param>
        public void buildCaseScenSqlStatement(SqlCommand ado)
        {
            // Counts the sort fields that actually went into the ORDER BY, so the fallback below
            // applies when all of them were duplicates or had no direction.
            int noOrderBy = 0;
            setupStringBuilders(true);
            paramCount = 0;

            joins.Clear();
            idCodeCount = 0;
            buildIdCodeJoin(ado);

            int specialFlds = sortParamsList.Count;
            for (int i = 1; i < sort.sortFields.Count; i++)
            {
                if (AddOrderByColumn(i))
                    noOrderBy++;
                joins.AddTableId(sort.sortFields[i].ActualListTablesId);
            }

            // Falls back to the case id so the statement always has a defined order.
            if (noOrderBy <= 0)
                orderStr.Append(" cc.CaseCaseId");
            joinStr = new StringBuilder();
            joins.LoadJoinStatements(this.ado);
            joinStr.Append(joins.BuildJoinClause().ToString());
            addParameters(ado, false);
        }

        /// <summary>
        /// Builds the where clause.
        /// </summary>
        private void buildWhereClause()
        {
            // With no groups whereStr stays empty; group 0 is never read, since the loop below
            // starts at index 1.
            if (filter.filterGroups.Count <= 0) return;
            List<StringBuilder> grpStrings = new List<StringBuilder>();
            // Groups with a null or empty field list are skipped, and so are their sub-groups,
            // because processGroups is only called for groups that have fields.
            for (int i = 1; i < filter.filterGroups.Count; i++)
            {
                FilterGroupStruc filterGroup = filter.filterGroups[i];
                if (filterGroup.filterFields != null)
                {
                    if (filterGroup.filterFields.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        processGroups(ref filterGroup, ref sb);
                        grpStrings.Add(sb);
                    }
                }
            }
            // fillWhereClause joins the groups with the filter's top-level conjunction.
            if (grpStrings.Count >= 1)
            {
                fillWhereClause(grpStrings);
            }
        }

        /// <summary>
        /// Processes the groups.
        /// </summary>
        /// <param name="fltGroup">The FLT group.</param>
        /// <param name="sb">The sb.</param>
        private void processGroups(ref FilterGroupStruc fltGroup, ref StringBuilder sb)
        {
            FilterGroupStruc sub = null;
            int subIndex = 0;
            // Every sub-group is added after the group's own fields, each joined by the group's
            // conjunction.
            if (fltGroup.subGroups.Count > 0)
            {
                // The outer parentheses appear only when sub-groups exist. A group with fields f1
                // and f2 and one sub-group with f3 gives "((f1 conj f2) conj (f3) ) ", where conj
                // is whatever getFilterTypeConj returns.
                sb.Append("(");
            }
            ProcessFields(ref fltGroup, ref sb);
            if (fltGroup.subGroups.Count > 0)
            {
                // Recursion uses the same sb, so any depth of sub-groups is written inline, each
                // one joined with the parent group's conjunction.
                for (subIndex = 0; subIndex < fltGroup.subGroups.Count; subIndex++)
                {
                    sb.Append(CaseListDictionary.getFilterTypeConj(fltGroup.FilterType));
                    sub = fltGroup.subGroups[subIndex];
                    processGroups(ref sub, ref sb);
                }
                sb.Append(") ");
            }
        }

        /// <summary>
        /// Processes the fields.
        /// </summary>
        /// <param name="fltGroup">The FLT group.</param>
        /// <param name="sb">The sb.</param>
        private void ProcessFields(ref FilterGroupStruc fltGroup, ref StringBuilder sb)
        {
            string whereBuilder;
            phdBaseListCl<FilterFieldsStruc> fieldCollection = null;
            // A group's own fields are always wrapped in parentheses, even when there is only one,
            // so conjunctions never mix across groups.
            sb.Append("(");
            whereBuilder = CaseListDictionary.getFilterTypeConj(fltGroup.FilterType);
            fieldCollection = fltGroup.filterFields;
            {
                FilterFieldsStruc currField;
                for (int j = 0; j < fieldCollection.Count; j++)
                {
                    currField = fieldCollection[j];
                    #region idCodeProcessing
                    // The id-code join of a filter field goes into joinStr so the alias it uses in
                    // the WHERE text is defined.
                    if (currField.IdCodeId > 0)
                    {
                        joinStr.Append(currField.idJoinClause.ToString());
                    }
                    // Each filter field's table is registered so its join is generated, even when
                    // the same table is also needed by a sort field.
                    joins.AddTableId(currField.C_ListTablesId);
                    #endregion
                    // The type name picks the builder. A type not listed here appends no condition
                    // for that field.
                    switch (currField.ColumnType)
                    {
                        case "System.String":
                            {
                                buildStringFilter(currField, ref sb);
                                break;
                            }
                        case "System.Int32":
                            {
                                buildIntegerFilter(currField, ref sb);
                                break;
                            }
                        case "System.Double":
                            {
                                buildNumberFilter(currField, ref sb);
                                break;
                            }
                        case "System.Boolean":
                            {
                                buildBooleanFilter(currField, ref sb);
                                break;
                            }
                        // Byte columns are filtered like integers, as Int32 parameters or literal
                        // numbers.
                        case "System.Byte":
                            {
                                buildIntegerFilter(currField, ref sb);
                                break;
                            }
                        case "System.DateTime":
                            {
                                buildDateFilter(currField, ref sb);
                                break;
                            }
                    }

                    // The conjunction goes between fields only, so a single field or the last
                    // field is not followed by one.
                    if (fieldCollection.Count > 1)
                    {
                        if (j < fieldCollection.Count - 1)
                        {
                            sb.Append(whereBuilder);
                        }
                    }
                }
            }
            sb.Append(") ");
        }

        /// <summary>
        /// Fills the where clause.
        /// </summary>
        /// <param name="grpStrings">The GRP strings.</param>
        private void fillWhereClause(List<StringBuilder> grpStrings)
        {
            // Uses the filter's top-level FilterType, not a group's, to join the groups.
            string whereBuilder = CaseListDictionary.getFilterTypeConj(filter.FilterType);
            StringBuilder sb = new StringBuilder();
            int filterCnt = 0;
            if (grpStrings.Count >= 1)
            {
                // Several groups are wrapped in one pair of parentheses, so the conjunction inside
                // cannot mix with conditions that callers add later, such as the current-case
                // condition.
                if (grpStrings.Count == 1)
                {
                    sb.Append(" where ");
                }
                else
                {
                    sb.Append(" where (");
                }

                for (int i = 0; i < grpStrings.Count; i++)
                {
                    // Groups that are blank or only "()" do not count; if none counts, whereStr is
                    // left as it was.
                    if (!string.IsNullOrEmpty(grpStrings[i].ToString().Trim()) && grpStrings[i].ToString().Trim() != "()")
                    {
                        filterCnt++;
                    }
                    sb.Append(grpStrings[i].ToString());
                    if (i < grpStrings.Count - 1)
                    {
                        sb.Append(whereBuilder);
                    }
                }
                if (grpStrings.Count > 1)
                {
                    sb.Append(") ");
                }
                // The whole builder replaces whereStr, so any earlier WHERE text is discarded.
                if (filterCnt > 0)
                {
                    whereStr = sb;
                }
            }
        }

        /// <summary>
        /// Builds the boolean filter.
        /// </summary>
        /// <param name="flds">The flds.</param>
        private void buildBooleanFilter(FilterFieldsStruc flds, ref StringBuilder sb)
        {
            // The label is taken before the mode check, so paramCount moves on even when the value
            // is written as a literal.
            string paramLabel = MakeParamLabel(flds.ColumnLabel, flds.Sequence);

            sb.Append(flds.ColumnAlias + "." + flds.ColumnLabel);
            // Booleans are bound as Int32, so FilterValue must convert to an integer.
            if (!NoParameters)
            {
                sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + paramLabel);
                sortParamsList.Add(new SortParams(paramLabel,
                        flds.FilterValue, DbType.Int32));
            }
            else
            {
                // In literal mode the value's ToString text is inserted into the SQL directly.
                sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + " " + flds.FilterValue.ToString());
            }
        }

        /// <summary>
        /// Builds the number filter.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        private void buildNumberFilter(FilterFieldsStruc flds, ref StringBuilder sb)
        {
            string paramLabel = MakeParamLabel(flds.ColumnLabel, flds.Sequence);

            sb.Append(flds.ColumnAlias + "." + flds.ColumnLabel);
            if (!NoParameters)
            {
                // NoValueEntered becomes an is-null test and binds no parameter, though a label
                // number has already been used.
                if (flds.FilterOperator == CompareOperatorEnum.NoValueEntered)
                {
                    sb.Append(nullCheck);
                }
                else
                {
                    sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + paramLabel);
                    sortParamsList.Add(new SortParams(paramLabel,
                        flds.FilterValue, DbType.Double));
                }
            }
            else
            {
                if (flds.FilterOperator == CompareOperatorEnum.NoValueEntered)
                {
                    sb.Append(nullCheck);
                }
                else
                {
                    sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + " " + flds.FilterValue.ToString());
                }
            }
        }

        /// <summary>
        /// Builds the integer filter.
        /// </summary>
        /// <param name="flds">The flds.</param>
        private void buildIntegerFilter(FilterFieldsStruc flds, ref StringBuilder sb)
        {
            // This match returns before any label is made, so it uses no paramCount number and
            // binds nothing; the test compares ss.IsIncremental with the literal 1.
            if (flds.SpecialCase == CaseListSpecial.CaseType &&
                flds.SpecialValue == incrementalId)
            {
                sb.Append("ss.IsIncremental");
                sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + "1");
                return;
            }

            // The column is written before the label is made, so here the label is created only
            // for fields that reach this point.
            sb.Append(flds.ColumnAlias + "." + flds.ColumnLabel);
            string paramLabel = MakeParamLabel(flds.ColumnLabel, flds.Sequence);
            if (!NoParameters)
            {
                sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + paramLabel);
                // For the listed special cases the id held in SpecialValue is bound instead of the
                // text in FilterValue.
                switch (flds.SpecialCase)
                {
                    case CaseListSpecial.CaseType:
                    case CaseListSpecial.CommercialStatus:
                    case CaseListSpecial.PhaseConfig:
                    case CaseListSpecial.Currency:
                    case CaseListSpecial.RsvClassCategory:
                    case CaseListSpecial.Convention:
                    case CaseListSpecial.AllTypes:
                    case CaseListSpecial.WellType:
                    case CaseListSpecial.RsvClass:
                    case CaseListSpecial.RsvCategory:
                        {
                            sortParamsList.Add(new SortParams(paramLabel,
                                flds.SpecialValue, DbType.Int32));
                            break;
                        }
                    default:
                        {
                            sortParamsList.Add(new SortParams(paramLabel,
                                flds.FilterValue, DbType.Int32));
                            break;
                        }
                }
            }
            else
            {

                // Literal mode makes the same SpecialValue or FilterValue choice and appends the
                // value directly after the operator text.
                switch (flds.SpecialCase)
                {
                    case CaseListSpecial.CaseType:
                    case CaseListSpecial.CommercialStatus:
                    case CaseListSpecial.PhaseConfig:
                    case CaseListSpecial.Currency:
                    case CaseListSpecial.RsvClassCategory:
                    case CaseListSpecial.Convention:
                    case CaseListSpecial.AllTypes:
                    case CaseListSpecial.WellType:
                    case CaseListSpecial.RsvClass:
                    case CaseListSpecial.RsvCategory:
                        {
                            sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + flds.SpecialValue.ToString());
                            break;
                        }
                    default:
                        {
                            sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + flds.FilterValue.ToString());
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds the date filter.
        /// </summary>
        /// <param name="flds">The flds.</param>
        private void buildDateFilter(FilterFieldsStruc flds, ref StringBuilder sb)
        {
            // The bound value is origYMD typed as Date, not the displayed FilterValue.
            string paramLabel = MakeParamLabel(flds.ColumnLabel, flds.Sequence);
            sb.Append(flds.ColumnAlias + "." + flds.ColumnLabel);
            if (!NoParameters)
            {
                if (flds.FilterOperator == CompareOperatorEnum.NoValueEntered)
                {
                    sb.Append(nullCheck);
                }
                else
                {
                    // The date parameter uses DbType.Date, so any time part is dropped when it is
                    // sent.
                    sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + paramLabel);
                    sortParamsList.Add(new SortParams(paramLabel,
                            flds.origYMD, DbType.Date));
                }
            }
            else
            {
                if (flds.FilterOperator == CompareOperatorEnum.NoValueEntered)
                {
                    sb.Append(nullCheck);
                }
                else
                {
                    // In literal mode the date is written in the yyyyMMdd form, which SQL Server
                    // reads the same whatever the machine's regional settings.
                    DateTime dt = Convert.ToDateTime(flds.FilterValue.ToString());
                    sb.Append(CaseListDictionary.getOperator(flds.FilterOperator) + " '" + dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");
                }
            }
        }

        /// <summary>
        /// Builds the string filter.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        private void buildStringFilter(FilterFieldsStruc flds, ref StringBuilder sb)
        {
            string paramLabel = MakeParamLabel(flds.ColumnLabel, flds.Sequence);
            // Operators not handled below append nothing, and the label number is still used.
            switch (flds.FilterOperator)
            {
                case CompareOperatorEnum.Equal:
                case CompareOperatorEnum.NotEqual:
                case CompareOperatorEnum.is_:
                case CompareOperatorEnum.is_not:
                    {
                        StringEqualNot(ref flds, ref sb, paramLabel);
                        break;
                    }
                // Contains uses the same builder whether or not the field is an id code, so
                // missing id-code entries never match.
                case CompareOperatorEnum.contains:
                    {
                        StringContainsNotWithOutId(ref flds, ref sb, paramLabel);
                        break;
                    }
                case CompareOperatorEnum.notContains:
                    {
                        // For an id-code field, not-contains also matches cases that have no
                        // entry, because the left join leaves the column null.
                        if (flds.IdCodeId > 0)
                        {
                            StringContainsNotWithId(ref flds, ref sb, paramLabel);
                        }
                        else
                        {
                            StringContainsNotWithOutId(ref flds, ref sb, paramLabel);
                        }
                        break;
                    }
                case CompareOperatorEnum.beginsWith:
                    {
                        StringBeginsWith(ref flds, ref sb, paramLabel);
                        break;
                    }
                case CompareOperatorEnum.endsWith:
                    {
                        StringEndsWith(ref flds, ref sb, paramLabel);
                        break;
                    }
                case CompareOperatorEnum.isEmpty:
                    {
                        ////////////////////////////////
                        // these look confusing i know. since i am doing an idCodeJoin with isnull() for a null value
                        //  getting an empty string can not be done with just the joined table,
                        //  we have to also 'search' for the base string columns and search through the 'Or' operator for it also
                        //  i.e. (cidc_1.stringVal = '' or cc.label is null <-- '' === null ) .  we get all the true nulls not
                        //  just the false in an empty string '' 
                        if (flds.IdCodeId > 0)
                        {
                            sb.Append("((");
                            StringEmpty(ref flds, ref sb, paramLabel);
                            sb.Append(") or (" + flds.ColumnAlias + "." + flds.ColumnLabel + " is null)) ");
                        }
                        else
                        {
                            sb.Append("((");
                            StringEmpty(ref flds, ref sb, paramLabel);
                            sb.Append(") or (" + flds.ColumnAlias + "." + flds.ColumnLabel + " is null)) ");
                        }
                        break;
                    }
                case CompareOperatorEnum.NoValueEntered:
                    {
                        // Tests only for null; empty strings do not match here, unlike isEmpty.
                        sb.Append(flds.ColumnAlias + "." + flds.ColumnLabel + nullCheck);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Strings the empty.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="paramLabel">The param label.</param>
        private void StringEmpty(ref FilterFieldsStruc flds, ref StringBuilder sb, string paramLabel)
        {
            // The empty string is bound as a parameter in one mode and written as '' in the other;
            // formatColName always adds the Equal operator.
            if (!NoParameters)
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, CompareOperatorEnum.Equal, ref sb);
                sortParamsList.Add(new SortParams(paramLabel,
                            string.Empty, DbType.String));
                sb.Append(paramLabel);
            }
            else
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, CompareOperatorEnum.Equal, ref sb);
                sb.Append("''");
            }
        }

        /// <summary>
        /// Strings the ends with.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="paramLabel">The param label.</param>
        private void StringEndsWith(ref FilterFieldsStruc flds, ref StringBuilder sb, string paramLabel)
        {
            // In parameter mode the pattern "%value" is bound, and formatColName wraps the column
            // in RTrim so trailing blanks in the stored text do not stop a match.
            if (!NoParameters)
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sortParamsList.Add(new SortParams(paramLabel,
                            singleQuoteLikesEnd(flds.FilterValue), DbType.String));
                sb.Append(paramLabel);
            }
            else
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sb.Append(singleQuoteLikesEnd(flds.FilterValue));
            }
        }

        /// <summary>
        /// Strings the begins with.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="paramLabel">The param label.</param>
        private void StringBeginsWith(ref FilterFieldsStruc flds, ref StringBuilder sb, string paramLabel)
        {
            // The bound value is the trimmed text followed by %, so "ab" matches any value
            // starting with "ab".
            if (!NoParameters)
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sortParamsList.Add(new SortParams(paramLabel,
                            singleQuoteLikesStarts(flds.FilterValue), DbType.String));
                sb.Append(paramLabel);
            }
            else
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sb.Append(singleQuoteLikesStarts(flds.FilterValue));
            }
        }

        /// <summary>
        /// Strings the equal not.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="paramLabel">The param label.</param>
        private void StringEqualNot(ref FilterFieldsStruc flds, ref StringBuilder sb, string paramLabel)
        {
            // Equal, NotEqual, is_ and is_not all come here; the value is trimmed, and the
            // operator text comes from getOperator.
            if (!NoParameters)
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sortParamsList.Add(new SortParams(paramLabel,
                            singleQuote(flds.FilterValue), DbType.String));
                sb.Append(paramLabel);
            }
            else
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sb.Append(singleQuote(flds.FilterValue));
            }
        }

        /// <summary>
        /// Strings the contains not without identifier.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="paramLabel">The param label.</param>
        private void StringContainsNotWithOutId(ref FilterFieldsStruc flds, ref StringBuilder sb, string paramLabel)
        {
            // Handles both contains and not-contains; the operator written by formatColName
            // supplies the negation.
            if (!NoParameters)
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sortParamsList.Add(new SortParams(paramLabel,
                            singleQuoteLikes(flds.FilterValue), DbType.String));
                sb.Append(paramLabel);
            }
            else
            {
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sb.Append(singleQuoteLikes(flds.FilterValue));
            }
        }

        /// <summary>
        /// Strings the contains not with identifier.
        /// </summary>
        /// <param name="flds">The flds.</param>
        /// <param name="sb">The sb.</param>
        /// <param name="paramLabel">The param label.</param>
        private void StringContainsNotWithId(ref FilterFieldsStruc flds, ref StringBuilder sb, string paramLabel)
        {
            // The like test and the null test are wrapped together so the outer conjunction treats
            // them as one condition.
            if (!NoParameters)
            {
                sb.Append("((");
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sortParamsList.Add(new SortParams(paramLabel,
                            singleQuoteLikes(flds.FilterValue), DbType.String));
                sb.Append(paramLabel);
                sb.Append(") ");
                sb.Append(" or (" + flds.ColumnAlias + "." + flds.ColumnLabel + " is null)) ");
            }
            else
            {
                sb.Append("((");
                formatColName(flds.ColumnAlias, flds.ColumnLabel, flds.FilterOperator, ref sb);
                sb.Append(singleQuoteLikes(flds.FilterValue));
                sb.Append(") ");
                sb.Append(" or (" + flds.ColumnAlias + "." + flds.ColumnLabel + " is null)) ");
            }
        }

        private string MakeParamLabel(string colLabel, int seq)
        {
            // Each call uses a new suffix, so filtering the same column twice gives distinct
            // names. With ColumnLabel Depth and paramCount 4 the result is @inDepth_4, and the
            // next label gets _5.
            string paramLabel = "@in" + colLabel + "_" + paramCount.ToString();
            paramCount++;
            return paramLabel;
        }
        /// <summary>
        /// Formats the name of the col.
        /// </summary>
        /// <param name="preFix">The pre fix.</param>
        /// <param name="colLabel">The col label.</param>
        /// <param name="oper">The oper.</param>
        /// <param name="sb">The sb.</param>
        private void formatColName(string preFix, string colLabel, CompareOperatorEnum oper, ref StringBuilder sb)
        {
            // Only endsWith trims the column; every other operator compares the column as stored.
            if (oper == CompareOperatorEnum.endsWith)
            {
                sb.Append("RTrim(" + preFix + "." + colLabel + ")");
            }
            else
            {
                sb.Append(preFix + "." + colLabel);
            }
            sb.Append(CaseListDictionary.getOperator(oper));
        }

        /// <summary>
        /// Singles the quote likes end.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        private string singleQuoteLikesEnd(string s)
        {
            string temp;
            if (NoParameters)
            {
                // Literal mode doubles embedded single quotes, so O'Neil becomes '%O''Neil'.
                // Parameter mode binds the raw pattern, and % or _ inside the value keep their
                // LIKE meaning.
                temp = "'%" + s.Trim().Replace("'", "''") + "'";
            }
            else
            {
                temp = "%" + s.Trim();
            }
            return temp;
        }

        /// <summary>
        /// Singles the quote likes starts.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        private string singleQuoteLikesStarts(string s)
        {
            string temp;
            if (NoParameters)
            {
                // Literal form 'text%' for begins-with, with embedded quotes doubled.
                temp = "'" + s.Trim().Replace("'", "''") + "%'";
            }
            else
            {
                temp = s.Trim() + "%";
            }
            return temp;
        }

        /// <summary>
        /// Singles the quote likes.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        private string singleQuoteLikes(string s)
        {
            string temp;
            if (NoParameters)
            {
                // Both modes trim the value first, so " ab " matches as %ab%.
                temp = "'%" + s.Trim().Replace("'", "''") + "%'";
            }
            else
            {
                temp = "%" + s.Trim() + "%";
            }
            return temp;
        }

        /// <summary>
        /// Singles the quote.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        private string singleQuote(string s)
        {
            string temp;
            if (NoParameters)
            {
                // Quotes are added only in literal mode, because a bound parameter is not read as
                // SQL text.
                temp = "'" + s.Trim().Replace("'", "''") + "'";
            }
            else
            {
                // The value is trimmed in both modes, so a value with trailing spaces is compared
                // without them.
                temp = s.Trim();
            }
            return temp;
        }

        /// <summary>
        /// Adds the select columns.
        /// </summary>
        public void AddRptSelectColumns()
        {
            // The caller's select text ends with a comma; at most three non-case-name fields from
            // index 1 are added.
            int c = 0;
            for (int i = 1; i < sort.sortFields.Count; i++)
            {
                if (sort.sortFields[i].C_ListColumnsId != 7)
                {
                    c++;
                    AddSelectColumn(i);
                    if (c >= 3) break;  //only 3 groups possible
                }
            }
            // If no column was added, the trailing comma left by the caller is dropped so the
            // select list stays valid.
            if (c == 0) //just remove the comma or it could be null
            {
                if (selectStr.ToString().Trim().EndsWith(","))
                    selectStr.Remove(selectStr.Length - 1, 1);
            }
        }

        /// <summary>
        /// Adds the prospect columns.
        /// </summary>
        public void AddProspectsColumns()
        {
            int c = 0;
            for (int i = 1; i < sort.sortFields.Count; i++)
            {
                if (sort.sortFields[i].C_ListColumnsId != 7)
                {
                    c++;
                    AddSelectColumn(i);
                    if (c >= 3) break;  //only 3 groups possible
                }
            }
            if (c == 0)
            {
                // Same comma cleanup as the report version, but the check here does not trim
                // trailing spaces.
                if (selectStr.ToString().EndsWith(","))
                    selectStr.Remove(selectStr.Length - 1, 1);  //just remove the comma as it is a single product list query
            }
        }
        /// <summary>
        /// Adds the select column.
        /// </summary>
        /// <param name="index">The index.</param>
        private void AddSelectColumn(int index)
        {
            // For index 1 the caller has already left a separator. Later columns get ", " unless
            // the text, at the position where its trimmed length ends, is already a comma.
            if (index > 1)
            {
                if (selectStr[selectStr.ToString().Trim().Length - 1] != ',')
                    selectStr.Append(", ");
            }
            // Column id 7 is shown through CaseNameDisplay rather than its raw column.
            if (sort.sortFields[index].C_ListColumnsId == 7)
                selectStr.Append(CaseNameDisplay());
            else
            {
                // AllTypes fields put their select column expression in as is, under the field's
                // label.
                if (sort.sortFields[index].SpecialCase == CaseListSpecial.AllTypes)
                {
                    selectStr.Append(sort.sortFields[index].ActualSelectColumn + " [" +
                        sort.sortFields[index].ColumnLabel + "]");
                }
                else if (sort.sortFields[index].IdCodeId > 0)
                {
                    // Id-code values come from a left join, so a case with no entry gets a
                    // placeholder: 'Unknown' for text, 1799-12-31 for dates, 0 for other types.
                    switch (sort.sortFields[index].ActualColumnType)
                    {
                        case "System.String":
                            selectStr.Append("isnull(" + sort.sortFields[index].SelectTableAlias + "." +
                                sort.sortFields[index].ActualSelectColumn + ", 'Unknown') [" +
                                sort.sortFields[index].ColumnLabel + "]");
                            break;
                        case "System.DateTime":
                            // The placeholder date is before 1800, the cutoff that the non-id-code
                            // date branch below turns into null.
                            selectStr.Append("isnull(" + sort.sortFields[index].SelectTableAlias + "." +
                                sort.sortFields[index].ActualSelectColumn + ", '1799-12-31') [" +
                                sort.sortFields[index].ColumnLabel + "]");
                            break;
                        default:
                            selectStr.Append("isnull(" + sort.sortFields[index].SelectTableAlias + "." +
                                sort.sortFields[index].ActualSelectColumn + ", 0) [" +
                                sort.sortFields[index].ColumnLabel + "]");
                            break;
                    }
                }
                else
                {
                    // Dates before year 1800 are shown as null, so placeholder dates do not appear
                    // as real values.
                    if (sort.sortFields[index].ActualColumnType == "System.DateTime")
                    {
                        selectStr.Append("case when year(" + sort.sortFields[index].SelectTableAlias + "." +
                            sort.sortFields[index].ActualSelectColumn + ") < 1800 then null else " +
                            sort.sortFields[index].SelectTableAlias + "." +
                            sort.sortFields[index].ActualSelectColumn + " end [" +
                            sort.sortFields[index].ColumnLabel + "] ");
                    }
                    else if (sort.sortFields[index].ActualColumnType == "System.Boolean")
                    {
                        selectStr.Append(sort.sortFields[index].SelectTableAlias + "." +
                            sort.sortFields[index].ActualSelectColumn + " [" +
                            sort.sortFields[index].ColumnLabel + "]");
                    }
                    else
                    {
                        // Everything but doubles is wrapped in rtrim, so fixed-width text shows
                        // without trailing blanks.
                        string txt = formatUnknown.formatForUnknown(sort.sortFields[index].SelectTableAlias,
                            sort.sortFields[index].ActualSelectColumn, sort.sortFields[index].ActualColumnType, "");
                        if (sort.sortFields[index].ActualColumnType != "System.Double")
                            selectStr.Append("rtrim(" + txt + ") [" + sort.sortFields[index].ColumnLabel + "]");
                        else
                            selectStr.Append(txt + " [" + sort.sortFields[index].ColumnLabel + "]");
                    }
                }
            }
        }

        /// <summary>
        /// Adds the order by column.
        /// </summary>
        /// <param name="index">The index.</param>
        private bool AddOrderByColumn(int index)
        {
            string testTableCol;
            bool orderByAdded = false;
            // This alias.column text is the key for the duplicate test and the expression
            // buildOrderBy pads.
            testTableCol = sort.sortFields[index].SortTableAlias + "." + sort.sortFields[index].ActualSortColumn;
            // Substring test on the whole ORDER BY text; a match adds nothing and returns false.
            if (orderStr.ToString().Contains(testTableCol))
                return orderByAdded;
            switch (sort.sortFields[index].SortDir)
            {
                case PhdSortDirEnum.Asc:
                    if (orderStr.Length > 0)
                        orderStr.Append(", ");
                    buildOrderBy(sort.sortFields[index], testTableCol);
                    orderByAdded = true; break;
                case PhdSortDirEnum.Desc:
                    if (orderStr.Length > 0)
                        orderStr.Append(", ");
                    // For AllTypes sort columns every occurrence of "Number" in the column text
                    // gets " desc ", so RsvCatSortNumber becomes "RsvCatSortNumber desc ".
                    if (sort.sortFields[index].SpecialCase == CaseListSpecial.AllTypes)
                    {
                        string wdk = sort.sortFields[index].ActualSortColumn.Replace("Number", "Number desc ");
                        orderStr.Append(sort.sortFields[index].SortTableAlias + "." + wdk);
                    }
                    else
                    {
                        buildOrderBy(sort.sortFields[index], testTableCol, " desc");
                    }
                    orderByAdded = true; break;
            }
            return orderByAdded;
        }

        /// <summary>
        /// Builds the rank function.
        /// </summary>
        private void BuildRankFunction()
        {
            // ot walks the sort fields from 1, because field 0 is not part of any rank key.
            int ot = 1;
            groupCount = GetGroupCount();
            if (groupCount <= 1) return;
            // The array has groupCount slots but only the first groupCount - 1 are filled, one for
            // each group field after field 0.
            rankStr = new StringBuilder[groupCount];
            for (int i = 0; i < (groupCount - 1); i++)
            {
                rankStr[i] = new StringBuilder();
                // Each key extends the previous one. With field 1 a.X ascending and field 2 b.Y
                // descending, rankStr[0] is "a.X" and rankStr[1] is "a.X, b.Y desc ".
                if (i > 0)
                {
                    if (sort.sortFields[ot].SortDir == PhdSortDirEnum.Desc)
                    {
                        if (sort.sortFields[ot].SpecialCase == CaseListSpecial.AllTypes)
                        {
                            string wdk = sort.sortFields[ot].ActualSortColumn.Replace("Number", "Number desc ");
                            rankStr[i].Append(rankStr[i - 1].ToString() + ", " +
                                sort.sortFields[ot].SortTableAlias + "." +
                                wdk);
                        }
                        else
                        {
                            rankStr[i].Append(rankStr[i - 1].ToString() + ", " +
                            sort.sortFields[ot].SortTableAlias + "." +
                            sort.sortFields[ot].ActualSortColumn + " desc ");
                        }
                    }
                    else
                        rankStr[i].Append(rankStr[i - 1].ToString() + ", " +
                            sort.sortFields[ot].SortTableAlias + "." +
                            sort.sortFields[ot].ActualSortColumn);
                }
                else
                {
                    if (sort.sortFields[ot].SortDir == PhdSortDirEnum.Desc)
                    {
                        if (sort.sortFields[ot].SpecialCase == CaseListSpecial.AllTypes)
                        {
                            rankStr[i].Append(sort.sortFields[ot].SortTableAlias + "." +
                                sort.sortFields[ot].ActualSortColumn.Replace("Number", "Number desc "));
                        }
                        else
                        {
                            rankStr[i].Append(sort.sortFields[ot].SortTableAlias + "." +
                                sort.sortFields[ot].ActualSortColumn + " desc ");
                        }
                    }
                    else
                        rankStr[i].Append(sort.sortFields[ot].SortTableAlias + "." +
                            sort.sortFields[ot].ActualSortColumn);
                }
                ot++;
            }
            // Adds one dense_rank per key joined by "+". With the two keys above, BlindId is
            // dense_rank over a.X plus dense_rank over a.X, b.Y desc.
            for (int i = 0; i < (groupCount - 1); i++)
            {
                blindIdStr.Append("dense_rank() over (order by ");
                blindIdStr.Append(rankStr[i].ToString());
                if (i < (groupCount - 2))
                    blindIdStr.Append(") + ");
                else
                    blindIdStr.Append(") [BlindId] ");
            }
            // Runs here so the count query uses the rankStr keys and blindIdStr that were just
            // built.
            BuildCountQuery();
        }

        /// <summary>
        /// Builds the count query.
        /// </summary>
        private void BuildCountQuery()
        {
            string part_by, order_by;
            int seqId = 1;   //start at one since we aren't interested in the case label just the other groups

            //this is a little strange, since we have at least 1 sortField, there will always be 1 groupCount.
            //  so if group count = 1, then the sortField isn't null
            //  if groupCount equals 2, at least the one sortField - 1 = 1 is available.
            if (OnParentScenario)
            {
                // The count query starts with the same BlindId expression so its rows match the
                // list rows.
                countQuery.Append("select " + blindIdStr.ToString().Trim() + ", ");
            }
            else
            {
                countQuery.Append("select " + blindIdStr.ToString().Trim() + ", ");
            }
            // The rank columns drop " desc " from the keys, so rank0, rank1… number the groups in
            // ascending key order.
            for (int i = 0; i < (groupCount - 1); i++)
            {
                if (i > 0) countQuery.Append(", ");
                part_by = "partition by " + rankStr[i].ToString().Replace(" desc ", "");

                countQuery.Append("dense_rank() over (order by " +
                    rankStr[i].ToString().Replace(" desc ", "") + ") [rank" + i.ToString() + "]");
            }

            countQuery.Append(", ");
            for (int i = 0; i < (groupCount - 1); i++)
            {
                if (i > 0) countQuery.Append(", ");
                // Fields of the AllTypes special case count one fixed column over the group.
                if (sort.sortFields[seqId].SpecialCase == CaseListSpecial.AllTypes)
                {
                    // The pqNumber special case counts a fixed column and strips "desc" without
                    // surrounding spaces, because its sort column text is rewritten by
                    // Replace("Number", "Number desc ") rather than suffixed.
                    countQuery.Append("count(pqwlDual.RsvCatSortNumber)" +
                        " over (partition by " + rankStr[i].ToString().Replace("desc", "") +
                        ") [count" + i.ToString() + "]");
                }
                else
                {
                    // The ORDER BY key equals the PARTITION BY key, so every row in a partition is
                    // a peer, the default RANGE frame spans the whole partition, and count equals
                    // the group's size.
                    part_by = "partition by " + rankStr[i].ToString().Replace(" desc ", "");
                    order_by = " order by " + rankStr[i].ToString().Replace(" desc ", "");
                    countQuery.Append("count(*) over (" + part_by + " " + order_by + ") [count" + i.ToString() + "]");
                }
                seqId++;
            }

            // seqId restarts at 1 so each Label column matches the group field of the same rank
            // and count index.
            seqId = 1;
            for (int i = 0; i < (groupCount - 1); seqId++, i++)
            {
                countQuery.Append(", ");
                string label = LabelColumn(seqId);
                if (label != null)
                    countQuery.Append(label + "[Label" + i.ToString() + "]");
            }
        }

        /// <summary>
        /// The label expression of a group field, as the count query selects it (null for an id
        /// code field of any other type).
        /// </summary>
        internal string LabelColumn(int seqId)
        {
            // AllTypes fields use their select expression directly.
            if (sort.sortFields[seqId].SpecialCase == CaseListSpecial.AllTypes)
                return sort.sortFields[seqId].ActualSelectColumn + " ";
            if (sort.sortFields[seqId].IdCodeId > 0)
            {
                switch (sort.sortFields[seqId].ActualColumnType)
                {
                    case "System.String":
                        // A missing value shows as 'Unknown' followed by the trimmed column label,
                        // so a label of Field shows 'Unknown Field'.
                        return " isnull(" + sort.sortFields[seqId].SelectTableAlias + "." +
                            sort.sortFields[seqId].ActualSelectColumn + ",'Unknown " +
                            sort.sortFields[seqId].ColumnLabel.Trim() + "') ";
                    case "System.DateTime":
                        return " isnull(cast(" + sort.sortFields[seqId].SelectTableAlias + "." +
                            sort.sortFields[seqId].ActualSelectColumn + " as varchar(20))" + ",'Unknown " +
                            sort.sortFields[seqId].ColumnLabel.Trim() + "') ";
                    case "System.Double":
                        return " isnull(cast(" + sort.sortFields[seqId].SelectTableAlias + "." +
                            sort.sortFields[seqId].ActualSelectColumn + " as varchar(20)),'Unknown " +
                            sort.sortFields[seqId].ColumnLabel.Trim() + "') ";
                }
                // Id-code fields of other types give null, and the caller then writes no label
                // expression for that group.
                return null;
            }
            return formatUnknown.formatForUnknown(sort.sortFields[seqId].SelectTableAlias,
                sort.sortFields[seqId].ActualSelectColumn, sort.sortFields[seqId].ActualColumnType, "");
        }

        /// <summary>
        /// Gets the group count.
        /// </summary>
        /// <returns></returns>
        private int GetGroupCount()
        {
            int result = 0;
            // Counts only the unbroken run from index 0: flags true, true, false, true give 2.
            for (int i = 0; i < sort.sortFields.Count; i++)
            {
                if (sort.sortFields[i].GroupField)
                    result++;
                else break;
            }
            return result;
        }

        /// <summary>
        /// Builds the id code join.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="idCodeJoinBuilt">if set to <c>true</c> [id code join built].</param>
        internal void buildIdCodeJoin(SqlCommand ado, bool idCodeJoinBuilt = false)
        {
            // When the joins are kept from an earlier build, aliases and parameters are not
            // rebuilt, so the aliases are not suffixed a second time.
            if (idCodeJoinBuilt)
                return;
            string lblParamL, lblParamA;
            for (int idCodeIdDex = 0; idCodeIdDex < sort.sortFields.Count; idCodeIdDex++)
            {
                if (sort.sortFields[idCodeIdDex].IdCodeId > 0)
                {
                    // Alias and parameter share the current paramCount, so the first id-code field
                    // gets cidc_0 and @inCidc_0, the next cidc_1 and @inCidc_1.
                    lblParamL = "cidc_" + paramCount.ToString();
                    lblParamA = "@inCidc_" + paramCount.ToString();
                    // In literal mode the id-code id is written into the join, and the join has no
                    // not-null test on the value column.
                    if (NoParameters)
                    {
                        idCodeJoinStr.Append("left outer join Cases.IdCodeEntry " +
                            lblParamL + " on " + lblParamL + ".CaseCaseId = cc.CaseCaseId and " +
                            lblParamL + ".CorpIdCodeId = " + sort.sortFields[idCodeIdDex].IdCodeId.ToString());
                    }
                    else
                    {
                        BuildIdCodeJoin(lblParamA, lblParamL, sort.sortFields[idCodeIdDex]);
                    }
                    // The sort and select aliases get the same _N suffix as the join alias. No
                    // suffix is added when the sort alias already equals the join alias; both
                    // checks look at SortTableAlias.
                    if (string.Compare(lblParamL, sort.sortFields[idCodeIdDex].SortTableAlias, true) != 0)
                        sort.sortFields[idCodeIdDex].SelectTableAlias =
                            sort.sortFields[idCodeIdDex].SelectTableAlias.Trim() + "_" + (paramCount).ToString();
                    if (string.Compare(lblParamL, sort.sortFields[idCodeIdDex].SortTableAlias, true) != 0)
                        sort.sortFields[idCodeIdDex].SortTableAlias =
                            sort.sortFields[idCodeIdDex].SortTableAlias.Trim() + "_" + (paramCount).ToString();
                    idCodeCount++;
                    paramCount++;
                }
            }
            // Filter id-code parameters are always bound as strings, under the labels the filter
            // supplies.
            if (!NoParameters && filter.idCodeParams != null)
            {
                for (int paramdex = 0; paramdex < filter.idCodeParams.Count; paramdex++)
                {
                    sortParamsList.Add(new SortParams(filter.idCodeParams[paramdex].pLabel,
                                                filter.idCodeParams[paramdex].pValue, DbType.String));
                }
            }
        }
        /// <summary>
        /// Builds id code join for subtotals.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="idCodeJoinBuilt">if set to <c>true</c> [ID code join built].</param>
        internal void buildSubtotalIdCodeJoin(SqlCommand ado, bool idCodeJoinBuilt = false)
        {
            if (idCodeJoinBuilt)
                return;
            string lblParamL;
            for (int idCodeIdDex = 0; idCodeIdDex < sort.sortFields.Count; idCodeIdDex++)
            {
                if(sort.sortFields[idCodeIdDex].SubTotalFields.Count > 0)
                {
                    for(int i = 0; i < sort.sortFields[idCodeIdDex].SubTotalFields.Count; i++)
                    {
                        if (sort.sortFields[idCodeIdDex].SubTotalFields[i].IdCodeId > 0)
                        {
                            // Subtotal joins use the stCidc_ prefix and the same counter as the
                            // other joins, so their aliases do not collide with the cidc_ aliases.
                            lblParamL = "stCidc_" + paramCount.ToString();
                            idCodeJoinStr.Append("left outer join Cases.IdCodeEntry " +
                                lblParamL + " on " + lblParamL + ".CaseCaseId = cc.CaseCaseId and " +
                                lblParamL + ".CorpIdCodeId = " + sort.sortFields[idCodeIdDex].SubTotalFields[i].IdCodeId.ToString());
                            paramCount++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the id code join.
        /// </summary>
        /// <param name="cidcParam">The cidc param.</param>
        /// <param name="cidcLabel">The cidc label.</param>
        /// <param name="flds">The fileds.</param>
        private void BuildIdCodeJoin(string cidcParam, string cidcLabel, SortFieldsStruc flds)
        {
            // The join compares CorpIdCodeId with @inCidc_N, and the parameter's type follows the
            // field's column type. Types other than the three listed add no parameter.
            switch (flds.ActualColumnType)
            {
                case "System.String":
                    sortParamsList.Add(new SortParams(cidcParam, flds.IdCodeId, DbType.String));
                    break;
                case "System.DateTime":
                    sortParamsList.Add(new SortParams(cidcParam, flds.IdCodeId, DbType.Int32));
                    break;
                case "System.Double":
                    sortParamsList.Add(new SortParams(cidcParam, flds.IdCodeId, DbType.Double));
                    break;
            }
            // The not-null test is part of the join condition, so an entry whose value column is
            // null counts as no match, and the row still appears through the outer join.
            idCodeJoinStr.Append(" left outer join Cases.IdCodeEntry " +
                cidcLabel + " on " + cidcLabel + ".CaseCaseId = cc.CaseCaseId and " +
                cidcLabel + ".CorpIdCodeId = " + cidcParam +
                " and " + cidcLabel + "." + flds.ActualSelectColumn + " is not null ");
        }

        /// <summary>
        /// Defaults the case scenario join.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <returns></returns>
        private string DefaultCaseScenarioJoin(SqlCommand ado)
        {
            bool doUserId = false;
            StringBuilder sb = new StringBuilder();
            // Changes the field itself, so later calls and OnParentScenario see the current user's
            // scenario too.
            if (scenaroId <= 0) scenaroId = currentUser.ScenarioId;
            if (!NoParameters)
            {
                // Looks for the project label so the five fixed parameters are put in only once
                // while sortParamsList is not cleared.
                for (int i = 0; i < sortParamsList.Count; i++)
                {
                    if (sortParamsList[i].pLabel == "@inProjId_0")
                    {
                        doUserId = true;
                        break;
                    }
                }
                if (!doUserId)
                {
                    // Inserted at positions 0 to 4 ahead of any id-code parameters already
                    // collected; SqlClient binds parameters by name, so their position in the list
                    // has no effect.
                    sortParamsList.Insert(0, new SortParams("@inProjId_0", currentUser.ProjectId, DbType.Int32));
                    if (scenaroId > 0)
                    {
                        sortParamsList.Insert(1, new SortParams("@inScenId_1", scenaroId, DbType.Int32));
                    }
                    else
                    {
                        sortParamsList.Insert(1, new SortParams("@inScenId_1", currentUser.ScenarioId, DbType.Int32));
                    }
                    sortParamsList.Insert(2, new SortParams("@inUserId_2", currentUser.CurrentUserId, DbType.Int32));
                    sortParamsList.Insert(3, new SortParams("@inParentScenarioId", parentScenarioId, DbType.Int32));
                    sortParamsList.Insert(4, new SortParams("@inCorpQualifierTypeId", (int)CorpQualifierTypeEnum.Primary, DbType.Int32));
                }

                // Both paths add the same parameter set; only the FROM text differs by scenario.
                if (OnParentScenario)
                {
                    sb.Append(ParamsOnParent());
                }
                else
                {
                    sb.Append(ParamsOnChild());
                }
            }
            else if (OnParentScenario)
            {
                sb.Append(noParamsOnParent());
            }
            else
            {
                sb.Append(noParamsOnChild());
            }
            // Suffixes _0 to _2 are taken by the fixed labels; setting 4 makes the next filter
            // label end in _4.
            paramCount = 4;
            return sb.ToString();
        }

        /// <summary>
        /// Parameters on parent.
        /// </summary>
        /// <returns></returns>
        private string ParamsOnParent()
        {
            // The inner joins to scenarioSettings and ScenarioReport drop any case lacking either
            // row for the scenario, and cases with Deleted set are excluded. Bookmarks, messages
            // and case properties are left joins, so missing rows leave nulls.
            return
            @" from Cases.Cases cc 
          inner join Cases.Scenario cs  on 
            cs.ProjProjectId = @inProjId_0 and 
            cs.CorpScenarioId = @inScenId_1 and
            cs.CaseCaseId = cc.CaseCaseId and 
            cs.Deleted = 0
           inner join cases.scenarioSettings ss on 
             ss.corpScenarioId = cs.corpScenarioId and 
             ss.casecaseId = cs.caseCaseId
           inner join cases.ScenarioReport sr on
             sr.ScenarioId = cs.corpScenarioId and
             sr.CaseId = cs.caseCaseId
          left outer join cases.BookMarks bm on 
            bm.UserId = @inUserId_2 and 
            bm.CaseId = cc.CaseCaseId 
          left outer join cases.caselevelMsgs(@inScenId_1) clm on 
            clm.caseId = cc.caseCaseId
          left outer join Groups.CaseProperty cp on 
            cp.CorpScenarioId = @inScenId_1 and 
            cp.CaseId = cc.CaseCaseId ";
        }

        /// <summary>
        /// Parameters on child.
        /// </summary>
        /// <returns></returns>
        private string ParamsOnChild()
        {
            return @" from Cases.Cases cc 
          inner join Cases.Scenario cs  on 
            cs.ProjProjectId = @inProjId_0 and 
            cs.CorpScenarioId = @inScenId_1 and
            cs.CaseCaseId = cc.CaseCaseId and 
            cs.Deleted = 0
           inner join cases.scenarioSettings ss on 
             ss.corpScenarioId = cs.corpScenarioId and 
             ss.casecaseId = cs.caseCaseId
           inner join cases.scenarioReport sr on
             sr.ScenarioId = cs.corpScenarioId and
             sr.CaseId = cs.caseCaseId          
          left outer join cases.BookMarks bm on 
            bm.UserId = @inUserId_2 and 
            bm.CaseId = cc.CaseCaseId
          left outer join cases.caselevelMsgs(@inScenId_1) clm on 
            clm.caseId = cc.caseCaseId
          left outer join Groups.CaseProperty cp on 
            cp.CorpScenarioId = @inScenId_1 and 
            cp.CaseId = cc.CaseCaseId ";
        }

        /// <summary>
        /// Nos the parameters on parent.
        /// </summary>
        /// <returns></returns>
        private string noParamsOnParent()
        {
            // Literal form of the parent FROM clause: project, scenario and user ids are written
            // as numbers into the SQL text.
            return @" from Cases.Cases cc 
          inner join Cases.Scenario cs  on 
            cs.ProjProjectId = " + currentUser.ProjectId.ToString() + " and " +
                            " cs.CorpScenarioId = " + scenaroId.ToString() + " and " +
                            " cs.CaseCaseId = cc.CaseCaseId and " +
                            " cs.Deleted = 0 " +
                        @"inner join cases.scenarioSettings ss on 
                 ss.corpScenarioId = cs.corpScenarioId and 
                 ss.casecaseId = cs.caseCaseId
           inner join cases.ScenarioReport sr on
             sr.ScenarioId = cs.corpScenarioId and
             sr.CaseId = cs.caseCaseId " +
            @"left outer join cases.BookMarks bm on " +
            " bm.UserId = " + currentUser.CurrentUserId.ToString() + " and " +
                            "bm.CaseId = cc.CaseCaseId " +
                        @"
          left outer join cases.caselevelMsgs(" + scenaroId.ToString() + @") clm on clm.caseId = cc.CaseCaseId
             left outer join Groups.CaseProperty cp on
              cp.CorpScenarioId = " + scenaroId.ToString() + " and cp.CaseId = cc.CaseCaseId ";
        }

        /// <summary>
        /// Nos the parameters on child.
        /// </summary>
        /// <returns></returns>
        private string noParamsOnChild()
        {
            // Case membership comes from the parent scenario's Scenario rows, while settings,
            // report, messages and properties come from this scenario.
            return @" from Cases.Cases cc 
          inner join Cases.Scenario cs  on 
            cs.ProjProjectId = " + currentUser.ProjectId.ToString() + " and " +
                " cs.CorpScenarioId = " + parentScenarioId.ToString() + " and " +
                " cs.CaseCaseId = cc.CaseCaseId and " +
                " cs.Deleted = 0 " +
            @"inner join cases.scenarioSettings ss on 
                 ss.corpScenarioId = " + scenaroId.ToString() + @" and 
                 ss.casecaseId = cs.caseCaseId
           inner join cases.ScenarioReport sr on
             sr.ScenarioId = " + scenaroId.ToString() + " and " +
                            " sr.CaseId = cs.caseCaseId " +
            @"left outer join cases.BookMarks bm on " +
            " bm.UserId = " + currentUser.CurrentUserId.ToString() + " and " +
                            "bm.CaseId = cc.CaseCaseId " +
                        @"
          left outer join cases.caselevelMsgs(" + scenaroId.ToString() + @") clm on clm.caseId = cc.CaseCaseId
             left outer join Groups.CaseProperty cp on
              cp.CorpScenarioId = " + scenaroId.ToString() + " and cp.CaseId = cc.CaseCaseId ";
        }

        /// <summary>
        /// Adds the parameters.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="clearPList">if set to <c>true</c> [clear p list].</param>
        public void addParameters(SqlCommand ado, bool clearPList = true)
        {
            // With clearPList false, parameters already on the command are kept and the list is
            // added after them.
            if (clearPList)
            {
                ado.Parameters.Clear();
            }
            SqlParameter p;
            int i = 0;
            for (i = 0; i < sortParamsList.Count; i++)
            {
                // Each entry becomes an input parameter with the stored name, DbType and value.
                p = ado.CreateParameter();
                p.DbType = sortParamsList[i].pType;
                p.Direction = ParameterDirection.Input;

                p.ParameterName = sortParamsList[i].pLabel;
                p.Value = sortParamsList[i].pValue;
                ado.Parameters.Add(p);
            }
        }
        /// <summary>
        /// Setups the string builders.
        /// </summary>
        /// <param name="rptCall">if set to <c>true</c> [RPT call].</param>
        /// <param name="idCodeJoinBuilt">if set to <c>true</c> [id code join built].</param>
        internal void setupStringBuilders(bool rptCall = false, bool idCodeJoinBuilt = false)
        {
            // rptCall keeps selectStr, so report callers can build their own select list before
            // calling a build method.
            if (!rptCall)
            {
                clearSb(ref selectStr);
            }
            clearSb(ref orderStr);
            clearSb(ref joinStr);
            // Kept together with the parameter list in MakeParmasList, so the id-code joins and
            // their @inCidc parameters stay paired.
            if (!idCodeJoinBuilt)
                clearSb(ref idCodeJoinStr);
            clearSb(ref whereStr);
            clearSb(ref blindIdStr);
            clearSb(ref countQuery);
            // Runs last so a rebuild starts from an empty parameter list unless id-code joins are
            // being reused.
            MakeParmasList(idCodeJoinBuilt);
        }

        /// <summary>
        /// Makes the parmas list.
        /// </summary>
        /// <param name="idCodeJoinBuilt">if set to <c>true</c> [id code join built].</param>
        internal void MakeParmasList(bool idCodeJoinBuilt)
        {
            // The list is created on first use; after that it is cleared in place, so a reference
            // held by a caller stays valid.
            if (sortParamsList == null)
                sortParamsList = new List<SortParams>();
            else
            {
                if (!idCodeJoinBuilt)
                    sortParamsList.Clear();
            }
        }

        /// <summary>
        /// Clears the sb.
        /// </summary>
        /// <param name="sb">The sb.</param>
        private void clearSb(ref StringBuilder sb)
        {
            // Emptying in place keeps the same object, and the method also creates any builder
            // that is still null on the first build.
            if (sb == null)
                sb = new StringBuilder();
            else
                sb.Remove(0, sb.Length);
        }
    }
}
