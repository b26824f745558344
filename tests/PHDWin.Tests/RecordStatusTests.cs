/*
 * Checks that Dirty on PhdBaseCl keeps Change once it is set, and that setting Reset returns Clean
 * rather than storing Reset.
 */
using PRIVARA.Common;
using PRIVARA.ViewModels;
using Xunit;

namespace PHDWin.Tests
{
    public class RecordStatusTests
    {
        [Fact]
        public void Dirty_AChangedRecordStaysChangedAndAResetReturnsItToClean()
        {
            var record = new PhdBaseCl<int>();

            record.Dirty = RecordStatus.Change;
            Assert.Equal(RecordStatus.Change, record.Dirty);

            record.Dirty = RecordStatus.Reset;
            Assert.Equal(RecordStatus.Clean, record.Dirty);
        }
    }
}
