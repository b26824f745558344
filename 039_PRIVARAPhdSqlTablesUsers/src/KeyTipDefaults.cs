/*
 * Runs one stored procedure that returns two result sets: the first fills keyTipDefaults and the
 * optional second fills keyTipOverrides. HotKeysKeyTips picks up both internal lists after
 * getKeyTips. Column positions are primed into hotKeyConst from the first set and reused for the
 * second, so both sets must share a column layout. setupRead and FillHotKeyStructure are virtual,
 * so a derived class can change the procedure or the row mapping, while primeOrdinals fixes the
 * two column names.
 */
using System;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Users
{ 
    // Reads the default key tips and the current user's overrides of them.
	public class KeyTipDefaults : phdSqlBaseTable<keyTipConfiguration>
	{
        #region KeyTip Defaults (properties)
        /// <summary>
        /// Cleared and refilled in place on each read, so references taken by HotKeysKeyTips stay
        /// current.
        /// </summary>
        internal phdBaseListCl<keyTipConfiguration> keyTipDefaults;
        internal phdBaseListCl<keyTipConfiguration> keyTipOverrides;
        #endregion KeyTip Defaults (properties)

        #region Read Key Tips
        public void getKeyTips()
        {
            bool connOpened = false;
            // setupRead also clears the inherited workList, which this class never fills; the
            // results live in the two fields above.
            setupRead();
            if (keyTipDefaults == null) { keyTipDefaults = new phdBaseListCl<keyTipConfiguration>(); }
            else
            { keyTipDefaults.Clear(); }
            try
            {
                connOpened = OpenConn();

                this.PhdAdoClass.ExecuteReader();

                primeOrdinals();
                while (this.PhdAdoClass.Read())
                {
                    workStruct = FillHotKeyStructure();
                    keyTipDefaults.AddFromRead(workStruct);
                }
                // Must run before finally closes the connection, because it reads the reader's
                // next result set.
                getOverrides();
            }
            catch (Exception xc)
            {
                throw new Exception(xc.Message);
            }
            finally
            {
                CloseConn(connOpened);
            }
        }
        private void getOverrides()
        {
            int userId = CurrentUserClass.Instance.CurrentUserId;

             if(keyTipOverrides == null) { keyTipOverrides = new phdBaseListCl<keyTipConfiguration>(0); }
            else
            { this.keyTipOverrides.Clear(); }

            // Without a second result set the overrides list stays empty.
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    workStruct = FillHotKeyStructure();
                    // Overrides replace the -1 set by FillHotKeyStructure with the current user
                    // id; defaults keep -1.
                    workStruct.userId = userId;
                    this.keyTipOverrides.AddFromRead(workStruct);
                }
            }        
        }
        protected virtual void setupRead()
        {
            workList.Clear();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);

            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "phdUsers.PhdUser.readKeyTipDefaults";
        }
        protected virtual keyTipConfiguration FillHotKeyStructure()
        {
            return new keyTipConfiguration()
            {
                userId = -1,
                ElementId = this.PhdAdoClass.GetString(hotKeyConst.ElementIdPos).Trim(),
                KeyTip = this.PhdAdoClass.GetString(hotKeyConst.KeyTipPos).Trim()
            };
        }
        protected void primeOrdinals()
        {
            hotKeyConst.ElementIdPos = this.PhdAdoClass.GetOrdinal("ElementId");
            hotKeyConst.KeyTipPos = this.PhdAdoClass.GetOrdinal("KeyTip");
        }
        #endregion Read Key Tips
    }
}
