using System.Collections.Generic;
using PRIVARA.PhdSql.ManageDatabase.BkupRestore;
using Xunit;

namespace PHDWin.Tests
{
    public class DatabaseManagerTests
    {
        /// <summary>
        /// Reaches the lock that BackupDatabase and RestoreDatabase take before they start.
        /// </summary>
        class LockProbe : dbMgrBase
        {
            public LockProbe() : base("srv", "Phd_Sample") { errors = new List<string>(); }
            public bool MustNotProceed() => setupWaitHandle();
            public void Finish() { hWait.Set(); hWait.closeWaitHandle(); }
        }

        [Fact]
        public void BackupRestoreLock_LetsTheFirstOperationRunAndRefusesAnotherUntilItEnds()
        {
            var first = new LockProbe();
            Assert.False(first.MustNotProceed());
            Assert.True(new LockProbe().MustNotProceed());
            first.Finish();

            var next = new LockProbe();
            Assert.False(next.MustNotProceed());
            next.Finish();
        }
    }
}
