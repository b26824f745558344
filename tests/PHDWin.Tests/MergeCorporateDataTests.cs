/*
 * Tests corporate data merging: copying reservoirs and zones into a target that has none, and the
 * label number helpers. RecordingAdo is a remoting proxy for IPhdAdo that needs no server. It is
 * internal and its Answer is virtual, so LoadDataReaderTests can derive from it and change
 * individual answers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using PRIVARA.Merge;
using PRIVARA.PhdSql.Framework.Dal;
using Xunit;

namespace PHDWin.Tests
{
    public class MergeCorporateDataTests
    {
        // Stands in for the DAL with no server: every lookup finds id 7, and the statements run are kept.
        internal class RecordingAdo : RealProxy
        {
            /// <summary>
            /// Filled in call order, and the tests search it for the insert text.
            /// </summary>
            public readonly List<string> Executed = new List<string>();

            public RecordingAdo() : base(typeof(IPhdAdo)) { }

            /// <summary>
            /// Every IPhdAdo call arrives here. The default answer is the return type's default
            /// value (0, false and so on), or null for reference types and void, and Answer may
            /// then replace it.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returns = ((MethodInfo)call.MethodBase).ReturnType;
                object result = returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
                if (call.MethodName == "ExecuteNonQuery" && call.InArgs.Length == 1) Executed.Add((string)call.InArgs[0]);
                // A ReturnMessage with no out arguments hands the answer back to whoever called
                // the transparent proxy.
                return new ReturnMessage(Answer(call.MethodName, result), null, 0, call.LogicalCallContext, call);
            }

            protected virtual object Answer(string method, object result)
            {
                if (method != "LoadDataTable") return result;
                // A new table is built on each call, so a caller that changes it cannot affect
                // later lookups.
                var table = new DataTable();
                table.Columns.Add("Id", typeof(string));
                table.Rows.Add("7");
                return table;
            }
        }

        [Fact]
        public void ReservoirsAndZones_AreCopiedWhenTheTargetHasNone()
        {
            var recorder = new RecordingAdo();
            var ado = (IPhdAdo)recorder.GetTransparentProxy();

            // The source arrays each hold one reservoir or zone row. The target arrays have zero
            // rows and two columns.
            MergeCorpFieldsCls.CompareSrcTargArr_AddReservoirs("Src.", new[,] { { "3", "Upper", "Main sand", "False" } }, new string[0, 2], 1, 0, ado);
            MergeCorpFieldsCls.CompareSrcTargArr_AddZones("Src.", new[,] { { "4", "Z1", "Z", "First zone", "False" } }, new string[0, 2], 1, 0, ado);

            // Assert.Single needs exactly one matching statement, so a duplicate insert also fails
            // the test.
            Assert.Single(recorder.Executed, s => s.StartsWith("Insert into Corp.Reservoirs"));
            Assert.Single(recorder.Executed, s => s.StartsWith("Insert into Corp.Zones"));
        }

        [Fact]
        public void LabelNumberHelpers_TakeAThreeCharacterLabelEndingInTwoDigits()
        {
            // For "A12", both helpers are expected to give "A", with the two digits dropped.
            Assert.Equal("A", MergeCorporateDataCls.Get_LabelValuewithAddNumber_NewMethod("A12", "Model.Attributes"));
            Assert.Equal("A", MergeCorporateDataCls.Get_LabelValuewithRemoveNumber_NewMethod("A12", "Model.Attributes"));
        }
    }
}
