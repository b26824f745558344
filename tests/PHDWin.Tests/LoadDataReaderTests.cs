using Clarion;
using loadDataReader;
using Xunit;

namespace PHDWin.Tests
{
    public class LoadDataReaderTests
    {
        [Fact]
        public void ProductQueue_AddsSortsAndGetsByPositionOrKey()
        {
            var q = new ProdName_FileCl.pj();
            foreach (var (corpid, pcode) in new[] { (5, 50), (2, 20), (9, 90) })
            {
                q.__CLA_RECORD.corpid = corpid;
                q.__CLA_RECORD.pcode = pcode;
                RTLProcs.ADD(q);
            }
            Assert.Equal(3, RTLProcs.RECORDS(q));

            RTLProcs.SORT(q, 1);
            RTLProcs.GET(q, 1);
            Assert.Equal(2, q.__CLA_RECORD.corpid);

            q.__CLA_RECORD.pcode = 90;
            RTLProcs.GET(q, new int[] { 2 });
            Assert.Equal(0, RTLProcs.ERRORCODE());
            Assert.Equal(9, q.__CLA_RECORD.corpid);

            q.__CLA_RECORD.pcode = 77;
            RTLProcs.GET(q, new int[] { 2 });
            Assert.Equal(30, RTLProcs.ERRORCODE());
        }
    }
}
