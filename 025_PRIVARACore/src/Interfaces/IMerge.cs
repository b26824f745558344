/*
 * Contract for merging one project's data from a source data access layer into a target one.
 * Progress is reported through a BackgroundWorker, and the view model arguments are passed as
 * plain objects.
 */
using System;
using System.ComponentModel;

using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Core.Interfaces
{
    public interface IMerge
    {
        /// <summary>
        /// Receives both DAL handles, both connection settings, and the project id on each side.
        /// </summary>
        void StartMerge(IPhdAdo mergeTargetIPhdAdo, IPhdAdo mergeSourceIPhdAdo, PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl, PhdSqlConnStrCl mergeTargetPhdSqlConnStrCl, BackgroundWorker backgroundWorkerThread, Object mergeVM, int targetProjProjectId, int sourceProjProjectId, object showMergeLogStepViewModel);

        void FakeMerge(BackgroundWorker backgroundWorkerThread, Object mergeVM, Object showMergeLogStepViewModel);

        bool MergeSucceeded { get; }

        void MergeLoggerInst(string ErrorMsg, Exception ex = null);

        string MergeSourceDalLabel();

        string MergeTargetDalLabel();

        /// <summary>
        /// The bool result reports success, and the connection info comes back through the out
        /// parameter.
        /// </summary>
        bool GetUIThreadConnectionInfo(out PhdSqlConnStrCl phdSqlConnStrCl);

        bool TestConnectionSuccessInst(PhdSqlConnStrCl connectionInfo);

        void ShowErrorMsgInst(string pMsg);

        void DestroyDALs();
    }
}
