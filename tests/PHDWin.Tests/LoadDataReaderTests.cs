/*
 * Tests the data load readers, which keep their working data in queues held as private static
 * fields of GlobalFileDefine. GlobalQueue reaches one of these queues and empties it, and AddRow
 * appends one record to it. Because the queues are shared statics, each test empties the queues it
 * fills both before and after running so its rows cannot leak into other tests. Database calls go
 * to the recording proxy, or to no data access object at all, as in the lookup test that expects
 * 0.
 */
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using Clarion;
using loadDataReader;
using PRIVARA.PhdSql.Framework.Dal;
using Xunit;

namespace PHDWin.Tests
{
    public class LoadDataReaderTests
    {
        // The DAL stand-in with the connection open, queries finding no rows and every upsert returning id 42.
        private class RecordingAdo : MergeCorporateDataTests.RecordingAdo
        {
            /// <summary>
            /// Calls other than these two get the base class's answer, so LoadDataTable still
            /// yields its one-row table and ExecuteNonQuery text is still recorded.
            /// </summary>
            protected override object Answer(string method, object result) =>
                method == "get_State" ? ConnectionState.Open : method == "ExecuteNonQueryOut" ? 42 : result;
        }

        private static CQueue GlobalQueue(string name)
        {
            // FREE empties the queue, so the caller always receives it with no records.
            var q = (CQueue)typeof(GlobalFileDefine).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            RTLProcs.FREE(q);
            return q;
        }

        private static void AddRow(CQueue q, params object[] fieldsAndValues)
        {
            // CLEAR resets the record buffer so fields that are not named keep nothing from the
            // previous row. ADD then appends the buffer as a new entry.
            object row = q.__GetRecord();
            RTLProcs.CLEAR(row);
            // Arguments come as name and value pairs, so the loop steps by two. An odd count would
            // index past the end of the array.
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                row.GetType().GetField((string)fieldsAndValues[i]).SetValue(row, fieldsAndValues[i + 1]);
            RTLProcs.ADD(q);
        }

        [Fact]
        public void TaxCheck_ForAStateWithNoTaxTemplates_MakesANewFiscalModelForTheCase()
        {
            var recorder = new RecordingAdo();
            var ado = (IPhdAdo)recorder.GetTransparentProxy();
            // par is made without its constructor, and its only setting is the proxy in iAdo.
            var par = (ImportPhdTpsBaseCl)FormatterServices.GetUninitializedObject(typeof(ImportPhdTpsBaseCl));
            par.iAdo = ado;
            // These are the five queues the tax check reads. All five are emptied, and the first
            // three each get one row.
            var names = new[] { "__CLA_CVar_lsedata", "__CLA_CVar_TaxCaseQ", "__CLA_CVar_TaxQ", "__CLA_CVar_TaxStatVarQ", "__CLA_CVar_CorpStaticVariableQ" };
            // Case 7 is in state TX. TaxCaseQ links case 7 to mpvid 3 and ttype 15, and TaxQ holds
            // 0.05 for that same pair. The two static variable queues stay empty.
            AddRow(GlobalQueue(names[0]), "CaseCaseId", 7, "state", new ClaString("TX"));
            AddRow(GlobalQueue(names[1]), "caseid", 7, "mpvid", 3, "ttype", 15);
            AddRow(GlobalQueue(names[2]), "mpvid", 3, "ttype", 15, "val", 0.05);
            GlobalQueue(names[3]);
            GlobalQueue(names[4]);

            new ModSegment_FileCl(ado, new ClaString(""), par).TaxCheck();

            // Empties all five queues again so these rows never reach later tests.
            foreach (var name in names) GlobalQueue(name);
            // The expected insert carries case 7, QualifierId 1, and the 42 that the proxy returns
            // from ExecuteNonQueryOut as the template id.
            Assert.Contains("insert into cases.FiscalModels (CaseId,QualifierId, ModelCashTemplateId) select 7,1, 42", recorder.Executed);
        }

        [Fact]
        public void IsFormModel_AskedAgainForALeaseWithNoCasePhase_DoesNotUseThePhaseOfTheLeaseBefore()
        {
            // Built with no data access object. IsFormModel is expected to work from the two
            // queues alone.
            var forFile = new For_FileCl(null, new ClaString(""), null);
            var casePhases = forFile.__CLA_CVar_casephaseq;
            // One case phase row: lse_id 1, arcid 0, PhaseConfigId 3.
            casePhases.__CLA_RECORD.lse_id = 1;
            casePhases.__CLA_RECORD.arcid = 0;
            casePhases.__CLA_RECORD.PhaseConfigId = 3;
            RTLProcs.ADD(casePhases);
            // PhaseProd is a shared static queue, so it is emptied before the test and again at
            // its end.
            var phaseProd = (CQueue)typeof(GlobalFileDefine).GetField("__CLA_CVar_PhaseProd", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            RTLProcs.FREE(phaseProd);
            object row = phaseProd.__GetRecord();
            // Phase 3 with CorpProdId 5 needs a form.
            row.GetType().GetField("PhaseConfigId").SetValue(row, 3);
            row.GetType().GetField("CorpProdId").SetValue(row, 5);
            row.GetType().GetField("NeedsForm").SetValue(row, true);
            RTLProcs.ADD(phaseProd);

            // The order of calls matters. Lease 1 with product 9 finds no PhaseProd row and gives
            // false. Lease 2 has no case phase row and must give false both times rather than
            // reuse lease 1's phase 3. Lease 1 with product 5 matches and gives true.
            Assert.False(forFile.IsFormModel(1, 0, 9));
            Assert.False(forFile.IsFormModel(2, 0, 5));
            Assert.False(forFile.IsFormModel(2, 0, 5));
            Assert.True(forFile.IsFormModel(1, 0, 5));
            RTLProcs.FREE(phaseProd);
        }

        [Fact]
        public void GetValFromStr_OfATwoOperandExpression_ComputesIt()
        {
            var forFile = new For_FileCl(null, new ClaString(""), null);
            // par gets an uninitialized instance instead of being left null.
            forFile.par = (ImportPhdTpsBaseCl)FormatterServices.GetUninitializedObject(typeof(ImportPhdTpsBaseCl));
            MethodInfo getValFromStr = typeof(For_FileCl).GetMethod("GetValFromStr", BindingFlags.NonPublic | BindingFlags.Instance);

            // One operator between two operands is computed: 6 / 3 gives 2 and 6 * 3 gives 18. A
            // plain number is returned as its own value.
            Assert.Equal(2.0, (double)getValFromStr.Invoke(forFile, new object[] { new ClaString("6 / 3") }));
            Assert.Equal(18.0, (double)getValFromStr.Invoke(forFile, new object[] { new ClaString("6 * 3") }));
            Assert.Equal(7.0, (double)getValFromStr.Invoke(forFile, new object[] { new ClaString("7") }));
        }

        [Fact]
        public void GetWelboreByName_WhenTheLookupFails_ReturnsNoWellboreId()
        {
            // No fields are set, so the lookup has no data access object to use. The expected
            // result in that case is 0, not an exception.
            var par = (ImportPhdTpsBaseCl)FormatterServices.GetUninitializedObject(typeof(ImportPhdTpsBaseCl));

            Assert.Equal(0, par.GetWelboreByName(7, new ClaString("W1"), new ClaString("4200100001")));
        }

        [Fact]
        public void CheckPubModUnits_ForARowOfAnotherDeckTypeAfterADeckType4Row_KeepsItsOwnUnit()
        {
            var lpv = new LseProdVal_FileCl(null, new ClaString(""), null);
            lpv.LeaseDeck = new DataTable();
            // Six int columns named c0 to c5. The two rows differ only in c1 (50 and 60) and c4 (6
            // and 4), and the assertions read c1.
            for (int i = 0; i < 6; i++) lpv.LeaseDeck.Columns.Add("c" + i, typeof(int));
            lpv.LeaseDeck.Rows.Add(1, 50, 0, 5, 6, 2);
            lpv.LeaseDeck.Rows.Add(1, 60, 0, 5, 4, 2);
            lpv.MM_StreamDeckModelDeck = new DataTable();
            var pubLinks = lpv.__CLA_CVar_PubLinkQ;
            // One PubLinkQ row for lseid 1, ProdId 5 and DeckType 2 points at ModPointer 10 with
            // pcode 3. ModUsedQ then maps that pointer and pcode to unitid 77.
            pubLinks.__CLA_RECORD.lseid = 1;
            pubLinks.__CLA_RECORD.ProdId = 5;
            pubLinks.__CLA_RECORD.DeckType = 2;
            pubLinks.__CLA_RECORD.ModPointer = 10;
            pubLinks.__CLA_RECORD.pcode = 3;
            RTLProcs.ADD(pubLinks);
            AddRow(GlobalQueue("__CLA_CVar_ModUsedQ"), "ModPointer", 10, "pcode", 3, "unitid", 77);

            typeof(LseProdVal_FileCl).GetMethod("CheckPubModUnits", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lpv, null);

            // Empties ModUsedQ again so its row does not reach later tests.
            GlobalQueue("__CLA_CVar_ModUsedQ");
            // Only the second row takes unit 77. The first row keeps its 50.
            Assert.Equal(77, lpv.LeaseDeck.Rows[1][1]);
            Assert.Equal(50, lpv.LeaseDeck.Rows[0][1]);
        }
    }
}
