/*
 * Tests the data layer's table classes: the production grid, case cutoffs, the fillWorkStruct
 * readers, list saves and the record statuses they leave, lock and connection cleanup on failure,
 * and report query text. Many table classes are singletons whose construction needs a default DAL.
 * These tests therefore call CreatePhdSqlDal with an unreachable server first, swap PhdAdoClass
 * for a RowsAdo proxy or a subclass of it, and put the original back in finally. RowsAdo serves
 * data reader calls from arrays of rows, and its subclasses change single calls such as
 * ExecuteNonQuery, get_Command, get_State or CmdType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using Xunit;

namespace PHDWin.Tests
{
    public class TablesTests
    {
        /// <summary>
        /// Jan31 is 30 days after Jan1 and, in 2020 with its 29-day February, 30 days before Mar1.
        /// The nearest-date cases below rely on these gaps.
        /// </summary>
        private static readonly DateTime Jan1 = new DateTime(2020, 1, 1), Jan31 = new DateTime(2020, 1, 31), Mar1 = new DateTime(2020, 3, 1);

        // The grid's columns and dates are read by stored procedures; here the empty grid they build
        // (Date, Oil, RecordStatus, OilStatus, OrigDate) is set on the internal members by reflection.
        private static ProductionTables Grid()
        {
            var grid = new ProductionTables();
            var table = new DataTable("DailyHistory");
            table.Columns.Add("Date", typeof(DateTime));
            // Date is the primary key, so rows can be found by date and the same date cannot be
            // added twice.
            table.PrimaryKey = new[] { table.Columns[0] };
            table.Columns.Add("Oil", typeof(double));
            // Both status columns default to 0. The tests read 1, 2 and 3 from them after inserts,
            // updates and deletes.
            table.Columns.Add(new DataColumn("RecordStatus", typeof(int)) { DefaultValue = 0 });
            table.Columns.Add(new DataColumn("OilStatus", typeof(int)) { DefaultValue = 0 });
            table.Columns.Add("OrigDate", typeof(DateTime));
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            // Each name must match a private member exactly. GetField returns null for a wrong
            // name, and SetValue then throws.
            typeof(ProductionTables).GetField("productionTable", hidden).SetValue(grid, table);
            typeof(ProductionTables).GetField("historyDates", hidden).SetValue(grid, new List<ProductionDates>());
            // 2 is RecordStatus's position among the table's columns.
            typeof(ProductionTables).GetField("recordStatusIndex", hidden).SetValue(grid, 2);
            var oil = new ProductionColumns { ColumnLabel = "Oil" };
            // Oil's value sits in column 1 and its status in column 3.
            typeof(ProductionColumns).GetProperty("ColumnIndex").SetValue(oil, 1);
            typeof(ProductionColumns).GetProperty("StatusIndex").SetValue(oil, 3);
            // The display list holds Date and then Oil, the order of their value columns.
            grid.DisplayList = new List<ProductionColumns> { new ProductionColumns { ColumnLabel = "Date" }, oil };
            return grid;
        }

        [Fact]
        public void NewRow_AddsEachDateOnceAsAnInsertInDateOrder()
        {
            var grid = Grid();
            // The dates are added out of order, and the table must still end up sorted by date.
            var row = grid.NewRow(Mar1);
            grid.NewRow(Jan1);
            grid.NewRow(Jan31);

            // A date already in the grid gives null and adds no row.
            Assert.Null(grid.NewRow(Jan31));
            Assert.Equal(new[] { Jan1, Jan31, Mar1 }, row.Table.Rows.Cast<DataRow>().Select(r => r.Field<DateTime>("Date")));
            // The new row copies its date into OrigDate and gets RecordStatus 1.
            Assert.Equal(Mar1, row.Field<DateTime>("OrigDate"));
            Assert.Equal(1, row.Field<int>("RecordStatus"));
        }

        [Fact]
        public void FindNearestDate_FindsTheDateOrTheRowOfTheClosestDateWithTiesGoingEarlier()
        {
            var grid = Grid();
            foreach (var d in new[] { Jan1, Jan31, Mar1 }) grid.NewRow(d);
            // Nearest asserts whether the exact date was found and returns the index given out.
            int Nearest(DateTime d, bool found) { Assert.Equal(found, grid.FindNearestDate(d, out int ndx)); return ndx; }

            Assert.Equal(1, Nearest(Jan31, true));
            // The rows are Jan1 at 0, Jan31 at 1 and Mar1 at 2. Feb 10 is 10 days after Jan31 and
            // 20 before Mar1, so it gives 1. Feb 20 is 20 days after and 10 before, so it gives 2.
            Assert.Equal(1, Nearest(new DateTime(2020, 2, 10), false));
            Assert.Equal(2, Nearest(new DateTime(2020, 2, 20), false));
            // Jan 16 is 15 days from both Jan1 and Jan31, and the tie goes to the earlier row, 0.
            // A date before all rows gives 0, and one after all rows gives 3, one past the last
            // row.
            Assert.Equal(0, Nearest(new DateTime(2020, 1, 16), false));
            Assert.Equal(0, Nearest(new DateTime(2019, 6, 1), false));
            Assert.Equal(3, Nearest(new DateTime(2021, 6, 1), false));
        }

        [Fact]
        public void SetProductValue_MarksAnEmptyCellInsertedAndAFilledOneUpdatedUnlessStillAnInsert()
        {
            var grid = Grid();
            var row = grid.NewRow(Jan1);
            // AcceptChanges marks the new row Unchanged in the DataTable before any cell is set.
            row.Table.AcceptChanges();

            // A first value into an empty cell gives OilStatus 1. A second value while the status
            // is still 1 keeps it at 1.
            grid.SetProductValue(0, "Oil", 5.0);
            Assert.Equal(1, row.Field<int>("OilStatus"));
            grid.SetProductValue(0, "Oil", 6.0);
            Assert.Equal(1, row.Field<int>("OilStatus"));

            // Once the status is reset to 0, a new value gives 2 and the value is stored.
            row.SetField("OilStatus", 0);
            grid.SetProductValue(0, "Oil", 7.0);
            Assert.Equal(2, row.Field<int>("OilStatus"));
            Assert.Equal(7.0, row.Field<double>("Oil"));
            // A forecast cell sets 1 even over a filled cell, and deleteProduct then sets 3.
            grid.SetProductValue(0, "Oil", 8.0, isForecastCell: true);
            Assert.Equal(1, row.Field<int>("OilStatus"));
            grid.deleteProduct(0, "Oil");
            Assert.Equal(3, row.Field<int>("OilStatus"));
        }

        // CaseCutoffsClass is internal; it is built with no connection, which these members never use.
        private static object Cutoffs(out Type type)
        {
            // Found by its full name because the type is internal. A wrong name gives null, and
            // the next line throws.
            type = typeof(ProductionTables).Assembly.GetType("PRIVARA.PhdSql.Tables.CurrentCase.CaseCutoffsClass");
            // The binding flags let Activator reach a non-public constructor, which is given one
            // null argument.
            return Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { null }, null);
        }

        [Fact]
        public void CaseCutoffs_ReadingTheListAgainKeepsTheLoadedRowsAndSavesCaseAndScenarioInTheirColumns()
        {
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            var cutoffs = Cutoffs(out Type type);
            var list = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.CaseCutOffsStruc>();
            // One cutoff as if read from the database: case 7, scenario 3, status Change.
            list.AddFromRead(new PRIVARA.PhdSql.Tables.CaseCutOffsStruc { CaseId = 7, ScenarioId = 3, ProductId = 2, CutoffValue = 1.5, Status = PRIVARA.Common.RecordStatus.Change });
            type.GetField("cutoffsList", hidden).SetValue(cutoffs, list);
            // With LoadCutoffs set, reading CutoffsList must return the same list, still holding
            // its one row.
            type.GetProperty("LoadCutoffs", hidden).SetValue(cutoffs, true);

            var read = type.GetProperty("CutoffsList", hidden).GetValue(cutoffs);
            Assert.Same(list, read);
            Assert.Single(list);

            // BuildTable makes the empty table and FillTable copies the list into it. Case 7 and
            // scenario 3 must come out in their own columns.
            var table = (DataTable)type.GetMethod("BuildTable", hidden).Invoke(cutoffs, null);
            type.GetMethod("FillTable", hidden).Invoke(cutoffs, new object[] { table });
            Assert.Equal(7, table.Rows[0].Field<int>("CaseId"));
            Assert.Equal(3, table.Rows[0].Field<int>("ScenarioId"));
        }

        // Ends a read early where going on would reach the database (CaseCasesStruc.MajorPhaseId
        // looks its product up).
        [Serializable]
        private class StopRead : Exception
        {
            public StopRead() { }
            private StopRead(SerializationInfo info, StreamingContext context) : base(info, context) { }
        }

        // Stands in for the DAL with no server: serves the given result sets row by row and reports
        // the connection open. GetX(i) returns column i of the current row, and a column of another
        // type throws the InvalidCastException that a data reader throws.
        internal class RowsAdo : RealProxy
        {
            /// <summary>
            /// Indexed as _sets[set][row][column]: result sets, each a list of rows, each an array
            /// of column values.
            /// </summary>
            private readonly object[][][] _sets;
            /// <summary>
            /// _row starts at -1 so the first Read moves onto row 0.
            /// </summary>
            private int _set, _row = -1;

            public RowsAdo(params object[][][] sets) : base(typeof(IPhdAdo)) { _sets = sets; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returns = ((MethodInfo)call.MethodBase).ReturnType;
                // The default answer is the return type's default value, or null.
                object result = returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
                // Read advances one row and returns false once it is past the last row.
                // NextResultSet resets the row and moves to the next set. With one set of one row,
                // the first Read returns true and the second returns false.
                if (call.MethodName == "get_State") result = ConnectionState.Open;
                else if (call.MethodName == "Read") result = ++_row < _sets[_set].Length;
                else if (call.MethodName == "NextResultSet") { _row = -1; result = ++_set < _sets.Length; }
                else if (call.MethodName.StartsWith("Get") && call.ArgCount == 1 && call.InArgs[0] is int ndx)
                {
                    // Get calls whose single argument is an int read that column of the current
                    // row. A call before the first Read indexes row -1 and throws.
                    var value = _sets[_set][_row][ndx];
                    // A StopRead value is thrown to the caller instead of being returned, which
                    // ends the fill at that column.
                    if (value is StopRead stop)
                        return new ReturnMessage(stop, call);
                    // The type must match exactly: an int where a double is asked for fails, so
                    // test rows use 5000.0 rather than 5000.
                    if (value.GetType() != returns)
                        return new ReturnMessage(new InvalidCastException(), call);
                    result = value;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        // Runs a table class's fillWorkStruct on the given row and returns the filled work struct.
        private static TStruc Fill<TTable, TStruc>(TStruc start, params object[] row)
        {
            // The table class's singleton is built on first use and needs a default DAL; its
            // connection is never opened.
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            // Built without its constructor, so none of the instance's own setup runs.
            var table = FormatterServices.GetUninitializedObject(typeof(TTable));
            // Keeps the garbage collector from finalizing the half-built object.
            GC.SuppressFinalize(table);
            // PhdAdoClass and workStruct live on the direct base class, so they are looked up
            // there.
            var baseType = typeof(TTable).BaseType;
            var ado = (IPhdAdo)new RowsAdo(new[] { row }).GetTransparentProxy();
            // Read is called once here so the row is already current when fillWorkStruct calls the
            // Get methods.
            ado.Read();
            baseType.GetProperty("PhdAdoClass").SetValue(table, ado);
            var work = baseType.GetField("workStruct", BindingFlags.NonPublic | BindingFlags.Instance);
            work.SetValue(table, start);
            try
            {
                // Passing no parameter types picks the parameterless overload. A StopRead in the
                // row cuts the fill short, and any other exception still fails the test.
                typeof(TTable).GetMethod("fillWorkStruct", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(table, null);
            }
            catch (TargetInvocationException e) when (e.InnerException is StopRead) { }
            // The filled value is read back from workStruct rather than from start.
            return (TStruc)work.GetValue(table);
        }

        [Fact]
        public void CaseCasesFillWorkStruct_ReadsTheLabelAndTheColumnsAfterSpudDateInSelectOrder()
        {
            // Column order of CaseCasesClass.baseSelect: '' at 6, SpudDate at 29, constants at 34 and 35.
            var c = Fill<CaseCasesClass, CaseCasesStruc>(new CaseCasesStruc(),
                7, 1, 2, 3, 4, "Well A", "", "guid", 0, 0, 1,
                "Field", "Rsv", "County", "TX", "US", "Op", "Well", "42",
                31.5, -97.5, "Loc", 0.4, 2.5, 9000.0, 0.0, "G", "O", 40.0,
                new DateTime(2019, 5, 1), 5000.0, 8000.0, true, false, -1, true, new StopRead());

            // Label is expected from column 5, just before the '' at 6. LateralLength and
            // TrueVerticalDepth are expected from columns 30 and 31, right after SpudDate. The
            // StopRead at column 36 ends the read.
            Assert.Equal("Well A", c.Label);
            Assert.Equal(5000.0, c.LateralLength);
            Assert.Equal(8000.0, c.TrueVerticalDepth);
            Assert.True(c.OnShore);
            Assert.True(c.LinkedByGeneralInfo);
        }

        [Fact]
        public void CaseNotesFillWorkStruct_ReadsTheNoteTextNotTheNoteType()
        {
            // Column order of CaseNotesClass.baseSelect: CaseNotesId, CaseCaseId, UserId, NoteDate,
            // PrivateToCreator, IsSticky, NoteType, Note.
            var note = Fill<CaseNotesClass, CaseNotesStruc>(new CaseNotesStruc(),
                3, 7, 1, new DateTime(2020, 1, 1), false, false, 2, "Rig moved ");

            // The trailing space of "Rig moved " is expected to be trimmed, and the 2 in column 6
            // must not be taken as the note.
            Assert.Equal("Rig moved", note.Note);
            Assert.Equal(7, note.CaseCaseId);
        }

        [Fact]
        public void GraphScenarioFillWorkStruct_ReadsARowOfTheFiveSelectedColumns()
        {
            // Column order of GraphScenarioClass.baseSelect: GraphScenarioId, CaseCaseId, GraphId,
            // CorpScenarioId, IsBaseCaseProjection.
            var scenario = Fill<GraphScenarioClass, GraphScenarioStruc>(new GraphScenarioStruc(), 9, 4, 2, 3, 1);

            Assert.Equal(9, scenario.GraphScenarioId);
            Assert.Equal(3, scenario.CorpScenarioId);
            // IsBaseCaseProjection is read as the int 1 from column 4.
            Assert.Equal(1, scenario.IsBaseCaseProjection);
        }

        [Fact]
        public void LoadProducts_KeepsTheNumeratorAndDenominatorUnitLabelsApart()
        {
            // One product row: id 3, label Oil, then 1, 10 and 20, with the units bbl and day in
            // the last two columns.
            var ado = new RowsAdo(new[] { new object[] { 3, "Oil", 1, 10, 20, "bbl", "day" } });
            var products = new PRIVARA.PhdSql.Tables.GraphProducts.RibbonProducts()
                .LoadProducts(5, (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)ado.GetTransparentProxy());

            // Each unit label must land in its own property.
            Assert.Equal("bbl", products[0].UnitsNLabel);
            Assert.Equal("day", products[0].UnitsDLabel);
        }

        [Fact]
        public void TemplateProduct_ComparesWithNullAndHashesAlikeWhenEqual()
        {
            var product = new PRIVARA.PhdSql.Tables.GraphTemplateProductStruc { GraphTemplateProductId = 4, ProductLabel = "Oil" };
            var same = new PRIVARA.PhdSql.Tables.GraphTemplateProductStruc { GraphTemplateProductId = 4, ProductLabel = "Oil" };

            // Comparing with null must not throw: == gives false and != gives true. Two structs
            // with the same id and label make one HashSet entry, which needs equal hash codes as
            // well as equality.
            Assert.False(product == null);
            Assert.True(product != null);
            Assert.Single(new HashSet<PRIVARA.PhdSql.Tables.GraphTemplateProductStruc> { product, same });
        }

        // Stands in for a connection whose statements fail, as on a constraint violation or a
        // timeout.
        private class FailingAdo : RowsAdo
        {
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Every ExecuteNonQuery variant throws PhdDbException. All other calls go to
                // RowsAdo, built here with no result sets.
                return call.MethodName.StartsWith("ExecuteNonQuery")
                    ? new ReturnMessage(new PhdDbException("Timeout expired"), call)
                    : base.Invoke(msg);
            }
        }

        // Stands in for a connection whose statements each touch one row.
        private class OneRowAdo : RowsAdo
        {
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Every ExecuteNonQuery variant reports 1 row affected. All other calls go to
                // RowsAdo.
                return call.MethodName.StartsWith("ExecuteNonQuery")
                    ? new ReturnMessage(1, null, 0, call.LogicalCallContext, call)
                    : base.Invoke(msg);
            }
        }

        [Fact]
        public void IdCodeEntryUpdate_LeavesTheSavedEntryCleanInTheList()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var entries = CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance;
            var entry = new CorpIdCodeEntryStruc { CorpIdCodeEntryId = 4, CorpIdCodeId = 2, IdCodeValue = "42-001", Status = PRIVARA.Common.RecordStatus.Change };
            // The entry is added as if read from the database, already marked Change so it is due
            // for an update.
            entries.WorkList.AddFromRead(entry);

            entries.updateRow(entry, (IPhdAdo)new OneRowAdo().GetTransparentProxy());

            // The entry found in the list by id must be Clean afterward, or the next save would
            // update it again.
            Assert.Equal(PRIVARA.Common.RecordStatus.Clean, entries.WorkList.Find(x => x.CorpIdCodeEntryId == 4).Status);
        }

        [Fact]
        public void TemplateLinkWrite_FreesTheSharedLockWhenTheStatementFails()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var links = MCTStaticVariablesClass.MCTStaticVariablesClassInstance;
            // The singleton's own connection is kept and restored in finally, because other tests
            // share this instance.
            var own = links.PhdAdoClass;
            var link = new StaticVarDeckStruc();
            link.CorpStaticVariable.Status = PRIVARA.Common.RecordStatus.Change;
            var write = typeof(MCTStaticVariablesClass).GetMethod("ProcessTemlpateLinks", BindingFlags.NonPublic | BindingFlags.Instance);
            links.PhdAdoClass = (IPhdAdo)new FailingAdo().GetTransparentProxy();
            try
            {
                // The failing statement surfaces as TargetInvocationException from the reflected
                // call.
                Assert.Throws<TargetInvocationException>(() => write.Invoke(links, new object[] { link, 5 }));
            }
            finally
            {
                links.PhdAdoClass = own;
            }

            // Another thread's link write must be able to take the lock.
            var lockObj = typeof(MCTStaticVariablesClass).GetField("lockObj", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // TryEnter runs on a pool thread because Monitor is re-entrant: the test thread could
            // enter a lock it still held itself.
            Assert.True(System.Threading.Tasks.Task.Run(() =>
            {
                bool free = System.Threading.Monitor.TryEnter(lockObj);
                if (free) System.Threading.Monitor.Exit(lockObj);
                return free;
            }).Result);
        }

        [Fact]
        public void FormulaSaveInTheCallersTransaction_PutsBackTheOwnConnectionAndListWhenTheSaveFails()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var formulas = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            var own = formulas.PhdAdoClass;
            var ownList = formulas.WorkList;
            var toSave = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelCashFormulaStruc>();
            // One row marked Delete, with EventsOff set, saved through FailingAdo, whose
            // statements throw.
            toSave.AddFromRead(new ModelCashFormulaStruc { EventsOff = true, ModelCashFormulaId = 9, Status = PRIVARA.Common.RecordStatus.Delete });
            // The overload that takes a list and an IPhdAdo is picked by its parameter types.
            var save = typeof(ModelCashFormulaClass).GetMethod("setAll", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { toSave.GetType(), typeof(IPhdAdo) }, null);

            Assert.Throws<TargetInvocationException>(() => save.Invoke(formulas, new object[] { toSave, new FailingAdo().GetTransparentProxy() }));
            // The connection left behind is read before the original is restored, so the singleton
            // is put back even if the assert then fails.
            var left = formulas.PhdAdoClass;
            formulas.PhdAdoClass = own;
            Assert.Same(own, left);
            // WorkList must be the original list again, not toSave.
            Assert.Same(ownList, formulas.WorkList);
        }

        [Fact]
        public void ModelDeckSave_DeletesTheSegmentsWhenAllOfAModelsSegmentsAreDeleted()
        {
            // The deck class's singleton loads the currency and unit lists when it is made; here they
            // are read from empty result sets.
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            // Each of these singletons gets an empty RowsAdo, so its loads find no rows.
            PRIVARA.PhdSql.Tables.Corp.CorpCurrencyClass.CorpCurrencyClassInstance.PhdAdoClass = (IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy();
            PRIVARA.PhdSql.Tables.Corp.CorpUnitClass.CorpUnitClassInstance.PhdAdoClass = (IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy();
            var decks = ModelDeckTypesClass.ModelDeckTypesClassInstance;
            decks.PhdAdoClass = (IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy();
            var segments = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelDeckSegmentStruc>();
            segments.AddFromRead(new ModelDeckSegmentStruc { ModelDeckSegmentId = 5, ModelDeckId = 2, Status = PRIVARA.Common.RecordStatus.Delete });

            // setAllSegments receives the segment list and model deck id 2. The only segment of
            // model 2 is marked Delete.
            typeof(ModelDeckTypesClass).GetMethod("setAllSegments", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(decks, new object[] { segments, 2 });

            // The deleted segment must be removed from the list.
            Assert.Empty(segments);
        }

        [Fact]
        public void WellboreSave_SendsTheDeletionsWhenEveryRecordOfTheCaseIsDeleted()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var wellbores = WellboreCompletionClass.WellboreCompletionClassInstance;
            // A deletion for case 7 is queued in DeletedList.
            wellbores.WorkList.DeletedList.Add(new WellboreCompletionStruc { CaseId = 7, WellboreId = 3, CompletionId = 4 });

            // With no result sets, the statements get default return values.
            wellbores.setAll((IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy());

            // The deleted list is emptied once its deletions have been sent.
            Assert.Empty(wellbores.WorkList.DeletedList);
        }

        // Stands in for a connection whose commands run; the upserts read the command's parameters.
        private class CommandAdo : RowsAdo
        {
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Each get_Command returns a new SqlCommand, so the upsert code has a parameter
                // collection to read.
                return call.MethodName == "get_Command"
                    ? new ReturnMessage(new System.Data.SqlClient.SqlCommand(), null, 0, call.LogicalCallContext, call)
                    : base.Invoke(msg);
            }
        }

        // Stands in for an empty connection and keeps the command type that a read runs with.
        private class ReadKindAdo : RowsAdo
        {
            /// <summary>
            /// _kind holds the last CmdType that was set. ReadKind copies it when ExecuteReader
            /// runs, so it keeps the type in force for the read.
            /// </summary>
            private CommandType _kind;
            public CommandType ReadKind;

            public ReadKindAdo() : base(new object[0][]) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == "set_CmdType") _kind = (CommandType)call.InArgs[0];
                else if (call.MethodName == "ExecuteReader") ReadKind = _kind;
                return base.Invoke(msg);
            }
        }

        [Fact]
        public void LayoutLookupByLabel_CallsTheReadProcedureSoItTakesTheLabel()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var layouts = LayoutClass.LayoutClassInstance;
            var own = layouts.PhdAdoClass;
            var ado = new ReadKindAdo();
            layouts.PhdAdoClass = (IPhdAdo)ado.GetTransparentProxy();
            try
            {
                // The lookup runs against no rows, and only the command type of its read is
                // checked.
                layouts.getByLabel("Wells");
            }
            finally
            {
                layouts.PhdAdoClass = own;
            }

            // StoredProcedure, not Text, is the command type that lets the label be passed to the
            // read.
            Assert.Equal(CommandType.StoredProcedure, ado.ReadKind);
        }

        [Fact]
        public void OutputTableSave_LeavesTheColumnsOfAnotherUsersProtectedTableUnsaved()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var tables = PRIVARA.PhdSql.Tables.Rpt.OutputTablesClass.OutputTablesClassInstance;
            var own = tables.PhdAdoClass;
            var column = new PRIVARA.PhdSql.Tables.Rpt.OutputColsStruc { OutputColsId = 3, OutputTablesId = 2, Status = PRIVARA.Common.RecordStatus.Change };
            var table = new PRIVARA.PhdSql.Tables.Rpt.OutputTablesStruc { OutputTablesId = 2, Protection = PRIVARA.Common.ProtectionLevels.Private, Columns = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.Rpt.OutputColsStruc>() };
            // UserId is one more than the current user's id, so the table belongs to someone else.
            typeof(PRIVARA.PhdSql.Tables.Rpt.OutputTablesStruc).GetProperty("UserId").SetValue(table, PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId + 1);
            table.Columns.AddFromRead(column);
            tables.PhdAdoClass = (IPhdAdo)new CommandAdo().GetTransparentProxy();
            try
            {
                // Saving a Private table that belongs to another user must leave its column's
                // status at Change.
                tables.setById(table);
            }
            finally
            {
                tables.PhdAdoClass = own;
            }

            Assert.Equal(PRIVARA.Common.RecordStatus.Change, column.Status);
        }

        [Fact]
        public void DepreciationModelSave_AddsAModelAndLeavesItsSavedSegmentsClean()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            // A named DAL is created too, and a new instance is made for that name instead of the
            // shared singleton.
            phdSqlDalCl.CreatePhdSqlDal("tables-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var models = PRIVARA.PhdSql.Tables.Tbm.ModelDepreciationClass.ModelDepreciationClassNewInstance("tables-tests");
            models.PhdAdoClass = (IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy();
            // AddModel gives a model for the save to add, and its segment is read in as an Insert.
            var model = models.AddModel();
            var segment = new PRIVARA.PhdSql.Tables.Tbm.ModelDepreciationSegmentStruc { Year = 1, Value = 0.5, Status = PRIVARA.Common.RecordStatus.Insert };
            model.segmentList.AddFromRead(segment);

            models.setAll();

            // A later save must not insert the segment again.
            Assert.Equal(PRIVARA.Common.RecordStatus.Clean, segment.Status);
        }

        [Fact]
        public void PriorHistoryAndIdCodeSaves_KeepTheSavedRowsCleanForTheNextSave()
        {
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            phdSqlDalCl.CreatePhdSqlDal("tables-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var history = CasePriorHistoryClass.CasePriorHistoryClassNewInstance("tables-tests");
            // IudAdo comes from CorpTests. It is given the instance's WorkTable before it replaces
            // PhdAdoClass.
            var ado = (IPhdAdo)new CorpTests.IudAdo().GetTransparentProxy();
            ado.WorkTable = history.PhdAdoClass.WorkTable;
            history.PhdAdoClass = ado;
            // One insert with the temporary id -1, and one queued deletion.
            history.WorkList.AddFromRead(new CasePriorHistoryStruc { CasePriorHistoryId = -1, CaseProductId = 2, PriorValue = 1.5, Status = PRIVARA.Common.RecordStatus.Insert });
            history.WorkList.DeletedList.Add(new CasePriorHistoryStruc { CasePriorHistoryId = 4, CaseProductId = 2, Status = PRIVARA.Common.RecordStatus.Delete });

            history.setAll();

            Assert.Equal(PRIVARA.Common.RecordStatus.Clean, history.WorkList[0].Status);
            Assert.Empty(history.WorkList.DeletedList);

            // The current case's id code writer: an added code takes its new key and is clean.
            var codesType = typeof(CasePriorHistoryClass).Assembly.GetType("PRIVARA.PhdSql.Tables.CurrentCase.CaseIdCodesCl");
            // CaseIdCodesCl is internal and is built with the same proxy as its connection.
            var codes = Activator.CreateInstance(codesType, hidden, null, new object[] { ado }, null);
            var list = (PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CaseIdCodeEntryStruc>)codesType.GetField("idCodeList", hidden).GetValue(codes);
            list.AddFromRead(new CaseIdCodeEntryStruc { CaseIdCodeEntryId = -1, CorpIdCodeId = 3, Status = PRIVARA.Common.RecordStatus.Insert });
            // ListDirty is set in addition to the row's Insert status.
            list.ListDirty = true;

            codesType.GetMethod("writeCaseIdCodes", hidden).Invoke(codes, null);

            Assert.Equal(PRIVARA.Common.RecordStatus.Clean, list[0].Status);
            // The temporary -1 must be replaced by 7, the key expected from IudAdo.
            Assert.Equal(7, list[0].CaseIdCodeEntryId);
        }

        [Fact]
        public void CaseOverrideFromModel_GetsItsOwnInsertedLinkDateAndLeavesTheModelLinkDateAlone()
        {
            // Built with no connection. CopyModelToCase is expected not to need one.
            var overrides = new CaseOverStaticVarClass(null);
            var modelDate = new PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc { LinkDate = Jan1, Offset = 2 };
            var variable = new CaseOverStaticVarStruc { LinkDate = modelDate };
            // One model segment with sequence 1, length 12 and value 3.5.
            variable.ModelSegments.Add(new CaseOverSegments { modelDeckSequence = 1, modelDecklength = 12, SegmentValue = 3.5 });
            overrides.staticVariables.AddFromRead(variable);

            // Copies entry 0's model values to the case.
            typeof(CaseOverStaticVarClass).GetMethod("CopyModelToCase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(overrides, new object[] { 0 });
            // Changing the case's link date after the copy shows whether the model's link date
            // object was shared.
            variable.CaseOverLinkDate.LinkDate = Mar1;

            Assert.Equal(PRIVARA.Common.RecordStatus.Insert, variable.CaseOverLinkDate.Status);
            Assert.Equal(2, variable.CaseOverLinkDate.Offset);
            // The model date still reading Jan1 means the case got its own link date object, and
            // the Offset of 2 was carried over to it.
            Assert.Equal(Jan1, modelDate.LinkDate);
        }

        [Fact]
        public void MultiScenarioSummary_SelectsOneValuePerInsertColumnAndDeclaresTheReportType()
        {
            // The report builder is expected to use the DAL named PhdReports.
            phdSqlDalCl.CreatePhdSqlDal("PhdReports", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var query = new PRIVARA.PhdSql.Tables.ReportOutTables.BuildSummaryQuery(42, 7, false);
            var oil = new PRIVARA.PhdSql.Tables.ReportOutTables.EconOutputCols(1, 1, "Oil", true, default(PRIVARA.Common.Stream_InterestEnum), "Oil");
            query.BuildUpdateQueryMultiScen(42, "phdRpt.Prod_9", new PRIVARA.PhdSql.Tables.ReportOutTables.EconOutTables { tableName = "Prod", columns = new List<PRIVARA.PhdSql.Tables.ReportOutTables.EconOutputCols> { oil } }, false);

            string sql = query.multiScenarioQueryList[0].ToString();
            // The SQL is split at "insert into", " select " and " from ", and both lists must hold
            // the same number of commas, one selected value per inserted column. For example,
            // "insert into t (a,b) select 1,2 from x" gives two items on each side.
            int insert = sql.IndexOf("insert into"), select = sql.IndexOf(" select ", insert);
            string columns = sql.Substring(insert, select - insert), values = sql.Substring(select, sql.IndexOf(" from ", select) - select);
            Assert.Equal(columns.Split(',').Length, values.Split(',').Length);
            // The declare of @rptType must come before the insert.
            Assert.Contains("declare @rptType", sql.Substring(0, insert));
        }

        [Fact]
        public void PackageImportWithoutSpecialTables_DropsTheSpecialTableRowsOfTheImportBefore()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var reports = new PRIVARA.PhdSql.Tables.Rpt.ReportNamesClass();
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            var update = typeof(PRIVARA.PhdSql.Tables.Rpt.ReportNamesClass).GetMethod("UpdateSpecialTable", hidden);
            // A unique temp folder holds a one-line specialTables.rptDef. The second call gets a
            // folder name with no such file.
            string first = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(first);
            System.IO.File.WriteAllText(first + "\\specialTables.rptDef", "Wells,Name,varchar,True,1,60\n");
            try
            {
                update.Invoke(reports, new object[] { first });
                // An import with the file followed by one without it must leave SpecialTable null
                // or empty.
                update.Invoke(reports, new object[] { first + "_second" });
            }
            finally
            {
                System.IO.File.Delete(first + "\\specialTables.rptDef");
                System.IO.Directory.Delete(first);
            }

            var left = (DataTable)typeof(PRIVARA.PhdSql.Tables.Rpt.ReportNamesClass).GetField("SpecialTable", hidden).GetValue(reports);
            Assert.True(left == null || left.Rows.Count == 0);
        }

        [Fact]
        public void DeckRangeReadFromTheDatabase_KeepsItsIdsAndStatusSoItIsNotInsertedAgain()
        {
            var decks = new ModelDeckListListCl();
            // A deck already read, with id 12 and status Clean, must keep both values through
            // InsertRange.
            decks.InsertRange(0, new[] { new ModelDeckStruc { ModelDeckId = 12, Status = PRIVARA.Common.RecordStatus.Clean } });
            Assert.Equal(12, decks[0].ModelDeckId);
            Assert.Equal(PRIVARA.Common.RecordStatus.Clean, decks[0].Status);
        }

        [Fact]
        public void FiscalModelUnchecked_IsSentForRemovalFromTheCaseWhenTheLinksAreSaved()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            phdSqlDalCl.CreatePhdSqlDal("tables-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var models = FiscalModelsClass.FiscalModelsNewInstance("tables-tests");
            var linked = new FiscalModelsStruc { ModelCashTemplateId = 8 };
            // returnList holds the one linked model, with template 8. CheckChain and then
            // UnCheckChain are run on it before the links are saved.
            models.returnList = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<FiscalModelsStruc>();
            models.returnList.AddFromRead(linked);
            models.CheckChain(linked);
            var ado = (IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy();

            models.UnCheckChain(linked);
            // Saving from the tree with the model unchecked must queue template 8 in
            // deleteLinkTable.
            models.SetCaseLinksFromTree(ado, false, new CaseOverStaticVarClass(ado), 0);

            var deletes = (DataTable)typeof(FiscalModelsClass).GetField("deleteLinkTable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(models);
            Assert.Equal(new object[] { 8 }, deletes.Rows.Cast<DataRow>().Select(r => r["ModelCashTemplateId"]).ToArray());
        }

        // Stands in for an empty connection that starts closed and keeps whether it is open.
        private class ClosedAdo : RowsAdo
        {
            public bool Open;

            public ClosedAdo() : base(new object[0][]) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // openConnection and closeConnection flip Open, and get_State reports it, so a
                // caller that checks the state sees a closed connection until it opens one.
                if (call.MethodName == "openConnection") Open = true;
                else if (call.MethodName == "closeConnection") Open = false;
                else if (call.MethodName == "get_State") return new ReturnMessage(Open ? ConnectionState.Open : ConnectionState.Closed, null, 0, call.LogicalCallContext, call);
                return base.Invoke(msg);
            }
        }

        [Fact]
        public void GraphCaseInfoSave_ClosesTheConnectionItOpenedWhenTheCaseToUpdateIsMissing()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            phdSqlDalCl.CreatePhdSqlDal("tables-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var cases = CaseCasesClass.CaseCasesClassInstance;
            var own = cases.PhdAdoClass;
            var info = GraphCaseInfoClass.GraphCaseInfoClassNewInstance("tables-tests");
            var ado = new ClosedAdo();
            info.PhdAdoClass = (IPhdAdo)ado.GetTransparentProxy();
            // CaseCasesClass's singleton gets an empty proxy, so case 5 is not found.
            cases.PhdAdoClass = (IPhdAdo)new RowsAdo(new object[0][]).GetTransparentProxy();
            try
            {
                // The save is expected to throw for the missing case.
                Assert.ThrowsAny<Exception>(() => info.setById(new GraphCaseInfoStruc { CaseCaseId = 5, Status = PRIVARA.Common.RecordStatus.Change }));
            }
            finally
            {
                cases.PhdAdoClass = own;
            }

            // Open being false means whatever the save opened was closed again on the failure
            // path.
            Assert.False(ado.Open);
        }
    }
}
