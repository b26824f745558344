/*
 * Tests four parts of the global editor. LoadNextStep fills the choices of each action step.
 * ProcessAllOptions reports a failing routine through the event manager. The decks grid rewrites
 * hard link dates, and the static-variables grid renumbers sequences. GlobalEditors.Instance and
 * the event manager are shared by the whole process, so the editor tests clear SelectedOptions and
 * remove their listener whether they pass or fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.GridEditor;
using PRIVARA.PhdSql.Tables.Corp;
using Xunit;

namespace PHDWin.Tests
{
    public class GlobalEditorTests
    {
        // Steps are read from the database by the option loader; here their internal setters are set by reflection.
        private static GeActionStep Step(ActionStepTypeEnum type, bool requiresPrevious = false, string fill = null, string text = null)
        {
            var step = new GeActionStep();
            // The four properties are set through PropertyInfo, and each tuple pairs a property
            // name with the value to store.
            foreach (var (name, value) in new (string, object)[] { ("ActionStepType", type), ("RequiresPrevious", requiresPrevious), ("FillFunction", fill), ("StaticText", text) })
                typeof(GeActionStep).GetProperty(name).SetValue(step, value);
            // The stale result shows whether loading a step throws away a previous result.
            step.StepResult = new GeStepItem { ItemLabel = "stale" };
            return step;
        }

        [Fact]
        public void LoadNextStep_OffersEachStepItsItemsOnceThePreviousStepHasAResult()
        {
            var editor = GlobalEditors.Instance;
            editor.ClearSelectedOptions();
            var group = new GeGroupOption(7, "Dates", "");
            var field = new StandardEditorOption();
            field.GeActionSteps = new List<GeActionStep>
            {
                Step(ActionStepTypeEnum.NumericEntry, fill: "12"),
                Step(ActionStepTypeEnum.StaticText, text: "Set to"),
                Step(ActionStepTypeEnum.TextEntry, requiresPrevious: true, fill: "abc"),
                Step(ActionStepTypeEnum.LinkDate),
            };
            group.FieldList.Add(field);
            editor.SelectedOptions.Add(group);
            var steps = field.GeActionSteps;

            // The argument just before the field is the step index; steps 0 and 1 are loaded in
            // order, the way a user moves through them.
            editor.LoadNextStep(0, 0, 0, field);
            editor.LoadNextStep(0, 0, 1, field);
            // Loading step 0 removed the stale result that Step had put there.
            Assert.Null(steps[0].StepResult);
            Assert.Equal("12", Assert.Single(steps[0].StepValue).ItemValue);
            Assert.Equal("Set to", Assert.Single(steps[1].StepValue).ItemLabel);

            // Step 2 requires a previous result, so it gets no items yet; the only change before
            // the second load is a result on step 0, and that alone gives step 2 its item.
            editor.LoadNextStep(0, 0, 2, field);
            Assert.Empty(steps[2].StepValue);
            steps[0].StepResult = steps[0].StepValue[0];
            editor.LoadNextStep(0, 0, 2, field);
            Assert.Equal("abc", Assert.Single(steps[2].StepValue).ItemValue);

            editor.LoadNextStep(0, 0, 3, field);
            // A LinkDate step gets exactly one item, even with no fill function, and that item's
            // value is a CorpLinkDateStruc.
            Assert.IsType<CorpLinkDateStruc>(Assert.Single(steps[3].StepValue).ItemValue);
            editor.ClearSelectedOptions();
        }

        [Fact]
        public void ProcessAllOptions_FiresGlobalEditCompleteWithTheErrorOfAFailedRoutine()
        {
            var editor = GlobalEditors.Instance;
            editor.ClearSelectedOptions();
            var group = new GeGroupOption(7, "Dates", "");
            // The routine is named by namespace, class and function strings, and the failure text
            // must name the class that could not be run.
            group.FieldList.Add(new StandardEditorOption { ProcessNamespace = "PRIVARA.GlobalEditor", ProcessClass = "NoSuchRoutines", ProcessFunction = "Run" });
            editor.SelectedOptions.Add(group);
            string fired = null;
            // The listener keeps the Data string of the last event fired, so fired stays null if
            // the event never comes, and the Contains check then fails.
            Action<object, PhdEventArgs<string>> listener = (s, e) => fired = (string)e.Data;
            PhdEventMgrCl.EventManager.addEventListner(GlobalEditorEvents.GlobalEditComplete, listener);
            try
            {
                editor.ProcessAllOptions();
            }
            finally
            {
                // The listener is removed inside finally, so it cannot stay on the process-wide
                // event manager and catch events from later tests.
                PhdEventMgrCl.EventManager.removeEventListener(GlobalEditorEvents.GlobalEditComplete, listener);
                editor.ClearSelectedOptions();
            }
            Assert.Contains("NoSuchRoutines", fired);
        }

        [Fact]
        public void LoadDecks_UnderANonUsCulture_KeepsEveryDateOfACaseInUsFormat()
        {
            var table = new DataTable();
            foreach (var (name, type) in new[] { ("Pri. Date", typeof(string)), ("FillerRow", typeof(int)), ("ld_LinkType", typeof(int)), ("# of Months", typeof(string)), ("Sequence", typeof(int)) })
                table.Columns.Add(name, type);
            table.Rows.Add("1/15/2020", (int)RecordStatus.Clean, (int)Link_DatesEnum.Link_Hard, "12", 1);
            // The second row has no date of its own; with a hard link, 12 months after the first
            // row's 1/15/2020 gives the expected 1/15/2021.
            table.Rows.Add("", (int)RecordStatus.Clean, (int)Link_DatesEnum.Link_Hard, "6", 2);
            var culture = CultureInfo.CurrentCulture;
            // The de-DE culture uses a different date order and separator, so the expected US
            // strings show that both parsing and formatting ignore the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The decks are read from the server; here the loaded table is adjusted directly.
                typeof(GridLoadDecks).GetMethod("AdjustHardDates", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new GridLoadDecks(table, "#grid"), new object[] { "Price" });
            }
            finally
            {
                // The culture is restored inside finally, so a failed invoke does not leave later
                // tests on this thread under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(new[] { "1/15/2020", "1/15/2021" }, new[] { table.Rows[0].Field<string>(0), table.Rows[1].Field<string>(0) });
        }

        [Fact]
        public void StaticVars_TwoAdjacentCasesWithTheSameDeck_AreEachNumberedFromOne()
        {
            var table = new DataTable();
            table.Columns.Add("Case ID", typeof(int));
            table.Columns.Add("ModelDeckId", typeof(int));
            table.Columns.Add("Sequence", typeof(int));
            // There are four rows, two per case, all on deck 7 with Sequence 9; the expected 1, 2,
            // 1, 2 shows the count restarts when the case id changes, even though the deck stays
            // the same.
            foreach (var caseId in new[] { 1, 1, 2, 2 })
                table.Rows.Add(caseId, 7, 9);
            var save = new GridStaticVars(Guid.NewGuid());
            // The table is saved to the server afterwards; here only the renumbering step is run.
            typeof(GridEditSetCl).GetField("DataForEdit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(save, table);
            // setSequenceValues takes no arguments and rewrites the Sequence column of DataForEdit
            // in place.
            typeof(GridStaticVars).GetMethod("setSequenceValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(save, null);
            Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { table.Rows[0].Field<int>(2), table.Rows[1].Field<int>(2), table.Rows[2].Field<int>(2), table.Rows[3].Field<int>(2) });
        }
    }
}
