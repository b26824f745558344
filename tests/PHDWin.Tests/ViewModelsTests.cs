/*
 * xUnit facts that drive view-model, comparer, validator and table-row classes directly and assert
 * on what they expose afterwards. Tests that reach persistence first create a default DAL with
 * phdSqlDalCl.CreatePhdSqlDal. They then swap a table singleton's PhdAdoClass for a transparent
 * proxy built from the CorpTests or TablesTests helpers, mostly putting the saved DAL back in a
 * finally block. Where a class can't be built normally, internal setters and private fields are
 * filled by reflection and rows are made with FormatterServices.GetUninitializedObject. Several
 * tests change shared singletons or the thread culture and restore or clear what they changed
 * before finishing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.MergeWizard;
using PRIVARA.ViewModels.Reports;
using Xunit;

namespace PHDWin.Tests
{
    public class ViewModelsTests
    {
        /// <summary>
        /// Builds a link date with only its type and a 1 January date in the given year set, so
        /// tests compare by year alone.
        /// </summary>
        private static CorpLinkDateCl Link(Link_DatesEnum type, int year) =>
            new CorpLinkDateCl(new CorpLinkDateStruc { LinkType = type, LinkDate = new DateTime(year, 1, 1) });

        [Fact]
        public void LinkDateSmartComparer_PutsNullThenCaseStartThenHardDatesInDateOrder()
        {
            var late = Link(Link_DatesEnum.Link_Hard, 2020);
            var early = Link(Link_DatesEnum.Link_Hard, 2010);
            var start = Link(Link_DatesEnum.Link_Start, 2030);
            // ArrayList accepts the null entry, so the comparer's null handling is exercised
            // alongside both link types, in shuffled order.
            var list = new ArrayList { late, null, start, early };

            list.Sort(new CorpLinkDateSmartComparer());

            // Expected order is null, then the start link even though its 2030 date is the latest,
            // then the hard links by date, 2010 before 2020.
            Assert.Equal(new object[] { null, start, early, late }, list.ToArray());
            // Two start links compare equal whatever their dates (2030 against 1999), so the date
            // only orders hard links.
            Assert.Equal(0, new CorpLinkDateSmartComparer().Compare(start, Link(Link_DatesEnum.Link_Start, 1999)));
        }

        private static CorpScenarioQualifierLinkCl QualifierLink(int scenario, int type, int sequence) =>
            new CorpScenarioQualifierLinkCl(new CorpScenarioQualifierLinkStruc { CorpScenarioId = scenario, CorpQualifierTypeId = type, QualifierSequence = sequence });

        [Fact]
        public void QualifierTypeSortComparer_OrdersByScenarioThenTypeThenHighestSequenceFirst()
        {
            // Input is out of order on every key: scenario 2 comes first, type 2 precedes type 1,
            // sequence 1 precedes 3, and a null sits at the end.
            var links = new List<CorpScenarioQualifierLinkCl>
            {
                QualifierLink(2, 1, 1), QualifierLink(1, 2, 1), QualifierLink(1, 1, 1), QualifierLink(1, 1, 3), null,
            };

            links.Sort(new CorpQualifierTypeSortComparer());

            // The null link sorts ahead of every real link.
            Assert.Null(links[0]);
            // Scenario and type run ascending, while within scenario 1 and type 1 the sequence 3
            // link comes before sequence 1, so sequence runs descending.
            Assert.Equal(new[] { (1, 1, 3), (1, 1, 1), (1, 2, 1), (2, 1, 1) },
                links.Skip(1).Select(l => (l.CorpScenarioId, l.CorpQualifierTypeId, l.QualifierSequence)));
        }

        [Fact]
        public void CopyLinkDate_KeepsTheCurrentCaseDropRestriction()
        {
            // Only the restriction flag is set, so the assertion checks that CopyLinkDate carries
            // this flag into the copy.
            var ownershipLink = new CorpLinkDateCl { DisallowCurrentCaseDrop = true };

            Assert.True(CorpLinkDateCl.CopyLinkDate(ownershipLink).DisallowCurrentCaseDrop);
        }

        [Fact]
        public void SortableObservableCollection_InsertedRowReportsItsLaterEditsToTheListsPropertyHandler()
        {
            // As a case list (CaseInvestmentViewModel(CurrentCaseCl.ListChanged)) attaches the case's handler.
            var changed = new List<string>();
            var rows = new SortableObservableCollection<CorpLinkDateCl>();
            // The handler is attached while the collection is still empty, so it can only reach
            // the row through the Insert below.
            rows.AddPropertyHandler((sender, e) => changed.Add(e.PropertyName));
            var inserted = new CorpLinkDateCl();
            rows.Insert(0, inserted);

            // This edit comes after insertion, so its property name reaches the handler only
            // through the wiring that Insert made.
            inserted.DisallowCurrentCaseDrop = true;

            Assert.Contains("DisallowCurrentCaseDrop", changed);
        }

        [Fact]
        public void NewEcl_CurrentCaseHandlerTypeJoinsTheGraphsHandlerAndTakesTheEnginesStatus()
        {
            // CurrentCaseCl can't be built under Mono: its _onNewEcl delegate type is read, as its Instance getter registers it.
            var caseType = typeof(CurrentCaseCl).GetField("_onNewEcl", BindingFlags.NonPublic | BindingFlags.Instance).FieldType;
            var reached = new List<string>();
            // A plain Func for the case side; below it is rebound to the _onNewEcl delegate type
            // so the event list holds that type.
            Func<object, EventArgs, bool> caseHandler = (s, e) => { reached.Add("case"); return true; };
            Func<object, PhdEventArgs<EcoStatusStruct>, bool> graphHandler = (s, e) => { reached.Add("graph " + ((EcoStatusStruct)e.Data).IROR); return true; };
            using (var lcl = new localEventCl())
            {
                // Delegate.CreateDelegate reuses the lambda's target and method under caseType;
                // the case handler is registered first, and the final assertion checks that order.
                lcl.addEventItem("NewECL", Delegate.CreateDelegate(caseType, caseHandler.Target, caseHandler.Method));
                lcl.addEventItem("NewECL", graphHandler);
                // The event is fired inside the using block, before lcl is disposed; the payload
                // carries IROR 12, which the graph handler records.
                PhdEventMgrCl.EventManager.Fire("NewECL", this, new PhdEventArgs<EcoStatusStruct>("From EcoEngine", new EcoStatusStruct { IROR = 12 }));
            }
            // Both handlers ran in registration order, and the graph handler read the engine
            // status it was given.
            Assert.Equal(new[] { "case", "graph 12" }, reached);
        }

        [Fact]
        public void SortFieldReduce_KeepsEveryFieldUpToTheLimitWhenThereIsNoCaseNameField()
        {
            // As GroupEconomicsViewModel reduces the case list's sort order to three fields.
            var fields = new SortFieldViewModelCollection
            {
                new SortFieldViewModel { ColumnLabel = "Field", Sequence = 1 },
                new SortFieldViewModel { ColumnLabel = "Operator", Sequence = 2 },
                new SortFieldViewModel { ColumnLabel = "Reservoir", Sequence = 3 },
            };

            // Three fields against a limit of 3, with none of them a case name field: Reduce
            // returns all three, unchanged and in order.
            Assert.Equal(new[] { "Field", "Operator", "Reservoir" }, fields.Reduce(3).Select(f => f.ColumnLabel));
        }

        [Fact]
        public void ProductionDateValidator_HourStepPastMidnightMovesToTheNextDayAtMidnight()
        {
            // Daily editor stepping by the hour, as the grid editor validates a clashing 23:00 reading.
            var validator = new ProductionDateValidator(PRIVARA.GlobalEditor.GridOptions.DailyData, null)
            {
                AlsoIncrementDecrementTime = true,
                Date = new DateTime(2024, 1, 1),
                Time = new TimeSpan(23, 0, 0)
            };

            // With AlsoIncrementDecrementTime set, the step is one hour, so 23:00 plus one hour
            // crosses midnight.
            validator.IncrementDate();

            // The date rolls to 2 January and the time wraps to 00:00 rather than going past 24
            // hours.
            Assert.Equal(new DateTime(2024, 1, 2), validator.Date);
            Assert.Equal(TimeSpan.Zero, validator.Time);
        }

        [Fact]
        public void DataRowSearch_WholeWordSearchFindsACaseNameHoldingAPlusSign()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            // The searched text "A+B" sits between spaces inside the name, so a whole-word search
            // should find this row.
            var row = table.Rows.Add("Smith A+B 1");
            var search = new DataRowSearchViewModel<CaseDataRowViewModel>(null, null)
            {
                Data = new ObservableCollection<CaseDataRowViewModel> { new CaseDataRowViewModel(row, "Name", "Class", "CaseId", "Filtered") },
                Enabled = true
            };
            // The column and the whole-word mode are set before SearchString, and the assertion
            // reads the result of that last assignment.
            search.SelectedSearchColumn = new KeyValuePair<int, string>(1, "Name");
            search.MatchWholeWord = true;

            search.SearchString = "A+B";

            // Exactly one row matches.
            Assert.Equal(1, search.ResultCount);
        }

        [Fact]
        public void FormViewModel_ClosingWithoutAClosingCallbackIsNotVetoed()
        {
            var form = new PRIVARA.ViewModels.Forms.FormViewModel();

            // A new FormViewModel has no closing callback, and SendClosingNotification returns
            // true, meaning the close goes ahead.
            Assert.True(form.SendClosingNotification());
        }

        [Fact]
        public void GlobalEditorDateStep_DayFirstCultureStoresTheDateAsTyped()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // en-GB reads dates day first, so 05/03/2024 is 5 March. The culture is saved
            // beforehand and restored in finally because the change applies to the whole thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                // Steps are read from the database by the option loader; here their internal setters are set by reflection.
                var step = new PRIVARA.GlobalEditor.GeActionStep();
                // ActionStepType and StepValue have internal setters, so they are written by
                // reflection; the step gets a single item labelled Date.
                typeof(PRIVARA.GlobalEditor.GeActionStep).GetProperty("ActionStepType").SetValue(step, PRIVARA.GlobalEditor.ActionStepTypeEnum.Date);
                typeof(PRIVARA.GlobalEditor.GeActionStep).GetProperty("StepValue").SetValue(step,
                    new List<PRIVARA.GlobalEditor.GeStepItem> { new PRIVARA.GlobalEditor.GeStepItem { ItemLabel = "Date" } });
                var editor = new PRIVARA.ViewModels.GlobalEditor.EditorViewModel(step, "SetDate");

                // Value is assigned as text in the current culture's short date form.
                editor.Value = "05/03/2024";

                // The stored text is exactly what was typed, not a month-first rewrite such as
                // 03/05/2024.
                Assert.Equal("05/03/2024", step.StepResult.ItemValue);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MergeMatchOption_ChildAlreadyOnWhenParentTurnsOnStillUpdatesTheParentOnItsNextChange()
        {
            // As SelectMergeOptionsStepViewModel builds a group with its options.
            var group = new MergeMatchOptionViewModel { OptionLabel = "Group" };
            var memos = new MergeMatchOptionViewModel { OptionLabel = "Memos", Parent = group };
            var history = new MergeMatchOptionViewModel { OptionLabel = "History", Parent = group };
            group.ChildOptions.Add(memos);
            group.ChildOptions.Add(history);
            history.IsAttributeOverWrittenDuringMerge = false;
            group.IsAttributeOverWrittenDuringMerge = true;

            // The parent changed first, and this child change afterwards must still feed back to
            // it.
            memos.IsAttributeOverWrittenDuringMerge = false;

            // With the children now disagreeing, the parent's nullable flag reports null, an
            // indeterminate state.
            Assert.Null(group.IsAttributeOverWrittenDuringMerge);
        }

        [Fact]
        public void ReportDefinitionDataDispose_LeavesTheYearAndMonthOptionsOfAnInstanceStillHeld()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            // Instance is the shared singleton; this reference is kept and used after Dispose.
            var held = ReportDefinitionData.Instance;

            held.Dispose();

            // After Dispose, the held object still maps -1 to "All Years" and 0 to the single
            // option "No Monthly".
            Assert.Equal("All Years", held.GetYearString(-1));
            Assert.Equal(new[] { "No Monthly" }, held.GetValidMonths(0));
        }

        [Fact]
        public void AnnualDiscountRate_HalfPercentEnteredOutsideLoadIsStoredAsAPercentage()
        {
            var rate = new PRIVARA.ViewModels.ViewModels.AnnualDiscountRates(PRIVARA.ViewModels.ViewModels.ProjectPropertiesViewModel.Instance);

            // 0.5 is entered directly on the model, outside any load.
            rate.Value = 0.5;

            // Reading it back gives 0.5 to ten decimal places, so the value set and the value read
            // use the same percentage scale.
            Assert.Equal(0.5, rate.Value, 10);
        }

        [Fact]
        public void IntegrationArgs_SuppliedReportIdKeepsTheBuiltInServerName()
        {
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(new PRIVARA.Constants.PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            // The expected server text is taken from the default connection string's SrvLabel
            // instead of being written into the test.
            var server = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr().SrvLabel;
            var integration = new PRIVARA.ViewModels.ViewModels.Integrations.IntegrationCl(
                new Dictionary<PRIVARA.Constants.Integration.TokenType, string> { { PRIVARA.Constants.Integration.TokenType.ReportId, "7" } })
            {
                // Only ReportId has an entry in the token dictionary; "#server name#" has none.
                CmdArgs = "-S #server name# -r #reportId#"
            };

            // Both tokens are replaced: the server from the connection and the report id 7 from
            // the dictionary.
            Assert.Equal("-S " + server + " -r 7", integration.CmdArgs);
        }

        [Fact]
        public void CaseSelection_ReplacingASelectionWhoseFirstRowWasDeletedClearsTheLiveRows()
        {
            var table = new DataTable();
            table.Columns.Add("CaseCaseId", typeof(int));
            table.Columns.Add("IsSelected", typeof(bool));
            var deleted = table.Rows.Add(1, false);
            var live = table.Rows.Add(2, false);
            // AcceptChanges makes both rows Unchanged, so the Delete below marks the first row
            // Deleted instead of removing it from the table.
            table.AcceptChanges();
            // FireChangedEvents is false, so the selection changes in this test raise no change
            // events.
            var provider = new PRIVARA.ViewModels.ViewModels.CaseList.CaseListSelectionProvider(CaseListDataUtilities.Instance) { FireChangedEvents = false };
            provider.SelectedCases = new Dictionary<int, DataRow> { { 1, deleted }, { 2, live } };
            // Reading a column of a Deleted row throws DeletedRowInaccessibleException, so
            // replacing the selection has to get past this row.
            deleted.Delete();

            // Replacing the selection with an empty one is expected to clear IsSelected on each
            // previously selected row that is still live.
            provider.SelectedCases = new Dictionary<int, DataRow>();

            // Row 2 is cleared even though row 1, ahead of it, was deleted.
            Assert.False((bool)live["IsSelected"]);
        }

        [Fact]
        public void NewIdCodeEntryAndInvestmentCategory_EditedBeforeSaving_AreInsertedWithTheirNewIds()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var entries = PRIVARA.PhdSql.Tables.CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance;
            var cats = CorpInvestmentCatClass.CorpInvestmentCatClassInstance;
            // The singletons' own DALs are saved here so the finally block can put them back.
            var entryDal = entries.PhdAdoClass;
            var catDal = cats.PhdAdoClass;
            // Both tables now write through the IudAdo proxy from CorpTests.
            entries.PhdAdoClass = (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)new CorpTests.IudAdo().GetTransparentProxy();
            cats.PhdAdoClass = (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)new CorpTests.IudAdo().GetTransparentProxy();
            // The explicit conversions wrap structs marked Insert; the entry starts with an empty
            // code value and the category starts with id -1.
            var entry = (CorpIdCodeEntryCl)new PRIVARA.PhdSql.Tables.CorpIdCodeEntryStruc { CorpIdCodeId = 2, IdCodeValue = "", Status = RecordStatus.Insert };
            var cat = (CorpInvestmentCatCl)new CorpInvestmentCatStruc { InvestmentCatId = -1, Label = "New Investment Category", Status = RecordStatus.Insert };
            try
            {
                // Both rows are edited before their first save, while they are still in Insert
                // state.
                entry.IdCodeValue = "42-002";
                cat.Label = "Drilling";
                entry.Save();
                cat.Save();
            }
            finally
            {
                entries.PhdAdoClass = entryDal;
                cats.PhdAdoClass = catDal;
            }

            // The entry is in the shared work list with code 42-002 and new id 7, and the category
            // took id 7 as well.
            Assert.Contains(entries.WorkList, e => e.IdCodeValue == "42-002" && e.CorpIdCodeEntryId == 7);
            Assert.Equal(7, cat.InvestmentCatId);
            // WorkList belongs to the singleton, so the inserted entry is cleared to keep it out
            // of later tests.
            entries.WorkList.Clear();
        }

        [Fact]
        public void GlobalEditorField_WithOneActionAndAMultiLineStep_ShowsTheEditorsLines()
        {
            // The option loader reads the field, its actions and steps from the database; here their internal setters are set by reflection.
            var step = new PRIVARA.GlobalEditor.GeActionStep();
            typeof(PRIVARA.GlobalEditor.GeActionStep).GetProperty("ActionStepType").SetValue(step, PRIVARA.GlobalEditor.ActionStepTypeEnum.MultiLineEntry);
            typeof(PRIVARA.GlobalEditor.GeActionStep).GetProperty("StepValue").SetValue(step, new List<PRIVARA.GlobalEditor.GeStepItem>());
            var action = new PRIVARA.GlobalEditor.FieldAction { Label = "Set", Action = PRIVARA.GlobalEditor.GeneralAction.Apply };
            // DisplaySteps also has an internal setter and is given the text "0".
            typeof(PRIVARA.GlobalEditor.FieldAction).GetProperty("DisplaySteps").SetValue(action, "0");
            // GetUninitializedObject builds UserFieldAction without running a constructor; only
            // Actions is then set.
            var actions = (PRIVARA.GlobalEditor.UserFieldAction)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PRIVARA.GlobalEditor.UserFieldAction));
            actions.Actions = new List<PRIVARA.GlobalEditor.FieldAction> { action };
            var field = new PRIVARA.GlobalEditor.StandardEditorOption { UserFieldActions = actions, GeActionSteps = new List<PRIVARA.GlobalEditor.GeActionStep> { step } };

            var view = new PRIVARA.ViewModels.GlobalEditor.ActionViewModel(field);

            // The multi-line step gives the action's view three lines.
            Assert.Equal(3, view.Lines);
        }

        // The DAL stand-in of CorpTests, which also notes each parameter value and reports one row
        // changed by each statement.
        private class OneRowIudAdo : CorpTests.IudAdo
        {
            /// <summary>
            /// Second input argument of each AddInputParameter call, kept in call order.
            /// </summary>
            public readonly List<object> Parameters = new List<object>();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == "AddInputParameter") Parameters.Add(call.InArgs[1]);
                // ExecuteNonQuery answers 1 as the affected row count; every other call falls
                // through to the base proxy.
                return call.MethodName == "ExecuteNonQuery"
                    ? new ReturnMessage(1, null, 0, call.LogicalCallContext, call)
                    : base.Invoke(msg);
            }
        }

        [Fact]
        public void CaseGeneralPurposeSave_DeletedRowIsDeletedFromTheStoreForItsCase()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var table = PRIVARA.PhdSql.Tables.CaseGeneralPurposeClass.CaseGeneralPurposeClassInstance;
            var dal = table.PhdAdoClass;
            var ado = new OneRowIudAdo();
            table.PhdAdoClass = (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)ado.GetTransparentProxy();
            // The work list gets a read entry for case 12, which the delete is expected to remove.
            table.WorkList.AddFromRead(new PRIVARA.PhdSql.Tables.CaseGeneralPurposeStruc { CaseCaseId = 12 });
            // The row's constructor asks WPF for design mode, so the row is made without it and given the table as it would.
            var row = (CaseGeneralPurposeCl)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CaseGeneralPurposeCl));
            // SuppressFinalize keeps a finalizer from running on an object whose constructor never
            // ran.
            GC.SuppressFinalize(row);
            // workCl is the field the constructor would have set, and it links the row to this
            // table.
            typeof(CaseGeneralPurposeCl).GetField("workCl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, table);
            row.CaseCaseId = 12;
            // With the Delete mark, Save takes the delete path.
            row.Dirty = RecordStatus.Delete;

            try
            {
                row.Save();
            }
            finally
            {
                table.PhdAdoClass = dal;
            }

            // Only one parameter, the case id 12, reached the DAL, so the delete is keyed by the
            // case alone.
            Assert.Equal(new object[] { 12 }, ado.Parameters);
            // The read entry for case 12 has gone from the work list as well.
            Assert.Empty(table.WorkList);
        }

        [Fact]
        public void ModelDeckTypeListSave_DeletedDeckTypeLeavesTheTablesWorkList()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            // The deck class's singleton reads the currency and unit lists when it is made; here from empty result sets.
            CorpCurrencyClass.CorpCurrencyClassInstance.PhdAdoClass = (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)new TablesTests.RowsAdo(new object[0][]).GetTransparentProxy();
            CorpUnitClass.CorpUnitClassInstance.PhdAdoClass = (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)new TablesTests.RowsAdo(new object[0][]).GetTransparentProxy();
            var table = PRIVARA.PhdSql.Tables.ModelDeckTypesClass.ModelDeckTypesClassInstance;
            var dal = table.PhdAdoClass;
            table.PhdAdoClass = (PRIVARA.PhdSql.Framework.Dal.IPhdAdo)new CorpTests.IudAdo().GetTransparentProxy();
            var struc = new PRIVARA.PhdSql.Tables.ModelDeckTypesStruc();
            // Clear resets the struct's fields before its label is set.
            struc.Clear();
            struc.ModelDeckLabel = "Deleted deck";
            table.WorkList.AddFromRead(struc);
            // As LoadList wraps a work list entry; the constructor asks WPF for design mode, so the row is made without it.
            var row = (ModelDeckTypeCl)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ModelDeckTypeCl));
            GC.SuppressFinalize(row);
            // _workStruc ties the row to the same struct object that was added to the work list.
            typeof(ModelDeckTypeCl).GetField("_workStruc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, struc);
            row.Dirty = RecordStatus.Delete;
            var list = new SortableObservableCollection<ModelDeckTypeCl> { row };

            try
            {
                // Save receives the list so that a deleted row can remove itself from it.
                row.Save(list);
            }
            finally
            {
                table.PhdAdoClass = dal;
            }
            // kept is read before cleanup; deleteElement then removes the struct if it is still
            // present, so later tests start without it.
            var kept = table.WorkList.Contains(struc);
            table.WorkList.deleteElement(struc);

            // The deleted row has left the view list too.
            Assert.Empty(list);
            Assert.False(kept);
        }

        [Fact]
        public void ImportedForm_EveryElementHoldingTheStagedTemplateIdTakesTheNewId()
        {
            // As ImportForm rewrites a staged form (Description 5, staged template id -5) for the imported template 42.
            var form = new PRIVARA.PhdSql.Tables.Users.ViewFormsStruc
            {
                FormXaml = "<Grid xmlns:privara=\"urn:p\"><privara:FiscalFormEx.ModelTemplateId>5</privara:FiscalFormEx.ModelTemplateId>" +
                           "<Grid><privara:FiscalFormEx.ModelTemplateId>5</privara:FiscalFormEx.ModelTemplateId></Grid></Grid>"
            };

            // UpdateTemplateId is private static and is called by reflection with the old id, the
            // new id and the form, in that order.
            typeof(Import).GetMethod("UpdateTemplateId", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { -5, 42, form });

            // Both ModelTemplateId elements, the top one and the nested one, now hold 42. They are
            // matched by local name because the element names carry a namespace prefix.
            Assert.Equal(new[] { "42", "42" },
                System.Xml.Linq.XDocument.Parse(form.FormXaml).Descendants().Where(e => e.Name.LocalName == "FiscalFormEx.ModelTemplateId").Select(e => e.Value));
        }
    }
}
