/*
 * Tests which stored procedures C_ListSortOrder.Save runs, with no database. RecordingAdo is a
 * RealProxy over IPhdAdo, so each call on its transparent proxy reaches Invoke. Invoke records
 * command texts, executions and sort-field ids, and returns a default result. The proxy is placed
 * in the private ado field. Each sort is made with GetUninitializedObject, so its constructor
 * never runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework.Dal;
using Xunit;

namespace PHDWin.Tests
{
    public class SortOrderSaveTests
    {
        // Stands in for the DAL with no server: it keeps the stored procedures that are run.
        private class RecordingAdo : RealProxy
        {
            /// <summary>
            /// Executed receives the command text in force at each ExecuteNonQuery, in call order.
            /// </summary>
            public readonly List<string> Executed = new List<string>();
            public readonly List<object> SortFieldIds = new List<object>();
            /// <summary>
            /// Holds the last CmdText assigned, so each execution is recorded under the text set
            /// before it.
            /// </summary>
            private string _cmdText;

            public RecordingAdo() : base(typeof(IPhdAdo)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // A property setter arrives as a set_ method, with the new value as its only
                // in-argument.
                if (call.MethodName == "set_CmdText") _cmdText = (string)call.InArgs[0];
                if (call.MethodName == "ExecuteNonQuery") Executed.Add(_cmdText);
                if (call.MethodName == "AddInputParameter" && (string)call.InArgs[0] == "inC_ListSortFieldsId") SortFieldIds.Add(call.InArgs[1]);
                var returns = ((MethodInfo)call.MethodBase).ReturnType;
                // get_Command returns a real SqlCommand with no connection; other value-type
                // results are defaults such as 0 or false, and reference results and void return
                // null.
                object result = call.MethodName == "get_Command" ? new System.Data.SqlClient.SqlCommand()
                    : returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static List<string> SaveOtherUsersSort(ProtectionLevels level)
        {
            var recorder = new RecordingAdo();
            var sorts = new C_ListSortOrder();
            // Finalization is turned off for both objects, so no cleanup runs later on state that
            // was set up by hand.
            GC.SuppressFinalize(sorts);
            typeof(C_ListSortOrder).GetField("ado", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(sorts, (IPhdAdo)recorder.GetTransparentProxy());

            // The sort's constructor reads its grand-total field from the database.
            var sort = (SortOrderStruc)FormatterServices.GetUninitializedObject(typeof(SortOrderStruc));
            GC.SuppressFinalize(sort);
            sort.C_ListSortOrderId = 12;
            sort.GroupLabel = "Shared";
            sort.Label = "By field";
            // A user id one above the current user's makes the sort belong to someone else.
            sort.UserId = CurrentUserClass.Instance.CurrentUserId + 1;
            sort.ProtectionLevel = level;

            sorts.Save(sort, SortFilterOperation.Modify);
            return recorder.Executed;
        }

        [Fact]
        public void Save_WritesAnotherUsersSortOnlyWhenSharedWithAllAndNeverABuiltInSort()
        {
            // Only the All level writes, and then as one upsert; the other two levels write
            // nothing.
            Assert.Equal(new[] { "caseList.Upsert_C_ListSortOrder" }, SaveOtherUsersSort(ProtectionLevels.All));
            Assert.Empty(SaveOtherUsersSort(ProtectionLevels.Public));
            Assert.Empty(SaveOtherUsersSort(ProtectionLevels.PRIVARA));
        }

        [Fact]
        public void Save_AsRenamedCopyWritesNewFieldRowsAndLeavesTheSourceFieldRowsAlone()
        {
            var recorder = new RecordingAdo();
            var sorts = new C_ListSortOrder();
            GC.SuppressFinalize(sorts);
            typeof(C_ListSortOrder).GetField("ado", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(sorts, (IPhdAdo)recorder.GetTransparentProxy());
            var sort = (SortOrderStruc)FormatterServices.GetUninitializedObject(typeof(SortOrderStruc));
            GC.SuppressFinalize(sort);
            sort.C_ListSortOrderId = 12;
            sort.GroupLabel = "Mine";
            sort.Label = "By field copy";
            // Here the sort belongs to the current user and is saved under a new label.
            sort.UserId = CurrentUserClass.Instance.CurrentUserId;
            sort.ProtectionLevel = ProtectionLevels.Public;
            // A field row saved with the source layout under id 40.
            var field = new SortFieldsStruc();
            field.Clear();
            // The id is set through reflection, giving the field row the source's id of 40.
            typeof(SortFieldsStruc).GetProperty("C_ListSortFieldsId").SetValue(field, 40);
            sort.sortFields = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<SortFieldsStruc> { field };

            sorts.Save(sort, SortFilterOperation.ModifyAndRename);

            // The copy's field row is sent with id -1, not 40, so row 40 of the source is never
            // addressed.
            Assert.Equal(new object[] { -1 }, recorder.SortFieldIds);
        }
    }
}
