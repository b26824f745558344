/*
 * Loads the hot-key defaults and the current user's overrides from one stored procedure that
 * returns two result sets. The first set fills hotKeyDefaults and the optional second fills
 * hotKeyOverrides, with each override stamped with the current user id. HotKeysKeyTips reads both
 * internal lists after getHotKeys. Column positions are primed into hotKeyConst from the first set
 * only and reused for the second, so both sets must place the same columns at the same positions.
 */
using System;
using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Users
{ 
	public class HotKeysDefaults : phdSqlBaseTable<hotKeyConfiguration>
    {
        #region HotKeys (properties)
        /// <summary>
        /// Created on the first read and cleared, not replaced, on later reads, so a list reference
        /// handed out earlier is refilled in place.
        /// </summary>
        internal phdBaseListCl<hotKeyConfiguration> hotKeyDefaults;
        internal phdBaseListCl<hotKeyConfiguration> hotKeyOverrides;
        #endregion
        public void getHotKeys()
        {
            bool connOpened = false;
            if (hotKeyDefaults == null) { hotKeyDefaults = new phdBaseListCl<hotKeyConfiguration>(); }
            else hotKeyDefaults.Clear();

            this.PhdAdoClass.clearParameters();

            this.PhdAdoClass.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);

            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdUsers.PhdUser.readHotkeysDefaults";

            try
            {
                connOpened = OpenConn();

                this.PhdAdoClass.ExecuteReader();

                primeOrdinals();
                while (this.PhdAdoClass.Read())
                {
                    workStruct = FillHotKeyStructure();
                    hotKeyDefaults.AddFromRead(workStruct);
                }
                // The second result set must be read here, while the reader is still open, because
                // the finally block closes the connection.
                readOverrides();
            }
            catch (Exception xc)
            {
                // Only the message text survives into the new exception.
                throw new Exception(xc.Message);
            }
            finally
            {
                CloseConn(connOpened);
            }
        }
        private void readOverrides()
        {
            int userId = CurrentUserClass.Instance.CurrentUserId;

            if (this.hotKeyOverrides == null) { this.hotKeyOverrides = new phdBaseListCl<hotKeyConfiguration>(); }
            else
            { this.hotKeyOverrides.Clear(); }

            // Without a second result set the overrides list stays empty.
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    workStruct = FillHotKeyStructure();
                    // Defaults keep whatever userId the initializer leaves. Overrides carry the
                    // current user id, which fillHotKeysTable later writes into each saved row.
                    workStruct.userId = userId;
                    this.hotKeyOverrides.AddFromRead(workStruct);                
                }
            }
        }
        /// <summary>
        /// Reads by the hotKeyConst positions, so primeOrdinals must have run for the current
        /// reader; every string column is trimmed.
        /// </summary>
        private hotKeyConfiguration FillHotKeyStructure()
        {
            return new hotKeyConfiguration()
                            {
                                ActionId        = this.PhdAdoClass.GetString(hotKeyConst.ActionIdPos).Trim(),
                                ParentId        = this.PhdAdoClass.GetString(hotKeyConst.ParentIdPos).Trim(), 
                                Key1            = this.PhdAdoClass.GetString(hotKeyConst.Key1Pos).Trim(), 
                                Key2            = this.PhdAdoClass.GetString(hotKeyConst.Key2Pos).Trim(), 
                                Key3            = this.PhdAdoClass.GetString(hotKeyConst.Key3Pos).Trim(), 
                                Control         = this.PhdAdoClass.GetBoolean(hotKeyConst.ControlPos),
                                Shift           = this.PhdAdoClass.GetBoolean(hotKeyConst.ShiftPos) 
                            };
        }    
        private void primeOrdinals()
        {
            hotKeyConst.ActionIdPos = this.PhdAdoClass.GetOrdinal("ActionId");
            hotKeyConst.ParentIdPos = this.PhdAdoClass.GetOrdinal("ParentId");
            hotKeyConst.Key1Pos     = this.PhdAdoClass.GetOrdinal("Key1");
            hotKeyConst.Key2Pos     = this.PhdAdoClass.GetOrdinal("Key2");
            hotKeyConst.Key3Pos     = this.PhdAdoClass.GetOrdinal("Key3");
            hotKeyConst.ControlPos  = this.PhdAdoClass.GetOrdinal("Control");
            hotKeyConst.ShiftPos    = this.PhdAdoClass.GetOrdinal("Shift");
        }

    }
}
