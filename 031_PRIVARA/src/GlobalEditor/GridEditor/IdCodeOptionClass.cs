/*
 * Loads the grid editor's id-code column options from the database into a list of
 * IDCodeOptionStruc objects. getAll sets up the command, then reads under a per-instance lock.
 * Inside the lock the list is cleared, the connection is opened, column ordinals are resolved once
 * per result set, and each row is copied into a fresh struct. The ordinals are stored in static
 * fields of IdCodeOptionConst, so all instances share them and each read overwrites them. One
 * shared instance uses the default data access, and IdCodeOptionClassNewInstance builds a separate
 * one bound to a named DAL label.
 */
using System;
using System.Data;

using pDal = PRIVARA.PhdSql.Framework.Dal;
using pTbl = PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.GlobalEditor.GridEditor {
    public class IdCodeOptionClass : pTbl.phdSqlBaseTable<IDCodeOptionStruc> {
        /// <summary>
        /// Each instance has its own lock object, so the shared instance and any instance built by
        /// IdCodeOptionClassNewInstance do not block each other.
        /// </summary>
        private object lockObj;
        private static readonly IdCodeOptionClass instance = new IdCodeOptionClass();
        public static IdCodeOptionClass IdCodeOptionClassInstance => instance;

        public static IdCodeOptionClass IdCodeOptionClassNewInstance(string dalLabel) {
            return new IdCodeOptionClass(dalLabel);
        }

        /// <summary>
        /// Holds the row currently being filled. fillWorkStruct assigns a new object for every row,
        /// so entries already added to the list are never overwritten by later rows.
        /// </summary>
        IDCodeOptionStruc goWorkStruct;

        private IdCodeOptionClass() : base() {
            lockObj = new object();
        }

        private IdCodeOptionClass(string dalLabel) : base(dalLabel) {
            lockObj = new object();
        }

        /// <summary>
        /// Runs a full reload on every call and returns the base class's workList after it has been
        /// refilled.
        /// </summary>
        public override pTbl.phdBaseListCl<IDCodeOptionStruc> getAll() {
            PrepRead();
            doTheRead();

            return workList;
        }

        /// <summary>
        /// Clears any parameters left from an earlier command, because the load takes none. It then
        /// sets the command text to the load routine's name.
        /// </summary>
        private void PrepRead() {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = System.Data.CommandType.Text;
            PhdAdoClass.CmdText = "GlbEdit.LoadIdCodeOptions";
        }

        /// <summary>
        /// Must run after ExecuteReader and before the first row is read. It looks up each column
        /// by the name held in IdCodeOptionConst, so the columns may come back in any order.
        /// </summary>
        private void PrimeOrdinals() {
            IdCodeOptionConst.BaseQueryIdPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.BaseQueryIdLbl);
            IdCodeOptionConst.GroupLabelPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.GroupLabelLbl);
            IdCodeOptionConst.BaseColumnIdPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.BaseColumnIdLbl);
            IdCodeOptionConst.SequencePos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.SequenceLbl);
            IdCodeOptionConst.DisplayLabelPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.DisplayLabelLbl);
            IdCodeOptionConst.EditStatusPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.EditStatusLbl);
            IdCodeOptionConst.EditControlTypePos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.EditControlTypeLbl);
            IdCodeOptionConst.DecimalPlacesPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.DecimalPlacesLbl);
            IdCodeOptionConst.ControlSourcePos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.ControlSourceLbl);
            IdCodeOptionConst.AllowUserEditPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.AllowUserEditLbl);
            IdCodeOptionConst.IdCodeIdPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.IdCodeIdLbl);
            IdCodeOptionConst.ColumnLabelPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.ColumnLabelLbl);
            IdCodeOptionConst.DataTypePos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.DataTypeLbl);
            IdCodeOptionConst.MaxWidthPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.MaxWidthLbl);
            IdCodeOptionConst.tableNamePos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.tableNameLbl);
            IdCodeOptionConst.tableAliasPos = PhdAdoClass.GetOrdinal(IdCodeOptionConst.tableAliasLbl);
        }

        private void doTheRead() {
            bool error = false;

            // The lock keeps the clear and the refill from overlapping when two callers read
            // through the same instance.
            lock (lockObj) {
                WorkList.Clear();
                try {
                    error = OpenConn(false);
                    ReadRows();
                }
                catch (Exception ex) {
                    // Any failure from opening or reading is rethrown with a fixed message, and
                    // the original exception is kept as the inner exception.
                    throw new Exception("Unable to read the IdCodeOptions list.", ex);
                }
                finally {
                    // CloseConn runs whether the read succeeded or failed, and receives the flag
                    // returned by OpenConn.
                    CloseConn(error, false);
                }
            }
        }

        private void ReadRows() {
            PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            while (PhdAdoClass.Read()) {
                fillWorkStruct();
                workList.AddFromRead(goWorkStruct);
            }
        }

        protected override void fillWorkStruct() {
            goWorkStruct = new IDCodeOptionStruc();
            goWorkStruct.BaseQueryId = PhdAdoClass.GetInt32(IdCodeOptionConst.BaseQueryIdPos);
            goWorkStruct.GroupLabel = PhdAdoClass.GetString(IdCodeOptionConst.GroupLabelPos);
            goWorkStruct.BaseColumnId = PhdAdoClass.GetInt32(IdCodeOptionConst.BaseColumnIdPos);
            goWorkStruct.Sequence = PhdAdoClass.GetInt32(IdCodeOptionConst.SequencePos);
            goWorkStruct.DisplayLabel = PhdAdoClass.GetString(IdCodeOptionConst.DisplayLabelPos);
            // These three columns are read as bytes and cast straight to their enums. A byte that
            // matches no named member still converts, without raising an error.
            goWorkStruct.EditStatus = (PRIVARA.Common.GridEditStatusEnum)PhdAdoClass.GetByte(IdCodeOptionConst.EditStatusPos);
            goWorkStruct.EditControlType = (GridEditControlEnum)PhdAdoClass.GetByte(IdCodeOptionConst.EditControlTypePos);
            goWorkStruct.DecimalPlaces = PhdAdoClass.GetByte(IdCodeOptionConst.DecimalPlacesPos);
            goWorkStruct.ControlSource = (GridEditSourceEnum)PhdAdoClass.GetByte(IdCodeOptionConst.ControlSourcePos);
            goWorkStruct.AllowUserEdit = PhdAdoClass.GetBoolean(IdCodeOptionConst.AllowUserEditPos);
            goWorkStruct.IdCodeId = PhdAdoClass.GetInt32(IdCodeOptionConst.IdCodeIdPos);
            goWorkStruct.ColumnLabel = PhdAdoClass.GetString(IdCodeOptionConst.ColumnLabelPos);
            goWorkStruct.DataType = PhdAdoClass.GetString(IdCodeOptionConst.DataTypePos);
            // MaxWidth is stored as a byte in the row but held as an int in the struct.
            goWorkStruct.MaxWidth = PhdAdoClass.GetByte(IdCodeOptionConst.MaxWidthPos);
            goWorkStruct.TableName = PhdAdoClass.GetString(IdCodeOptionConst.tableNamePos);
            goWorkStruct.Alias = PhdAdoClass.GetString(IdCodeOptionConst.tableAliasPos);
        }
    }
}
