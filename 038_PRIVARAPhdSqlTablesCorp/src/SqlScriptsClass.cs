/*
 * Reads, validates and writes rows of a SqlScripts store through the shared PhdAdoClass command
 * object, mostly by calling named stored procedures under phdDefaults.corp. Each operation first
 * resets that command by clearing its parameters and setting its type and text, then runs it. Most
 * operations run between OpenConn and CloseConn, passing the flag OpenConn returned back to
 * CloseConn; ReadGroups and deleteByPk open and close the connection themselves. Reads execute a
 * reader, look up column ordinals once per result set, then add one new SqlScriptsStruc per row to
 * workList. Writes go through setById, which dispatches on the record's Status, while ValidQuery
 * and ValidUpdateQuery run user-typed SQL and report problems through ErrorMessage.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    using PRIVARA.Common;

    /// <summary>
    /// workList, workStruct, OpenConn, CloseConn and PhdAdoClass come from phdSqlBaseTable, which
    /// is typed here to SqlScriptsStruc rows; only ErrorMessage is declared in this class.
    /// </summary>
    public class SqlScriptsClass : phdSqlBaseTable<SqlScriptsStruc>
    {
        #region Constructors and Destructors

        /// <summary>
        /// The table name and the in-memory schema are set at construction, so an instance is ready
        /// to read without a further setup call.
        /// </summary>
        public SqlScriptsClass()
        {
            this.setupSqlStatements();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///  Return message describing any functional errors.
        /// </summary>
        public string ErrorMessage { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///  Will verify that a given SQL statement is not syntactically incorrect.
        /// </summary>
        /// <param name="query">
        /// query entered by the user.
        /// </param>
        /// <returns>
        /// true for valid query else false.
        /// </returns>
        public bool ValidQuery(string query)
        {
            // retVal stays true unless an exception path changes it, so a query that runs but
            // returns no rows still counts as valid and only gets a warning in ErrorMessage.
            // ErrorMessage is written only on the warning and failure paths, so after a call that
            // returns rows it still holds the text from any earlier call.
            bool retVal = true;
            bool prevOpen = false;
            this.setupQuery(query);
            try
            {
                prevOpen = this.OpenConn(false);
                // The statement is actually executed, not just parsed; validity is judged by
                // whether execution throws.
                this.PhdAdoClass.ExecuteReader();
                // Read is called once, only to learn whether at least one row came back; the row
                // itself is not used.
                if (!this.PhdAdoClass.Read())
                {
                    this.ErrorMessage =
                        "The query executed correctly but did not return any rows from the database."
                        + " This may be expected or it may indicate a query that uses valid syntax but produces an "
                        + "invalid result.";
                }
            }
            catch (SqlException ex)
            {
                // Server errors are graded by severity in parseErrMessage, which still returns
                // true for low-severity messages.
                retVal = this.parseErrMessage(ex);
            }
            catch (Exception ex)
            {
                this.ErrorMessage = "The query failed to execute.  The server error message is -> " + ex.Message;
                retVal = false;
            }
            finally
            {
                // If OpenConn throws, prevOpen is still false and CloseConn runs with that value;
                // the finally block keeps the OpenConn and CloseConn pairing on every path.
                this.CloseConn(prevOpen, false);
            }
            return retVal;
        }

        /// <summary>
        /// Use when performing a stand alone (user) update or insert statement.
        /// </summary>
        /// <param name="query">query entered by the user.</param>
        /// <returns>
        /// true if no error occurred else false.
        /// </returns>
        public bool ValidUpdateQuery(string query)
        {
            bool retVal = true;
            bool prevOpen = false;
            this.setupQuery(query);
            try
            {
                // OpenConn is called with true here, unlike in the read paths, to match the
                // CloseConn(prevOpen, true) call below.
                prevOpen = this.OpenConn(true);
                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                this.ErrorMessage = "The query failed to execute.  The server error message is -> " + ex.Message;
                this.PhdAdoClass.TransactionError = true;
                retVal = false;
            }
            finally
            {
                // TransactionError is set to true here on every path, success included, before
                // CloseConn runs, so the assignment in the catch block adds nothing beyond this
                // one.
                this.PhdAdoClass.TransactionError = true;
                this.CloseConn(prevOpen, true);
            }
            return retVal;
        }

        #endregion

        #region Methods

        #region query methods

        /// <summary>
        /// Clearing the parameters first stops parameters left on the shared PhdAdoClass by an
        /// earlier stored-procedure call from being sent with the user's plain-text query.
        /// </summary>
        private void setupQuery(string query)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = query;
        }

        /// <summary>
        /// Maps SqlException.Class, the server's severity level, to a message and a verdict. Values
        /// 0 to 9 are informational and return true, and 11, 14, 15 and 16 get their own messages.
        /// Every other value, such as 10 or 17 and above, falls to the default. For example, an
        /// error of severity 16 yields the user-correctable message and false.
        /// </summary>
        private bool parseErrMessage(SqlException ex)
        {
            bool retVal = true;

            switch (ex.Class)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    {
                        this.ErrorMessage =
                            "The server returned an informational message. Server Message -> " + ex.Message;
                    }

                    break;
                case 11:
                    {
                        this.ErrorMessage =
                            "The contains a missing or invalid object name. Server Message -> " + ex.Message;
                        retVal = false;
                        break;
                    }

                case 14:
                    {
                        this.ErrorMessage =
                            "The query caused a security error, you may no the needed permissions.  Server Message -> "
                            + ex.Message;
                        retVal = false;
                        break;
                    }

                case 15:
                    {
                        this.ErrorMessage = "The query contains a syntax error.  Server Message -> " + ex.Message;
                        retVal = false;
                        break;
                    }

                case 16:
                    {
                        this.ErrorMessage = "The query contains a user correctable error.  Server Message -> "
                                            + ex.Message;
                        retVal = false;
                        break;
                    }

                default:
                    {
                        this.ErrorMessage =
                            "The query failed because of an issue with the server.  Server Message -> " + ex.Message;
                        retVal = false;
                        break;
                    }
            }

            return retVal;
        }

        #endregion

        #region Reading SqlScripts table 

        /// <summary>
        /// PrepRead sets up the parameterless readSqlScripts procedure, and doTheRead clears
        /// WorkList, then opens, fills and closes. The object returned is workList itself, so a
        /// later read on the same instance empties and refills it.
        /// </summary>
        public override phdBaseListCl<SqlScriptsStruc> getAll()
        {
            this.PrepRead();
            this.doTheRead();
            return this.workList;
        }

        /// <summary>
        /// Returns a list of Group labels from table records for the Filter.
        /// </summary>
        public List<string> ReadGroups()
        {
            // Each group label comes from the first result column, trimmed; the order and any
            // duplicates are exactly as the procedure returns them.
            List<string> retLst = new List<string>();
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdDefaults.corp.readScriptGroups";

            try
            {
                // Unlike the other reads, this opens the connection directly rather than through
                // OpenConn, and the finally block closes any connection that is not closed,
                // including one that was open before the call.
                this.PhdAdoClass.openConnection();

                this.PhdAdoClass.ExecuteReader();

                while (this.PhdAdoClass.Read())
                {
                    retLst.Add(this.PhdAdoClass.GetString(0).Trim());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed open, surfaces as this wrapper exception, with
                // the original as its inner exception.
                throw new Exception("Unable to Load Group labels for the filter.", ex);
            }
            finally
            {
                if (this.PhdAdoClass.State != ConnectionState.Closed)
                {
                    this.PhdAdoClass.closeConnection();
                }
            }

            return retLst;
        }

        /// <summary>
        /// Returns SqlScripts records given a Group Label.
        /// </summary>
        public phdBaseListCl<SqlScriptsStruc> getByGroupLabel(SqlScriptsStruc struc)
        {
            // Only CodeGroup is taken from the struc; a null struc throws a NullReferenceException
            // here.
            return this.getByGroupLabel(struc.CodeGroup);
        }

        /// <summary>
        /// Returns SqlScripts records given a Group Label.
        /// </summary>
        public virtual phdBaseListCl<SqlScriptsStruc> getByGroupLabel(string inLabel)
        {
            bool prevOpen = false;
            // workList is cleared before the read, so the list returned by any earlier call on
            // this instance is emptied too.
            this.workList.Clear();

            this.PrepRead(inLabel);
            try
            {
                prevOpen = this.OpenConn(false);
                this.PhdAdoClass.ExecuteReader();
                // Ordinals must be looked up after ExecuteReader, because GetOrdinal needs the
                // open result, and before the first fillWorkStruct call, which reads by those
                // positions.
                this.PrimeOrdinals();
                while (this.PhdAdoClass.Read())
                {
                    this.fillWorkStruct();
                    this.workList.AddFromRead(this.workStruct);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the SqlScripts table.", ex);
            }
            finally
            {
                this.CloseConn(prevOpen, false);
            }

            return this.workList;
        }

        /// <summary>
        /// Applies one record's pending change inside a connection opened with OpenConn(true) and
        /// returns the same struc. Its Status becomes Clean only after a successful upsert; after a
        /// delete, or an upsert rejected by validation, Status is unchanged.
        /// </summary>
        public SqlScriptsStruc setById(SqlScriptsStruc struc)
        {
            bool prevOpen = false;
            try
            {
                prevOpen = this.OpenConn(true);
                this.SetRow(ref struc);
            }
            catch (Exception ex)
            {
                // The transaction is flagged, then the error is rethrown as a new Exception that
                // carries only the message, so the original type, stack trace and inner exception
                // are not passed on.
                this.PhdAdoClass.TransactionError = true;
                throw new Exception(ex.Message);
            }
            finally
            {
                this.CloseConn(prevOpen, true);
            }
            return struc;
        }

        #endregion

        #region Editing SqlScripts table Entries

        private void SetRow(ref SqlScriptsStruc struc)
        {
            // Change and Insert both go through the same upsert procedure, Delete removes the row
            // by its originally read key, and any other Status, such as Clean, writes nothing.
            switch (struc.Status)
            {
                case RecordStatus.Change:
                    this.UpsertTable(ref struc, this.PhdAdoClass);
                    break;

                case RecordStatus.Insert:
                    this.UpsertTable(ref struc, this.PhdAdoClass);
                    break;

                case RecordStatus.Delete:
                    this.deleteByPk(struc);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Deletes by OrigCodeGroup and OrigCodeLabel, the key as it was last read, so a row whose
        /// group was edited from A to B before deletion is still found under A.
        /// </summary>
        public void deleteByPk(SqlScriptsStruc struc)
        {
            bool prevOpen = false;
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inCodeGroup", struc.OrigCodeGroup);
            this.PhdAdoClass.AddInputParameter<string>("inCodeLabel", struc.OrigCodeLabel);
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdDefaults.corp.deleteSqlScript";

            try
            {
                // Here prevOpen means that this method opened the connection; when the caller,
                // such as setById, already has it open, this method neither opens nor closes it.
                if (this.PhdAdoClass.State != ConnectionState.Open)
                {
                    this.PhdAdoClass.openConnection();
                    prevOpen = true;
                }

                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to delete the row.", ex);
            }
            finally
            {
                if (prevOpen && this.PhdAdoClass.State != ConnectionState.Closed)
                {
                    this.PhdAdoClass.closeConnection();
                }
            }
        }

        /// <summary>
        /// Validates the record and loads the upsert parameters; a false return means a message box
        /// was shown and the procedure must not be executed.
        /// </summary>
        private bool SetupUpdate(SqlScriptsStruc struc, IPhdAdo phdAdo)
        {
            bool retVal = true;
            phdAdo.clearParameters();
            // CodeGroup and CodeLabel are both required; a null or empty value stops the write
            // with a modal Windows Forms message box, which blocks until it is dismissed.
            if (struc.CodeGroup == null || struc.CodeGroup == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(
                    "The Code Group field is required.", 
                    "Missing Code Group");
                return false;
            }

            if (struc.CodeLabel == null || struc.CodeLabel == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(
                    "The Code Group field is required.", 
                    "Missing Code Group");
                return false;
            }

            // Blank original keys, as on a struc not built by fillWorkStruct, are replaced by the
            // current key. For example, a new struc with CodeGroup "Reports" and an empty
            // OrigCodeGroup sends "Reports" as both inOrigCodeGroup and inCodeGroup.
            if (struc.OrigCodeGroup == null || struc.OrigCodeGroup == string.Empty)
            {
                phdAdo.AddInputParameter<string>("inOrigCodeGroup", struc.CodeGroup);
            }
            else
            {
                phdAdo.AddInputParameter<string>("inOrigCodeGroup", struc.OrigCodeGroup);
            }

            if (struc.OrigCodeLabel == null || struc.OrigCodeLabel == string.Empty)
            {
                phdAdo.AddInputParameter<string>("inOrigCodeLabel", struc.CodeLabel);
            }
            else
            {
                phdAdo.AddInputParameter<string>("inOrigCodeLabel", struc.OrigCodeLabel);
            }

            phdAdo.AddInputParameter<string>("inCodeGroup", struc.CodeGroup);
            phdAdo.AddInputParameter<string>("inCodeLabel", struc.CodeLabel);
            phdAdo.AddInputParameter<string>("inDescription", struc.Description);
            phdAdo.AddInputParameter<string>("inSqlStatement", struc.SqlStatement);
            return retVal;
        }

        /// <summary>
        /// If validation fails, the procedure is not run and Status keeps its Change or Insert
        /// value, so a caller of setById can see from Status that no write happened.
        /// </summary>
        private void UpsertTable(ref SqlScriptsStruc struc, IPhdAdo phdAdo)
        {
            if (this.SetupUpdate(struc, phdAdo))
            {
                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.CmdText = "phdDefaults.corp.Upsert_SqlScripts";

                phdAdo.ExecuteNonQuery();
                // Status becomes Clean only after ExecuteNonQuery returns without throwing.
                struc.Status = RecordStatus.Clean;
            }
        }

        #endregion

        #region Private Methods

        private void PrepRead()
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdDefaults.corp.readSqlScripts";
        }

        /// <summary>
        /// The group label is passed unchanged as inLabel; how it is matched is decided by
        /// readGroupSqlScripts.
        /// </summary>
        private void PrepRead(string inLabel)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdDefaults.corp.readGroupSqlScripts";
        }

        /// <summary>
        /// Runs the same execute, prime-ordinals and fill loop as getByGroupLabel; the caller must
        /// already have prepared the command and opened the connection.
        /// </summary>
        private void ReadRows()
        {
            this.PhdAdoClass.ExecuteReader();

            this.PrimeOrdinals();
            while (this.PhdAdoClass.Read())
            {
                this.fillWorkStruct();
                this.workList.AddFromRead(this.workStruct);
            }
        }

        /// <summary>
        /// A new SqlScriptsStruc is built for each row, so each list entry is a distinct object,
        /// and every field is trimmed. The Orig values copy the key as read, so later edits can
        /// still locate the stored row. Status is not assigned, so it keeps RecordStatus's default
        /// value.
        /// </summary>
        protected override void fillWorkStruct()
        {
            this.workStruct = new SqlScriptsStruc();
            this.workStruct.CodeGroup = this.PhdAdoClass.GetString(sqlScriptsConst.CodeGroupPos).Trim();
            this.workStruct.CodeLabel = this.PhdAdoClass.GetString(sqlScriptsConst.CodeLabelPos).Trim();
            this.workStruct.Description = this.PhdAdoClass.GetString(sqlScriptsConst.DescriptionPos).Trim();
            this.workStruct.SqlStatement = this.PhdAdoClass.GetString(sqlScriptsConst.SqlStatementPos).Trim();
            this.workStruct.OrigCodeGroup = this.workStruct.CodeGroup;
            this.workStruct.OrigCodeLabel = this.workStruct.CodeLabel;
        }

        /// <summary>
        /// Looks up the four columns by name in the current result, so the column order in the
        /// procedures' output does not matter; the positions are kept in sqlScriptsConst and used
        /// by fillWorkStruct for every row.
        /// </summary>
        private void PrimeOrdinals()
        {
            sqlScriptsConst.CodeGroupPos = this.PhdAdoClass.GetOrdinal("CodeGroup");
            sqlScriptsConst.CodeLabelPos = this.PhdAdoClass.GetOrdinal("CodeLabel");
            sqlScriptsConst.DescriptionPos = this.PhdAdoClass.GetOrdinal("Description");
            sqlScriptsConst.SqlStatementPos = this.PhdAdoClass.GetOrdinal("SqlStatement");
        }

        /// <summary>
        /// Clears WorkList before reading, so the result replaces any earlier read rather than
        /// extending it; failures are wrapped with the original as the inner exception, and
        /// CloseConn still runs.
        /// </summary>
        private void doTheRead()
        {
            bool prevOpen = false;
            this.WorkList.Clear();
            try
            {
                prevOpen = this.OpenConn(false);
                this.ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the SqlScripts table.", ex);
            }
            finally
            {
                this.CloseConn(prevOpen, false);
            }
        }

        /// <summary>
        /// set up the table name & schema data to read back
        /// </summary>
        private void setupSqlStatements()
        {
            // The table name and the schema are set together, once, from the constructor.
            this.TableName = "SqlScripts";
            this.buildTableSchema();
        }

        /// <summary>
        /// Builds an in-memory SqlScripts table with the four text columns that fillWorkStruct
        /// reads, plus an int RowAction column that nothing in this class fills.
        /// </summary>
        protected void buildTableSchema()
        {
            this.createDataTable("SqlScripts");
            this.buildTableSchema("CodeGroup", "string");
            this.buildTableSchema("CodeLabel", "string");
            this.buildTableSchema("Description", "string");
            this.buildTableSchema("SqlStatement", "string");
            this.buildTableSchema("RowAction", "int");
        }

        #endregion

        #endregion
    }
}
