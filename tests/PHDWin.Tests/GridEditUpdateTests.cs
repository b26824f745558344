/*
 * Tests the validation of deck edits, and the shrinkage insert, in the grid edit updater. Validate
 * builds an updater and sets its deck rows and case-specific label through reflection. It then
 * runs the protected validInputs check and returns the verdict, with each logged error written as
 * caseId: message. Row makes a case-specific row for case 4, and each test varies its length,
 * status, model, deck type or link date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using gridEditUpdate;
using Xunit;

namespace PHDWin.Tests
{
    public class GridEditUpdateTests
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        // The case's rows and the model labels are read from the staged table on the server; here they
        // are set on the protected members by reflection, and the protected check is run the same way.
        private static (bool valid, List<string> errors) Validate(params DeckStruc[] rows)
        {
            var update = new gridDeckUpdate("#edits", 1, 1, Guid.NewGuid(), "127.0.0.1,1", "db", "u", "p", false);
            var models = (DeckModels)typeof(gridDeckUpdate).GetField("deckModelLabels", Hidden).GetValue(update);
            // Rows whose Model equals this label get their length checked as months; the row whose
            // model is Oil Model is not checked.
            models.caseSpecificLbl = "Case Specific";
            typeof(gridDeckUpdate).GetField("deckList", Hidden).SetValue(update, rows.ToList());
            bool valid = (bool)typeof(gridDeckUpdate).GetMethod("validInputs", Hidden).Invoke(update, null);
            var errorList = typeof(gridDeckUpdate).GetField("errorList", Hidden).GetValue(update);
            var errors = (IEnumerable)typeof(gridEditErrorList).GetField("errors", Hidden).GetValue(errorList);
            return (valid, errors.Cast<gridEditError>().Select(e => e.caseId + ": " + e.errorMsg).ToList());
        }

        private static DeckStruc Row(string length, int status = 2, string model = "Case Specific", string deckType = "Price", string linkDate = "2020-01-01") =>
            new DeckStruc { CaseId = 4, ParentId = 4, Model = model, Length = length, RecordStatus = status, DeckType = deckType, LinkDate = linkDate };

        [Fact]
        public void ValidInputs_WantsEachCaseSpecificLengthToBeEclOrANonNegativeNumberOfMonths()
        {
            // Of the six rows, only -3 is reported: the Oil Model row is not case specific, status
            // 3 exempts x, ecl and 24 pass, and abc comes after the case has already failed.
            var result = Validate(Row("Oil Model", model: "Oil Model"), Row("x", status: 3), Row("ecl"), Row("24"), Row("-3"), Row("abc"));

            Assert.False(result.valid);
            Assert.Equal(new[] { "4: The number of months cannot be negative. The edits for this case will be ignored" }, result.errors);
            // A length of 6 mo and an empty length each fail on their own, with different
            // messages.
            Assert.StartsWith("4: The number of months entered is not valid.", Assert.Single(Validate(Row("6 mo")).errors));
            Assert.StartsWith("4: The number of months must contain a positive value", Assert.Single(Validate(Row("")).errors));
        }

        [Fact]
        public void ValidInputs_ReportsEachFailedRowCheckOnceAndSkipsTheMonthsCheckAfterAFailure()
        {
            // The second Energy Factor row is the duplicate, and its -1 length is not reported
            // because the case already failed; the bad date on the third row is still reported, so
            // row checks go on while the months check stops.
            var result = Validate(Row("12", deckType: "Energy Factor"), Row("-1", deckType: "Energy Factor"), Row("12", linkDate: "31/31/2020"));

            Assert.False(result.valid);
            Assert.Equal(new[]
            {
                "4: A case may have only one Energy Factor assigned. The edits for this case will be ignored.",
                "4: The Date entered, 31/31/2020, is not valid. The edits for this case will be ignored",
            }, result.errors);
        }

        [Fact]
        public void ShrinkageModelDeck_SplitsTheUnitAtTheBackslash()
        {
            var update = new gridShrinkageUpdate("#edits", 1, 1, Guid.NewGuid(), "127.0.0.1,1", "db", "u", "p", false);
            // deckStruc holds the single current row on the base type; the part of Unit before the
            // backslash should reach @inNUnit and the part after it @inDUnit.
            typeof(gridDeckUpdate).GetField("deckStruc", Hidden).SetValue(update, new DeckStruc { CaseId = 4, Unit = "bbl\\d" });
            // The overload is chosen by its exact parameter types, the last of them an int passed
            // by reference.
            var insert = typeof(gridShrinkageUpdate).GetMethod("insertModelDeck", Hidden, null, new[] { typeof(int), typeof(int), typeof(string), typeof(int).MakeByRefType() }, null);
            insert.Invoke(update, new object[] { 1, 1, "Oil", 0 });   // the closed connection fails the call after the parameters are set
            // The command stays in the base type's cmd field after the call, so its parameters can
            // still be read.
            var cmd = (System.Data.SqlClient.SqlCommand)typeof(gridDeckUpdate).GetField("cmd", Hidden).GetValue(update);
            Assert.Equal("bbl", cmd.Parameters["@inNUnit"].Value);
            Assert.Equal("d", cmd.Parameters["@inDUnit"].Value);
        }
    }
}
