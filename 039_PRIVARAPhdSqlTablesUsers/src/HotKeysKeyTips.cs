/*
 * Gathers key tips and hot keys for editing and saves the edits. ReadHotKeys runs KeyTipDefaults
 * and then HotKeysDefaults, each with its own read, and exposes their default and override lists
 * by reference. SetHotKeys copies the overrides whose Status is not Clean into two DataTables
 * built by buildTables. writeHotKeys then sends both as table parameters to one stored procedure
 * inside a transaction on a separately created ado. The hk_ and kt_ positions in hotKeyConst must
 * index the columns in the order buildTables adds them.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Users
{
    public class HotKeysKeyTips
    {
        #region Members
        /// <summary>
        /// Built on the first SetHotKeys and reused afterwards, with only their rows cleared.
        /// </summary>
        DataTable keyTipsTable;
        DataTable hotkeysTable;
        #region default User Tables
        /// <summary>
        /// Kept for the instance's lifetime, so repeated ReadHotKeys calls refill the same list
        /// objects.
        /// </summary>
        KeyTipDefaults defaultKeyTips;
        HotKeysDefaults defaultHotKeys;
        #endregion default User Tables

        #region HotKeys (properties)
        phdBaseListCl<keyTipConfiguration> keyTipDefaults;
        /// <summary>
        /// The getters return an empty list rather than null before ReadHotKeys. The fill methods
        /// read the backing fields directly, so ReadHotKeys or these getters must run before
        /// SetHotKeys.
        /// </summary>
        public phdBaseListCl<keyTipConfiguration> KeyTipDefaults
        {
            get
            {   
                if(keyTipDefaults == null) {keyTipDefaults = new phdBaseListCl<keyTipConfiguration>(); }
                return keyTipDefaults;
            }
            internal set {keyTipDefaults = value;}
        }
        phdBaseListCl<keyTipConfiguration> keyTipOverrides;
        public phdBaseListCl<keyTipConfiguration> KeyTipOverrides
        {
            get 
            {
                if (keyTipOverrides == null) { keyTipOverrides = new phdBaseListCl<keyTipConfiguration>(); }
                return keyTipOverrides;
            }
            internal set {keyTipOverrides = value;}
        }

        phdBaseListCl<hotKeyConfiguration> hotKeyDefaults;
        public phdBaseListCl<hotKeyConfiguration> HotKeyDefaults
        {
            get
            {
                if (hotKeyDefaults == null) { hotKeyDefaults = new phdBaseListCl<hotKeyConfiguration>(); }
                return hotKeyDefaults;
            }
            internal set {hotKeyDefaults = value;}
        }
        phdBaseListCl<hotKeyConfiguration> hotKeyOverrides;
        public phdBaseListCl<hotKeyConfiguration> HotKeyOverrides
        {
            get
            {
                if (hotKeyOverrides == null) { hotKeyOverrides = new phdBaseListCl<hotKeyConfiguration>(); }
                return hotKeyOverrides;
            }
            internal set { hotKeyOverrides = value; }
        }
        #endregion HotKeys (properties)
        #endregion Members

        #region Constructor
        public HotKeysKeyTips()
        {
            defaultKeyTips = new KeyTipDefaults();
            defaultHotKeys = new HotKeysDefaults();
        }
        #endregion

        #region Read HotKeys/Key Tips, Defaults and Configured
        /// <summary>
        /// The readers clear and refill the same list instances, so calling this again discards any
        /// unsaved edits to the overrides that callers hold.
        /// </summary>
        public void ReadHotKeys()
        {
            defaultKeyTips.getKeyTips();  
            KeyTipDefaults = defaultKeyTips.keyTipDefaults;
            KeyTipOverrides = defaultKeyTips.keyTipOverrides;

            defaultHotKeys.getHotKeys();
            hotKeyDefaults = defaultHotKeys.hotKeyDefaults;
            hotKeyOverrides = defaultHotKeys.hotKeyOverrides;
        }
        #endregion

        #region Write: Store the changed key tips and hot keys.
        // Only overrides whose status is not Clean are written.
        // There are two tables, one for KeyTips and one for HotKeys, passed as table parameters
        // to a single upsert in one transaction.
        public void SetHotKeys()
        {
            // Tables are rebuilt from the current overrides on every call, so rows from an earlier
            // save are never resent.
            fillTables();

            // Jump out if there is nothing to do. (This is to avoid the management of default codes that don't change.)
            if(hotkeysTable.Rows.Count > 0 || keyTipsTable.Rows.Count > 0)
            {
                writeHotKeys();
            }
        }
        #endregion

        #region Write : Support Functions
        /// <summary>
        /// Uses its own ado, created under the name hotKeys and destroyed by that name in finally,
        /// instead of the inherited base-table connection. The table type names must match the
        /// server types that receive the DataTables.
        /// </summary>
        private void writeHotKeys()
        {
            PRIVARA.Constants.PhdSqlConnStrCl connStr = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            IPhdAdo ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal("hotKeys", connStr);
            ado.clearParameters();

            ado.AddTableParameterByType("hotkeysTable", "PhdUser.hotkeysType", hotkeysTable);
            ado.AddTableParameterByType("keyTipsTable", "PhdUser.keyTipsType", keyTipsTable);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdUser.upsert_hotkeys";

            try 
            { 
                // openConnection is inside try, so a connection failure also reaches the catch and
                // sets TransactionError.
                ado.openConnection();
                ado.BeginTransaction();
                ado.ExecuteNonQuery(); 
            }
            catch (Exception xc) 
            {
                // The flag is set before finally calls EndTransaction, so that call runs with the
                // failure recorded.
                ado.TransactionError = true;
                // Only the message text is carried into the new exception.
                throw new Exception("Update for hot keys failed. Server Error -> " + xc.Message);
            }
            finally 
            {
                ado.EndTransaction();
                ado.closeConnection();
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal("hotKeys"); 
            }
        }
        private void fillTables()
        {
            // buildTables must run first, since it creates the tables or empties them of the
            // previous call's rows.
            buildTables();
            fillKeyTipsTable();
            fillHotKeysTable();
        }
        /// <summary>
        /// Rows left Clean (unchanged) are skipped; the status goes into rowAction so the server can
        /// tell how to apply each row.
        /// </summary>
        private void fillHotKeysTable()
        {
            DataRow row;
            int ix;
            for (ix = 0; ix < this.hotKeyOverrides.Count; ix ++)
            {
                if (this.hotKeyOverrides[ix].Status != PRIVARA.Common.RecordStatus.Clean)
                {
                    row = this.hotkeysTable.NewRow();

                    // userId is the value stamped on the override when it was read, which is the
                    // current user at that time.
                    row[hotKeyConst.hk_userIdPos] = this.hotKeyOverrides[ix].userId;
                    row[hotKeyConst.hk_ActionIdPos] = this.hotKeyOverrides[ix].ActionId;
                    row[hotKeyConst.hk_ParentIdPos] = this.hotKeyOverrides[ix].ParentId;
                    row[hotKeyConst.hk_Key1Pos] = this.hotKeyOverrides[ix].Key1;
                    row[hotKeyConst.hk_Key2Pos] = this.hotKeyOverrides[ix].Key2;
                    row[hotKeyConst.hk_Key3Pos] = this.hotKeyOverrides[ix].Key3;
                    row[hotKeyConst.hk_ControlPos] = this.hotKeyOverrides[ix].Control;
                    row[hotKeyConst.hk_ShiftPos] = this.hotKeyOverrides[ix].Shift;
                    row[hotKeyConst.hk_StatusPos] = this.hotKeyOverrides[ix].Status;

                    this.hotkeysTable.Rows.Add(row);
                }
            }
        }
        /// <summary>
        /// Uses the same Clean filter as fillHotKeysTable; the KeyTip text is stored in the column
        /// named KeyCode.
        /// </summary>
        private void fillKeyTipsTable()
        {
            DataRow row;
            int ix;
            for (ix = 0; ix < this.keyTipOverrides.Count; ix++)
            {
                if (this.keyTipOverrides[ix].Status != PRIVARA.Common.RecordStatus.Clean)
                {
                    row = this.keyTipsTable.NewRow();

                    // Key tip overrides carry the current user id set in
                    // KeyTipDefaults.getOverrides. Defaults hold -1 and are never written here.
                    row[hotKeyConst.kt_UserIdPos] = this.keyTipOverrides[ix].userId;
                    row[hotKeyConst.kt_ElementIdPos] = this.keyTipOverrides[ix].ElementId;
                    row[hotKeyConst.kt_KeyTipPos] = this.keyTipOverrides[ix].KeyTip;
                    row[hotKeyConst.kt_StatusPos] = this.keyTipOverrides[ix].Status;

                    this.keyTipsTable.Rows.Add(row);
                }
            }
        }
        /// <summary>
        /// The column order set here is what the hk_ and kt_ positions index, and it is the order
        /// in which rows reach the table parameters.
        /// </summary>
        private void buildTables()
        {
            DataColumn col;

            if (this.keyTipsTable == null)
            {
                this.keyTipsTable = new DataTable();

                // build tables
                col = new DataColumn("userId", Type.GetType("System.Int32"));
                this.keyTipsTable.Columns.Add(col);

                col = new DataColumn("ElementId", Type.GetType("System.String"));
                this.keyTipsTable.Columns.Add(col);

                col = new DataColumn("KeyCode", Type.GetType("System.String"));
                this.keyTipsTable.Columns.Add(col);

                col = new DataColumn("rowAction", Type.GetType("System.Int32"));
                this.keyTipsTable.Columns.Add(col);
            }
            else
            {
                // Rows.Clear keeps the column schema, so only the first call builds it.
                this.keyTipsTable.Rows.Clear();
            }

            if (this.hotkeysTable == null)
            {
                this.hotkeysTable = new DataTable();

                // build tables
                col = new DataColumn("userId", Type.GetType("System.Int32"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("ActionId", Type.GetType("System.String"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("ParentId", Type.GetType("System.String"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("Key1", Type.GetType("System.String"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("Key2", Type.GetType("System.String"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("Key3", Type.GetType("System.String"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("Control", Type.GetType("System.Boolean"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("Shift", Type.GetType("System.Boolean"));
                this.hotkeysTable.Columns.Add(col);

                col = new DataColumn("rowAction", Type.GetType("System.Int32"));
                this.hotkeysTable.Columns.Add(col);
            }
            else
            {
                this.hotkeysTable.Rows.Clear();
            }        
        }
        #endregion
    }
}
