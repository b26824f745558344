/*
 * Tests the database manager's backup and restore lock, how a failed restore is reported, upgrade
 * argument text, the upgrade completion event and the schema tool command line. Private members
 * are reached by reflection, and objects are built with or without their constructors, so no
 * reachable server is needed. The lock tests share one lock, so each probe that takes it must
 * release it through Finish before another test can take it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ManageDatabase;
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
            /// <summary>
            /// The base constructor needs a server and a database name. errors gets an empty list
            /// so each probe starts with no recorded messages.
            /// </summary>
            public LockProbe() : base("srv", "Phd_Sample") { errors = new List<string>(); }
            /// <summary>
            /// The tests rely on false meaning this probe now holds the lock, and true meaning
            /// another holder has it and this operation must stop.
            /// </summary>
            public bool MustNotProceed() => setupWaitHandle();
            /// <summary>
            /// Signals hWait and then closes it so the next setupWaitHandle finds the lock free. A
            /// probe that took the lock and skipped this would make every later probe be refused.
            /// </summary>
            public void Finish() { hWait.Set(); hWait.closeWaitHandle(); }
        }

        [Fact]
        public void BackupRestoreLock_LetsTheFirstOperationRunAndRefusesAnotherUntilItEnds()
        {
            var first = new LockProbe();
            // The first probe takes the lock. A second probe made while it is held is refused.
            Assert.False(first.MustNotProceed());
            Assert.True(new LockProbe().MustNotProceed());
            // After the release a fresh probe can take the lock, and it gives the lock back so
            // later tests start with it free.
            first.Finish();

            var next = new LockProbe();
            Assert.False(next.MustNotProceed());
            next.Finish();
        }

        [Fact]
        public void Restore_WithTheServerUnreachable_ReportsItsErrorAndLetsGoOfTheLock()
        {
            // Nothing listens on port 1, so the existence check cannot connect. The worker is run on this thread.
            var restore = new dbMgrRestore("127.0.0.1,1");
            // Takes the lock the way a real restore does before its worker starts. False confirms
            // that the lock was free.
            Assert.False((bool)typeof(dbMgrBase).GetMethod("setupWaitHandle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(restore, null));

            // The worker's single argument is the restore object itself, and its failure is
            // visible as soon as Invoke returns.
            typeof(dbMgrRestore).GetMethod("threadFunc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(restore, new object[] { restore });

            // A recorded error together with a lock that the next probe can take shows that the
            // failure path does both jobs.
            Assert.NotNull(restore.RestoreDatabaseError);
            var next = new LockProbe();
            Assert.False(next.MustNotProceed());
            next.Finish();
        }

        // Built without its constructor, which would set up a data access object; only the fields these private methods read are set.
        private static UpdateDatabase Updater()
        {
            var upd = (UpdateDatabase)FormatterServices.GetUninitializedObject(typeof(UpdateDatabase));
            // Each name must match a private field exactly. For a wrong name, GetField returns
            // null and SetValue throws a NullReferenceException.
            foreach (var (name, value) in new (string, object)[] { ("serverName", "127.0.0.1,1"), ("databaseName", "Phd_Sample"), ("errorList", new List<string>()) })
                typeof(UpdateDatabase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(upd, value);
            return upd;
        }

        [Fact]
        public void UpgradeArguments_IntegratedSecurityPassesTheSchemaOnlySwitch()
        {
            // Only SchemaOnly is set on the version struct. The switch is expected as
            // /SchemaOnly:True, which is the text bool.ToString gives for true.
            var args = (string)typeof(UpdateDatabase).GetMethod("formatArguments", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Updater(), new object[] { "post.sql", "pre.sql", new PhdVersionStruc { SchemaOnly = true }, "rules" });
            Assert.Contains("/SchemaOnly:True", args);
        }

        [Fact]
        public void UpgradeDone_AFailedBackgroundUpgradeFiresDoneWithTheError()
        {
            DatabaseUpgradeResults fired = null;
            Action<object, PhdEventArgs<DatabaseUpgradeResults>> listener = (s, e) => fired = (DatabaseUpgradeResults)e.Data;
            // The listener is added to the shared event manager and removed in finally, so it
            // never outlives this test.
            PhdEventMgrCl.EventManager.addEventListner("DatbaseUpgradeDone", listener);
            try
            {
                // Called as a BackgroundWorker completion handler with a null sender and event
                // args whose Error is set, the way a worker that threw would finish.
                typeof(UpdateDatabase).GetMethod("upgradeDone", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Updater(), new object[] { null, new RunWorkerCompletedEventArgs(null, new InvalidOperationException("tool missing"), false) });
            }
            finally
            {
                PhdEventMgrCl.EventManager.removeEventListener("DatbaseUpgradeDone", listener);
            }
            // If the Done event never fired, fired is still null and this line throws instead of
            // passing.
            Assert.Contains(fired.UpgradeErrors, m => m.Contains("tool missing"));
        }

        [Fact]
        public void TransferInSchemaToolArguments_KeepAValueWithASpaceInOneArgument()
        {
            // The expected string puts each of the first four constructor values in double quotes
            // after its switch, so "My Data" and "pass word" each stay one argument. The last
            // three values do not appear in the result.
            var args = (string)typeof(transferDatabaseIn).GetMethod("BuildCommandLine", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new transferDatabaseIn("srv", "My Data", "user", "pass word", "f.phz3", "/w", ""), null);
            Assert.Equal("/server:\"srv\" /database:\"My Data\" /username:\"user\" /password:\"pass word\"", args);
        }
    }
}
