/*
 * Checks the SQL the case-list query builder writes, the risk tree's percentages and how a filter
 * is saved, all without a database server. The IPhdAdo interface is served by RealProxy
 * subclasses, so each DAL call reaches their Invoke method, which makes up its result. Sort
 * fields, filter fields and operator records have internal setters, which With sets by reflection.
 * Objects whose constructors would read the database are made with GetUninitializedObject, and
 * their fields are then filled by hand. The static constructor loads the operator words once,
 * before any test builds a filter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using Xunit;

namespace PHDWin.Tests
{
    public class CaseListTests
    {
        // The builder reads its join metadata through the DAL; with no server this DAL is open and
        // returns no rows, so the query text comes from the sort and filter alone.
        private class NoRowsAdo : RealProxy
        {
            public NoRowsAdo() : base(typeof(IPhdAdo)) { }

            /// <summary>
            /// Answers by method name: get_State reports Open, getConnection gets an unopened
            /// SqlConnection, any other value-typed result is its default (0, false) and every
            /// reference result is null.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returns = ((MethodInfo)call.MethodBase).ReturnType;
                object result = call.MethodName == "get_State" ? ConnectionState.Open
                    : call.MethodName == "getConnection" ? new SqlConnection()
                    : returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
                // The ReturnMessage carries no out arguments, so a method with out parameters gets
                // nothing back in them.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        // Sort fields and filter fields are filled from metadata tables; their internal setters are set by reflection.
        private static T With<T>(T item, params (string name, object value)[] values)
        {
            // NonPublic is needed to find properties whose setters are internal. A misspelt name
            // makes GetProperty return null, and the SetValue call then throws.
            foreach (var (name, value) in values)
                typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, value);
            return item;
        }

        private static SortFieldsStruc Field(string column, string type, PhdSortDirEnum dir)
        {
            var field = new SortFieldsStruc();
            // Clear runs before any value is set, so it cannot reset them.
            field.Clear();
            field.SortDir = dir;
            // The same column name serves as the label, the select column and the sort column,
            // under the alias "ci". The type string picks the SQL form: the first test expects a
            // System.String column to be wrapped in rtrim with 'Unknown Field' for an empty value,
            // and a System.DateTime column to give null for years before 1800.
            return With(field, ("C_ListColumnsId", 20), ("ColumnLabel", column), ("ActualListTablesId", 1),
                ("SelectTableAlias", "ci"), ("SortTableAlias", "ci"), ("ActualSelectColumn", column),
                ("ActualSortColumn", column), ("ActualColumnType", type));
        }

        // The filter operators' SQL words are read from the metadata tables when the case list opens.
        static CaseListTests()
        {
            var beginsWith = With(new C_ListOperStruc(), ("OperId", (int)CompareOperatorEnum.beginsWith), ("ActualOper", "like"));
            var equal = With(new C_ListOperStruc(), ("OperId", (int)CompareOperatorEnum.Equal), ("ActualOper", "="));
            // FillStringDict is private and static, so it is called by reflection with a null
            // target. After this, beginsWith is written as "like" and Equal as "=".
            typeof(CaseListDictionary).GetMethod("FillStringDict", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new System.Collections.Generic.List<C_ListOperStruc> { beginsWith, equal } });
        }

        private static SortOrderStruc Sort(params SortFieldsStruc[] fields)
        {
            // The sort order's constructor reads its grand-total label from the database.
            var sort = (SortOrderStruc)FormatterServices.GetUninitializedObject(typeof(SortOrderStruc));
            // The object never ran its constructor, so its finalizer is stopped from running on
            // it.
            GC.SuppressFinalize(sort);
            var grandTotal = new SortFieldsStruc();
            grandTotal.Clear();
            // A cleared grand-total field always comes first and the chosen fields follow it. With
            // no chosen fields the list holds that entry alone.
            sort.sortFields = new phdBaseListCl<SortFieldsStruc> { grandTotal };
            foreach (var f in fields) sort.sortFields.Add(f);
            return sort;
        }

        private static (string sql, SqlCommand cmd) Build(FilterStruc filter, params SortFieldsStruc[] fields)
        {
            // The first argument, 5, is the scenario id; the first test expects it as the value of
            // @inScenId_1.
            var builder = new C_ListQueryBuilder(5, Sort(fields), filter, (IPhdAdo)new NoRowsAdo().GetTransparentProxy());
            var cmd = new SqlCommand();
            // buildSqlStatement adds its parameters to cmd. getSelectStatement is read only after
            // that call has run.
            builder.buildSqlStatement(cmd);
            return (builder.getSelectStatement(), cmd);
        }

        private static FilterStruc NoFilter()
        {
            var filter = new FilterStruc();
            filter.Clear();
            return filter;
        }

        [Fact]
        public void BuildSqlStatement_SelectsSortsAndFiltersOnTheChosenFieldsWithParameters()
        {
            var filter = NoFilter();
            var group = new FilterGroupStruc { subGroups = new phdBaseListCl<FilterGroupStruc>() };
            group.Clear();
            group.filterFields.Add(With(new FilterFieldsStruc { ColumnType = "System.String", FilterOperator = CompareOperatorEnum.beginsWith, FilterValue = " Smi " },
                ("ColumnAlias", "cc"), ("ColumnLabel", "Label"), ("C_ListTablesId", 1)));
            // An empty group sits in front of the real one. The expected where clause holds only
            // the second group's test, so an empty group adds nothing to it.
            var unused = new FilterGroupStruc();
            unused.Clear();
            filter.filterGroups.Add(unused);
            filter.filterGroups.Add(group);

            var (sql, cmd) = Build(filter, Field("Field", "System.String", PhdSortDirEnum.Asc), Field("SpudDate", "System.DateTime", PhdSortDirEnum.Desc));

            Assert.Contains("[Case Name], rtrim(case when ((ci.Field = '') or (ci.Field is null)) then 'Unknown Field' else ci.Field end ) [Field], " +
                "case when year(ci.SpudDate) < 1800 then null else ci.SpudDate end [SpudDate] , 1 [BlindId] from Cases.Cases cc", sql);
            Assert.Contains("cs.CorpScenarioId = @inScenId_1", sql);
            // Only the label filter reaches the where clause. Its parameter is numbered _4, after
            // the scenario parameter _1.
            Assert.EndsWith(" where (cc.Label like @inLabel_4)  order by ci.Field, ci.SpudDate desc option(recompile)", sql);
            Assert.Equal(5, cmd.Parameters["@inScenId_1"].Value);
            // The value " Smi " has its spaces trimmed and a % added for beginsWith, which gives
            // "Smi%".
            Assert.Equal("Smi%", cmd.Parameters["@inLabel_4"].Value);
            // The command holds 6 parameters in all, though only two of them are checked by name.
            Assert.Equal(6, cmd.Parameters.Count);
        }

        private static FilterGroupStruc Group(FilterTypeEnum type, params FilterFieldsStruc[] fields)
        {
            var group = new FilterGroupStruc { subGroups = new phdBaseListCl<FilterGroupStruc>() };
            group.Clear();
            group.FilterType = type;
            foreach (var f in fields) group.filterFields.Add(f);
            return group;
        }

        private static FilterFieldsStruc StringFilter(string column, CompareOperatorEnum oper, string value) =>
            With(new FilterFieldsStruc { ColumnType = "System.String", FilterOperator = oper, FilterValue = value },
                ("ColumnAlias", "ci"), ("ColumnLabel", column), ("C_ListTablesId", 1));

        [Fact]
        public void BuildSqlStatement_KeepsAnEmptyTestTogetherAndAppliesEverySubGroup()
        {
            // isEmpty is not among the operators loaded by the static constructor. The expected
            // SQL still turns it into an equality test joined by "or" with an "is null" test.
            var group = Group(FilterTypeEnum.All, StringFilter("Field", CompareOperatorEnum.isEmpty, ""),
                StringFilter("Zone", CompareOperatorEnum.beginsWith, "A"));
            group.subGroups.Add(Group(FilterTypeEnum.All, StringFilter("Lease", CompareOperatorEnum.beginsWith, "B")));
            group.subGroups.Add(Group(FilterTypeEnum.All, StringFilter("Operator", CompareOperatorEnum.beginsWith, "C")));
            var filter = NoFilter();
            filter.filterGroups.Add(Group(FilterTypeEnum.Any));
            filter.filterGroups.Add(group);

            var (sql, _) = Build(filter);

            // The isEmpty test stays inside its own parentheses, so the "and" with Zone cannot
            // split it. Each sub-group is joined with "and". The parameters are numbered 4 to 7 in
            // the order the filters come, and with no sort field the order is cc.CaseCaseId.
            Assert.EndsWith(" where ((((ci.Field = @inField_4) or (ci.Field is null))  and ci.Zone like @inZone_5)  and (ci.Lease like @inLease_6)  and (ci.Operator like @inOperator_7) )  order by cc.CaseCaseId  option(recompile)", sql);
        }

        [Fact]
        public void BuildSqlStatement_WithNoChosenFieldShowsCaseIdAndNameInCaseIdOrder()
        {
            var (sql, _) = Build(NoFilter());

            // With no chosen field the select list ends in Case Id, Case Name and BlindId, and no
            // where clause is written.
            Assert.Contains("[Flags], sr.ExcludeSum , cc.CaseCaseId [Case Id],  case when(clm.lblMsg is null) then cc.label else rtrim(cc.label) + clm.lblMsg end [Case Name], 1 [BlindId] from", sql);
            Assert.DoesNotContain(" where ", sql);
            Assert.EndsWith(" order by cc.CaseCaseId  option(recompile)", sql);
        }

        [Fact]
        public void RiskTree_SetPercentagesFromDisplayReadsASmallRiskAsAPercent()
        {
            // The constructor opens the DAL; the percentages use only the case table.
            var tree = (PRIVARA.PhdSql.CaseList.ReportGroups.RiskTreeUI)FormatterServices.GetUninitializedObject(typeof(PRIVARA.PhdSql.CaseList.ReportGroups.RiskTreeUI));
            GC.SuppressFinalize(tree);
            // Both the non-public flag and the int parameter type are given, so the single-int
            // overload of MakeCaseTable is chosen. It builds the empty RiskTreeCases table.
            tree.GetType().GetMethod("MakeCaseTable", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(int) }, null).Invoke(tree, new object[] { 0 });
            var dt = tree.RiskTreeCases;
            dt.Rows.Add("", (short)3, 1, "Base", -1, 100.0);
            // The child row's fifth value, 1, matches the base row's third value, 1.
            var child = dt.Rows.Add("", (short)4, 2, "Child", 1, 0.5);

            tree.SetPercentages(dt.Rows[0], true);

            // Column 7 is not among the six values added; SetPercentages fills it, and the child's
            // 0.5 is expected there unchanged.
            Assert.Equal(0.5, child.Field<double>(7));
        }

        // Keeps the filter id each delete is sent, and gives every insert the key 42.
        private class FilterSaveAdo : NoRowsAdo
        {
            public readonly System.Collections.Generic.List<object> DeletedIds = new System.Collections.Generic.List<object>();
            /// <summary>
            /// Holds the last value sent as inFilterId. It stays null until one arrives.
            /// </summary>
            private object _filterId;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == "AddInputParameter" && (string)call.InArgs[0] == "inFilterId") _filterId = call.InArgs[1];
                // Each ExecuteNonQuery records the filter id most recently sent, so the list shows
                // which row each delete aimed at.
                if (call.MethodName == "ExecuteNonQuery") DeletedIds.Add(_filterId);
                object result = call.MethodName == "ExecuteNonQueryOut" ? 42 : call.MethodName == "get_Command" ? new SqlCommand() : null;
                // Any call this class does not answer falls back to the base class, which keeps
                // the connection reported as open.
                return result == null ? base.Invoke(msg) : new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void SetFilter_SavedTwice_DeletesTheRowItSavedFirst()
        {
            var recorder = new FilterSaveAdo();
            // The constructor builds its tables through a live DAL.
            var filters = (C_ListFilter)FormatterServices.GetUninitializedObject(typeof(C_ListFilter));
            GC.SuppressFinalize(filters);
            // The fields are set directly because the constructor never ran; setFilter reads the
            // DAL and the current user through them.
            typeof(C_ListFilter).GetField("ado", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, (IPhdAdo)recorder.GetTransparentProxy());
            typeof(C_ListFilter).GetField("currentUser", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filters, PRIVARA.Common.CurrentUserClass.Instance);
            var filter = NoFilter();
            filter.GroupLabel = "Mine";
            filter.Label = "Texas";
            filter.UserId = PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId;
            filter.filterGroups.Add(Group(FilterTypeEnum.All));

            filters.setFilter(filter);
            filters.setFilter(filter);

            // Exactly one delete is expected. The first save inserts and gets key 42, and the
            // second save deletes row 42.
            Assert.Equal(new object[] { 42 }, recorder.DeletedIds);
        }
    }
}
