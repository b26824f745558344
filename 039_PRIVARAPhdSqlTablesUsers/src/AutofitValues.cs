/*
 * Reads and writes the current user's autofit settings through two stored procedures, using the
 * PhdAdoClass, workList and workStruct inherited from phdSqlBaseTable. A read sets the user
 * parameter, opens a reader, primes the static column positions in AutofitValuesConst, then maps
 * each row through fillWorkStruc into workList. If no row comes back, one Clear-ed default struct
 * is added, so a successful read yields at least one entry. A write fills the same fields as input
 * parameters through setupParameters and runs a non-query.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Users
{
    public class AutofitValues : phdSqlBaseTable<AutofitValuesStruc>
    {
        #region Constructor
        public AutofitValues() { }
        #endregion

        #region Read
        /// <summary>
        /// The list returned is the inherited workList itself, which each call clears and refills,
        /// so a caller keeping an earlier result sees it change.
        /// </summary>
        public phdBaseListCl<AutofitValuesStruc> ReadAutofitValues()
        {
            bool connOpened = false;
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter("inUserId",     PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdUsers.phdGrp.readAutoFitValues";
            workList.Clear();

            try
            {
                connOpened = OpenConn();
                this.PhdAdoClass.ExecuteReader();

                // Positions come from the open reader's column names, so this must follow
                // ExecuteReader and precede the first fillWorkStruc.
                AutofitValuesConst.PrimeOrdinals(this.PhdAdoClass);
                while (this.PhdAdoClass.Read())
                {
                    fillWorkStruc();
                    workList.AddFromRead(workStruct);
                }
                // An empty result still returns one entry holding the defaults from Clear, with
                // UserId set to the current user.
                if (workList.Count <= 0)
                {
                    workStruct = new AutofitValuesStruc();
                    workStruct.Clear();
                    workList.AddFromRead(workStruct);
                }
            }
            catch (Exception xc)
            {
                throw new Exception("Read of the Auto fit values failed.", xc);
            }
            finally
            {
                CloseConn(connOpened);
            }

            return workList;
        }

        #endregion Read

        #region Write
        /// <summary>
        /// A UserId of zero or less is replaced on the caller's own struct, so the caller sees the
        /// current user id afterwards.
        /// </summary>
        public void WriteAutofitValues(AutofitValuesStruc struc)
        {
            bool wasOpen = false;
            if (struc.UserId <= 0) { struc.UserId = PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId; }
            this.setupParameters(struc);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdUsers.phdGrp.update_AutoFitValues";
            try
            {
                wasOpen = OpenConn(true);
                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception xc)
            {
                // Unlike the read, only the server message text is carried into the new exception.
                throw new Exception("Update of Auto Fit values failed.  Server Error -> " + xc.Message);
            }
            finally
            {
                CloseConn(wasOpen, true);
            }
        }
        #endregion Write

        #region Support Functions
        /// <summary>
        /// Replaces the shared workStruct with a new instance per row, so each struct added to
        /// workList is distinct. The typed getters must match the column types the procedure
        /// returns.
        /// </summary>
        private AutofitValuesStruc fillWorkStruc()
        {
            workStruct = new AutofitValuesStruc();
            workStruct.UserId                       = this.PhdAdoClass.GetInt32(AutofitValuesConst.UserIdPos);
            workStruct.DataToFitMostRecentTrend     = this.PhdAdoClass.GetBoolean(AutofitValuesConst.DataToFitMostRecentTrendPos);
            workStruct.OverlapHistory               = this.PhdAdoClass.GetBoolean(AutofitValuesConst.OverlapHistoryPos);
            workStruct.AllowIncliningForecast       = this.PhdAdoClass.GetBoolean(AutofitValuesConst.AllowIncliningForecastPos);
            workStruct.Dm = this.PhdAdoClass.GetDouble(AutofitValuesConst.DmPos);
            workStruct.MinBFactor = this.PhdAdoClass.GetDouble(AutofitValuesConst.MinBFactorPos);
            workStruct.MaxBFactor = this.PhdAdoClass.GetDouble(AutofitValuesConst.MaxBFactorPos);
            workStruct.MaxYearsPastEop = this.PhdAdoClass.GetInt32(AutofitValuesConst.MaxYearsPastEopPos);
            return workStruct;
        }
        private void setupParameters(AutofitValuesStruc struc)
        {
            this.PhdAdoClass.clearParameters();
            // Repeats the UserId fallback, so the user parameter is filled correctly even for a
            // struct whose UserId was never set.
            if (struc.UserId <=0)
            {
                this.PhdAdoClass.AddInputParameter("inUserId", PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId);
            }
            else
            {
                this.PhdAdoClass.AddInputParameter("inUserId", struc.UserId);
            }
            this.PhdAdoClass.AddInputParameter("inDataToFitMostRecentTrend", struc.DataToFitMostRecentTrend);
            this.PhdAdoClass.AddInputParameter("inOverlapHistory", struc.OverlapHistory);
            this.PhdAdoClass.AddInputParameter("inAllowIncliningForecast", struc.AllowIncliningForecast);
            this.PhdAdoClass.AddInputParameter("inDm", struc.Dm);
            this.PhdAdoClass.AddInputParameter("inMinBFactor", struc.MinBFactor);
            this.PhdAdoClass.AddInputParameter("inMaxBFactor", struc.MaxBFactor);
            this.PhdAdoClass.AddInputParameter("inMaxYearsPastEop", struc.MaxYearsPastEop);
        }
        #endregion Support Functions
    }
}
