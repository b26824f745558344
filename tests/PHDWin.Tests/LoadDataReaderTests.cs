using System.Reflection;
using System.Runtime.Serialization;
using Clarion;
using loadDataReader;
using Xunit;

namespace PHDWin.Tests
{
    public class LoadDataReaderTests
    {
        [Fact]
        public void IsFormModel_AskedAgainForALeaseWithNoCasePhase_DoesNotUseThePhaseOfTheLeaseBefore()
        {
            var forFile = new For_FileCl(null, new ClaString(""), null);
            var casePhases = forFile.__CLA_CVar_casephaseq;
            casePhases.__CLA_RECORD.lse_id = 1;
            casePhases.__CLA_RECORD.arcid = 0;
            casePhases.__CLA_RECORD.PhaseConfigId = 3;
            // ADD appends the filled record buffer to the case-phase queue.
            RTLProcs.ADD(casePhases);
            var phaseProd = (CQueue)typeof(GlobalFileDefine).GetField("__CLA_CVar_PhaseProd", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // PhaseProd is static and shared, so it is emptied before the row is added and again
            // at the end.
            RTLProcs.FREE(phaseProd);
            object row = phaseProd.__GetRecord();
            row.GetType().GetField("PhaseConfigId").SetValue(row, 3);
            row.GetType().GetField("CorpProdId").SetValue(row, 5);
            row.GetType().GetField("NeedsForm").SetValue(row, true);
            RTLProcs.ADD(phaseProd);

            // Lease 1 has phase config 3, but product 9 has no PhaseProd row.
            Assert.False(forFile.IsFormModel(1, 0, 9));
            // Lease 2 has no case phase and must not pick up phase 3 from lease 1, even though
            // product 5 needs a form under it.
            Assert.False(forFile.IsFormModel(2, 0, 5));
            // Asked a second time to check that nothing from the earlier lookup is carried over.
            Assert.False(forFile.IsFormModel(2, 0, 5));
            // Lease 1, phase config 3 and product 5 match the row marked NeedsForm.
            Assert.True(forFile.IsFormModel(1, 0, 5));
            RTLProcs.FREE(phaseProd);
        }

        [Fact]
        public void GetValFromStr_OfATwoOperandExpression_ComputesIt()
        {
            var forFile = new For_FileCl(null, new ClaString(""), null);
            forFile.par = (ImportPhdTpsBaseCl)FormatterServices.GetUninitializedObject(typeof(ImportPhdTpsBaseCl));
            MethodInfo getValFromStr = typeof(For_FileCl).GetMethod("GetValFromStr", BindingFlags.NonPublic | BindingFlags.Instance);

            // Two operands and an operator are computed: 6 / 3 = 2, 6 * 3 = 18; a lone number is
            // read as is.
            Assert.Equal(2.0, (double)getValFromStr.Invoke(forFile, new object[] { new ClaString("6 / 3") }));
            Assert.Equal(18.0, (double)getValFromStr.Invoke(forFile, new object[] { new ClaString("6 * 3") }));
            Assert.Equal(7.0, (double)getValFromStr.Invoke(forFile, new object[] { new ClaString("7") }));
        }

        [Fact]
        public void GetWelboreByName_WhenTheLookupFails_ReturnsNoWellboreId()
        {
            var par = (ImportPhdTpsBaseCl)FormatterServices.GetUninitializedObject(typeof(ImportPhdTpsBaseCl));

            // An instance with nothing set up cannot look the wellbore up; 0 stands for no
            // wellbore id.
            Assert.Equal(0, par.GetWelboreByName(7, new ClaString("W1"), new ClaString("4200100001")));
        }
    }
}
