/*
 * Carries the signed-in user's id, name and Guid. The setters are internal, so code outside this
 * assembly cannot change the values after construction.
 */
using System;

namespace PRIVARA.PhdSql.Tables.Users {
   public class LoggedInUserStruc {
      public int UserId { get; internal set; }
      public string UserName { get; internal set; }
      public Guid UserGuid { get; internal set; }

      public LoggedInUserStruc( int userId, string userName, Guid g ) {
         UserId = userId; UserName = userName; UserGuid = g;
      }
   }
}
