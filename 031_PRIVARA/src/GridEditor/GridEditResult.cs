/*
 * Loads the error-log entries written by a grid edit from the EditErrorLog table, with user and
 * case labels joined in. GridEditResult holds one entry. GridEditResultList.ReadResults keeps only
 * the entries that are not success messages and may then delete the log rows. Any database failure
 * leaves a single entry that carries the error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GridEditor
{
    /// <summary>
    /// One log entry: the user and case ids with their labels, and the message text.
    /// </summary>
    public class GridEditResult
    {
        public Guid editGuid { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int CaseId { get; set; }
        public string CaseName { get; set; }
        public string textMessage { get; set; }
        public GridEditResult()
        { }
    }
    /// <summary>
    /// Holds the entries read by ReadResults in the public results list, which is created empty by
    /// the constructor and only ever appended to.
    /// </summary>
    public class GridEditResultList
    {
        private IPhdAdo ado;
        private Guid gridGuid;
        public List<GridEditResult> results;

        /// <summary>
        /// Left joins keep log rows whose user or case no longer exists; isnull turns those into id
        /// 0 and an empty label, so GetInt32 and GetString get non-null values.
        /// </summary>
        private string selectCode =
@"select isnull(u.UserId, 0), isnull(u.Label, ''),
               isnull(cc.CaseCaseId, 0), isnull(cc.Label, ''),
               eel.textMessage
        from GlbEdit.EditErrorLog eel
        left outer join PhdUsers.PhdUser.Users u on 
          u.UserId = eel.UserId
        left outer join Cases.Cases cc on 
          cc.CaseCaseId = eel.CaseId
        where eel.EditGuid = @inGuid; ";

        private string deleteCode =
@"delete from GlbEdit.EditErrorLog
        where EditGuid = @inGuid; ";

        /// <summary>
        /// Creates its own DAL instance, so reading results does not share a connection with the
        /// editor.
        /// </summary>
        public GridEditResultList(Guid g)
        {
            gridGuid = g;
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "");
            results = new List<GridEditResult>();
        }

        public void ReadResults()
        {
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = selectCode;
            // The log is filtered by the application id, not by the guid passed to the
            // constructor.
            ado.AddInputParameter<Guid>("inGuid", PRIVARA.PhdSql.Framework.Dal.TableIdCl.AppId);

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                GridEditResult ger;
                while (ado.Read())
                {
                    ger = new GridEditResult();
                    ger.UserId = ado.GetInt32(0);
                    ger.UserName = ado.GetString(1);
                    ger.CaseId = ado.GetInt32(2);
                    ger.CaseName = ado.GetString(3);
                    ger.textMessage = ado.GetString(4);
                    // Entries whose message contains "Success" are dropped, so results ends up
                    // holding only failures.
                    if (ger.textMessage.Contains("Success") == false)
                    {
                        results.Add(ger);
                    }
                }
                ado.CloseReader();
                // Convert.ToBoolean yields false when the registry key or value is absent or zero,
                // and in that case the log rows are deleted after reading.
                bool delete = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\PRIVARA Consultants\PHD", "DeleteErrors", 0));
                if (delete == false)
                {
                    // Reuses the inGuid parameter that is still attached to the command from the
                    // select.
                    ado.CmdText = deleteCode;
                    ado.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // On any failure, partially read rows are discarded and replaced by one entry with
                // ids 0, null labels and the database message.
                results.Clear();
                GridEditResult ger = new GridEditResult();
                ger.textMessage = "Unable to load the results.  Database Error -> " + ex.Message;
                results.Add(ger);
            }
            finally
            {
                if (ado.State != System.Data.ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
    }
}
