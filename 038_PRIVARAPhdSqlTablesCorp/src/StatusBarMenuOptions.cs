using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Corp
   {
   /// <summary>
   /// Loads the status bar menu options through a lazily created data access object. The same list
   /// instance is reused across reloads.
   /// </summary>
   public class StatusBarMenuOptions
      {
      /// <summary>
      /// list  of status bar menu options
      /// </summary>
      private List<StatusBarOption> options;
      /// <summary>
      /// data access object used to read the options
      /// </summary>
      private IPhdAdo ado;
      /// <summary>
      /// Property exposing the status bar menu options
      /// </summary>
      public List<StatusBarOption> Options {
         get {
            if (options == null) {
                options = new List<StatusBarOption>();
                }
            return (options);
            }
         }
      /// <summary>
      /// Retrieves all of the status bar menu options
      /// </summary>
      public List<StatusBarOption> ReadMenuOptions()
         {
         if (this.ado == null)
            {
            // Created on the first read only. Later calls reuse this object.
            this.ado = phdSqlDalCl.CreatePhdSqlDal(true, "ReadMenuOptions");
            }
         if (options == null) {
            // if the database has been closed or there was an error while populating the list,
            // make sure the the list has been allocated otherwise we are going to die here
            options = new List<StatusBarOption>();
            }
         else
            {
            // Cleared in place rather than replaced, so callers holding Options see the reloaded
            // rows.
            options.Clear();
            }
         // fills the list for us:
         fillList();
         return (options);
         }
      /// <summary>
      /// Gets the data wrom the database via the Dal code
      /// </summary>
      private void fillList()
         {
         // Drops parameters left from an earlier call on the reused object before the procedure
         // runs.
         ado.clearParameters();
         ado.CmdType = System.Data.CommandType.StoredProcedure;
         ado.CmdText = "phdDefaults.labels.readStatusBarOptions";
         try
            {
            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
               {
               StatusBarOption vStruc = new StatusBarOption();
               // Columns are read by position: 0 is the id, 1 the label and 2 the map label.
               vStruc.OptionId = ado.GetInt32(0);
               vStruc.Label = ado.GetString(1).Trim();
               vStruc.MapLabel = ado.GetString(2).Trim();
               options.Add(vStruc);
               }
            }
         catch (Exception ex)
            {
            // Rows read before a failure stay in the list. The original error is kept as the inner
            // exception.
            throw new Exception("Unable to load Menu Options.", ex);
            }
         finally
            {
            // Closes only a connection that is not already closed, so this also runs when opening
            // failed.
            if (ado.State != System.Data.ConnectionState.Closed)
               {
               ado.closeConnection();
               }
            }
         }
      }
   }
