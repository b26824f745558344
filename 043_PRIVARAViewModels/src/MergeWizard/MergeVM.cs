/*
 * Keeps the merge wizard's shared state: the source and target connection settings, the
 * data-access objects built for them, the scenario and id-code lists read from the source, and the
 * options the user picks. MergeConnectionDialog must succeed first, because it creates the
 * data-access objects that StartMergeAsync hands to the merge implementation on a background
 * worker. CleanUp, also run from Dispose, destroys those objects and empties the lists so the
 * wizard can connect again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Interfaces;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels.MergeWizard
{
    /// <summary>
    /// Holds what the merge wizard steps gather (connections, lists read from the source, the
    /// user's choices) and starts the merge on a background worker.
    /// </summary>
    public class MergeVM : PhdBaseViewModel
    {
        private PhdSqlConnStrCl _mergeSourcePhdSqlConnStrCl;
        private bool _isConnected;

        /// <summary>
        /// Must be set before MergeConnectionDialog runs; while it is null, that method returns
        /// with IsConnected false.
        /// </summary>
        public IMerge iMerge { get; set; }

        public PhdSqlConnStrCl MergeSourcePhdSqlConnStrCl
        {
            get { return _mergeSourcePhdSqlConnStrCl; }
            set { _mergeSourcePhdSqlConnStrCl = value; OnPropertyChanged(nameof(MergeSourcePhdSqlConnStrCl)); }
        }

        /// <summary>
        /// Filled by MergeConnectionDialog from the default connection string.
        /// </summary>
        public PhdSqlConnStrCl MergeTargetPhdSqlConnStrCl { get; set; }

        public IPhdAdo MergeSourceIPhdAdo { get; private set; }

        public IPhdAdo MergeTargetIPhdAdo { get; private set; }

        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; OnPropertyChanged(nameof(IsConnected)); }
        }

        public bool BackUpBeforeMerge { get; set; }

        public bool AddAsNewOnNoMatch { get; set; }

        public List<IdCodeListStruc> MergeSourceIdCodeList { get; private set; } = new List<IdCodeListStruc>();

        public List<MergeSourceFullScenarioStruc> MergeSourceFullSourceScenarioList { get; private set; } = new List<MergeSourceFullScenarioStruc>();

        public List<MergeSourceFullScenarioStruc> MergeDroppedSourceScenarioList { get; set; } = new List<MergeSourceFullScenarioStruc>();

        public List<MatchCriteriaStruc> MergeMatchCriteriaList { get; set; }

        public Dictionary<string, bool> MergeOverwriteOptions { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Connects to the source database (the target is the database the user is logged in to),
        /// builds the merge DALs and reads the source scenarios and id codes. IsConnected tells
        /// whether it succeeded.
        /// </summary>
        public void MergeConnectionDialog()
        {
            // Cleared first, so any early return or failure leaves IsConnected false; it becomes
            // true only once both source lists are read.
            IsConnected = false;
            if (iMerge == null || MergeSourcePhdSqlConnStrCl == null)
            {
                return;
            }

            // A failed connection test is reported through the merge implementation, and no
            // data-access objects are touched.
            if (!iMerge.TestConnectionSuccessInst(MergeSourcePhdSqlConnStrCl))
            {
                iMerge.ShowErrorMsgInst("Unable to connect to " + MergeSourcePhdSqlConnStrCl.SrvLabel + "/" + MergeSourcePhdSqlConnStrCl.DataBaseLabel + ".");
                return;
            }

            try
            {
                // Any data-access objects from an earlier connection are destroyed before new ones
                // are created under the labels iMerge supplies.
                iMerge.DestroyDALs();
                MergeTargetPhdSqlConnStrCl = phdSqlDalCl.GetDefaultConnStr();
                MergeSourceIPhdAdo = phdSqlDalCl.CreatePhdSqlDal(iMerge.MergeSourceDalLabel(), MergeSourcePhdSqlConnStrCl);
                MergeTargetIPhdAdo = phdSqlDalCl.CreatePhdSqlDal(iMerge.MergeTargetDalLabel(), MergeTargetPhdSqlConnStrCl);

                // Both lists are read through table instances created for the source label and
                // copied into the wizard's own structures.
                MergeSourceFullSourceScenarioList = CorpScenarioClass.CorpScenarioClassNewInstance(iMerge.MergeSourceDalLabel()).getAll()
                    .Select(s => new MergeSourceFullScenarioStruc { CorpScenarioId = s.CorpScenarioId, Label = s.Label, Abbr = s.Abbr })
                    .ToList();

                MergeSourceIdCodeList = CorpIdCodesClass.CorpIdCodesClassNewInstance(iMerge.MergeSourceDalLabel()).getAll()
                    .Select(c => new IdCodeListStruc { Label = c.Label, GroupLabel = c.GroupLabel, CorpIdCodeId = c.CorpIdCodeId, typeIdCode = c.TypeIdCode })
                    .ToList();

                IsConnected = true;
            }
            catch (Exception ex)
            {
                // An error while building objects or reading lists is shown, the partly built
                // objects are destroyed, and IsConnected stays false.
                iMerge.ShowErrorMsgInst(ex.Message);
                iMerge.DestroyDALs();
            }
        }

        /// <summary>
        /// Runs the merge on a background worker; the wizard's loader stops when it ends.
        /// </summary>
        public void StartMergeAsync(ShowMergeLogStepViewModel showMergeLogStepViewModel)
        {
            if (MergeSourcePhdSqlConnStrCl != null)
            {
                // The backup choice travels to the merge on the source connection settings, so it
                // is copied before the worker starts.
                MergeSourcePhdSqlConnStrCl.BackUpBeforeMerge = BackUpBeforeMerge;
            }

            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            // Parameters are captured now on the calling thread; the target project id comes from
            // the current user, and 0 is passed as the source project id.
            var parameters = new MergeParameters(MergeTargetIPhdAdo, MergeSourceIPhdAdo, MergeSourcePhdSqlConnStrCl, MergeTargetPhdSqlConnStrCl,
                worker, CurrentUser.ProjectId, 0, showMergeLogStepViewModel);

            // DoWork runs on a thread-pool thread and passes this view model and the worker to the
            // merge implementation.
            worker.DoWork += (s, e) =>
            {
                var p = (MergeParameters)e.Argument;
                iMerge.StartMerge(p.MergeTargetIPhdAdo, p.MergeSourceIPhdAdo, p.MergeSourcePhdSqlConnStrCl, p.MergeTargetPhdSqlConnStrCl,
                    p.BackGroundWorkerThread, this, p.TargetProjProjectId, p.SourceProjProjectId, p.ShowMergeLogStepViewModel);
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                // An exception thrown inside StartMerge arrives here in e.Error and is logged
                // rather than rethrown.
                if (e.Error != null)
                {
                    iMerge?.MergeLoggerInst("Merge Error", e.Error);
                }
                // The loader is stopped and the worker disposed whether or not the merge failed.
                showMergeLogStepViewModel?.Wizard?.StopLoader();
                worker.Dispose();
            };
            worker.RunWorkerAsync(parameters);
        }

        /// <summary>
        /// Drops the merge DALs and everything read from the source.
        /// </summary>
        public void CleanUp()
        {
            iMerge?.DestroyDALs();
            MergeSourceIPhdAdo = null;
            MergeTargetIPhdAdo = null;
            // Lists are replaced with empty ones rather than null, while MergeMatchCriteriaList is
            // set to null.
            MergeSourceFullSourceScenarioList = new List<MergeSourceFullScenarioStruc>();
            MergeSourceIdCodeList = new List<IdCodeListStruc>();
            MergeDroppedSourceScenarioList = new List<MergeSourceFullScenarioStruc>();
            MergeMatchCriteriaList = null;
        }

        protected override void Dispose(bool native)
        {
            // CleanUp calls into iMerge, so it runs before iMerge is dropped.
            CleanUp();
            iMerge = null;
            base.Dispose(native);
        }
    }
}
