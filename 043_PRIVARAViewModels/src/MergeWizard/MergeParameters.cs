using System.ComponentModel;

namespace PRIVARA.ViewModels.MergeWizard 
{
    using PRIVARA.Constants;
    using PRIVARA.PhdSql.Framework.Dal;

    /// <summary>
    /// Carries what the earlier wizard steps gathered (connections, project ids and the worker used
    /// for progress) to the code that runs the merge.
    /// </summary>
    public class MergeParameters
    {
        #region Class Members definition

        //LOGIN
        public PhdSqlConnStrCl MergeSourcePhdSqlConnStrCl;  //We need these because we use different ConnStr when going back and forth the various steps.
        public PhdSqlConnStrCl MergeTargetPhdSqlConnStrCl;

        //SELECT MERGE CRITERIA
        public BackgroundWorker BackGroundWorkerThread;//will use this th update the dialog box that we are doing something as it takes more than one second. need to update the user box. 
        public int TargetProjProjectId;
        public int SourceProjProjectId;


        //SELECT OPTIONS
        public PhdSql.Framework.Dal.IPhdAdo MergeTargetIPhdAdo; //We need this because some calls in the SelectMergeOptions call external functions.
        public PhdSql.Framework.Dal.IPhdAdo MergeSourceIPhdAdo;

        public object ShowMergeLogStepViewModel;
        #endregion
        /// <summary>
        /// The arguments are in a different order from the fields, with target before source for
        /// the ado objects but source before target for the connection strings, so callers must
        /// match this signature exactly.
        /// </summary>
        public MergeParameters(IPhdAdo mergeTargetIPhdAdo, IPhdAdo mergeSourceIPhdAdo, PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl, PhdSqlConnStrCl mergeTargetPhdSqlConnStrCl, BackgroundWorker backgroundWorker, int targetProjProjectId, int sourceProjProjectId, object showMergeLogStepViewModel)
        {
            this.MergeSourcePhdSqlConnStrCl = mergeSourcePhdSqlConnStrCl;
            this.MergeTargetPhdSqlConnStrCl = mergeTargetPhdSqlConnStrCl;
            this.MergeTargetIPhdAdo = mergeTargetIPhdAdo;
            this.MergeSourceIPhdAdo = mergeSourceIPhdAdo;
            this.TargetProjProjectId = targetProjProjectId;
            this.SourceProjProjectId = sourceProjProjectId;
            this.BackGroundWorkerThread = backgroundWorker;
            this.ShowMergeLogStepViewModel = showMergeLogStepViewModel;
        }
    }
}
