/*
 * Loads the qualifier rows for the current user's scenario and case, filtered by a qualifier type
 * label, through a stored procedure and returns them as status entries. Each call creates a named
 * data access object, looks up the column ordinals once per result set and reads every row. A
 * finally block closes the connection and destroys that object. The first row read is flagged
 * primary.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class QualifierStatusBar
    {
        /// <summary>
        /// Column ordinals are static, so all instances share them; primeOrdinals refreshes them
        /// after each ExecuteReader.
        /// </summary>
        private static int QualifierIdPos;
        private static int SequencePos;
        private static int LabelPos;
        private static int hasDataPos;

        private IPhdAdo ado;
        private PhdSqlConnStrCl connStr = null;

        /// <summary>
        /// Use the default connecion strings.  Caller responsible for init.
        /// </summary>

        public QualifierStatusBar()
        {
            connStr = phdSqlDalCl.GetDefaultConnStr();
        }

        /// <summary>
        /// Used by the Settings Manager which maintains it's our set of
        /// connections strings. 
        /// </summary>
        /// <param name="connStr"></param>
        public QualifierStatusBar(PhdSqlConnStrCl connStr)
        {
            this.connStr = connStr;
        }

        public phdBaseListCl<qualifierStatusBarStruc> readQualifierStatus(string qualTypeLabel)
        {
            phdBaseListCl<qualifierStatusBarStruc> theList = new phdBaseListCl<qualifierStatusBarStruc>();

            // Uses the name "qStatus", which the finally block passes to DestroyPhdSqlDal.
            ado = phdSqlDalCl.CreatePhdSqlDal("qStatus", connStr);

            ado.clearParameters();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inCaseId", CurrentUserClass.Instance.CurrentCaseId);
            ado.AddInputParameter("inQualTypeLabel", qualTypeLabel);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readScenarioQualifiers";

            try
            {
                ado.openConnection();

                ado.ExecuteReader();
                primeOrdinals();

                while (ado.Read())
                {
                    qualifierStatusBarStruc status = new qualifierStatusBarStruc();

                    status.QualifierId = ado.GetInt32(QualifierIdPos);
                    status.Sequence = ado.GetInt32(SequencePos);

                    // Only the first row is primary, so the row order from the procedure decides
                    // which qualifier that is.
                    if (theList.Count == 0)
                    {
                        status.IsPrimary = true;
                    }
                    else
                    {
                        status.IsPrimary = false;
                    }

                    // Trim removes padding; for example, "Oil   " becomes "Oil".
                    status.Label = ado.GetString(LabelPos).Trim();
                    status.hasData = ado.GetBoolean(hasDataPos);
                    status.typeLabel = qualTypeLabel;

                    theList.Add(status);
                }
            }
            catch (Exception e)
            {
                // Wraps any failure, keeping the original as the inner exception and naming the
                // type label.
                throw new Exception("Read of " + qualTypeLabel + " Qualifier for display failed.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

                phdSqlDalCl.DestroyPhdSqlDal("qStatus");
            }

            return theList;
        }

        private void primeOrdinals()
        {
            QualifierIdPos = ado.GetOrdinal("CorpQualifierId");
            SequencePos = ado.GetOrdinal("QualifierSequence");
            LabelPos = ado.GetOrdinal("Label");
            hasDataPos = ado.GetOrdinal("hasData");
        }
    }
}
